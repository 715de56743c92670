/*
 * Handler signature for the NavigateError browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_NavigateErrorEventHandler( object sender, DWebBrowserEvents2_NavigateErrorEvent e );
}
