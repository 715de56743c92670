using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.IO;

using Microsoft.Win32;

using Xceed.Grid.Design;
using Xceed.Grid.Design.AxHost;

#region LARGE COMMENT
/*
         ================ Known IE / System on Windows bug ================

         IE / WebBrowser is not allowing the reuse of the same WebBrowser control 
         after it has been destroyed to display a new page.  The problem 
         is that the WebBrowser cannot be recreated.

         This bug is not part of the Xceed Grid for .NET implmentation, but of
         Windows XP SP2, Windows XP Tablet SP2, Windows XP64, Windows Server 2003
         SP1, Windows 2K

         From Microsoft website : "When you use Microsoft Internet Explorer 
         to access one or more Web pages, you may notice that the Web page stops 
         displaying. If you try to refresh or reload the page, the page does not 
         display. However, other Web pages display successfully.

         This problem may occur because a restriction is placed on the number of 
         Microsoft Windows operating system windows that you can create. You can only 
         create 10,000 Windows operating system windows programmatically."

         The list of affected operating system is not exhaustive, but contains 
         the ones we know will randomly fail in the designer when displaying the Help.

 */
#endregion

namespace Xceed.Grid.Design
{
  /// <summary>
  /// Designer-only panel hosting an embedded browser for the help assistant; its visibility is
  /// persisted per user under the current user's registry hive.
  /// </summary>
  [ToolboxItem( false )]
  internal class GridAssistant : System.Windows.Forms.Control
  {
    public GridAssistant()
    {
      this.RightToLeft = System.Windows.Forms.RightToLeft.No;

      // The install path comes from the local machine hive, while the visibility preference comes
      // from the current user hive.
      RegistryKey gridAssistantKey = null;

      try
      {
        gridAssistantKey = Registry.LocalMachine.OpenSubKey( GridControlDesigner.RegistryGridAssistantPath );

        if( gridAssistantKey != null )
        {
          // The stored path may be wrapped in quotes and may lack a trailing backslash; both are
          // normalized before Main.htm is appended.
          string sPath = gridAssistantKey.GetValue( "Path" ) as string;

          if( sPath != null )
          {
            // removing starting "
            if( sPath.StartsWith( "\"" ) )
              sPath = sPath.Substring( 1 );

            // removing ending "
            if( sPath.EndsWith( "\"" ) )
              sPath = sPath.Substring( 0, sPath.Length - 1 );

            // ensure we end with a \
            if( !sPath.EndsWith( @"\" ) )
              sPath += @"\";

            string sMainHtmPath = sPath + @"Main.htm";

            // If the file is missing, m_assistantUrl stays empty and AddGridAssistant navigates
            // nowhere.
            if( File.Exists( sMainHtmPath ) )
              m_assistantUrl = sMainHtmPath;
          }
        }
      }
      finally
      {
        // Closed in finally so the key handle is released even if reading the value throws.
        if( gridAssistantKey != null )
          gridAssistantKey.Close();
      }

      // Make visible
      try
      {
        // we don't want the OnVisibleChanged to handle this update
        m_visibleInternallyChanged++;
        // Defaults to visible when the user has no saved preference.
        this.Visible = true;
      }
      finally
      {
        m_visibleInternallyChanged--;
      }

      using( RegistryKey key = Registry.CurrentUser.OpenSubKey( GridControlDesigner.RegistryGridAssistantPath ) )
      {
        if( key != null )
        {
          if( key.GetValue( "Visible" ) != null )
          {
            // we don't want the OnVisibleChanged to handle this update
            try
            {
              m_visibleInternallyChanged++;
              // bool.Parse throws on anything other than "True"/"False" (case-insensitive); the
              // stored value is written by OnVisibleChanged using bool.ToString.
              this.Visible = bool.Parse( (string)key.GetValue( "Visible" ) );
            }
            finally
            {
              m_visibleInternallyChanged--;
            }
          }
        }
      }

    }

    #region Splitter property

    public System.Windows.Forms.Splitter Splitter
    {
      get { return m_splitter; }
      set
      {
        m_splitter = value;
        // Each assignment adds another handler and never removes the previous one, so this is
        // expected to be set once.
        m_splitter.SplitterMoved += new SplitterEventHandler( m_splitter_Moved );
        m_splitter.Visible = this.Visible;
      }
    }

    #endregion

    #region UpdateSize method

    /// <summary>
    /// Height follows the editor's leftover space, clamped to [m_minHeight, m_maxHeight], until the
    /// user drags the splitter; width always tracks the editor.
    /// </summary>
    public void UpdateSize()
    {
      // Only ajust the size once it is hosted by a GridControlEditor
      GridControlEditor editor = (GridControlEditor)Parent;

      if( editor == null )
        return;

      if( m_autoSize )
      {
        m_oldRequiredHeight = editor.GetRequiredMinHeight();
        // Example: editor height 600 with 420 required leaves 180, within 100..250, so the height
        // becomes 180; a remainder of 40 gives 100.
        int newHeight = editor.Height - m_oldRequiredHeight;

        if( newHeight > m_maxHeight )
          this.Height = m_maxHeight;
        else if( newHeight < m_minHeight )
          this.Height = m_minHeight;
        else
          this.Height = newHeight;
      }

      System.Drawing.Rectangle editorBounds = editor.ClientRectangle;
      this.Width = editorBounds.Width;
      this.Left = 0;
    }

    #endregion

    /// <summary>
    /// Recreates the browser control rather than reusing it, then re-lays it out.
    /// </summary>
    public void Reload()
    {
      this.RemoveGridAssistant();

      if( this.Visible )
        this.AddGridAssistant();

      this.UpdateSize();
    }

    #region Protected methods

    protected override void Dispose( bool disposing )
    {
      // For design time, just let the Garbage Collector do that work by itself
      base.Dispose( disposing );

    }

    /// <summary>
    /// The splitter is synced on every change, including internal ones; only the registry and
    /// browser updates are skipped.
    /// </summary>
    protected override void OnVisibleChanged( EventArgs e )
    {
      if( m_splitter != null )
      {
        m_splitter.Visible = this.Visible;
      }

      // we don't want to update the registry if we made the change because of user's preferences
      if( m_visibleInternallyChanged > 0 )
        return;

      RegistryKey key = null;

      try
      {
        // The browser is created or destroyed with each show/hide, so a hidden assistant holds no
        // browser instance.
        if( this.Visible )
          this.AddGridAssistant();
        else
          this.RemoveGridAssistant();

        // Save state to registry
        key = Registry.CurrentUser.OpenSubKey( GridControlDesigner.RegistryGridAssistantPath, true );

        if( key == null )
          key = Registry.CurrentUser.CreateSubKey( GridControlDesigner.RegistryGridAssistantPath );

        key.SetValue( "Visible", this.Visible.ToString() );

      }
      finally
      {
        if( key != null )
          key.Close();
      }

      // Not reached on the internal path because of the early return above, so base handlers only
      // see user-driven changes.
      base.OnVisibleChanged( e );
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Creates a fresh browser every time; RemoveGridAssistant disposes the old one first.
    /// </summary>
    private void AddGridAssistant()
    {
      webBrowser = new Xceed.Grid.Design.AxHost.AxWebBrowser();
      webBrowser.NavigateError += new Xceed.Grid.Design.AxHost.DWebBrowserEvents2_NavigateErrorEventHandler( webBrowser_NavigateError );

      this.Controls.Add( webBrowser );
      webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;

      // this is false the first time the GridAssistant is shown for that instance of
      // GridAssitant, the url is empty => let's load the main page.
      if( m_currentUrl == string.Empty )
        m_currentUrl = m_assistantUrl;

      try
      {
        if( m_currentUrl != string.Empty )
        {
          // The optional COM Navigate arguments are passed as one shared placeholder object.
          Object empty = new Object();
          webBrowser.Navigate( m_currentUrl, ref empty, ref empty, ref empty, ref empty );
        }
      }
      catch
      {
        // Let's not make a big deal with it for now
      }
    }

    /// <summary>
    /// Saves the current location before disposal so the next AddGridAssistant can restore it.
    /// </summary>
    private void RemoveGridAssistant()
    {
      if( webBrowser != null )
      {
        // The URL browsed could be different than m_assistantUrl
        m_currentUrl = webBrowser.LocationURL;

        // Unsubscribes before disposal so the disposed browser no longer calls back into this
        // control.
        webBrowser.NavigateError -= new Xceed.Grid.Design.AxHost.DWebBrowserEvents2_NavigateErrorEventHandler( webBrowser_NavigateError );
        this.Controls.Remove( webBrowser );
        webBrowser.Dispose();
        webBrowser = null;
      }
    }

    #endregion

    #region GUI EVENTS

    private void m_splitter_Moved( object sender, SplitterEventArgs e )
    {
      // After any manual splitter move, UpdateSize keeps the user's height and only adjusts the
      // width.
      m_autoSize = false;
    }

    private void webBrowser_NavigateError( object sender, Xceed.Grid.Design.AxHost.DWebBrowserEvents2_NavigateErrorEvent e )
    {
      // We are handling the redirections, since we are not navigating to blank html files
      e.cancel = true;

      try
      {
        string url = (string)e.uRL;

        //Look for a separator. A protocol is a scheme that, together with a : , begins a URL
        int nSeparatorPos = url.IndexOf( "://" );

        if( nSeparatorPos == -1 )
          return;

        // Remove the "protocol://" from the URL.
        string action = url.Substring( nSeparatorPos + 3 );

        // Walks up the parent chain because the editor may be an indirect ancestor.
        Control c = this.Parent;
        GridControlEditor editor = null;

        while( c != null && editor == null )
        {
          editor = c as GridControlEditor;
          c = c.Parent;
        }


        if( editor == null )
          throw new Exception( "Internal error in the grid designer. (4)" );

        switch( url.Substring( 0, nSeparatorPos ).ToLower( System.Globalization.CultureInfo.InvariantCulture ) )
        {
          case "gridhelp":
            // Throws into the catch below if the host provides no IHelpService.
            System.ComponentModel.Design.IHelpService helpService = (System.ComponentModel.Design.IHelpService)editor.DesignerHost.GetService( typeof( System.ComponentModel.Design.IHelpService ) );

            helpService.ShowHelpFromUrl( action );

            break;

          case "gridaction":
            AssistantActionHandler.PerformAction( editor, action );
            break;
        }

      }
      catch( Exception ex )
      {
        // Every failure while resolving a link is reported to the user instead of being propagated
        // into the browser event.
        MessageBox.Show( "An error occured while resolving the link. The message is:" + Environment.NewLine
          + ex.Message, "Xceed Grid Assistant Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
      }
    }

    #endregion

    #region private fields

    private int m_visibleInternallyChanged = 0;
    private int m_oldRequiredHeight = 0;
    private int m_maxHeight = 250;
    private int m_minHeight = 100;
    private bool m_autoSize = true;
    private string m_assistantUrl = string.Empty;
    private string m_currentUrl = string.Empty;

    #endregion

    #region private controls

    private Xceed.Grid.Design.AxHost.AxWebBrowser webBrowser;
    private System.Windows.Forms.Splitter m_splitter;

    #endregion
  }
}
