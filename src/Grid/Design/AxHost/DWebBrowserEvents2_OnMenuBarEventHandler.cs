/*
 * Handler signature for the OnMenuBar browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_OnMenuBarEventHandler( object sender, DWebBrowserEvents2_OnMenuBarEvent e );
}
