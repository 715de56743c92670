/*
 * Handler signature for the StatusTextChange browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_StatusTextChangeEventHandler( object sender, DWebBrowserEvents2_StatusTextChangeEvent e );
}
