// Stand-in of the embedded web browser. Skeleton.
namespace Xceed.Grid.Design.AxHost
{
  public class AxWebBrowser : System.Windows.Forms.Control
  {
  }

  public class DWebBrowserEvents2_BeforeNavigate2Event
  {
  }

  public class DWebBrowserEvents2_ClientToHostWindowEvent
  {
  }

  public class DWebBrowserEvents2_CommandStateChangeEvent
  {
  }

  public class DWebBrowserEvents2_DocumentCompleteEvent
  {
  }

  public class DWebBrowserEvents2_FileDownloadEvent
  {
  }

  public class DWebBrowserEvents2_NavigateComplete2Event
  {
  }

  public class DWebBrowserEvents2_NavigateErrorEvent
  {
  }

  public class DWebBrowserEvents2_NewWindow2Event
  {
  }

  public class DWebBrowserEvents2_NewWindow3Event
  {
  }

  public class DWebBrowserEvents2_OnFullScreenEvent
  {
  }

  public class DWebBrowserEvents2_OnMenuBarEvent
  {
  }

  public class DWebBrowserEvents2_OnStatusBarEvent
  {
  }

  public class DWebBrowserEvents2_OnTheaterModeEvent
  {
  }

  public class DWebBrowserEvents2_OnToolBarEvent
  {
  }

  public class DWebBrowserEvents2_OnVisibleEvent
  {
  }

  public class DWebBrowserEvents2_PrintTemplateInstantiationEvent
  {
  }

  public class DWebBrowserEvents2_PrintTemplateTeardownEvent
  {
  }

  public class DWebBrowserEvents2_PrivacyImpactedStateChangeEvent
  {
  }

  public class DWebBrowserEvents2_ProgressChangeEvent
  {
  }

  public class DWebBrowserEvents2_PropertyChangeEvent
  {
  }

  public class DWebBrowserEvents2_SetSecureLockIconEvent
  {
  }

  public class DWebBrowserEvents2_StatusTextChangeEvent
  {
  }

  public class DWebBrowserEvents2_TitleChangeEvent
  {
  }

  public class DWebBrowserEvents2_UpdatePageStatusEvent
  {
  }

  public class DWebBrowserEvents2_WindowClosingEvent
  {
  }

  public class DWebBrowserEvents2_WindowSetHeightEvent
  {
  }

  public class DWebBrowserEvents2_WindowSetLeftEvent
  {
  }

  public class DWebBrowserEvents2_WindowSetResizableEvent
  {
  }

  public class DWebBrowserEvents2_WindowSetTopEvent
  {
  }

  public class DWebBrowserEvents2_WindowSetWidthEvent
  {
  }

}