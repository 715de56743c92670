// Stand-in of the runtime editors library's licenser. It holds no key and checks nothing: Unlock
// is a no-op, as nothing in the stand-in is locked.
namespace Xceed.Editors
{
  public static class Licenser
  {
    public static void Unlock()
    {
    }
  }
}
