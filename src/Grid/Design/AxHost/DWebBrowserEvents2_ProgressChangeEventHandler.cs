/*
 * Handler signature for the ProgressChange browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_ProgressChangeEventHandler( object sender, DWebBrowserEvents2_ProgressChangeEvent e );
}
