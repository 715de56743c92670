/*
 * Keeps the design-time editor grid in step with the persisted grid component that the designer
 * host records, through GridControlEditor's mouse, drag-and-drop, selection and component-change
 * handlers. Mouse handlers on built visual elements look up the persisted component through
 * m_builtEditorDictionary so they can select it, highlight it, run its default action or start
 * dragging it. A drag passes through SetDropTarget, PerformDrop and ResetDropTarget, which share
 * the m_drag* and m_drop* fields. ComponentAdding checks an incoming element against the current
 * selection and throws to refuse it. ComponentAdded then hands an accepted element to the matching
 * Attach method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.UI;
using Xceed.Utils.Windows;

namespace Xceed.Grid.Design
{
	internal partial class GridControlEditor : ThemedControl
	{
		#region Private Methods

		/// <summary>
		/// Removes a row from all three views. The persisted row's cells are destroyed first. The
		/// persisted row, unless it is a DataRow, is then removed with change notifications. After
		/// that the editor row and the built row leave their grids, and the built row leaves the
		/// built-editor dictionary. The editor and built cell rows stay inside BeginInit/EndInit
		/// for the whole teardown. The built row is wrapped on its own only when it is a different
		/// object, so each BeginInit is paired with exactly one EndInit.
		/// </summary>
		private void PreDestroyRow( Row persistedRow, Row editorRow )
		{
			this.IsMasterGrid( persistedRow.ParentGrid );

			CellRow editorCellRow = editorRow as CellRow;

			if( editorCellRow != null )
			{
				( ( ISupportInitialize )editorCellRow ).BeginInit();
			}

			Row builtRow = this.GetBuiltEditorOf( persistedRow ) as Row;
			CellRow builtCellRow = builtRow as CellRow;

			if( ( builtCellRow != null ) && ( builtCellRow != editorCellRow ) )
			{
				( ( ISupportInitialize )builtCellRow ).BeginInit();
			}

			CellRow persistedCellRow = persistedRow as CellRow;

			// A cell row with no cells skips the deletion flag and its BeginInit/EndInit pair
			// entirely.
			if( ( persistedCellRow != null ) && ( persistedCellRow.Cells.Count > 0 ) )
			{
				try
				{
					// SetDeletedCellAppearance reads m_inRowDeletion, so non-data cells destroyed
					// here do not receive the deleted background. The outer finally clears the
					// flag even if a DestroyComponent call throws.
					m_inRowDeletion = true;
					( ( ISupportInitialize )persistedCellRow ).BeginInit();

					try
					{
						// Walking from the last index down keeps the remaining indices valid if
						// DestroyComponent takes the cell out of Cells. For example, with 3 cells
						// it destroys index 2, then 1, then 0.
						for( int i = persistedCellRow.Cells.Count - 1; i >= 0; i-- )
						{
							this.DestroyComponent( persistedCellRow.Cells[ i ] );
						}
					}
					finally
					{
						( ( ISupportInitialize )persistedCellRow ).EndInit();
					}
				}
				finally
				{
					m_inRowDeletion = false;
				}
			}

			// DataRow instances are not detached from a parent list here; only other row types are
			// removed with notifications.
			if( !( persistedRow is DataRow ) )
			{
				PropertyDescriptor rowsProperty = null;
				// rowsProperty is filled through the ref argument and is the member reported to
				// the change service below.
				this.GetParentRowList( persistedRow, ref rowsProperty );

				object parentComponent;

				// A row inside a group that is not the master grid reports the change on that
				// group. Any other row reports it on its owning GridControl.
				if( ( persistedRow.ParentGroup != null ) && !this.IsMasterGrid( persistedRow.ParentGroup ) )
				{
					parentComponent = persistedRow.ParentGroup;
				}
				else
				{
					parentComponent = persistedRow.GridControl;
				}

				// OnComponentChanging and OnComponentChanged bracket the Remove so the designer's
				// undo and serialization see the change to the row collection.
				this.ComponentChangeService.OnComponentChanging( parentComponent, rowsProperty );
				persistedRow.Remove();
				this.ComponentChangeService.OnComponentChanged( parentComponent, rowsProperty, null, null );
			}

			// Holds the list the editor row or built row was removed from. When both are removed,
			// the built row's list wins, and that list has its empty sections refreshed at the
			// end.
			RowList parentRowList = null;

			if( editorRow != null )
			{
				// The editor's row event handlers are unhooked before the row is detached.
				this.SubscribeToRowEvents( editorRow, false );

				if( !( editorRow is DataRow ) )
				{
					parentRowList = this.GetParentRowList( editorRow );
					editorRow.Remove();
				}
			}

			if( builtRow != null )
			{
				// The built row is removed only while it still belongs to both a grid and a
				// GridControl. It leaves the dictionary in either case, so later lookups by that
				// visual row find nothing.
				if( !( builtRow is DataRow ) && ( builtRow.ParentGrid != null ) && ( builtRow.GridControl != null ) )
				{
					parentRowList = this.GetParentRowList( builtRow );
					builtRow.Remove();
				}

				m_builtEditorDictionary.Remove( builtRow );
			}

			if( editorCellRow != null )
			{
				( ( ISupportInitialize )editorCellRow ).EndInit();
			}

			if( ( builtCellRow != null ) && ( builtCellRow != editorCellRow ) )
			{
				( ( ISupportInitialize )builtCellRow ).EndInit();
			}

			if( parentRowList != null )
			{
				this.UpdateEmptySections( parentRowList );
			}
		}

		/// <summary>
		/// Marks or unmarks a built cell with the shared deleted bitmap in its top-left corner.
		/// Unmarking resets the background only when it is still the deleted bitmap, so any other
		/// background image is kept.
		/// </summary>
		private void SetDeletedCellAppearance( Cell builtCell, bool deleted )
		{
			if( builtCell == null )
			{
				throw new ArgumentNullException( "builtCell" );
			}

			// Because && binds tighter than ||, this returns for any cell of an EmptyColumn. It
			// returns for a non-DataCell cell only while a row deletion is in progress.
			if( ( m_inRowDeletion ) && !( builtCell is DataCell ) || ( builtCell.ParentColumn is EmptyColumn ) )
			{
				return;
			}

			if( deleted )
			{
				builtCell.BackgroundImage = Xceed.Grid.Design.GridControlEditor.m_deletedBitmap;
				builtCell.BackgroundImageAlignment = ContentAlignment.TopLeft;
			}
			else
			{
				if( builtCell.BackgroundImage == Xceed.Grid.Design.GridControlEditor.m_deletedBitmap )
				{
					builtCell.ResetBackgroundImage();
					builtCell.ResetBackgroundImageAlignment();
				}
			}

			// A column manager cell also shows or hides its selection tab, but only once it is
			// attached to a GridControl.
			ColumnManagerCellEditor columnManagerCell = builtCell as ColumnManagerCellEditor;

			if( columnManagerCell != null )
			{
				if( columnManagerCell.GridControl != null )
				{
					columnManagerCell.SetSelectionTab( deleted );
				}
			}
		}

		/// <summary>
		/// Applies or clears the deleted marker on the row selectors of a detail grid's
		/// DataRowTemplate and of all its data rows. Clearing depends on the template: if the
		/// template selector no longer shows the deleted bitmap, the data rows are left untouched.
		/// </summary>
		private void SetDeletedDataRowTemplateAppearance( DetailGrid ideDetailGrid, bool deleted )
		{
			if( deleted )
			{
				ideDetailGrid.DataRowTemplate.RowSelector.BackgroundImage = Xceed.Grid.Design.GridControlEditor.m_deletedBitmap;
				ideDetailGrid.DataRowTemplate.RowSelector.BackgroundImageAlignment = ContentAlignment.TopLeft;

				foreach( DataRow row in ideDetailGrid.DataRows )
				{
					row.RowSelector.BackgroundImage = Xceed.Grid.Design.GridControlEditor.m_deletedBitmap;
					row.RowSelector.BackgroundImageAlignment = ContentAlignment.TopLeft;
				}
			}
			else
			{
				if( ideDetailGrid.DataRowTemplate.RowSelector.BackgroundImage == Xceed.Grid.Design.GridControlEditor.m_deletedBitmap )
				{
					ideDetailGrid.DataRowTemplate.RowSelector.ResetBackgroundImage();
					ideDetailGrid.DataRowTemplate.RowSelector.ResetBackgroundImageAlignment();

					foreach( DataRow row in ideDetailGrid.DataRows )
					{
						row.RowSelector.ResetBackgroundImage();
						row.RowSelector.ResetBackgroundImageAlignment();
					}
				}
			}
		}

		/// <summary>
		/// Same marking as the DetailGrid overload, applied to the template and data rows of the
		/// editor's own IDEGridControl.
		/// </summary>
		private void SetDeletedDataRowTemplateAppearance( bool deleted )
		{
			if( deleted )
			{
				this.IDEGridControl.DataRowTemplate.RowSelector.BackgroundImage = Xceed.Grid.Design.GridControlEditor.m_deletedBitmap;
				this.IDEGridControl.DataRowTemplate.RowSelector.BackgroundImageAlignment = ContentAlignment.TopLeft;

				foreach( DataRow row in this.IDEGridControl.DataRows )
				{
					row.RowSelector.BackgroundImage = Xceed.Grid.Design.GridControlEditor.m_deletedBitmap;
					row.RowSelector.BackgroundImageAlignment = ContentAlignment.TopLeft;
				}
			}
			else
			{
				if( this.IDEGridControl.DataRowTemplate.RowSelector.BackgroundImage == Xceed.Grid.Design.GridControlEditor.m_deletedBitmap )
				{
					this.IDEGridControl.DataRowTemplate.RowSelector.ResetBackgroundImage();
					this.IDEGridControl.DataRowTemplate.RowSelector.ResetBackgroundImageAlignment();

					foreach( DataRow row in this.IDEGridControl.DataRows )
					{
						row.RowSelector.ResetBackgroundImage();
						row.RowSelector.ResetBackgroundImageAlignment();
					}
				}
			}
		}

		/// <summary>
		/// Ends a drag by releasing mouse capture on the source and, when a drop row is still in a
		/// grid, moving the row and rebuilding the editor. ResetDropTarget runs in a finally so the
		/// drag state is cleared even if MoveRow throws. Build(true) runs only after MoveRow
		/// returns normally.
		/// </summary>
		private void PerformDrop()
		{
			( ( VisualGridElement )m_dragSource ).Capture = false;

			// A target row whose ParentGrid is null is no longer in a grid, so the drop is
			// cancelled rather than performed.
			if( ( m_dropRowForDropLine != null ) && ( m_dropRowForDropLine.ParentGrid != null ) )
			{
				try
				{
					this.MoveRow();
				}
				finally
				{
					this.ResetDropTarget();
				}

				this.Build( true );
			}
			else
			{
				this.ResetDropTarget();
			}

			// Runs after either branch, so empty sections are refreshed whether or not a row
			// moved.
			this.UpdateEmptySections();
		}

		/// <summary>
		/// Returns every piece of drag state to idle: the cursor, the drop target, mouse capture
		/// and the three dragObject_* handlers on the source, the floating row and tooltip windows,
		/// and the drag bitmap, which is disposed. Each step checks for null, so it can run when no
		/// drag is active. The final Invalidate repaints the editor grid after the drop target is
		/// cleared.
		/// </summary>
		private void ResetDropTarget()
		{
			Cursor.Current = Cursors.Default;
			m_dropRowForDropLine = null;
			m_dropRowList = null;

			if( m_dragSource != null )
			{
				VisualGridElement rowAsControl = ( VisualGridElement )m_dragSource;

				if( rowAsControl.Capture )
				{
					rowAsControl.Capture = false;
				}

				// Delegate removal matches by target object and method, so these new delegate
				// instances detach any handler for these methods previously added to this element.
				rowAsControl.MouseMove -= new MouseEventHandler( dragObject_MouseMove );
				rowAsControl.MouseUp -= new MouseEventHandler( dragObject_MouseUp );
				rowAsControl.MouseDown -= new MouseEventHandler( dragObject_MouseDown );
			}

			if( m_floatingRow != null )
			{
				m_floatingRow.Close();
				m_floatingRow = null;
			}

			if( m_dragDropToolTip != null )
			{
				m_dragDropToolTip.Close();
				m_dragDropToolTip = null;
			}

			if( m_dragBitmap != null )
			{
				m_dragBitmap.Dispose();
				m_dragBitmap = null;
			}

			m_dragSource = null;

			this.IDEGridControl.Invalidate();
		}

		/// <summary>
		/// Tracks the row under the dragged point. It moves the floating row, then asks
		/// GetDragTargetRow for the target list, row, before or after side, and indent. These are
		/// stored in the m_drop* fields that the paint handler and PerformDrop read. It does
		/// nothing unless the drag source is a Row.
		/// </summary>
		private void SetDropTarget( System.Drawing.Point dragPoint )
		{
			if( !( m_dragSource is Row ) )
			{
				return;
			}

			Row newDropRowForDropLine = null;
			RowList newDropRowList = null;
			bool newDropBefore = false;
			int newDecreasedIndent = 0;

			if( m_floatingRow != null )
			{
				m_floatingRow.SetLocation( dragPoint );
			}
			
			if( this.GetDragTargetRow( dragPoint, ref newDropRowList, ref newDropRowForDropLine, ref newDropBefore, ref newDecreasedIndent ) )
			{
				// The target list, row and side are unchanged since the last mouse move, so the
				// repaint and the tooltip update are skipped.
				if( ( newDropRowForDropLine == m_dropRowForDropLine )
					&& ( newDropBefore == m_dropBefore )
					&& ( newDropRowList == m_dropRowList ) )
				{
					return;
				}

				m_dropRowList = newDropRowList;
				m_dropRowForDropLine = newDropRowForDropLine;
				m_dropBefore = newDropBefore;
				m_decreasedIndent = newDecreasedIndent;
				this.IDEGridControl.Invalidate();
				Cursor.Current = Cursors.Default;

				if( newDropRowForDropLine != null )
				{
					m_dragDropToolTip.SetToolTip( "Drop in " + this.GetRowDescription( newDropRowForDropLine ) );
				}
				else
				{
					m_dragDropToolTip.SetToolTip( "" );
				}
			}
			else
			{
				// There is no valid target, so the drop line is cleared, the cursor shows No and
				// the tooltip empties. A release now makes PerformDrop cancel, because
				// m_dropRowForDropLine is null.
				if( m_dropRowForDropLine != null )
				{
					m_dropRowForDropLine = null;
					this.IDEGridControl.Invalidate();
				}
				Cursor.Current = Cursors.No;
				m_dragDropToolTip.SetToolTip( "" );
			}
		}

		/// <summary>
		/// Shows a small tab at the editor's top-left corner; clicking it selects the persisted
		/// grid. The tab is created once and reused. It is not shown when the persisted grid is
		/// already among the selected components.
		/// </summary>
		internal void ShowGridSelectionGlyph()
		{
			//If this control is already selected, return
			foreach( IComponent selectedComponent in this.SelectionService.GetSelectedComponents() )
			{
				if( selectedComponent == this.PersistedGridControl )
				{
					return;
				}
			}

			if( m_gridSelectionGlyph == null )
			{
				m_gridSelectionGlyph = new SelectionTab( this.FindForm() );
				m_gridSelectionGlyph.Images = new Bitmap[]{ new Bitmap( this.GetType(), "Bitmaps.SelectGrid.bmp" ) };
				m_gridSelectionGlyph.MouseDown += new MouseEventHandler( m_gridSelectionGlyph_MouseDown );
			}

			// position glyph top, left border of this grid editor
			Rectangle parentRect = this.RectangleToScreen(this.ClientRectangle);
			// Subtracting half the glyph size centres the tab on the corner. For example, a 16x16
			// tab over a client area at screen point (100, 200) is placed at (92, 192).
			m_gridSelectionGlyph.Top = parentRect.Top - m_gridSelectionGlyph.Height / 2;
			m_gridSelectionGlyph.Left = parentRect.Left - m_gridSelectionGlyph.Width / 2;
			m_gridSelectionGlyph.ShowWindow();
		}

		internal void HideGridSelectionGlyph()
		{
			if( m_gridSelectionGlyph != null )
			{
				m_gridSelectionGlyph.HideWindow( true );
			}
		}

		/// <summary>
		/// Selects only the persisted grid, without adding to the current selection as far as the
		/// false argument controls it.
		/// </summary>
		private void m_gridSelectionGlyph_MouseDown( object sender, MouseEventArgs e )
		{
			//this code will be called only if the SelectionTab is clicked.
			SelectComponent( this.PersistedGridControl, false );
		}

		private void RowSelectorPane_WidthChanged( object sender, EventArgs e )
		{
			this.ResizeInGridControl();
		}

		/// <summary>
		/// During a drag, the element-relative mouse point is converted to screen coordinates,
		/// which SetDropTarget and CheckForAutoScroll expect.
		/// </summary>
		private void dragObject_MouseMove( object sender, MouseEventArgs e )
		{
			// ensure that both object reference match
			if( this.CurrentDropSource != sender )
			{
				throw new Exception( "Internal error in the grid designer. (64)" );
			}

			Point dragPoint = ( ( VisualGridElement )sender ).PointToScreen( new Point( e.X, e.Y ) );
			SetDropTarget( dragPoint );
			this.CheckForAutoScroll( dragPoint );

			// ResetDropTarget here cancels the drag instead of performing the drop.
			if( e.Button == MouseButtons.None )
			{
				// Just in case we lost the MouseUp event, 
				// release the drag.
				ResetDropTarget();
			}
		}

		private void dragObject_MouseUp( object sender, MouseEventArgs e )
		{
			// ensure that both object reference match
			if( this.CurrentDropSource != sender )
			{
				throw new Exception( "Internal error in the grid designer. (65)" );
			}

			// Releasing the button over the drag source completes the drop.
			PerformDrop();
		}

		private void dragObject_MouseDown( object sender, MouseEventArgs e )
		{
			// ensure that both object reference match
			if( this.CurrentDropSource != sender )
			{
				throw new Exception( "Internal error in the grid designer. (65)" );
			}

			// A new press on the drag source during a drag cancels it without moving anything.
			ResetDropTarget();
		}

		/// <summary>
		/// Copies a height change made on a built row back to its persisted row. If that built row
		/// has no persisted row, the change goes to the persisted DataRowTemplate, but only for a
		/// DataRow when template styles exist and the template component exists. When the target is
		/// a DataRow, every row in its grid's DataRows also receives the new height.
		/// </summary>
		private void rowEditor_HeightChanged( object sender, EventArgs e )
		{
			if( m_suppressComponentModification )
				return;

			Row editor = m_builtEditorDictionary[ sender ] as Row;

			//If the RDTS value for the row is undefined, the grid will return the Height 
			//of another ROw (.In order for it to define the RDTS, the [DataRowTemplate] has to exist
			if( editor == null && this.PersistedGridControl.DataRowTemplateStyles.Count > 0 && sender is DataRow && this.GridElementComponentExist( this.PersistedGridControl.DataRowTemplate ) )
				editor = this.PersistedGridControl.DataRowTemplate;

			if( editor != null )
			{
				if( editor.Height != ( sender as Row ).Height )
				{
					// Setting the value through the property descriptor lets the designer register
					// the change. The set is skipped when no int Height property is found.
					PropertyDescriptor pInfo = TypeDescriptor.GetProperties( editor )[ "Height" ];
					int newValue = ( sender as Row ).Height;
					if( pInfo != null && pInfo.PropertyType == typeof( int ) )
						pInfo.SetValue( editor, ( newValue ) );

					if( editor is DataRow )
					{
						// apply the new height value to all other dataRows within this collection
						foreach( Row row in ( editor as Row ).ParentGrid.DataRows )
						{
							row.Height = newValue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Resolves the double-clicked built element to its persisted component and runs that
		/// component designer's default action. If the dictionary lookup finds nothing, a
		/// GridControl falls back to the persisted grid. A RowSelector is always looked up through
		/// its row. A cell falls back to its parent row only when the persisted grid has no
		/// columns.
		/// </summary>
		private void GridElement_DoubleClick( object sender, EventArgs e )
		{
			if( this.DesignerHost == null )
				throw new Exception( "Internal error in the grid designer. (71)" );

			IComponent persistedElement = m_builtEditorDictionary[ sender ] as IComponent;

			if( ( persistedElement == null ) && ( sender is GridControl ) )
				persistedElement = this.PersistedGridControl;

			if( sender is RowSelector )
			{
				Row row = ( sender as RowSelector ).Row;

				if( row != null )
					persistedElement = m_builtEditorDictionary[ row ] as IComponent;
			}

			if( ( persistedElement == null ) && ( this.PersistedGridControl.Columns.Count == 0 ) && ( sender is Cell ) )
				persistedElement = m_builtEditorDictionary[ ( sender as Cell ).ParentRow ] as IComponent;

			if( persistedElement != null )
			{
				IDesigner persistedDesigner = this.DesignerHost.GetDesigner( persistedElement );
				
				if( persistedDesigner != null )
				{
					persistedDesigner.DoDefaultAction();
				}
			}
		}

		/// <summary>
		/// Selects the persisted component behind the pressed element, then records the press point
		/// and captures the mouse for a possible drag. A cell with no persisted component of its
		/// own uses its parent row. A DataRow that is not itself a component selects its detail
		/// grid, or the persisted grid when the row belongs to the master grid.
		/// m_componentSelectedDuringMouseDown tells GridElement_MouseUp whether a right-click opens
		/// the context menu.
		/// </summary>
		private void GridElement_MouseDown( object sender, MouseEventArgs e )
		{
			m_componentSelectedDuringMouseDown = false;

			// Note that we can't call PointInCells inside DesignGroupByRow.
			// Test code using <code>Point relativePoint = row.PointToClient( Cursor.Position ) ; using PointInCells</code> did not work since the detection
			// is only performed when the mouse is over the body of the row. Nothing happens when the mouse is over the border.
			if( sender is DesignGroupByRow && ( sender as DesignGroupByRow ).IsOverCell( e.X, e.Y ) )
				return;

			IComponent persistedElement = m_builtEditorDictionary[ ( sender as VisualGridElement ) ] as IComponent;

			if( ( sender is Cell ) && !GridElementComponentExist( persistedElement ) && !( sender is ColumnManagerCell ) )
				persistedElement = m_builtEditorDictionary[ ( sender as Cell ).ParentRow ] as IComponent;

			if( persistedElement != null )
			{
				if( GridElementComponentExist( persistedElement ) )
				{
					// A column manager cell is never selected here, though the press point is
					// still recorded.
					if( !( persistedElement is ColumnManagerCell ) )
					{
						m_componentSelectedDuringMouseDown = true;
						SelectComponent( persistedElement, false );
					}
				}
				else if( persistedElement is DataRow )
				{
					// This is not handled in GridElementComponentExist, since we do not want
					// to handle Group By rows / Detail Rows
					if( !( this.IsMasterGrid( ( persistedElement as DataRow ).ParentGrid ) ) )
					{
						m_componentSelectedDuringMouseDown = true;
						SelectComponent( ( persistedElement as DataRow ).ParentGrid, false );
					}
					else
					{
						m_componentSelectedDuringMouseDown = true;
						SelectComponent( this.PersistedGridControl, false );
					}
				}
				
				// Keep track of the down position for eventual dragging
				m_mouseDownPositionForDrag = new Point( e.X, e.Y );

				if( sender is VisualGridElement )
				{
					( sender as VisualGridElement ).Capture = true;
				}
			}
		}

		/// <summary>
		/// The context menu opens only for a right-button release that follows a MouseDown which
		/// selected a component. The flag is then cleared for the next press.
		/// </summary>
		private void GridElement_MouseUp( object sender, MouseEventArgs e )
		{
			// Clear MouseDown position (will disable drag).
			m_mouseDownPositionForDrag = Point.Empty;

			if( ( sender as VisualGridElement ) != null && ( ( sender as VisualGridElement ).ParentGrid != null ) )	//done to handle all RowSelectors, since they all are in RowSelectorPane. The two are not the same objects.
			{
				( sender as VisualGridElement ).Capture = false;
			}

			if( m_componentSelectedDuringMouseDown && e.Button == MouseButtons.Right )
			{
				this.ShowContextMenu();
			}
		
			m_componentSelectedDuringMouseDown = false;
		}

		private void GridElement_MouseMove( object sender, MouseEventArgs e )
		{
			// Workaround used to enable highlight on the designer for GroupByRows
			// when the mouse is not over one of their cells.
			if( sender is DesignGroupByRow )
			{
				DesignGroupByRow groupByRow = sender as DesignGroupByRow;

				// Over a group-by cell, the row's highlight is cleared and drag detection is
				// skipped.
				if( groupByRow.IsOverCell( e.X, e.Y ) )
				{
					this.HighlightedElement = null;
					return;
				}
				else if( e.Button == MouseButtons.None )
				{
					this.HighlightedElement = ( sender as DesignGroupByRow );
				}
			}
			
			// Check if user has pressed mouse button, and if yes,
			// start dragging if necessary.
			if( !m_mouseDownPositionForDrag.IsEmpty && ( CurrentDropSource == null ) 
				&& !( sender is ColumnManagerCell ) && !( sender is ColumnManagerRow ) )
			{
				// A drag starts once the pointer moves more than 3 pixels on either axis. For
				// example, after a press at (10, 10), a move to (13, 14) starts a drag because the
				// Y distance is 4, while a move to (13, 13) does not.
				if( ( Math.Abs( m_mouseDownPositionForDrag.X - e.X ) > 3 ) || ( Math.Abs( m_mouseDownPositionForDrag.Y - e.Y ) > 3 ) )
				{
					this.BeginDrag( ( sender as VisualGridElement ) );
				}
			}
		}

		/// <summary>
		/// Shows the grid tab and the tooltip, then highlights the element when its persisted
		/// component exists. A cell without its own component highlights its parent row instead,
		/// except that a cell of a DataRow is not highlighted at all. Empty section rows, row
		/// selector panes and column manager cells are never highlighted.
		/// </summary>
		private void GridElement_MouseEnter( object sender, EventArgs e )
		{
			this.ShowGridSelectionGlyph();

			this.SetTooltip( sender as VisualGridElement, true );

			if( sender is EmptySectionRow )
			{
				return; // Do not highlight the sections !!!
			}

			GridElement visualElement = sender as GridElement;
			GridElement targetElement = m_builtEditorDictionary[ visualElement ] as GridElement;

			if( !GridElementComponentExist( targetElement ) && ( visualElement is Cell ) && !( visualElement is ColumnManagerCell ) )
			{
				visualElement = ( visualElement as Cell ).ParentRow;

				if( visualElement is DataRow )
					return;
			}

			if( ( visualElement != null ) && !( visualElement is RowSelectorPane ) && !( visualElement is ColumnManagerCell ) )
			{
				this.HighlightedElement = visualElement;
			}
		}

		private void GridElement_MouseLeave( object sender, EventArgs e )
		{
			// Undoes everything GridElement_MouseEnter showed.
			this.HideGridSelectionGlyph();

			this.SetTooltip( "" );

			this.HighlightedElement = null;

			// Clear MouseDown position (will disable drag).
			m_mouseDownPositionForDrag = Point.Empty;
		}

		
		/// <summary>
		/// Finds the built element or template editor of the newly selected component. The editor
		/// grid and its children are repainted whenever the old or the new selection is one of its
		/// elements, so the marks drawn by PaintSelectedElements follow the selection.
		/// m_oldSelection changes only inside that branch. The grid tab is hidden once the
		/// persisted grid itself is selected.
		/// </summary>
		private void m_selectionService_SelectionChanged( object sender, EventArgs e )
		{
			IComponent newSelectedBuiltEditor = this.GetBuiltEditorOf( this.SelectedComponent as IComponent );

			if( newSelectedBuiltEditor == null )
				newSelectedBuiltEditor = this.GetTemplateEditorOf( this.SelectedComponent as IComponent );
				
			if( m_oldSelection != null || newSelectedBuiltEditor != null )
			{
				this.IDEGridControl.Invalidate( true );
				m_oldSelection = newSelectedBuiltEditor;
			}

			if( m_gridSelectionGlyph != null )
			{
				foreach( IComponent selectedComponent in this.SelectionService.GetSelectedComponents() )
				{
					if( selectedComponent == this.PersistedGridControl )
					{
						m_gridSelectionGlyph.HideWindow( false );
						break;
					}
				}
			}
		}

		/// <summary>
		/// Follows the first-child chain of groups from the top level down and sets each visited
		/// group's title to the title of the column it groups by. Only the first group at each
		/// level is visited. A group whose GroupBy names no column keeps its title.
		/// </summary>
		private void IDEGridControl_GroupingUpdated( object sender, EventArgs e )
		{
			// some extra nesting level(s) may have been added due to a changed of the column of grouping
			Group group = null;
			if( this.IDEGridControl.Groups.Count > 0 )
				group = this.IDEGridControl.Groups[ 0 ];

			while( group != null )
			{
				Column column = this.IDEGridControl.Columns[ group.GroupBy ];

				if( column != null )
				{
					group.Title = column.Title;
				}


				if( group.Groups.Count > 0 )
					group = group.Groups[ 0 ];
				else
					group = null;
			}
		}

		private void IDEGridControl_MouseDown( object sender, MouseEventArgs e )
		{
			// A press on the grid body selects the persisted grid unless it is already the
			// selected component.
			if( ( this.PersistedGridControl != null ) && ( this.PersistedGridControl != this.SelectedComponent ) )
			{
				SelectComponent( this.PersistedGridControl, false );
			}
		}

		private void IDEGridControl_MouseUp( object sender, MouseEventArgs e )
		{
			if( e.Button == MouseButtons.Right )
			{
				this.ShowContextMenu();
			}
		}

		private void IDEGridControl_MouseEnter( object sender, EventArgs e )
		{
			this.ShowGridSelectionGlyph();

			IComponent persistedElement = this.PersistedGridControl as IComponent;

			// The tooltip starts with the persisted grid's site name in brackets, followed by the
			// usage hints.
			SetTooltip( "[" + persistedElement.Site.Name + "]" + Environment.NewLine + "This section represents the body of the grid. " + Environment.NewLine + "You can : " + Environment.NewLine + "  • Bind the grid to a data source by setting the DataSource and DataMember properties." + Environment.NewLine + "  • Add groups, columns and various rows by selecting the appropriate verb." + Environment.NewLine + "  • Show/hide the empty sections by using the verb in the property grid." + Environment.NewLine + "  • Show/hide the Grid Assistant by using the verb in the property grid." );
		}

		private void IDEGridControl_MouseLeave( object sender, EventArgs e )
		{
			this.HideGridSelectionGlyph();

			this.SetTooltip( "" );
		}

		private void IDEGridControl_Paint( object sender, PaintEventArgs e )
		{
			// Selection marks are painted first and the drop line over them.
			PaintSelectedElements( e.Graphics );
			PaintDropLine( e.Graphics );
		}

		private void IDEGridControlLoading_Paint( object sender, PaintEventArgs e )
		{
			// Shown in place of the grid while it loads. The font and StringFormat are disposed
			// after each paint.
			using( Font font = new Font( "Verdana", 13 ) )
			{
				using( StringFormat stringFormat = new StringFormat() )
				{
					stringFormat.Alignment = StringAlignment.Center;
					stringFormat.LineAlignment = StringAlignment.Center;
					e.Graphics.DrawString( "Loading...", font, SystemBrushes.WindowText, this.ClientRectangle, stringFormat );
				}
			}
		}
		
		/// <summary>
		/// Mirrors a sort made in the editor grid onto the persisted grid. The persisted
		/// SortedColumns list is cleared and rebuilt by field name inside a change notification.
		/// For example, an editor sort by Name ascending then Age descending adds Name with true,
		/// then Age with false. Editor columns with no persisted column of the same field name are
		/// dropped. The handler is ignored before loading completes and while m_inComponentChanged
		/// is set.
		/// </summary>
		private void IDEGridControl_SortedColumnsChanged( object sender, EventArgs e )
		{
			if( !m_loadCompleted || m_inComponentChanged )
				return;

			MemberDescriptor sortedColumnsMemberDescriptor = TypeDescriptor.GetProperties( PersistedGridControl )["SortedColumns"];

			if( sortedColumnsMemberDescriptor != null )
			{
				this.ComponentChangeService.OnComponentChanging( PersistedGridControl, sortedColumnsMemberDescriptor );
				// BeginInit/EndInit group the clear and the adds, and EndInit sits in a finally so
				// the grid leaves init mode even if an add throws.
				PersistedGridControl.BeginInit();
				try
				{
					PersistedGridControl.SortedColumns.Clear();

					Column persistedColumn;
					foreach( Column column in IDEGridControl.SortedColumns )
					{
						persistedColumn = PersistedGridControl.Columns[ column.FieldName ];

						if( persistedColumn != null )
							PersistedGridControl.SortedColumns.Add( persistedColumn, column.SortDirection == SortDirection.Ascending );
					}
				}
				finally
				{
					PersistedGridControl.EndInit();
				}

				this.ComponentChangeService.OnComponentChanged( PersistedGridControl, sortedColumnsMemberDescriptor, null, null );
			}
		}

		/// <summary>
		/// Checks a grid element or style about to be added after loading, when it is not being
		/// added from a verb; throwing refuses the add. A component without a site is remembered in
		/// m_undoAddedElement so that ComponentAdded skips it. When the selection belongs to no
		/// editor, the add fails. When it belongs to another editor, this one leaves the checks to
		/// that editor.
		/// </summary>
		private void m_changeService_ComponentAdding( object sender, ComponentEventArgs e )
		{
			if( ( ! ( e.Component is GridElement ) && ! ( e.Component is VisualGridElementStyle ) )
				|| ( !m_loadCompleted || ( m_addingFromVerb > 0 ) ) )
			{
				return;
			}

			object selectedComponent = this.SelectedComponent;

			if( e.Component.Site == null )
			{
				// The component is being added to editor host
				// not the current IGridUserControl instance.

				m_undoAddedElement = e.Component;
				return;
			}

			// An element that is already attached to a grid needs no checks here.
			if( ( e.Component is GridElement ) && ( ( GridElement )e.Component ).GridControl != null )
				return;

			if( !IsChildComponent( selectedComponent ) && !IsChildDetailComponent( selectedComponent ) )
			{
				foreach( GridControlEditor controlEditor in AllEditors.Editors.Values )
				{
					if( controlEditor != this )
					{
						if( controlEditor.IsChildComponent( selectedComponent )
							|| controlEditor.IsChildDetailComponent( selectedComponent ) )
						{
							return;
						}
					}
				}

				throw new InvalidOperationException( "Cannot add a component of type " + e.Component.GetType().ToString()
					+ ( ( selectedComponent != null ) ? " to a component of type " + selectedComponent.GetType().ToString() : " without any compatible component selected." ) + "."
					+ Environment.NewLine + " Please select a grid element target first." );
			}

			// selectedComponent is reduced to its owning grid to decide which editor handles the
			// add. A style counts only when it is one of the persisted grid's
			// DataRowTemplateStyles.
			if( selectedComponent is GridElement )
				selectedComponent = ( ( GridElement )selectedComponent ).GridControl;

			if( selectedComponent is VisualGridElementStyle )
			{
				if( this.PersistedGridControl.DataRowTemplateStyles.Contains( ( VisualGridElementStyle )selectedComponent ) )
					selectedComponent = this.PersistedGridControl;
				else
					return;
			}

			if( selectedComponent is GridControl && selectedComponent != PersistedGridControl )
				return;

			if( !( selectedComponent is GridControl ) )
				throw new Exception( "Could not add elements to the requested target." );

			if( e.Component is Column )
			{
				// For a column, the target is resolved again from the actual selection, because a
				// detail grid may be the target. A DetailGrid that is the master grid maps to the
				// persisted grid.
				selectedComponent = this.SelectedComponent;

				if( selectedComponent is Cell )
					selectedComponent = ( ( Cell )selectedComponent ).ParentGrid;
				else if( selectedComponent is Row )
					selectedComponent = ( ( Row )selectedComponent ).ParentGrid;
				else if( selectedComponent is Group )
					selectedComponent = ( ( Group )selectedComponent ).ParentGrid;

				if( selectedComponent is DetailGrid && this.IsMasterGrid( selectedComponent as DetailGrid ) )
					selectedComponent = this.PersistedGridControl;

				if( !( selectedComponent is DetailGrid ) && !( selectedComponent is GridControl ) )
					throw new Exception( "Cannot add a column to this element." );

				Column addedColumn = null;
				Column existingColumn = null;

				if( selectedComponent is DetailGrid )
				{
					addedColumn = ( Column )e.Component;
					existingColumn = ( ( DetailGrid )selectedComponent ).Columns[ addedColumn.FieldName ];
				}

				if( selectedComponent is GridControl )
				{
					addedColumn = ( Column )e.Component;
					existingColumn = ( ( GridControl )selectedComponent ).Columns[ addedColumn.FieldName ];
				}

				if( existingColumn != null )
				{
					// Replacing needs confirmation unless the existing column is an unlinked
					// DataBoundColumn. Answering No throws, which cancels the add.
					if( !( existingColumn is DataBoundColumn ) || ( ( DataBoundColumn )existingColumn ).Linked )
					{
						if( this.UIService.ShowMessage( "A column with the FieldName \"" + addedColumn.FieldName + "\" already exists and will be replaced by the new column."
							+ Environment.NewLine + "Do you wish to continue?", "Confirmation", MessageBoxButtons.YesNo ) == DialogResult.No )
						{
							throw new Exception( "The existing column was not replaced by the new column." );
						}
					}
				}
			}

			if( e.Component is Cell )
			{
				Cell addedCell = ( Cell )e.Component;
				selectedComponent = this.SelectedComponent;

				if( selectedComponent is Cell )
					selectedComponent = ( ( Cell )selectedComponent ).ParentRow;

				if( !( selectedComponent is CellRow ) )
					throw new Exception( "A cell can only be added if a cell row or cell is selected." );

				CellRow targetRow = selectedComponent as CellRow;

				// A cell needs both a same-named cell in the target row and a same-named column in
				// that row's grid. Otherwise the pasted cell is destroyed before the add is
				// refused.
				if( ( targetRow.Cells[ addedCell.FieldName ] == null ) || ( targetRow.ParentGrid.Columns[ addedCell.FieldName ] == null ) )
				{
					this.DestroyComponent( addedCell );
					throw new Exception( "Cannot paste cell here since the target does not have a corresponding column." );
				}

				// The pasted cell must have exactly the runtime type of the cell it replaces; a
				// subclass or base type is refused.
				if( addedCell.GetType() != targetRow.Cells[ addedCell.FieldName ].GetType() )
				{
					throw new Exception( "The data type of the cell is currently " + addedCell.GetType().ToString() + "."
						+ Environment.NewLine + "It must be " + targetRow.Cells[ addedCell.FieldName ].GetType().ToString() + " to match its corresponding column's data type" );
				}

				if( ( targetRow.ParentGrid.Columns[ addedCell.FieldName ] != null ) && this.GridElementComponentExist( targetRow.Cells[ addedCell.FieldName ] ) )
				{
					if( this.UIService.ShowMessage( "A cell with the FieldName \"" + addedCell.FieldName + "\" already exists and will be replaced by the new cell."
						+ Environment.NewLine + "Do you wish to continue?", "Confirmation", MessageBoxButtons.YesNo ) == DialogResult.No )
					{
						throw new Exception( "The existing cell was not replaced by the new cell." );
					}
				}
			}

			// A DataRow replaces the DataRowTemplate, so an existing template needs confirmation
			// first.
			if( ( e.Component is DataRow ) && this.GridElementComponentExist( this.PersistedGridControl.DataRowTemplate )
				&& ( this.UIService.ShowMessage( "The existing DataRowTemplate will be replaced by the new DataRowTemplate." + Environment.NewLine + "Do you wish to continue?", "Confirmation", MessageBoxButtons.YesNo ) == DialogResult.No ) )
			{
				throw new Exception( "The existing DataRowTemplate was not replaced by the new DataRowTemplate." );
			}
		}

		/// <summary>
		/// After ComponentAdding has accepted an add, routes the component to the Attach method for
		/// its kind. The same filters as in ComponentAdding apply, and the unsited component
		/// remembered there is skipped once. An add whose selection belongs to another persisted
		/// grid is left to that grid's editor.
		/// </summary>
		private void m_changeService_ComponentAdded( object sender, ComponentEventArgs e )
		{
			if( ( ! ( e.Component is GridElement ) && ! ( e.Component is VisualGridElementStyle ) )
				|| ( !m_loadCompleted || ( m_addingFromVerb > 0 )) )
			{
				return;
			}

			if( e.Component == m_undoAddedElement )
			{
				m_undoAddedElement = null;
				return;
			}

			object selectedComponent = this.SelectedComponent;

			if( !IsChildComponent( selectedComponent ) && !IsChildDetailComponent( selectedComponent ) )
				return;

			if( selectedComponent is GridElement )
				selectedComponent = ( ( GridElement ) selectedComponent ).GridControl;

			if( selectedComponent is GridControl && selectedComponent != PersistedGridControl )
				return;

			// DataRow and style are tested before Row: a DataRow is also a Row and would otherwise
			// reach AttachAddedRow.
			if( e.Component is DataRow )
			{
				this.AttachAddedDataRow( e.Component as DataRow );
			}
			else if( e.Component is VisualGridElementStyle )
			{
				this.AttachAddedDataRowStyle( e.Component as VisualGridElementStyle );
			}
			else if( e.Component is Row )
			{
				this.AttachAddedRow( e.Component as Row );
			}
			else if( e.Component is Group )
			{
				this.AttachAddedGroup( e.Component as Group );
			}
			else if( e.Component is Column )
			{
				this.AttachAddedColumn( e.Component as Column );
			}
			else if( e.Component is Cell )
			{
				this.AttachAddedCell( e.Component as Cell );
			}
			else if( e.Component is DetailGrid )
			{
				throw new Exception( "Cannot paste a detailGrid." );
			}
			else
			{
				throw new Exception( "Internal error in the grid designer. (67)" );
			}
		}

		#endregion //Private Methods
	}
}
