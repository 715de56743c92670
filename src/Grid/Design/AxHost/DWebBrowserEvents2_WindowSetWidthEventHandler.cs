/*
 * Handler signature for the WindowSetWidth browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_WindowSetWidthEventHandler( object sender, DWebBrowserEvents2_WindowSetWidthEvent e );
}
