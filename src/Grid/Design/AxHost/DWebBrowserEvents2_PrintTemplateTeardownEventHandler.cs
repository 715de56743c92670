/*
 * Handler signature for the PrintTemplateTeardown browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_PrintTemplateTeardownEventHandler( object sender, DWebBrowserEvents2_PrintTemplateTeardownEvent e );
}
