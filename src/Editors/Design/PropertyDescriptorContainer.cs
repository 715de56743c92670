/*
 * Wraps a PropertyDescriptor so that anything listing objects by ToString shows the property's
 * display name, while the descriptor itself stays available through the public field.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace Xceed.Editors.Design
{
  internal class PropertyDescriptorContainer
  {
    #region Public Fields Declarations

    public PropertyDescriptor Descriptor;

    #endregion

    #region Constructors

    public PropertyDescriptorContainer( PropertyDescriptor desc )
    {
      this.Descriptor = desc;
    }

    #endregion Constructors

    #region Public Methods

    public override string ToString()
    {
      return this.Descriptor.DisplayName;
    }

    #endregion Public Methods
  }
}
