// Stand-in of the embedded web browser host control that shows the grid assistant's pages.
// Leaves out: rendering, scripting, history and every event but NavigateError. A URL that names an
// existing file counts as loaded; any other raises NavigateError, as a browser does for a
// protocol it cannot load.
using System;
using System.IO;
using System.Windows.Forms;

namespace Xceed.Grid.Design.AxHost
{
  public class AxWebBrowser : Control
  {
    private string m_locationURL = string.Empty;

    // The event delegates are declared in the design assembly, which this one cannot reference,
    // so the handlers are kept as plain delegates, added and removed with += and -=.
    public BrowserEvent NavigateError;

    public string LocationURL
    {
      get { return m_locationURL; }
    }

    /// <summary>
    /// Keeps the URL as the location unless a NavigateError handler cancels the navigation.
    /// </summary>
    public virtual void Navigate( string uRL, ref object flags, ref object targetFrameName, ref object postData, ref object headers )
    {
      if( !File.Exists( uRL ) )
      {
        DWebBrowserEvents2_NavigateErrorEvent e = new DWebBrowserEvents2_NavigateErrorEvent( uRL );
        this.NavigateError.Raise( this, e );

        if( e.cancel )
          return;
      }

      m_locationURL = uRL;
    }
  }

  /// <summary>
  /// Handlers of one browser event; each is called with the browser and the event's arguments.
  /// </summary>
  public struct BrowserEvent
  {
    private Delegate m_handlers;

    public static BrowserEvent operator +( BrowserEvent browserEvent, Delegate handler )
    {
      browserEvent.m_handlers = Delegate.Combine( browserEvent.m_handlers, handler );
      return browserEvent;
    }

    public static BrowserEvent operator -( BrowserEvent browserEvent, Delegate handler )
    {
      browserEvent.m_handlers = Delegate.Remove( browserEvent.m_handlers, handler );
      return browserEvent;
    }

    public void Raise( object sender, object e )
    {
      if( m_handlers != null )
        m_handlers.DynamicInvoke( sender, e );
    }
  }

  public class DWebBrowserEvents2_NavigateErrorEvent
  {
    public object uRL;
    public bool cancel;

    public DWebBrowserEvents2_NavigateErrorEvent( object uRL )
    {
      this.uRL = uRL;
    }
  }

  // Arguments of the events that the stand-in never raises; the design assembly's delegates name them.
  public class DWebBrowserEvents2_BeforeNavigate2Event { }
  public class DWebBrowserEvents2_ClientToHostWindowEvent { }
  public class DWebBrowserEvents2_CommandStateChangeEvent { }
  public class DWebBrowserEvents2_DocumentCompleteEvent { }
  public class DWebBrowserEvents2_FileDownloadEvent { }
  public class DWebBrowserEvents2_NavigateComplete2Event { }
  public class DWebBrowserEvents2_NewWindow2Event { }
  public class DWebBrowserEvents2_NewWindow3Event { }
  public class DWebBrowserEvents2_OnFullScreenEvent { }
  public class DWebBrowserEvents2_OnMenuBarEvent { }
  public class DWebBrowserEvents2_OnStatusBarEvent { }
  public class DWebBrowserEvents2_OnTheaterModeEvent { }
  public class DWebBrowserEvents2_OnToolBarEvent { }
  public class DWebBrowserEvents2_OnVisibleEvent { }
  public class DWebBrowserEvents2_PrintTemplateInstantiationEvent { }
  public class DWebBrowserEvents2_PrintTemplateTeardownEvent { }
  public class DWebBrowserEvents2_PrivacyImpactedStateChangeEvent { }
  public class DWebBrowserEvents2_ProgressChangeEvent { }
  public class DWebBrowserEvents2_PropertyChangeEvent { }
  public class DWebBrowserEvents2_SetSecureLockIconEvent { }
  public class DWebBrowserEvents2_StatusTextChangeEvent { }
  public class DWebBrowserEvents2_TitleChangeEvent { }
  public class DWebBrowserEvents2_UpdatePageStatusEvent { }
  public class DWebBrowserEvents2_WindowClosingEvent { }
  public class DWebBrowserEvents2_WindowSetHeightEvent { }
  public class DWebBrowserEvents2_WindowSetLeftEvent { }
  public class DWebBrowserEvents2_WindowSetResizableEvent { }
  public class DWebBrowserEvents2_WindowSetTopEvent { }
  public class DWebBrowserEvents2_WindowSetWidthEvent { }
}
