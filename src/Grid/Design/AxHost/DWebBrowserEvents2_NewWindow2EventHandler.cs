/*
 * Handler signature for the NewWindow2 browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_NewWindow2EventHandler( object sender, DWebBrowserEvents2_NewWindow2Event e );
}
