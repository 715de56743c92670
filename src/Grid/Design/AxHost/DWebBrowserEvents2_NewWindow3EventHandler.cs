/*
 * Handler signature for the NewWindow3 browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_NewWindow3EventHandler( object sender, DWebBrowserEvents2_NewWindow3Event e );
}
