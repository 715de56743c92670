/*
 * Handler signature for the FileDownload browser event and its arguments.
 */
namespace Xceed.Grid.Design.AxHost
{
  internal delegate void DWebBrowserEvents2_FileDownloadEventHandler( object sender, DWebBrowserEvents2_FileDownloadEvent e );
}
