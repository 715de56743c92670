/*
 * Handler signature for the WindowSetLeft browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_WindowSetLeftEventHandler( object sender, DWebBrowserEvents2_WindowSetLeftEvent e );
}
