/*
 * Handler signature for the CommandStateChange browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_CommandStateChangeEventHandler( object sender, DWebBrowserEvents2_CommandStateChangeEvent e );
}
