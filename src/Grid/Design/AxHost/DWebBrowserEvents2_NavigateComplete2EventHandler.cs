/*
 * Handler signature for the NavigateComplete2 browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_NavigateComplete2EventHandler( object sender, DWebBrowserEvents2_NavigateComplete2Event e );
}
