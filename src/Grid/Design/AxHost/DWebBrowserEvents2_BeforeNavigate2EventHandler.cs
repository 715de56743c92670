/*
 * Handler signature for the BeforeNavigate2 browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler( object sender, DWebBrowserEvents2_BeforeNavigate2Event e );
}
