// Stand-in of the grid runtime library's styles and style sheets. A style keeps colours and a
// font; a style sheet is a named set of them that can be saved as XML, loaded back and applied
// to a grid. The runtime library's many per-element styles are reduced to the grid, its rows and
// its data row styles.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  public class GridElementStyle : Component
  {
    private Color m_backColor = Color.Empty;
    private Color m_foreColor = Color.Empty;
    private Font m_font;
    private bool m_overrideUIStyle;

    [ApplyToDesigner( true )]
    public Color BackColor { get { return m_backColor; } set { m_backColor = value; } }
    [ApplyToDesigner( true )]
    public Color ForeColor { get { return m_foreColor; } set { m_foreColor = value; } }
    [ApplyToDesigner( true )]
    public Font Font { get { return m_font; } set { m_font = value; } }
    public bool OverrideUIStyle { get { return m_overrideUIStyle; } set { m_overrideUIStyle = value; } }

    public virtual object Clone()
    {
      GridElementStyle clone = ( GridElementStyle )Activator.CreateInstance( this.GetType() );
      clone.m_backColor = m_backColor;
      clone.m_foreColor = m_foreColor;
      clone.m_font = m_font;
      clone.m_overrideUIStyle = m_overrideUIStyle;
      return clone;
    }

    /// <summary>
    /// The style's type name.
    /// </summary>
    public override string ToString()
    {
      return this.GetType().FullName;
    }
  }

  [Designer( "Xceed.Grid.Design.VisualGridElementStyleDesigner, Xceed.Grid.Design" )]
  public class VisualGridElementStyle : GridElementStyle
  {
  }

  /// <summary>
  /// Colours and fonts for a grid, serializable as XML.
  /// </summary>
  public class StyleSheet
  {
    public string Name = string.Empty;
    public int BackColor;
    public int ForeColor;
    public int HeaderBackColor;
    public int HeaderForeColor;
    public int GroupBackColor;
    public string FontName = "Microsoft Sans Serif";
    public float FontSize = 8.25f;
    public List<int> DataRowBackColors = new List<int>();

    public StyleSheet()
    {
    }

    private StyleSheet( string name, Color back, Color fore, Color headerBack, Color headerFore, Color groupBack, params Color[] dataRowBackColors )
    {
      this.Name = name;
      this.BackColor = back.ToArgb();
      this.ForeColor = fore.ToArgb();
      this.HeaderBackColor = headerBack.ToArgb();
      this.HeaderForeColor = headerFore.ToArgb();
      this.GroupBackColor = groupBack.ToArgb();
      foreach( Color color in dataRowBackColors )
        this.DataRowBackColors.Add( color.ToArgb() );
    }

    public static StyleSheet Default
    {
      get { return new StyleSheet( "Default", SystemColors.Window, SystemColors.WindowText, SystemColors.Control, SystemColors.ControlText, SystemColors.Control ); }
    }

    public static StyleSheet Ocean
    {
      get { return new StyleSheet( "Ocean", Color.AliceBlue, Color.Navy, Color.SteelBlue, Color.White, Color.LightSteelBlue, Color.AliceBlue, Color.LightCyan ); }
    }

    public static StyleSheet Forest
    {
      get { return new StyleSheet( "Forest", Color.Honeydew, Color.DarkGreen, Color.ForestGreen, Color.White, Color.DarkSeaGreen, Color.Honeydew, Color.PaleGreen ); }
    }

    public static StyleSheet Autumn
    {
      get { return new StyleSheet( "Autumn", Color.OldLace, Color.SaddleBrown, Color.Peru, Color.White, Color.BurlyWood, Color.OldLace, Color.Wheat ); }
    }

    /// <summary>
    /// Reads a sheet saved as XML; a file that is not a sheet throws InvalidOperationException.
    /// </summary>
    public static StyleSheet Load( string fileName )
    {
      using( Stream stream = File.OpenRead( fileName ) )
        return ( StyleSheet )new XmlSerializer( typeof( StyleSheet ) ).Deserialize( stream );
    }

    internal void ApplyTo( GridControl gridControl )
    {
      gridControl.BackColor = Color.FromArgb( this.BackColor );
      gridControl.ForeColor = Color.FromArgb( this.ForeColor );
      gridControl.Font = new Font( this.FontName, this.FontSize );
    }

    internal void ApplyTo( DetailGrid grid )
    {
      grid.BackColor = Color.FromArgb( this.BackColor );
      grid.ForeColor = Color.FromArgb( this.ForeColor );
      this.ApplyTo( grid.HeaderRows, this.HeaderBackColor, this.HeaderForeColor );
      this.ApplyTo( grid.FooterRows, this.HeaderBackColor, this.HeaderForeColor );
      foreach( Group group in grid.GroupTemplates )
      {
        group.BackColor = Color.FromArgb( this.GroupBackColor );
        this.ApplyTo( group.HeaderRows, this.GroupBackColor, this.ForeColor );
        this.ApplyTo( group.FooterRows, this.GroupBackColor, this.ForeColor );
      }

      grid.DataRowTemplateStyles.Clear();
      foreach( int color in this.DataRowBackColors )
      {
        VisualGridElementStyle style = new VisualGridElementStyle();
        style.BackColor = Color.FromArgb( color );
        grid.DataRowTemplateStyles.Add( style );
      }
    }

    private void ApplyTo( RowList rows, int backColor, int foreColor )
    {
      foreach( Row row in rows )
      {
        row.BackColor = Color.FromArgb( backColor );
        row.ForeColor = Color.FromArgb( foreColor );
      }
    }
  }
}
