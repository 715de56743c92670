/*
 * Handler signature for property spec events, taking a sender and PropertySpecEventArgs.
 */
namespace Xceed.Utils.Design
{
  internal delegate void PropertySpecEventHandler( object sender, PropertySpecEventArgs e );
}
