/*
 * Edits an ErrorBehaviors property through a drop-down that holds an ErrorBehaviorsSelector,
 * offered only when a context with an instance exists.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.ComponentModel;
using System.Design;

namespace Xceed.Grid.Design
{
	internal class ErrorBehaviorsUIEditor : UITypeEditor
	{
		private IWindowsFormsEditorService m_edSvc;

		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
		{
			// Without a context, an instance, a provider or an editor service, the incoming value
			// is returned unchanged.
			if( context != null && context.Instance != null && provider != null )
			{
				m_edSvc = (IWindowsFormsEditorService)provider.GetService( typeof( IWindowsFormsEditorService ) );

				if( m_edSvc != null )
				{
					ErrorBehaviorsSelector selector = new ErrorBehaviorsSelector();
					selector.ErrorBehaviors = (ErrorBehaviors)value;

					// DropDownControl returns once the drop-down closes, so the selector's flags
					// can be read back right after.
					m_edSvc.DropDownControl( selector );

					value = selector.ErrorBehaviors;
					selector.Dispose();
				}
			}

			return value;
		}

		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context )
		{
			if( context != null && context.Instance != null )
				return UITypeEditorEditStyle.DropDown;

			return base.GetEditStyle( context );
		}
	}
}
