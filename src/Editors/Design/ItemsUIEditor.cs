/*
 * Opens a modal items dialog for a combo box from the property grid. The target WinComboBox is
 * either the edited instance itself or a ComboBoxEditor's TemplateControl. The dialog is shown
 * through the host's editor service, and on OK its choices are applied inside change notifications
 * for Columns and Items. The combo's Items collection is returned even when the dialog is
 * cancelled.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Editors;

namespace Xceed.Editors.Design
{
  internal class ItemsUIEditor : UITypeEditor
  {
    #region Members

    private IWindowsFormsEditorService m_edSvc;

    #endregion

    #region Constructor

    public ItemsUIEditor()
    {
    }

    #endregion

    public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
    {
      if( context == null || context.Instance == null || provider == null )
        return null;

      WinComboBox comboBox;

      if( context.Instance is WinComboBox )
      {
        comboBox = ( WinComboBox )context.Instance;
      }
      else if( context.Instance is ComboBoxEditor )
      {
        comboBox = ( ( ComboBoxEditor )context.Instance ).TemplateControl;
      }
      else
      {
        // Any other instance type is not edited here, and null is returned.
        return null;
      }

      m_edSvc = ( IWindowsFormsEditorService )provider.GetService( typeof( IWindowsFormsEditorService ) );

      if( m_edSvc != null )
      {
        // The container is passed as a ComponentDesigner, or as null when it is not one.
        ItemsSelector ItemsSelector = new ItemsSelector( context.Container as ComponentDesigner, comboBox );

        m_edSvc.ShowDialog( ItemsSelector ); // shows Dialog box

        if( System.Windows.Forms.DialogResult.OK == ItemsSelector.DialogResult )
        {
          IComponentChangeService m_changeService = (IComponentChangeService)
            provider.GetService( typeof( IComponentChangeService ) );
          MemberDescriptor member = TypeDescriptor.GetProperties( comboBox )["Columns"];

          // Both Changing calls come before GetChoices and both Changed calls come after it, so
          // the host is told about the Columns and Items edits on either side of the actual
          // update.
          m_changeService.OnComponentChanging( comboBox, member );
          MemberDescriptor itemsMember = TypeDescriptor.GetProperties( comboBox )["Items"];
          m_changeService.OnComponentChanging( comboBox, itemsMember );
          ItemsSelector.GetChoices( comboBox );
          m_changeService.OnComponentChanged( comboBox, member, null, null );
          m_changeService.OnComponentChanged( comboBox, itemsMember, null, null );
        }

        ItemsSelector.Dispose();
      }

      // Without an editor service no dialog appears, and the current Items come back unchanged.
      return comboBox.Items;
    }

    public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context )
    {
      if( context != null && context.Instance != null )
      {
        // Any context with an instance gets the modal style, which gives the property an ellipsis
        // button.
        return UITypeEditorEditStyle.Modal;
      }

      return base.GetEditStyle( context );
    }
  }
}
