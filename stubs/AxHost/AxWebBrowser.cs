// Stand-in of the embedded web browser host control that shows the grid assistant's pages.
// Compiled into the design assembly, beside the event delegates that it raises (src/Grid/Design/AxHost).
// Leaves out: rendering, scripting, history and every event but NavigateError. A URL that names an
// existing file counts as loaded; any other raises NavigateError, as a browser does for a
// protocol it cannot load, and a cancelled navigation leaves the location as it was.
using System.IO;
using System.Windows.Forms;

namespace Xceed.Grid.Design.AxHost
{
  internal class AxWebBrowser : Control
  {
    private string m_locationURL = string.Empty;

    public event DWebBrowserEvents2_NavigateErrorEventHandler NavigateError;

    public string LocationURL
    {
      get { return m_locationURL; }
    }

    /// <summary>
    /// Goes to the URL, unless a NavigateError handler cancels it.
    /// </summary>
    public virtual void Navigate( string uRL, ref object flags, ref object targetFrameName, ref object postData, ref object headers )
    {
      DWebBrowserEvents2_NavigateErrorEvent error = new DWebBrowserEvents2_NavigateErrorEvent( uRL );
      if( !File.Exists( uRL ) && this.NavigateError != null )
        this.NavigateError( this, error );
      if( !error.cancel )
        m_locationURL = uRL;
    }
  }

  internal class DWebBrowserEvents2_NavigateErrorEvent
  {
    public object uRL;
    public bool cancel;

    public DWebBrowserEvents2_NavigateErrorEvent( object uRL )
    {
      this.uRL = uRL;
    }
  }

  // Arguments of the events that the stand-in never raises; the design assembly's delegates name them.
  internal class DWebBrowserEvents2_BeforeNavigate2Event { }
  internal class DWebBrowserEvents2_ClientToHostWindowEvent { }
  internal class DWebBrowserEvents2_CommandStateChangeEvent { }
  internal class DWebBrowserEvents2_DocumentCompleteEvent { }
  internal class DWebBrowserEvents2_FileDownloadEvent { }
  internal class DWebBrowserEvents2_NavigateComplete2Event { }
  internal class DWebBrowserEvents2_NewWindow2Event { }
  internal class DWebBrowserEvents2_NewWindow3Event { }
  internal class DWebBrowserEvents2_OnFullScreenEvent { }
  internal class DWebBrowserEvents2_OnMenuBarEvent { }
  internal class DWebBrowserEvents2_OnStatusBarEvent { }
  internal class DWebBrowserEvents2_OnTheaterModeEvent { }
  internal class DWebBrowserEvents2_OnToolBarEvent { }
  internal class DWebBrowserEvents2_OnVisibleEvent { }
  internal class DWebBrowserEvents2_PrintTemplateInstantiationEvent { }
  internal class DWebBrowserEvents2_PrintTemplateTeardownEvent { }
  internal class DWebBrowserEvents2_PrivacyImpactedStateChangeEvent { }
  internal class DWebBrowserEvents2_ProgressChangeEvent { }
  internal class DWebBrowserEvents2_PropertyChangeEvent { }
  internal class DWebBrowserEvents2_SetSecureLockIconEvent { }
  internal class DWebBrowserEvents2_StatusTextChangeEvent { }
  internal class DWebBrowserEvents2_TitleChangeEvent { }
  internal class DWebBrowserEvents2_UpdatePageStatusEvent { }
  internal class DWebBrowserEvents2_WindowClosingEvent { }
  internal class DWebBrowserEvents2_WindowSetHeightEvent { }
  internal class DWebBrowserEvents2_WindowSetLeftEvent { }
  internal class DWebBrowserEvents2_WindowSetResizableEvent { }
  internal class DWebBrowserEvents2_WindowSetTopEvent { }
  internal class DWebBrowserEvents2_WindowSetWidthEvent { }
}
