/*
 * Handler signature for the OnStatusBar browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_OnStatusBarEventHandler( object sender, DWebBrowserEvents2_OnStatusBarEvent e );
}
