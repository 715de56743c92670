/*
 * Handler signature for the PrivacyImpactedStateChange browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_PrivacyImpactedStateChangeEventHandler( object sender, DWebBrowserEvents2_PrivacyImpactedStateChangeEvent e );
}
