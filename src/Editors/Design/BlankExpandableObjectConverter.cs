using System;
using System.ComponentModel;
using System.Globalization;

namespace Xceed.Editors.Design
{
  /// <summary>
  /// An expandable converter whose value shows as blank text in the property grid, instead of the
  /// type name that the base converter gives; the sub-properties are still listed below it.
  /// </summary>
  internal class BlankExpandableObjectConverter : ExpandableObjectConverter
  {
    public override object ConvertTo(
      ITypeDescriptorContext context,
      CultureInfo culture,
      object value,
      Type destinationType )
    {
      if( destinationType == typeof( string ) )
        return string.Empty;

      return base.ConvertTo( context, culture, value, destinationType );
    }
  }
}
