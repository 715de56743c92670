/*
 * Handler signature for the OnVisible browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_OnVisibleEventHandler( object sender, DWebBrowserEvents2_OnVisibleEvent e );
}
