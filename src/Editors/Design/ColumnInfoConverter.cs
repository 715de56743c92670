/*
 * Lets the designer write ColumnInfo values out as code and rebuild them after property edits.
 * ConvertTo returns an InstanceDescriptor pointing at the six-argument ColumnInfo constructor, and
 * CreateInstance calls that same constructor from a dictionary of edited values, so both paths
 * must list the same properties in the same order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Design;

namespace Xceed.Editors.Design
{
  internal class ColumnInfoConverter : BlankExpandableObjectConverter
  {
    /// <summary>
    /// Returning true makes the property grid call CreateInstance to build a fresh ColumnInfo
    /// whenever a sub-property is edited.
    /// </summary>
    public override bool GetCreateInstanceSupported( ITypeDescriptorContext context )
    {
      return true;
    }

    public override bool CanConvertTo(
      ITypeDescriptorContext context,
      Type destinationType )
    {
      if( destinationType == typeof( InstanceDescriptor ) )
        return true;

      return base.CanConvertTo( context, destinationType );
    }

    public override object ConvertTo(
      ITypeDescriptorContext context,
      CultureInfo culture,
      object value,
      Type destinationType )
    {
      if( destinationType == typeof( InstanceDescriptor ) )
      {
        ColumnInfo columnInfo = ( ColumnInfo )value;
        ConstructorInfo ctorInfo = typeof( ColumnInfo ).GetConstructor(
          new Type[] { 
            typeof( string ),
            typeof( Type ),
            typeof( int ),
            typeof( int ),
            typeof( ColumnSortDirection ),
            typeof( bool )
          } );

        // Argument order must match the constructor lookup above: name, data type, width, sort
        // index, sort direction, visible.
        return new InstanceDescriptor( ctorInfo, new object[] {
          columnInfo.Name,
          columnInfo.DataType,
          columnInfo.Width,
          columnInfo.SortIndex,
          ( ColumnSortDirection )columnInfo.SortDirection,
          columnInfo.Visible } );
      }

      return base.ConvertTo( context, culture, value, destinationType );
    }

    public override Object CreateInstance(
      ITypeDescriptorContext context,
      IDictionary propertyValues )
    {
      // A missing Width, SortIndex, SortDirection or Visible entry makes its unboxing cast throw;
      // a missing Name or DataType passes through as null.
      return new ColumnInfo(
        ( string )propertyValues[ "Name" ],
        ( Type )propertyValues[ "DataType" ],
        ( int )propertyValues[ "Width" ],
        ( int )propertyValues[ "SortIndex" ],
        ( ColumnSortDirection )propertyValues[ "SortDirection" ],
        ( bool )propertyValues[ "Visible" ] );
    }
  }
}
