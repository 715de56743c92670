/*
 * Handler signature for the SetSecureLockIcon browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_SetSecureLockIconEventHandler( object sender, DWebBrowserEvents2_SetSecureLockIconEvent e );
}
