/*
 * Handler signature for the ClientToHostWindow browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_ClientToHostWindowEventHandler( object sender, DWebBrowserEvents2_ClientToHostWindowEvent e );
}
