/*
 * Handler signature for the OnTheaterMode browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_OnTheaterModeEventHandler( object sender, DWebBrowserEvents2_OnTheaterModeEvent e );
}
