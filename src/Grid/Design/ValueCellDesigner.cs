using System;
using System.ComponentModel;
using System.Collections;

namespace Xceed.Grid.Design
{
  /// <summary>
  /// Designer for ValueCell that lets Value be edited and serialized as a string.
  /// </summary>
  internal class ValueCellDesigner : CellDesigner
  {
    public override void Initialize( IComponent component )
    {
      // Any component other than a ValueCell is rejected after base initialization.
      base.Initialize( component );

      ValueCell valueCell = component as ValueCell;

      if( valueCell == null )
        throw new ArgumentException( "ValueCellDesigner has to be used by a ValueCell instance." );

      //Cell.Value must never be null, but it can if the grid is opened in an older version
      if( valueCell.Value == null )
        valueCell.Value = "";
    }

    /// <summary>
    /// Value is replaced with a browsable, serialized, localizable string property in the
    /// Appearance category.
    /// </summary>
    protected override void PostFilterProperties( System.Collections.IDictionary properties )
    {
      // Try to change the ValueCell.Value browsable attribute value.
      // This will allow to edit the ValueCell.Value value in the Item collection.
      properties[ "Value" ] = TypeDescriptor.CreateProperty(  
        typeof( ValueCell ),                  // Base object type.
        ( PropertyDescriptor )properties[ "Value" ],             // Old property descriptor to copy.
        BrowsableAttribute.Yes,
        DesignerSerializationVisibilityAttribute.Visible,
        CategoryAttribute.Appearance,         // To move the property the the appearance category.
        LocalizableAttribute.Yes,
        ApplyToDesignerAttribute.Yes,
        new DescriptionAttribute( "The content of the cell." ),
        new DefaultValueAttribute( "" ),      // The value is set to an empty string in Initialize when null.
        new AmbientValueAttribute( "" ),
        new TypeConverterAttribute( typeof( StringConverter ) ) );

      // The base call runs after the replacement, so the new descriptor is the one passed on.
      base.PostFilterProperties( properties );
    }
  }
}
