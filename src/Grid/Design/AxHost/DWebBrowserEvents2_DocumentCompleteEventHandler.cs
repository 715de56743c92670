/*
 * Handler signature for the DocumentComplete browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_DocumentCompleteEventHandler( object sender, DWebBrowserEvents2_DocumentCompleteEvent e );
}
