/*
 * Handler signature for the WindowSetTop browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_WindowSetTopEventHandler( object sender, DWebBrowserEvents2_WindowSetTopEvent e );
}
