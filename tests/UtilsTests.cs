/*
 * Tests a colour-blending helper and a mouse hook class. The hook test passes synthetic window
 * messages to the hook through its message-filter interface. It checks that each mouse move
 * reaches the hook with screen coordinates, that the hook's return value becomes the filter
 * result, and that a key message never reaches the hook.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xceed.Utils.Drawing;
using Xceed.Utils.Win32;
using Xunit;

namespace Tests
{
  public class UtilsTests
  {
    [Fact]
    public void MergeWeighsTheFirstColourAgainstTheSecond()
    {
      // Each channel is 0.3 × first + 0.7 × second: red 0.3×200 + 0.7×0 = 60, green stays 100,
      // blue 0.7×250 = 175.
      Color merged = XceedColor.Merge( Color.FromArgb( 200, 100, 0 ), 0.3, Color.FromArgb( 0, 100, 250 ) );

      Assert.Equal( Color.FromArgb( 60, 100, 175 ).ToArgb(), merged.ToArgb() );
    }

    private class RecordingHook : SingletonWin32Hook
    {
      public readonly List<string> Seen = new List<string>();
      public bool Handled;

      public RecordingHook()
        : base( HookType.Mouse )
      {
      }

      protected override bool Hook( int code, IntPtr wparam, IntPtr lparam )
      {
        // The expected strings show that wparam carries the message number and lparam points at
        // the screen x, then y.
        this.Seen.Add( wparam.ToInt32() + " " + new Point( Marshal.ReadInt32( lparam ), Marshal.ReadInt32( lparam, 4 ) ) );
        return this.Handled;
      }
    }

    [Fact]
    public void HookGetsMouseMessagesWithTheScreenPointAndSwallowsThoseItHandles()
    {
      using( Form form = new Form() )
      {
        form.Show();
        RecordingHook hook = new RecordingHook();
        IMessageFilter filter = hook;
        // For WM_MOUSEMOVE, lparam packs y = 5 in the high word and x = 3 in the low word.
        Message move = Message.Create( form.Handle, 0x0200, IntPtr.Zero, new IntPtr( ( 5 << 16 ) | 3 ) );
        Message key = Message.Create( form.Handle, 0x0100, IntPtr.Zero, IntPtr.Zero );

        Assert.False( filter.PreFilterMessage( ref move ) );
        hook.Handled = true;
        Assert.True( filter.PreFilterMessage( ref move ) );
        Assert.False( filter.PreFilterMessage( ref key ) );

        // The form is shown, so client point (3,5) maps to a real screen position.
        string expected = "512 " + form.PointToScreen( new Point( 3, 5 ) );
        Assert.Equal( new[] { expected, expected }, hook.Seen );
      }
    }
  }
}
