/*
 * Handler signature for the OnFullScreen browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_OnFullScreenEventHandler( object sender, DWebBrowserEvents2_OnFullScreenEvent e );
}
