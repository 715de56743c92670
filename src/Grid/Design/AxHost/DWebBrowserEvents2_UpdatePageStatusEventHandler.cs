/*
 * Handler signature for the UpdatePageStatus browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_UpdatePageStatusEventHandler( object sender, DWebBrowserEvents2_UpdatePageStatusEvent e );
}
