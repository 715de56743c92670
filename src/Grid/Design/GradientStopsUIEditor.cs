/*
 * Opens a modal GradientStopsSelector dialog to edit the gradient stops of a GradientMap in the
 * designer. On OK the selector updates the map's GradientStopList. That update is wrapped in
 * component-change notifications so the designer sees the GradientStops property change.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Xceed.Grid.Design
{
	internal class GradientStopsUIEditor : UITypeEditor
	{
		private IWindowsFormsEditorService m_edSvc;

		public GradientStopsUIEditor()
		{
		}

		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
		{
			// Null is returned when the context, instance or provider is missing, or when the
			// instance is not a GradientMap.
			if( context == null || context.Instance == null || provider == null )
				return null;

			GradientMap gradientMap = context.Instance as GradientMap;
			if( gradientMap == null )
				return null;

			GradientStopList gradientStopList = gradientMap.GradientStops;

			m_edSvc = (IWindowsFormsEditorService)provider.GetService( typeof( IWindowsFormsEditorService ) );

			if( m_edSvc != null )
			{
				GradientStopsSelector gradientStopListSelector = new GradientStopsSelector( context.Container as ComponentDesigner, gradientStopList );

				m_edSvc.ShowDialog( gradientStopListSelector );

				if( DialogResult.OK == gradientStopListSelector.DialogResult )
				{
					IComponentChangeService IComponentService = (IComponentChangeService)provider.GetService( typeof( IComponentChangeService ) );
					// The changing and changed notifications bracket the update so the designer
					// can record the change to GradientStops.
					MemberDescriptor gradientStopsMemberDescriptor = TypeDescriptor.GetProperties( gradientMap )["GradientStops"];

					IComponentService.OnComponentChanging( gradientMap, gradientStopsMemberDescriptor );

					gradientStopListSelector.UpdateGradientStopList();

					IComponentService.OnComponentChanged( gradientMap, gradientStopsMemberDescriptor, null, null );

				}

				gradientStopListSelector.Dispose();
			}

			// The list fetched at the start is returned in every case, whether the dialog was
			// accepted, cancelled or never shown.
			return gradientStopList;
		}

		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context )
		{
			if( context != null && context.Instance != null )
				return UITypeEditorEditStyle.Modal;

			return base.GetEditStyle( context );
		}
	}
}
