/*
 * Handler signature for the PropertyChange browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_PropertyChangeEventHandler( object sender, DWebBrowserEvents2_PropertyChangeEvent e );
}
