using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Xceed.Utils.Win32
{
  /// <summary>
  /// One mouse hook shared by all the registered objects: installed with the first Register and
  /// removed with the last Unregister. The mouse messages are taken from the Windows Forms message
  /// loop, so the hook also works where user32 hooks do not exist. Hook gets each one with the
  /// message id as wparam and a MOUSEHOOKSTRUCT (point in screen coordinates) as lparam; a message
  /// for which Hook returns true is swallowed.
  /// </summary>
  internal abstract class SingletonWin32Hook : IMessageFilter
  {
    public enum HookType { Mouse }

    private struct MOUSEHOOKSTRUCT
    {
      public Int32 x;
      public Int32 y;
      public IntPtr hwnd;
      public UInt32 wHitTestCode;
      public UInt64 dwExtraInfo;
    }

    private const int HC_ACTION = 0;
    private const int HTCLIENT = 1;

    private ArrayList m_references = new ArrayList();

    /// <summary>
    /// Mouse is the only hook type.
    /// </summary>
    protected SingletonWin32Hook( HookType hookType )
    {
    }

    protected abstract bool Hook( int code, IntPtr wparam, IntPtr lparam );

    public void Register( object reference )
    {
      m_references.Add( reference );

      if( m_references.Count == 1 )
        Application.AddMessageFilter( this );
    }

    public void Unregister( object reference )
    {
      m_references.Remove( reference );

      if( m_references.Count == 0 )
        Application.RemoveMessageFilter( this );
    }

    public object[] GetRegisteredReferences()
    {
      return m_references.ToArray();
    }

    bool IMessageFilter.PreFilterMessage( ref Message m )
    {
      // WM_MOUSEMOVE to WM_MOUSEHWHEEL, and the non-client WM_NCMOUSEMOVE to WM_NCXBUTTONDBLCLK.
      bool client = ( m.Msg >= 0x0200 ) && ( m.Msg <= 0x020E );

      if( !client && ( ( m.Msg < 0x00A0 ) || ( m.Msg > 0x00AD ) ) )
        return false;

      // WM_MOUSEMOVE to WM_MBUTTONDBLCLK carry the point in client coordinates; for the others,
      // the cursor position is used.
      Point point = Control.MousePosition;
      Control control = Control.FromHandle( m.HWnd );

      if( client && ( m.Msg <= 0x0209 ) && ( control != null ) )
      {
        int lParam = ( int )m.LParam.ToInt64();
        point = control.PointToScreen( new Point( ( short )lParam, ( short )( lParam >> 16 ) ) );
      }

      MOUSEHOOKSTRUCT mouseHookStruct = new MOUSEHOOKSTRUCT();
      mouseHookStruct.x = point.X;
      mouseHookStruct.y = point.Y;
      mouseHookStruct.hwnd = m.HWnd;
      // A non-client message's wParam is its hit-test code.
      mouseHookStruct.wHitTestCode = client ? ( uint )HTCLIENT : ( uint )m.WParam.ToInt64();

      IntPtr lparam = Marshal.AllocHGlobal( Marshal.SizeOf( typeof( MOUSEHOOKSTRUCT ) ) );

      try
      {
        Marshal.StructureToPtr( mouseHookStruct, lparam, false );
        return this.Hook( HC_ACTION, new IntPtr( m.Msg ), lparam );
      }
      finally
      {
        Marshal.FreeHGlobal( lparam );
      }
    }
  }
}
