/*
 * Handler signature for the TitleChange browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_TitleChangeEventHandler( object sender, DWebBrowserEvents2_TitleChangeEvent e );
}
