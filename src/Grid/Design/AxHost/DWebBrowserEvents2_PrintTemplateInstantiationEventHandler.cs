/*
 * Handler signature for the PrintTemplateInstantiation browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_PrintTemplateInstantiationEventHandler( object sender, DWebBrowserEvents2_PrintTemplateInstantiationEvent e );
}
