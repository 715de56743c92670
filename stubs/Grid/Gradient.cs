// Stand-in of the grid runtime library's gradient maps: a list of stops (offset and colour).
// Leaves out: the map's style and painting, serialization and change notification.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

namespace Xceed.Grid
{
  [TypeConverter( typeof( ExpandableObjectConverter ) )]
  public class GradientMap
  {
    private GradientStopList m_gradientStops = new GradientStopList();

    [Editor( "Xceed.Grid.Design.GradientStopsUIEditor, Xceed.Grid.Design", typeof( System.Drawing.Design.UITypeEditor ) )]
    public GradientStopList GradientStops
    {
      get { return m_gradientStops; }
    }
  }

  public class GradientStop
  {
    private double m_offset;
    private Color m_color;

    public GradientStop( double offset, Color color )
    {
      m_offset = offset;
      m_color = color;
    }

    public double Offset
    {
      get { return m_offset; }
    }

    public Color Color
    {
      get { return m_color; }
    }
  }

  public class GradientStopList : CollectionBase
  {
    public GradientStop this[ int index ]
    {
      get { return (GradientStop)this.List[ index ]; }
    }

    public int Add( GradientStop gradientStop )
    {
      return this.List.Add( gradientStop );
    }

    /// <summary>
    /// Returns the offsets and colours of the stops, ordered by offset.
    /// </summary>
    public void GetOffsetColorPairs( out double[] offsets, out Color[] colors )
    {
      offsets = new double[ this.Count ];
      colors = new Color[ this.Count ];

      for( int i = 0 ; i < this.Count ; i++ )
      {
        offsets[ i ] = this[ i ].Offset;
        colors[ i ] = this[ i ].Color;
      }

      Array.Sort( offsets, colors );
    }
  }
}
