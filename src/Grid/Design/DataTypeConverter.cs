/*
 * Supplies the base TypeListConverter with a fixed list of sixteen types. These are the boolean,
 * character and numeric value types, plus DateTime, Decimal, String, Bitmap and Image.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Xceed.Grid.Design
{
  internal class DataTypeConverter : TypeListConverter
  {
    public DataTypeConverter()
      : base(new Type[]
      {
        typeof( Boolean ),
        typeof( Byte ),
        typeof( Char ),
        typeof( DateTime ),
        typeof( Decimal ),
        typeof( Double ),
        typeof( Int16 ),
        typeof( Int32 ),
        typeof( Int64 ),
        typeof( Single ),
        typeof( String ),
        typeof( UInt16 ),
        typeof( UInt32 ),
        typeof( UInt64 ),
        typeof( Bitmap ),
        typeof( Image )
      } )
    { }
  }
}
