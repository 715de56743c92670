/*
 * Keeps the designer's editor copies of grid components in step with the persisted components that
 * the design-time change service reports on. It also supplies a mouse hook and a GroupBy type
 * converter. The change handlers first drop any component that belongs neither to this grid nor to
 * its detail grids. They then branch on the component type and the changed member, and either copy
 * the value to the template and built editors, do a partial update, rebuild, or reload. When a
 * row's or column's minimum or maximum bound changes, the paired bound and the size are announced
 * as changing beforehand and as changed afterwards. Their old values wait in per-property queues
 * in m_changesQueues between the two halves.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xceed.Utils.Win32;
using Xceed.Utils.Windows;

namespace Xceed.Grid.Design
{
	internal partial class GridControlEditor : Xceed.UI.ThemedControl
	{
		/// <summary>
		/// Raises the changed half for propertyName. The old value is the oldest one queued by
		/// InvokeComponentChanging, and the new value is the property's current value. If there is
		/// no queue, or the queue is empty, nothing is raised. For example, when a row's MinHeight
		/// changes, the changing half queues the old MaxHeight, say 40. This call then dequeues 40
		/// and reports it against the current MaxHeight.
		/// </summary>
		private void InvokeComponentChanged( object component, String propertyName )
		{
			// The flag makes a nested call do nothing while a notification is being raised. A
			// changed event that leads back here therefore cannot start a second round of paired
			// notifications.
			if( !m_inInvokeComponentChanged )
			{
				m_inInvokeComponentChanged = true;

				try
				{
					if( m_changesQueues[propertyName] != null )
					{
						Queue queue = ( Queue )m_changesQueues[propertyName];

						if( queue.Count > 0 )
						{
							PropertyDescriptor prop = TypeDescriptor.GetProperties( component )[ propertyName ];
							ComponentChangeService.OnComponentChanged( component, prop, queue.Dequeue(), prop.GetValue( component ) );
						}
					}
				}
				finally
				{
					// Reset in finally so that an exception from the change service does not leave
					// every later call blocked.
					m_inInvokeComponentChanged = false;
				}
			}
		}

		/// <summary>
		/// Captures the current value of propertyName before raising the changing notification. The
		/// matching InvokeComponentChanged can later report that value as the old value. Values are
		/// queued first in, first out, so repeated changing calls pair with changed calls in the
		/// same order.
		/// </summary>
		private void InvokeComponentChanging( object component, String propertyName )
		{
			if( !m_inInvokeComponentChanging )
			{
				m_inInvokeComponentChanging = true;

				try
				{
					PropertyDescriptor prop = TypeDescriptor.GetProperties( component )[ propertyName ];

					// Each property name gets its own queue the first time it is announced.
					if( m_changesQueues[propertyName] == null )
						m_changesQueues.Add( propertyName, new Queue() );

					Queue queue = ( Queue )m_changesQueues[propertyName];

					if( queue != null )
					{
						queue.Enqueue( prop.GetValue( component ) );
						ComponentChangeService.OnComponentChanging( component, prop );
					}
				}
				finally
				{
					// Reset in finally, as in InvokeComponentChanged, so that a failed
					// notification does not block later ones.
					m_inInvokeComponentChanging = false;
				}
			}
		}


		/// <summary>
		/// Before a row's height bound or a column's width bound changes, announces the opposite
		/// bound and the size as changing too, so their old values are queued. The changed half is
		/// raised from the finally block of ComponentChangedWithApplyToDesignerTrue.
		/// </summary>
		private void m_changeService_ComponentChanging( object sender, ComponentChangingEventArgs e )
		{
			if( !IsChildComponent( e.Component ) && !IsChildDetailComponent( e.Component ) )
				return;

			if( e.Member != null )
			{
				if( e.Component is Row )
				{
					if( e.Member.Name == "MinHeight" )
					{
						InvokeComponentChanging( e.Component, "MaxHeight" );
						// A row's Height is announced only when AutoHeightMode is None. Under
						// automatic height the rebuild path handles the row instead.
						if( ( ( Row )e.Component ).AutoHeightMode == AutoHeightMode.None )
							InvokeComponentChanging( e.Component, "Height" );

					}
					if( e.Member.Name == "MaxHeight" )
					{
						InvokeComponentChanging( e.Component, "MinHeight" );
						if( ( ( Row )e.Component ).AutoHeightMode == AutoHeightMode.None )
						{
							InvokeComponentChanging( e.Component, "Height" );
							return;
						}
					}
				}
				else if( e.Component is Column )
				{
					// Columns always pair the opposite width bound with Width, whatever their
					// sizing mode.
					if( e.Member.Name == "MinWidth" )
					{
						InvokeComponentChanging( e.Component, "MaxWidth" );
						InvokeComponentChanging( e.Component, "Width" );
						return;
					}
					if( e.Member.Name == "MaxWidth" )
					{
						InvokeComponentChanging( e.Component, "MinWidth" );
						InvokeComponentChanging( e.Component, "Width" );
						return;

					}
				}
			}
		}

		/// <summary>
		/// Routes a change of a persisted component to the matching update of the designer's editor
		/// grid. m_inComponentChanged is true for the whole dispatch and is cleared in finally even
		/// if a branch throws. Branch order matters. Any component that has a template editor and a
		/// named member takes the first branch, before the GridControl and DetailGrid checks. A
		/// change with no member on a component outside these cases falls through to a full
		/// LoadIDEGrid.
		/// </summary>
		private void m_changeService_ComponentChanged( object sender, ComponentChangedEventArgs e )
		{
			if( !IsChildComponent( e.Component ) && !IsChildDetailComponent( e.Component ) )
			{
				return;
			}

			m_inComponentChanged = true;

			try
			{
				Object builtEditor = GetBuiltEditorOf( e.Component as IComponent );
				Object templateEditor = GetTemplateEditorOf( e.Component as IComponent );

				Object persistedObject = e.Component;

				// Only properties marked ApplyToDesignerAttribute.Yes are looked up. So
				// persistedProp is null for members that are not mirrored into the editor, and
				// that selects the ApplyToDesignerFalse path below.
				PropertyDescriptorCollection persistedProperties = TypeDescriptor.GetProperties( persistedObject, new Attribute[] { ApplyToDesignerAttribute.Yes } );
				PropertyDescriptor persistedProp = null;

				if( e.Member != null )
					persistedProp = persistedProperties[ e.Member.Name ];

				if( templateEditor != null && e.Member != null )
				{
					if( persistedProp == null )
					{
						ComponentChangedWithApplyToDesignerFalse( templateEditor, builtEditor, e );
						return ;
					}

					ComponentChangedWithApplyToDesignerTrue( templateEditor, builtEditor, persistedProp, e );
				}
				else if( e.Component is GridControl && e.Member != null )
				{
					GridControlChanged( persistedProp, e );
				}
				else if( e.Component is DetailGrid && e.Member != null )
				{
					DetailGridChanged( persistedProp, e.Component as DetailGrid, templateEditor as DetailGrid, e );
				}
				else if( e.Component is GroupMargin )
				{
					if( persistedProp != null )
					{
						UpdateEditorGroupMargin( e.Component as GroupMargin, persistedProp );
						this.IDEGridControl.Invalidate( true );
					}
				}
				else if( e.Component is Row && ( ( ( Row )e.Component ).Location == RowLocation.FixedTop || ( ( Row )e.Component ).Location == RowLocation.FixedBottom ) )
				{
					if( persistedProp != null )
					{
						UpdateEditorRow( e.Component as Row, persistedProp );
						this.IDEGridControl.Invalidate( true );
					}
				}
				else
				{
					LoadIDEGrid();
				}
			}
			finally
			{
				m_inComponentChanged = false;
			}
		}

		/// <summary>
		/// Handles members that are not copied to the editor and instead need structural work. For
		/// columns, nothing happens unless the value really changed. A FieldName change deselects
		/// everything and repoints every group template that grouped on the old name. Renaming
		/// "Price" to "UnitPrice" rewrites each GroupBy equal to "Price". A DataType change
		/// destroys the column's editor and viewer managers and resets them. Both cases then reload
		/// the designer.
		/// </summary>
		private void ComponentChangedWithApplyToDesignerFalse( Object templateEditor, Object builtEditor, ComponentChangedEventArgs e )
		{
			if( e.Component is Column )
			{
				if( !object.Equals( e.NewValue, e.OldValue ) )
				{
					Column cln = e.Component as Column;
					bool needReload = false;

					if( e.Member.Name == "FieldName" )
					{
						needReload = true;
						UnSelectAllComponents();

						foreach( Group group in ( ( GridElement )cln ).ParentGrid.GroupTemplates )
						{
							if( group.GroupBy == ( string )e.OldValue )
							{
								group.GroupBy = ( string )e.NewValue;
							}
						}
					}
					else if( e.Member.Name == "DataType" )
					{
						needReload = true;

						if( cln.CellEditorManager != null )
							this.DesignerHost.DestroyComponent( cln.CellEditorManager );

						if( cln.CellViewerManager != null )
							this.DesignerHost.DestroyComponent( cln.CellViewerManager );

						cln.ResetCellEditorManager();
						cln.ResetCellViewerManager();
					}
					else if( ( e.Member.Name == "CellEditorManager" ) || ( e.Member.Name == "CellViewerManager" ) )
					{
						if( e.OldValue != e.NewValue )
						{
							if( e.OldValue != null )
							{
								// The replaced manager component is destroyed in the designer host
								// so it is no longer part of the designed form.
								this.DesignerHost.DestroyComponent( e.OldValue as IComponent );
							}

							// The new manager joins the container only if the property would be
							// serialized. A default manager is left out.
							if( ( e.NewValue != null ) && ( ( ( PropertyDescriptor )e.Member ).ShouldSerializeValue( e.Component ) == true ) )
							{
								this.DesignerHost.Container.Add( e.NewValue as IComponent );
							}
						}
					}
					
					// The reload comes last, after group templates and managers have been updated.
					if( needReload )
						this.DesignerLoader.Reload();
				}
			}
			else if( e.Component is DetailGrid && e.Member != null )
			{
				this.DetailGridChangedWithApplyToDesignerFalse( e.Component as DetailGrid, templateEditor as DetailGrid, e );
			}
			else if( e.Component is ColumnManagerCell )
			{
				if( e.Member.Name == "Value" )
				{
					ColumnManagerCellValueChanged( e.Component as ColumnManagerCell, templateEditor as ColumnManagerCell, builtEditor as ColumnManagerCell, e );
				}
			}
		}

		/// <summary>
		/// Mirrors a change of an ApplyToDesigner member into the template editor and, in most
		/// cases, the built editor. If the property should be serialized, the new value is set.
		/// Otherwise the property has returned to its default, so it is reset.
		/// m_suppressComponentModification stays true while values are copied. Any exception from
		/// this part is caught and discarded, so the finally block and the rebuild checks after it
		/// still run.
		/// </summary>
		private void ComponentChangedWithApplyToDesignerTrue( Object templateEditor, Object builtEditor, PropertyDescriptor prop, ComponentChangedEventArgs e )
		{
			try
			{
				m_suppressComponentModification = true;

				if( prop.ShouldSerializeValue( e.Component ) )
				{
					prop.SetValue( templateEditor, e.NewValue );

					// Style templates and GroupBy are not pushed to the built editor. Styles are
					// shown by invalidating the grid below, and a GroupBy change triggers
					// Build(true).
					if( builtEditor != null && (!( templateEditor is GridElementStyle )) && (e.Member.Name != "GroupBy"))
                    {
                        prop.SetValue(builtEditor, e.NewValue);
					}
				}
				else
				{
					prop.ResetValue( templateEditor );

                    if (builtEditor != null && e.Member.Name != "GroupBy")
                    {
                        prop.ResetValue(builtEditor);
                    }
				}

				if( e.Component is DetailGrid )
				{
					if( e.Member.Name == "Title" )
					{
						if( builtEditor != null )
							this.Build( true );
					}
				}
				else
				{
					if( e.Component is Column )
					{
						// When a column stops allowing grouping, grouping is refreshed once, and
						// only if some group template groups by this column's FieldName.
						if( e.Member.Name == "CanBeGrouped" )
						{
							if( ( bool )e.NewValue == false )
							{
								Column cln = e.Component as Column;

								foreach( Group grp in ( ( GridElement )cln ).ParentGrid.GroupTemplates )
								{
									if( grp.GroupBy == cln.FieldName )
									{
										UpdateGrouping( true );
										break;
									}
								}
							}
						}
					}
				}
			}
			catch( System.Exception )
			{
			}
			finally
			{
				// Raises the changed half for the bounds announced as changing in
				// m_changeService_ComponentChanging, keeping the queued old values paired even
				// when a setter above throws.
				if( e.Component is Row )
				{
					// Every bound announced in m_changeService_ComponentChanging is completed
					// here. Row Height is included even when it was not announced, in which case
					// its queue holds nothing and no event is raised.
					if( e.Member.Name == "MinHeight" )
					{
						InvokeComponentChanged( e.Component, "MaxHeight" );
						InvokeComponentChanged( e.Component, "Height" );
					}
					if( e.Member.Name == "MaxHeight" )
					{
						InvokeComponentChanged( e.Component, "MinHeight" );
						InvokeComponentChanged( e.Component, "Height" );
					}
				}
				else if( e.Component is Column )
				{
					if( e.Member.Name == "MinWidth" )
					{
						InvokeComponentChanged( e.Component, "MaxWidth" );
						InvokeComponentChanged( e.Component, "Width" );
					}
					if( e.Member.Name == "MaxWidth" )
					{
						InvokeComponentChanged( e.Component, "MinWidth" );
						InvokeComponentChanged( e.Component, "Width" );
					}
				}
				m_suppressComponentModification = false;
			}

			// A full rebuild is needed when a group's GroupBy changes, when a data row or cell
			// changes while data-row template styles exist, or when a row bound changes under
			// automatic height. Any other style change only repaints.
			if( ( e.Component is Group && e.Member.Name == "GroupBy" ) ||
				( ( ( e.Component is DataRow ) || ( e.Component is DataCell ) ) && ( this.PersistedGridControl.DataRowTemplateStyles.Count > 0 ) ) ||
				( e.Component is Row && ( e.Member.Name == "MaxHeight" || e.Member.Name == "MinHeight" ) && ( ( Row )e.Component ).AutoHeightMode != AutoHeightMode.None )
				)
			{
				this.Build( true );
			}
			else
			{
				if( templateEditor is GridElementStyle )
				{
					this.IDEGridControl.Invalidate();
				}
			}
			// The assistant's size is recomputed after every mirrored change, whichever branch
			// ran.
			m_gridAssistant.UpdateSize();
		}

		/// <summary>
		/// Runs before a persisted component is removed. It hands the component and its template
		/// editor to the matching PreDestroy step, then drops the template editor from
		/// m_templateEditorDictionary. Cell and DetailGrid entries are not removed here. Row is
		/// tested before the more general types, so each component reaches exactly one PreDestroy
		/// step.
		/// </summary>
		private void m_changeService_ComponentRemoving( object sender, ComponentEventArgs e )
		{
			if( !IsChildComponent( e.Component ) && !IsChildDetailComponent( e.Component ) )
				return;

			if( e.Component is GridElement || e.Component is VisualGridElementStyle )
			{
				Object templateEditorComponent = GetTemplateEditorOf( e.Component as IComponent );

				if( e.Component is Row )
				{
					Row persistedRow = ( Row )( Object )e.Component;
					PreDestroyRow( persistedRow, templateEditorComponent as Row );
				}
				else if( e.Component is Column )
				{
					Column persistedCln = ( Column )( Object )e.Component;
					PreDestroyColumn( persistedCln, templateEditorComponent as Column );
				}
				else if( e.Component is Group )
				{
					Group persistedGrp = ( Group )( Object )e.Component;
					// A group's template editor is a GroupEditor, not a Group, so it is cast to
					// that type.
					PreDestroyGroup( persistedGrp, templateEditorComponent as GroupEditor );
				}
				else if( e.Component is Cell )
				{
					Cell persistedCell = ( Cell )( Object )e.Component;
					PreDestroyCell( persistedCell );
				}
				else if( e.Component is VisualGridElementStyle )
				{
					VisualGridElementStyle persistedStyle = ( VisualGridElementStyle )( Object )e.Component;
					PreDestroyDataRowStyle( persistedStyle, templateEditorComponent as VisualGridElementStyle );
				}
				else if( e.Component is DetailGrid )
				{
					DetailGrid persistedDetailGrid = ( DetailGrid )( Object )e.Component;
					PreDestroyDetailGrid( persistedDetailGrid, templateEditorComponent as DetailGridEditor );
				}

				if( templateEditorComponent != null )
				{
					if( !( e.Component is Cell ) && !( e.Component is DetailGrid ) )
						m_templateEditorDictionary.Remove( templateEditorComponent );
				}
			}
		}

		/// <summary>
		/// If the cell's Value should be serialized, the new value goes to both editor copies of
		/// the cell. Otherwise the value is back at its default, and the parent column's Title is
		/// reset instead.
		/// </summary>
		private void ColumnManagerCellValueChanged( ColumnManagerCell persistedCell, ColumnManagerCell templateCell, ColumnManagerCell builtCell, ComponentChangedEventArgs e )
		{
			if( TypeDescriptor.GetProperties( persistedCell )["Value"].ShouldSerializeValue( persistedCell ) == true )
			{
				templateCell.Value = e.NewValue;
				builtCell.Value = e.NewValue;
			}
			else
			{
				if( persistedCell.ParentColumn != null )
				{
					PropertyDescriptor prop = TypeDescriptor.GetProperties( persistedCell.ParentColumn )[ "Title" ];
					if( prop != null )
						prop.ResetValue( persistedCell.ParentColumn );
				}
			}
		}

		/// <summary>
		/// Applies a grid-level change to the IDE grid. Title is copied and repainted. DataSource
		/// or DataMember regenerates column and data-row components and rebuilds. DataRowTemplate
		/// is ignored while a row deletion is under way or while m_addingFromVerb is non-zero. Any
		/// other mirrored property is copied under suppression, with failures discarded, and then
		/// size and layout are recomputed.
		/// </summary>
		private void GridControlChanged( PropertyDescriptor prop, ComponentChangedEventArgs e )
		{
			if( e.Member.Name == "Title" )
			{
				prop.SetValue( this.IDEGridControl, e.NewValue );
				this.IDEGridControl.Invalidate();
			}
			else if( e.Member.Name == "DataSource" || e.Member.Name == "DataMember" )
			{
				UpdateColumnComponents( true );
				UpdateDataRowComponent( false );
				this.Build( true );
			}
			else if( e.Member.Name == "DataRowTemplate" )
			{
				if( !m_inRowDeletion && ( m_addingFromVerb == 0 ) )
				{
					UpdateDataRowComponent( false );
					// The IDE data row template is resubscribed to row events after its component
					// has been updated.
					SubscribeToRowEvents( this.IDEGridControl.DataRowTemplate, true );
					this.Build( true );
				}
			}
			else
			{
				if( prop != null )
				{
					try
					{
						m_suppressComponentModification = true;
						prop.SetValue( this.IDEGridControl, e.NewValue );
					}
					catch( System.Exception )
					{
					}
					finally
					{
						m_suppressComponentModification = false;
					}
					m_gridAssistant.UpdateSize();
					ResizeInGridControl();
				}
			}
		}

		/// <summary>
		/// Copies a mirrored detail-grid property into the IDE detail template and then recomputes
		/// size and layout. Setter failures are discarded. Nothing happens when the member is not
		/// an ApplyToDesigner property.
		/// </summary>
		private void DetailGridChanged( PropertyDescriptor prop, DetailGrid persistedDetailGridTemplate, DetailGrid ideDetailGridTemplate, ComponentChangedEventArgs e )
		{
			if( prop != null )
			{
				try
				{
					m_suppressComponentModification = true;
					prop.SetValue( ideDetailGridTemplate, e.NewValue );
				}
				catch( System.Exception )
				{
				}
				finally
				{
					m_suppressComponentModification = false;
				}
				m_gridAssistant.UpdateSize();
				ResizeInGridControl();
			}
		}

		/// <summary>
		/// Counterpart of the DataSource, DataMember and DataRowTemplate branches of
		/// GridControlChanged, for a detail grid, using the detail-specific overloads. The same
		/// deletion and verb guards apply.
		/// </summary>
		private void DetailGridChangedWithApplyToDesignerFalse( DetailGrid persistedDetailGridTemplate, DetailGrid ideDetailGridTemplate, ComponentChangedEventArgs e )
		{
			if( e.Member.Name == "DataSource" || e.Member.Name == "DataMember" )
			{
				UpdateColumnComponents( persistedDetailGridTemplate, ideDetailGridTemplate, true );
				UpdateDataRowComponent( persistedDetailGridTemplate, ideDetailGridTemplate, false );

				this.Build( true );
			}
			else if( e.Member.Name == "DataRowTemplate" )
			{
				if( !m_inRowDeletion && ( m_addingFromVerb == 0 ) )
				{
					UpdateDataRowComponent( persistedDetailGridTemplate, ideDetailGridTemplate, false );
					SubscribeToRowEvents( ideDetailGridTemplate.DataRowTemplate, true );
					this.Build( true );
				}
			}
		}

		/// <summary>
		/// Cleans up after a component has been removed. DataRow is tested before GridElement, so
		/// data rows get PostDestroyDataRow, while groups and other grid elements only have the
		/// assistant's size recomputed.
		/// </summary>
		private void m_changeService_ComponentRemoved( object sender, ComponentEventArgs e )
		{
			if( !( this.IsChildComponent( e.Component ) || this.IsChildDetailComponent( e.Component ) ) )
				return;

				if( e.Component is DataRow )
				{
					PostDestroyDataRow( ( DataRow )( Object )e.Component );
				}
				else if( e.Component is Group )
				{
					m_gridAssistant.UpdateSize();
				}
				else if( e.Component is GridElement )
				{
					m_gridAssistant.UpdateSize();
				}
				else if( e.Component is GridControl )
				{
					PostDestroyGrid();
				}
				else if( e.Component is VisualGridElementStyle )
				{
					PostDestroyDataRowStyle( e.Component as VisualGridElementStyle );
				}
		}

		/// <summary>
		/// Paints the floating image shown while dragging. For a row, the drawing is offset one
		/// pixel inside a graphics container that is restored afterwards. It either calls the row's
		/// non-public OnPaintBackground and OnPaint through reflection with these paint args, or
		/// draws the cached m_dragBitmap. A one-pixel border in the darkened row color, keeping its
		/// alpha, goes on top. Any other drag source fills the area with the highlight color.
		/// </summary>
		private void m_floatingRow_Paint(object sender, PaintEventArgs e)
		{
			if( m_dragSource is Row )
			{
				GraphicsContainer origState = e.Graphics.BeginContainer();
				MethodInfo onPaintBackground, onPaint;

				try
				{
					e.Graphics.TranslateTransform( 1.0f, 1.0f );

					if( m_dragBitmap == null )
					{
						onPaintBackground = m_dragSource.GetType().GetMethod( "OnPaintBackground", BindingFlags.NonPublic | BindingFlags.Instance );

						onPaintBackground.Invoke( m_dragSource, new Object[] { e } );

						onPaint = m_dragSource.GetType().GetMethod( "OnPaint", BindingFlags.NonPublic | BindingFlags.Instance );

						onPaint.Invoke( m_dragSource, new Object[] { e } );
					}
					else
						e.Graphics.DrawImageUnscaled( m_dragBitmap, 0, 0 );
				}
				finally
				{
					e.Graphics.EndContainer( origState );
				}

				using( Brush borderBrush = new SolidBrush( Color.FromArgb( m_dragSource.BackColor.A, ControlPaint.Dark( m_dragSource.BackColor ) ) ) )
				using( Pen borderPen = new Pen( borderBrush, 1 ) )
				{
					Rectangle rect = m_floatingRow.ClientRectangle;

					// DrawRectangle covers width plus one and height plus one pixels. Shrinking by
					// one keeps the right and bottom edges inside the client area.
					rect.Width -= 1;
					rect.Height -= 1;

					e.Graphics.DrawRectangle( borderPen, rect );
				}
			}
			else
				e.Graphics.FillRectangle( SystemBrushes.Highlight, ( ( Control )sender ).ClientRectangle );
		}

		private void m_designerHost_LoadComplete(object sender, EventArgs e)
		{
			// Once the designer host has finished loading, the IDE grid is rebuilt from the loaded
			// components.
			this.LoadIDEGrid();
		}

		/// <summary>
		/// Mouse hook that forwards each WM_MOUSEMOVE to the control under the pointer inside any
		/// registered GridControlEditor. It calls that control's OnMouseMove directly through
		/// reflection.
		/// </summary>
		class EditorMouseHook : SingletonWin32Hook
		{
			[DllImport( "user32.dll", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto )]
			private static extern IntPtr WindowFromPoint( Int32 x, Int32 y );

			private struct POINT
			{
				public Int32 x;
				public Int32 y;
			}

			/// <summary>
			/// Read from lparam with Marshal.PtrToStructure, so field order and sizes must match
			/// the native layout. Only pt and hwnd are used.
			/// </summary>
			private struct MOUSEHOOKSTRUCT
			{
				public POINT pt;
				public IntPtr hwnd;
				public UInt32 wHitTestCode;
				public UInt64 dwExtraInfo;  // Vista x64 MS BUG ALERT! https://connect.microsoft.com/VisualStudio/feedback/details/294070/mousehookstruct-in-winuser-h-has-wrong-offsets
			}

			const int WM_MOUSEMOVE = 0x0200;
			const int WM_LBUTTONDOWN = 0x0201;
			const int WM_RBUTTONDOWN = 0x0204;
			const int WM_MBUTTONDOWN = 0x0207;
			const int WM_NCMOUSEMOVE = 0x00a0;
			const int WM_NCLBUTTONDOWN = 0x00a1;
			const int WM_NCRBUTTONDOWN = 0x00a4;
			const int WM_NCMBUTTONDOWN = 0x00a7;

			public EditorMouseHook()
				: base( SingletonWin32Hook.HookType.Mouse )
			{
			}

			/// <summary>
			/// wparam carries the message identifier, and only mouse moves are handled. Returning
			/// true stops the move from going further, and returning false lets it pass. A move is
			/// consumed only when the grid designer claims the screen point, the target is not
			/// capturing, and OnMouseMove left the cursor other than Default. For example, if
			/// OnMouseMove sets a resize cursor over an editor cell, that cursor stays and the move
			/// is swallowed.
			/// </summary>
			protected override bool Hook( int code, IntPtr wparam, IntPtr lparam )
			{
				if( ( int )wparam == WM_MOUSEMOVE )
				{
					MOUSEHOOKSTRUCT mouseHookStruct = ( MOUSEHOOKSTRUCT )Marshal.PtrToStructure( lparam, typeof( MOUSEHOOKSTRUCT ) );

					Control targetControl = GetControlFromMouseHookStruct( mouseHookStruct );

					if( targetControl != null )
					{
						Point pt = new Point( mouseHookStruct.pt.x, mouseHookStruct.pt.y );
						Point targetControlPoint = targetControl.PointToClient( pt );

						// Direct call of the OnMouseMove method of the target control.
						MethodInfo onMouseMove = targetControl.GetType().GetMethod( "OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic );

						if( onMouseMove != null )
						{
							// Defaults to true when no owning editor is found, so the cursor
							// handling still applies.
							bool isIdeGridControlEditor = true;
							GridControlEditor gridEditor = GetGridEditor( targetControl );
							if( gridEditor != null )
								isIdeGridControlEditor = gridEditor.m_gridDesigner.InternalGetHitTest( pt );

							bool targetControlIsCapturing = targetControl.Capture;

							// Keep cursor before the OnMouseMove call
							Cursor initialCursor = Cursor.Current;

							if( isIdeGridControlEditor && (!targetControlIsCapturing) )
							{
								Cursor.Current = Cursors.Default;
							}

							// Trigger the target control OnMouseMove method.
							onMouseMove.Invoke( targetControl,
								new Object[] { new MouseEventArgs( System.Windows.Forms.Control.MouseButtons, 0, targetControlPoint.X, targetControlPoint.Y, 0 ) } );

							if( isIdeGridControlEditor && ( targetControlIsCapturing == false )  && Cursor.Current != Cursors.Default )
							{
								return true; // Avoid down-stream controls to treat the mouse move
							}

							// Restore cursor after the OnMouseMove call
							if( Cursor.Current != initialCursor )
								Cursor.Current = initialCursor;
						}						
					}
				}

				return false;
			}

			/// <summary>
			/// Walks up the parent chain from child and returns the first GridControlEditor, which
			/// may be child itself.
			/// </summary>
			private GridControlEditor GetGridEditor( Control child )
			{
				Control c = child;
				while( !( c is GridControlEditor ) )
				{
					c = c.Parent;
				}
				return (GridControlEditor) c;		
			}

			/// <summary>
			/// Searches each registered editor's control tree for the window handle. The first
			/// match wins, and the result is null when the handle belongs to none of them.
			/// </summary>
			private Control GetControlFromMouseHookStruct( MOUSEHOOKSTRUCT mouseHookStruct )
			{
				IntPtr mouseHwnd = mouseHookStruct.hwnd;

				foreach( GridControlEditor gridEditor in this.GetRegisteredReferences() )
				{
					Control control = this.FindControlFromHwnd( gridEditor, mouseHwnd );
					if( control != null )
					{
						return control;
					}
				}

				return null;
			}

			/// <summary>
			/// Depth-first search of the control tree. A disposed or disposing root yields null.
			/// Reading Handle creates the window if it does not exist yet. When that throws
			/// InvalidOperationException, the handle stays Zero, and that control and its children
			/// are skipped.
			/// </summary>
			private Control FindControlFromHwnd( Control rootControl, IntPtr hwnd )
			{
				if( rootControl.IsDisposed == false && rootControl.Disposing == false )
				{
				foreach( Control control in rootControl.Controls )
				{
						IntPtr controlHandle = IntPtr.Zero;

						try
						{
						controlHandle = control.Handle;
					}
						catch(InvalidOperationException)
						{
						//We don't need to do anything, the control should be disposing.
						}

						if( controlHandle != IntPtr.Zero )
						{
						if( controlHandle == hwnd )
						{
							return control;
						}

						Control found = this.FindControlFromHwnd( control, hwnd );
						if( found != null )
						{
							return found;
						}
					}
				}
				}

				return null;
			}
		}
	}

	/// <summary>
	/// Lets GroupBy be edited as a string with a drop-down. An empty GroupBy is shown as "(none)",
	/// and the choices are exclusive, so only listed names can be picked.
	/// </summary>
	internal class GroupByConverter : TypeConverter
	{
		/// <summary>
		/// Display text for an empty GroupBy, and the first entry added to the choice list.
		/// </summary>
		private static readonly string None = "(none)" ;

		public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
		{
			if( sourceType == typeof( string ) )
				return true;

			return base.CanConvertFrom( context, sourceType );
		}

		public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
		{
			if( destinationType == typeof( string ) )
				return true;

			return base.CanConvertTo( context, destinationType );
		}

		/// <summary>
		/// Maps "(none)" back to string.Empty and returns every other string unchanged.
		/// </summary>
		public override object ConvertFrom( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value )
		{
			if( value is String )
			{
				if( ( string )value == GroupByConverter.None )
					return string.Empty;

				return value;
			}

			return base.ConvertFrom( context, culture, value );
		}

		public override object ConvertTo( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType )
		{
			if( destinationType == typeof( string ) )
			{
				// The value is cast to string, so an empty GroupBy is shown as "(none)".
				if( ( string )value == string.Empty )
					return GroupByConverter.None;

				return value;
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}

		public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
		{
			return true;
		}

		public override bool GetStandardValuesExclusive( ITypeDescriptorContext context )
		{
			return true;
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
		{
			// With no context there is no instance to inspect, so no standard values are offered.
			if( context != null )
				return new StandardValuesCollection( this.GetColumnNames( context ) );
			return null;
		}

		/// <summary>
		/// Builds the choices from "(none)" plus the FieldName of every column in the group's
		/// parent grid, then sorts the whole list, "(none)" included. If the instance is not a
		/// Group or has no parent grid, only "(none)" is offered. A grid with columns "Name" and
		/// "Age" yields three entries.
		/// </summary>
		private String[] GetColumnNames( ITypeDescriptorContext context )
		{
			ArrayList columnNames = new ArrayList();

			columnNames.Add( GroupByConverter.None ) ;

			if( ( context != null ) && ( context.Instance is Group ) )
			{
				Group group = ( Group )context.Instance;

				if( ( ( GridElement )group ).ParentGrid != null )
				{
					foreach( Column col in ( ( GridElement )group ).ParentGrid.Columns )
					{
						columnNames.Add( col.FieldName );
					}

					columnNames.Sort();
				}
			}

			return ( string[] )columnNames.ToArray( typeof( string ) );
		}
	}
}
