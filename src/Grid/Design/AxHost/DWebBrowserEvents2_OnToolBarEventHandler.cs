/*
 * Handler signature for the OnToolBar browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_OnToolBarEventHandler( object sender, DWebBrowserEvents2_OnToolBarEvent e );
}
