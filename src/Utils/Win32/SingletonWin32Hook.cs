using System;

namespace Xceed.Utils.Win32
{
  internal abstract class SingletonWin32Hook
  {
    public enum HookType { Mouse }
    protected SingletonWin32Hook( HookType hookType ) { }
    protected abstract bool Hook( int code, IntPtr wparam, IntPtr lparam );
  }
}
