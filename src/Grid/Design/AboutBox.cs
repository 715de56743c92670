using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Xceed.Grid.Design
{
  /// <summary>
  /// Shows the title, version and copyright that this assembly's attributes declare.
  /// </summary>
  internal class AboutBox : Form
  {
    public AboutBox()
    {
      Assembly assembly = typeof( AboutBox ).Assembly;

      AssemblyTitleAttribute title = ( AssemblyTitleAttribute )Attribute.GetCustomAttribute( assembly, typeof( AssemblyTitleAttribute ) );
      AssemblyInformationalVersionAttribute version = ( AssemblyInformationalVersionAttribute )Attribute.GetCustomAttribute( assembly, typeof( AssemblyInformationalVersionAttribute ) );
      AssemblyCopyrightAttribute copyright = ( AssemblyCopyrightAttribute )Attribute.GetCustomAttribute( assembly, typeof( AssemblyCopyrightAttribute ) );

      // The assembly name stands in for a missing title, in both the caption and the first label.
      string titleText = ( title != null ) ? title.Title : assembly.GetName().Name;

      this.Text = "About " + titleText;
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.ClientSize = new Size( 360, 130 );

      this.AddLabel( titleText, 12 );
      // Labels sit 24 pixels apart (12, 36, 60); without an informational version, the assembly's
      // version number is shown instead.
      this.AddLabel( "Version " + ( ( version != null ) ? version.InformationalVersion : assembly.GetName().Version.ToString() ), 36 );
      this.AddLabel( ( copyright != null ) ? copyright.Copyright : string.Empty, 60 );

      Button okButton = new Button();
      okButton.Text = "OK";
      okButton.DialogResult = DialogResult.OK;
      // This keeps the button 12 pixels in from the bottom-right corner: with the default 75 by 23
      // button in the 360 by 130 client area, it lands at 273, 95.
      okButton.Location = new Point( this.ClientSize.Width - okButton.Width - 12, this.ClientSize.Height - okButton.Height - 12 );
      this.Controls.Add( okButton );

      // As both accept and cancel button, it closes the dialog on Enter and on Escape.
      this.AcceptButton = okButton;
      this.CancelButton = okButton;
    }

    private void AddLabel( string text, int top )
    {
      Label label = new Label();
      label.Text = text;
      label.AutoSize = true;
      label.Location = new Point( 12, top );
      this.Controls.Add( label );
    }
  }
}
