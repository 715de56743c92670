/*
 * Handler signature for the WindowSetResizable browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_WindowSetResizableEventHandler( object sender, DWebBrowserEvents2_WindowSetResizableEvent e );
}
