/*
 * Handler signature for the WindowSetHeight browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_WindowSetHeightEventHandler( object sender, DWebBrowserEvents2_WindowSetHeightEvent e );
}
