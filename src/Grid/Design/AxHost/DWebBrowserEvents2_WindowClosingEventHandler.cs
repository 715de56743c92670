/*
 * Handler signature for the WindowClosing browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_WindowClosingEventHandler( object sender, DWebBrowserEvents2_WindowClosingEvent e );
}
