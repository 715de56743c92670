/*
 * Lets a designer move rows by drag and drop, paints drag and selection feedback, and keeps the
 * displayed (built/IDE) grid's columns and cells in step with the persisted grid components.
 * MoveRow and PaintDropLine both read the drop state m_dropRowForDropLine, m_dropRowList and
 * m_dropBefore, so that state must be set before either runs. The selection painters resolve each
 * selected component to its built counterpart through GetBuiltEditorOf or GetTemplateEditorOf,
 * then paint a translucent overlay over it. The column and cell updaters pair built and persisted
 * elements in m_templateEditorDictionary. They register missing persisted elements with the
 * designer container while m_addingFromVerb is raised.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Xceed.Editors.Design;
using Xceed.Grid.Collections;
using System.Collections.Generic;

namespace Xceed.Grid.Design
{
	internal partial class GridControlEditor : Xceed.UI.ThemedControl
	{
		#region MoveRow private method

		/// <summary>
		/// Moves the persisted row found for CurrentDropSource, together with its template editor
		/// row, to the position marked by the drop line. The move runs as two designer
		/// transactions, a remove and then an insert. Cells whose field has no column in the target
		/// grid are destroyed first, after the user confirms.
		/// </summary>
		private void MoveRow()
		{
			// Preconditions: the drop target row, its row list and the component change service
			// must all be set. Otherwise a generic Exception with a numbered message is thrown.
			if( m_dropRowForDropLine == null )
				throw new Exception( "Internal error in the grid designer. (47)" );

			if( m_dropRowList == null )
				throw new Exception( "Internal error in the grid designer. (48)" );

			if( this.ComponentChangeService == null )
				throw new Exception( "Internal error in the grid designer. (49)" );

			// Selection is cleared before any change is made; the moved row is selected again at
			// the end of the insert step.
			UnSelectAllComponents();

			// The drop source is mapped to its persisted row through m_builtEditorDictionary. A
			// missing entry, or one that is not a Row, is reported as internal error 50.
			Row currentDropSourceAsPersistedElement = m_builtEditorDictionary[ this.CurrentDropSource ] as Row;
			if( currentDropSourceAsPersistedElement == null )
				throw new Exception( "Internal error in the grid designer. (50)" );

			ArrayList deletedCells = new ArrayList();
			IComponentChangeService componentChangeService = this.ComponentChangeService;

			//We check to see if all the cells in the source row are present in the target grid.
			//If not, we get the PersistedDetailGrid's columns to delete them before moving the rows.
			if( currentDropSourceAsPersistedElement is CellRow )
			{
				// Columns of the grid that owns the drop target row; each source cell is matched
				// against them by FieldName.
				ColumnList persistedDropTargetColumns = ((GridElement)m_dropRowForDropLine).ParentGrid.Columns;

				foreach( Cell currentCell in ( currentDropSourceAsPersistedElement as CellRow ).Cells )
				{
					// A negative index means the target grid has no column with this cell's field
					// name.
					if( persistedDropTargetColumns.IndexOf( currentCell.FieldName ) < 0 )
					{
						// Cell throws an Exception if you try to destroy a Cell and its Component doesn't exists.
						if( GridElementComponentExist( currentCell ) )
						{
							// Only cells that still have a designer component are queued. Cells
							// without one are skipped rather than destroyed.
							deletedCells.Add( currentCell );
						}
					}
				}

				if( deletedCells.Count > 0 )
				{
					string message = string.Empty;

					// Builds a comma-separated list closed by a period, e.g. fields A and B give
					// "A, B.".
					for( int x = 0; x < deletedCells.Count; x++ )
					{
						message += ( ( Cell )deletedCells[ x ] ).FieldName;

						if( x != deletedCells.Count - 1 )
						{
							message += ", ";
						}
						else
						{
							message += ".";
						}
					}

					if( this.UIService.ShowMessage( "The source row contains cells that will be removed since the target grid does not contain the following columns:"
						+ Environment.NewLine + message + Environment.NewLine + "Do you still wish to move it?", "Question", MessageBoxButtons.YesNo ) == DialogResult.No )
					{
						// Declining returns before any row or cell has been modified.
						return;
					}

					foreach( Cell cell in deletedCells )
					{
						// The cells are destroyed before, and outside of, the remove transaction
						// below.
						DestroyComponent( cell );
					}
				}
			}

			// These descriptors and the row-list owner are filled through ref parameters by the
			// lookups below. They are then used for the change notifications of each step.
			PropertyDescriptor parentGroupProperty = null;
			PropertyDescriptor rowListProperty = null;
			PropertyDescriptor editorRowListProperty = null;
			object rowListComponent = null;

			Row currentDropSourceAsTemplateEditor = this.CurrentDropSource as Row;
			Row currentDropSourceAsPersistedTemplateEditor = GetTemplateEditorOf( currentDropSourceAsPersistedElement ) as Row;

			Xceed.Grid.Collections.RowList currentDropSourceAsPersistedTemplateEditorRowList = ( currentDropSourceAsPersistedTemplateEditor != null ) ? GetParentRowList( currentDropSourceAsPersistedTemplateEditor ) : null;
			// This overload also reports, through parentGroupProperty, the property to name when
			// the source's owner raises change notifications.
			Xceed.Grid.Collections.RowList currentDropSourceAsPersistedElementRowList = GetParentRowList( currentDropSourceAsPersistedElement, ref parentGroupProperty );
			Xceed.Grid.Collections.RowList dropRowListAsPersistedEditorRowList = GetEditorRowList( m_dropRowList );
			// Resolves the designed row list that matches the editor row list of the drop target.
			// It also returns the owning component and its property for notifications.
			Xceed.Grid.Collections.RowList dropRowListAsDesignedRowList = GetDesignedRowList( dropRowListAsPersistedEditorRowList, ref rowListProperty, ref rowListComponent );
			object componentOfBaseElement;

			// Notifications for the removal go to the source's parent group only when the template
			// editor's group is not the master grid. In every other case they go to the
			// GridControl.
			if( ( currentDropSourceAsPersistedElement.ParentGroup != null ) && ( currentDropSourceAsPersistedTemplateEditor != null ) && ( !IsMasterGrid( currentDropSourceAsPersistedTemplateEditor.ParentGroup ) ) )
			{
				componentOfBaseElement = currentDropSourceAsPersistedElement.ParentGroup;
			}
			else
			{
				componentOfBaseElement = currentDropSourceAsPersistedElement.GridControl;
			}

			// Every lookup must have succeeded; if any one is null, the row is not moved.
			if(
				( currentDropSourceAsPersistedTemplateEditor != null ) &&
					( currentDropSourceAsPersistedTemplateEditorRowList != null ) &&
					( dropRowListAsDesignedRowList != null ) &&
					( dropRowListAsPersistedEditorRowList != null ) &&
					( currentDropSourceAsTemplateEditor != null ) &&
					( currentDropSourceAsPersistedElementRowList != null ) &&
					( rowListProperty != null ) &&
					( parentGroupProperty != null )
			 )
			{
				#region Remove Source

				// Remove source from old position
				DesignerTransaction removeDesignerTransaction = DesignerHost.CreateTransaction( "Remove " + currentDropSourceAsPersistedElement.Site.Name );

				try
				{
					// Bracketing the removal with OnComponentChanging/OnComponentChanged lets the
					// designer record the change as part of this transaction.
					componentChangeService.OnComponentChanging( componentOfBaseElement, parentGroupProperty );

					// bool gridEmpty is used to see if the grid does not contain
					// any column before we remove the element to move.
					// Since the constructor of the CellRow always adds a cell for each
					// column, we need to clear the cell when the grid contains no column.
					bool gridEmpty = ( ( GridElement )currentDropSourceAsPersistedElement ).ParentGrid.Columns.Count == 0;

					// The persisted row and its template editor are removed from their own lists
					// so the two lists stay parallel.
					currentDropSourceAsPersistedElementRowList.Remove( currentDropSourceAsPersistedElement );
					currentDropSourceAsPersistedTemplateEditorRowList.Remove( currentDropSourceAsPersistedTemplateEditor );

					// Both rows are put in BeginInit while their cells are cleared, and EndInit
					// runs in reverse order in the finally block.
					if( ( gridEmpty )
						&& ( currentDropSourceAsPersistedElement is CellRow )
						&& ( currentDropSourceAsPersistedTemplateEditor is CellRow ) )
					{
						( currentDropSourceAsPersistedElement as CellRow ).BeginInit();
						( currentDropSourceAsPersistedTemplateEditor as CellRow ).BeginInit();

						try
						{
							( currentDropSourceAsPersistedElement as CellRow ).Cells.Clear();
							( currentDropSourceAsPersistedTemplateEditor as CellRow ).Cells.Clear();
						}
						finally
						{
							( currentDropSourceAsPersistedTemplateEditor as CellRow ).EndInit();
							( currentDropSourceAsPersistedElement as CellRow ).EndInit();
						}
					}

					componentChangeService.OnComponentChanged( componentOfBaseElement, parentGroupProperty, null, null );
					removeDesignerTransaction.Commit();
				}
				catch( Exception )
				{
					// On any failure the transaction is cancelled and the exception rethrown; the
					// finally block always disposes it.
					removeDesignerTransaction.Cancel();
					throw;
				}
				finally
				{
					if( removeDesignerTransaction != null )
					{
						( ( IDisposable )removeDesignerTransaction ).Dispose();
					}
				}
				#endregion

				#region Insert Source

				// Insert source at new position
				DesignerTransaction insertDesignerTransaction = DesignerHost.CreateTransaction( "Insert " + currentDropSourceAsPersistedElement.Site.Name );

				try
				{
					// The built drop source is detached from whatever grid currently holds it.
					if( currentDropSourceAsTemplateEditor.ParentGrid != null )
						currentDropSourceAsTemplateEditor.Remove();

					int dropRowIndex;
					// The index is taken from m_dropRowList but used to insert into both the
					// designed list and the editor list, so those lists are expected to line up
					// position by position.
					dropRowIndex = m_dropRowList.IndexOf( m_dropRowForDropLine );

					// For a SpacerRow target in the header, the row goes to index Count-1 of the
					// designed list, never below 0. For example, a list of 3 rows gives index 2. A
					// SpacerRow anywhere else puts the row at index 0.
					if( m_dropRowForDropLine is SpacerRow )
					{
						if( m_dropRowForDropLine.Location == RowLocation.Header )
						{
							dropRowIndex = Math.Max( 0, dropRowListAsDesignedRowList.Count - 1 );
						}
						else
						{
							dropRowIndex = 0;
						}
					}
					else if( !this.m_dropBefore && ( !( m_dropRowForDropLine is EmptySectionRow ) ) )
					{
						// Dropping after a normal row inserts just past it, e.g. target at index 4
						// gives index 5. An EmptySectionRow keeps its own index.
						dropRowIndex++;
					}
					else if( m_dropRowForDropLine is DataRow )
					{
						// Reached when dropping before a DataRow, which puts the row at the start
						// of the list.
						dropRowIndex = 0;
					}

					componentChangeService.OnComponentChanging( rowListComponent, rowListProperty );
					// The persisted row goes into the designed list and its template editor into
					// the editor list, at the same index.
					dropRowListAsDesignedRowList.Insert( dropRowIndex, currentDropSourceAsPersistedElement );
					dropRowListAsPersistedEditorRowList.Insert( dropRowIndex, currentDropSourceAsPersistedTemplateEditor );
					componentChangeService.OnComponentChanged( rowListComponent, rowListProperty, null, null );

					SelectComponent( currentDropSourceAsPersistedElement, true );

					insertDesignerTransaction.Commit();
				}
				catch( Exception )
				{
					insertDesignerTransaction.Cancel();
					throw;
				}
				finally
				{
					if( insertDesignerTransaction != null )
					{
						( ( IDisposable )insertDesignerTransaction ).Dispose();
					}
				}
				#endregion
			}
		}

		#endregion
		#region PaintDropLine private method

		/// <summary>
		/// Draws the insertion marker for the current drag, at the top or bottom edge of the target
		/// row as m_dropBefore decides. An EmptySectionRow target is filled with translucent
		/// HotTrack instead of getting a line. Arrowheads are drawn at both ends in every case.
		/// Nothing is painted while either the drag source or the target row is null.
		/// </summary>
		private void PaintDropLine( Graphics graphics )
		{
			if( this.m_dragSource == null )
				return;

			if( m_dropRowForDropLine == null )
				return;

			// Calculate the line of the drop target
			int dropY = 0;
			int dropSourceRight;

			if( this.m_dropBefore )
			{
				dropY = ( ( VisualGridElement )m_dropRowForDropLine ).Bounds.Top;
			}
			else
			{
				dropY = ( ( VisualGridElement )m_dropRowForDropLine ).Bounds.Bottom;
			}

			// The right end is clipped to the IDE grid's display rectangle, so the marker never
			// extends past the visible area.
			dropSourceRight = ( ( VisualGridElement )m_dropRowForDropLine ).Bounds.Right - 1;

			if( dropSourceRight > this.IDEGridControl.DisplayRectangle.Right )
			{
				dropSourceRight = this.IDEGridControl.DisplayRectangle.Right;
			}

			if( m_dropRowForDropLine is EmptySectionRow )
			{
				Color highlightedColor = Color.FromArgb( GridControlEditor.HighlightedAlphaFactor, SystemColors.HotTrack );

				using( Brush highlightedColorBrush = new SolidBrush( highlightedColor ) )
				{
					graphics.FillRectangle( highlightedColorBrush, ( ( VisualGridElement )m_dropRowForDropLine ).Bounds );
				}

				// For an empty section the arrows sit at its vertical middle, e.g. Y 100 and
				// Height 20 give dropY 110.
				dropY = ( ( VisualGridElement )m_dropRowForDropLine ).Bounds.Y + ( m_dropRowForDropLine.Height / 2 );
			}
			else
			{
				using( Pen pen = new Pen( DropLineColor, 2 ) )
				{
					// The 2-pixel line starts m_decreasedIndent pixels left of the row's X.
					graphics.DrawLine( pen, ( ( VisualGridElement )m_dropRowForDropLine ).Bounds.X - m_decreasedIndent, dropY, dropSourceRight, dropY );
				}
			}

			using( Brush brush = new SolidBrush( DropLineColor ) )
			{
				// Two filled triangles 8 pixels tall mark the ends: the left one points right and
				// the right one points left. For dropY 50 their vertices lie at Y 46, 54 and 50.
				graphics.FillPolygon( brush, new Point[] {
															 new Point( ( ( VisualGridElement )m_dropRowForDropLine ).Bounds.X - m_decreasedIndent, dropY - 4 ),
															 new Point( ( ( VisualGridElement )m_dropRowForDropLine ).Bounds.X - m_decreasedIndent, dropY + 4 ),
															 new Point( ( ( VisualGridElement )m_dropRowForDropLine ).Bounds.X - m_decreasedIndent + 4, dropY )
														 } );

				graphics.FillPolygon( brush, new Point[] {
															 new Point( dropSourceRight, dropY - 4 ),
															 new Point( dropSourceRight, dropY + 4 ),
															 new Point( dropSourceRight - 4, dropY )
														 } );
			}
		}

		#endregion
		#region PaintSelectedElement private method

		/// <summary>
		/// Paints a hatched selection overlay on each selected component's displayed counterpart,
		/// choosing the painter by the element type. It then paints m_highlightedElement with a
		/// solid tint, unless that element was cleared during the selection pass. Type tests are
		/// ordered so that specific cases such as DataCell or DesignGroupByRow win over the general
		/// VisualGridElement case.
		/// </summary>
		private void PaintSelectedElements( Graphics graphics )
		{
			if( this.SelectionService == null )
				throw new Exception( "Internal error in the grid designer. (51)" );

			// Stays true unless some selected element forces the highlight to be dropped.
			bool highlightedElementNotInSelectedList = true;

			foreach( IComponent baseElement in this.SelectionService.GetSelectedComponents() )
			{
				// The built editor is tried first, then the template editor as a fallback.
				object componentOfBaseElement = GetBuiltEditorOf( baseElement );

				if( componentOfBaseElement == null )
				{
					componentOfBaseElement = GetTemplateEditorOf( baseElement );
				}

				if( componentOfBaseElement != null )
				{
					GridElement theGridElement = componentOfBaseElement as GridElement;

					// Because && binds tighter than ||, the first test is "a GridElement with no
					// GridControl". Any of the three tests clears the highlight.
					if( ( theGridElement != null ) && ( theGridElement.GridControl == null ) ||
						( componentOfBaseElement == m_highlightedElement ) ||
						( ( componentOfBaseElement is Group ) && ( ( Group )componentOfBaseElement ).SideMargin == m_highlightedElement ) )
					{
						// Clearing the field itself means the highlight stays gone after this
						// paint, not just for this pass.
						m_highlightedElement = null;
						highlightedElementNotInSelectedList = false;
					}

					// When the grid uses DataRowTemplateStyles, the selection of a data cell is
					// repeated on the cell with the same field name in every data row.
					if( ( componentOfBaseElement is DataCell )
						&& ( ( ( DataCell )componentOfBaseElement ).ParentGrid.DataRowTemplateStyles.Count > 0 ) )
					{
						// We must paint nested selected DataCells because the user expect
						// The DataCell to be painted when the DataRowTemplateStyles is sets
						foreach( CellRow cellRow in ( ( DataCell )componentOfBaseElement ).ParentGrid.DataRows )
						{
							this.PaintSelectedElement( graphics, cellRow.Cells[ ( ( Cell )componentOfBaseElement ).FieldName ] );
						}
					}
					else if( ( baseElement is DataRow ) && ( ( ( DataRow )baseElement ).ParentGrid.DataRowTemplateStyles.Count > 0 ) )
					{
						// We must paint nested selected DataCells because the user expect
						// The DataRow to be painted when the DataRowTemplateStyles is sets
						DetailGrid grid = ( ( DataRow )baseElement ).ParentGrid;

						// Master-grid rows come from the IDE grid; detail-grid rows come from that
						// grid's built editor.
						if( IsMasterGrid( grid ) )
						{
							foreach( Row row in this.IDEGridControl.DataRows )
							{
								this.PaintSelectedElement( graphics, row );
							}
						}
						else
						{
							DetailGrid dg = GetBuiltEditorOf( grid ) as DetailGrid;

							foreach( Row row in dg.DataRows )
							{
								this.PaintSelectedElement( graphics, row );
							}
						}
					}
					else if( componentOfBaseElement is DesignGroupByRow )
					{
						DesignGroupByRow groupByRow = ( DesignGroupByRow )componentOfBaseElement;

						this.PaintSelectedElement( graphics, groupByRow );
					}
					else if( componentOfBaseElement is VisualGridElement )
					{
						// Any other visual element gets the plain bordered overlay.
						this.PaintSelectedElement( graphics, ( VisualGridElement )componentOfBaseElement );
					}
					else if( componentOfBaseElement is DetailGrid )
					{
						// A detail grid is shown by its top and bottom margins plus the part of
						// its side margin between them.
						DetailGrid theEditor = ( DetailGrid )componentOfBaseElement;

						//Paint top bottom
						this.PaintSelectedElement( graphics, theEditor.TopMargin );

						//Paint bottom margin
						this.PaintSelectedElement( graphics, theEditor.BottomMargin );

						//Paint Side margin
						Rectangle rect = this.CalculateDetailGridSelectionRectangle( theEditor );
						this.PaintSelectedElementRectangle( graphics, theEditor.SideMargin.BackColor, rect );
					}
					else if( componentOfBaseElement is GroupEditor )
					{
						GroupEditor eitd = ( GroupEditor )componentOfBaseElement;
						this.PaintSelectedElement( graphics, eitd.SideMargin );
					}
					else if( baseElement is Column )
					{
						// Columns are resolved from the persisted component itself, since it may
						// map to a column inside a built detail grid.
						Column persistedColumn = baseElement as Column;
						Column selectedDetailGridColumn = null;
						DetailGrid selectedDetailGrid = null;

						this.GetBuiltElementsOfPersistedColumn( ref selectedDetailGrid, ref selectedDetailGridColumn, persistedColumn );

						if( ( selectedDetailGridColumn != null ) && ( selectedDetailGrid != null ) )
						{
							// False asks PaintSelectedColumn for the selected style; the highlight
							// path below passes true.
							this.PaintSelectedColumn( graphics, selectedDetailGrid, selectedDetailGridColumn, false );
						}
					}
				}
			}

			// Highlight painting covers only an element that is still set and was not cleared
			// during the selection pass.
			if( ( highlightedElementNotInSelectedList ) && ( m_highlightedElement != null ) )
			{
				if( m_highlightedElement is Column )
				{
					Column builtEditor = ( Column )m_highlightedElement;
					Column persistedEditor = null;

					// The persisted column is found by FieldName, either in the persisted master
					// grid or in the DetailGridEditor's persisted template.
					if( IsMasterGrid( builtEditor.ParentGrid ) )
					{
						persistedEditor = this.PersistedGridControl.Columns[ builtEditor.FieldName ];
					}
					else
					{
						DetailGridEditor parentBuiltEditor = builtEditor.ParentGrid as DetailGridEditor;
						persistedEditor = parentBuiltEditor.PersistedDetailGridTemplate.Columns[ builtEditor.FieldName ];
					}
					DetailGrid detailGrid = null;
					// builtEditor is passed by ref, so the column actually painted may be the one
					// this lookup returns.
					this.GetBuiltElementsOfPersistedColumn( ref detailGrid, ref builtEditor, persistedEditor );
					this.PaintSelectedColumn( graphics, detailGrid, builtEditor, true );
				}
				else if( ( m_highlightedElement is DataCell ) && ( ( ( Cell )m_highlightedElement ).ParentGrid.DataRowTemplateStyles.Count > 0 ) )
				{
					Cell highlitedCell = ( Cell )m_highlightedElement;
					string theFieldName = highlitedCell.FieldName;

					foreach( CellRow cellRow in highlitedCell.ParentGrid.DataRows )
					{
						this.PaintHighlightedElement( graphics, cellRow.Cells[ theFieldName ] );
					}
				}
				else if( ( m_highlightedElement is DataRow ) && ( ( ( DataRow )m_highlightedElement ).ParentGrid.DataRowTemplateStyles.Count > 0 ) )
				{
					DetailGrid grid = ( ( DataRow )m_highlightedElement ).ParentGrid;

					foreach( Row row in grid.DataRows )
					{
						this.PaintHighlightedElement( graphics, row );
					}
				}
				else if( m_highlightedElement is DesignGroupByRow )
				{
					DesignGroupByRow groupByRow = ( DesignGroupByRow )m_highlightedElement;
					this.PaintHighlightedElement( graphics, groupByRow );
				}
				else if( m_highlightedElement is DataRow )
				{
					// A DataRow is highlighted only while its mapped component still exists.
					if( GridElementComponentExist( ( IComponent )m_builtEditorDictionary[ m_highlightedElement ] ) )
					{
						this.PaintHighlightedElement( graphics, ( VisualGridElement )m_highlightedElement );
					}
				}
				else if( m_highlightedElement is VisualGridElement )
				{
					this.PaintHighlightedElement( graphics, ( VisualGridElement )m_highlightedElement );
				}
				else if( ( m_highlightedElement is DetailGrid ) && ( GridElementComponentExist( m_highlightedElement ) ) )
				{
					// Paint DetailGrids
					DetailGrid theEditor = ( DetailGrid )GetBuiltEditorOf( m_highlightedElement );

					if( theEditor != null )
					{
						//Paint top bottom
						this.PaintHighlightedElement( graphics, theEditor.TopMargin );

						//Paint bottom margin
						this.PaintHighlightedElement( graphics, theEditor.BottomMargin );

						//Paint Side margin
						Rectangle rect = this.CalculateDetailGridSelectionRectangle( theEditor );
						this.PaintHighlightedElementRectangle( graphics, theEditor.SideMargin.BackColor, rect );
					}
				}
			}
		}
		
		/// <summary>
		/// Returns the side margin's bordered rectangle minus the strips covered by the top and
		/// bottom margins. Example: client Y 100, height 200, all borders 1, and both margins 10
		/// high with borders 1. Y moves by -1+10+1+1 to 111. Height becomes 200+2-10-10-4 = 178, so
		/// the result spans Y 111 to 289.
		/// </summary>
		private Rectangle CalculateDetailGridSelectionRectangle( DetailGrid element )
		{
			VisualGridElement sideMargin = element.SideMargin;
			VisualGridElement topMargin = element.TopMargin;
			VisualGridElement bottomMargin = element.BottomMargin;

			Rectangle margin = sideMargin.ClientRectangleToGrid( sideMargin.ClientRectangle );
			Borders sideMarginBorders = sideMargin.Borders;

			margin.Offset( -sideMarginBorders.Left,
				-sideMarginBorders.Top + topMargin.ClientRectangle.Height + topMargin.Borders.Top + topMargin.Borders.Bottom );

			margin.Width = margin.Width + ( sideMargin.Borders.Left + sideMargin.Borders.Right );
			margin.Height = margin.Height + ( sideMargin.Borders.Bottom + sideMargin.Borders.Top -
				topMargin.ClientRectangle.Height - bottomMargin.ClientRectangle.Height -
				topMargin.Borders.Top - topMargin.Borders.Bottom - bottomMargin.Borders.Top - bottomMargin.Borders.Bottom );

			return margin;
		}

		/// <summary>
		/// Fills with a light downward diagonal hatch. The hatch color is GetHighlightColor of the
		/// element's back color at SelectedAlphaFactor alpha, over the same color at alpha 50.
		/// </summary>
		private void PaintSelectedElementRectangle( Graphics graphics, Color elementBackColor, Rectangle rectangle )
		{
			Color highlightColor = this.GetHighlightColor( elementBackColor );

			using( Brush diagBrush = new HatchBrush( HatchStyle.LightDownwardDiagonal,
				Color.FromArgb( GridControlEditor.SelectedAlphaFactor, highlightColor ),
				Color.FromArgb( 50, highlightColor ) ) )
			{
				graphics.FillRectangle( diagBrush, rectangle );
			}
		}

		/// <summary>
		/// Grows the client rectangle, in grid coordinates, by the element's borders. For example,
		/// (10,20,100,18) with 1-pixel borders becomes (9,19,102,20).
		/// </summary>
		private void PaintSelectedElement( Graphics graphics, VisualGridElement element )
		{
			Rectangle theclientRectangle;

			// Calculate the rectangle of the cell
			theclientRectangle = element.ClientRectangleToGrid( element.ClientRectangle );

			Borders border = element.Borders;
			theclientRectangle.Offset( -border.Left, -element.Borders.Top );
			theclientRectangle.Width = theclientRectangle.Width + ( element.Borders.Left + element.Borders.Right );
			theclientRectangle.Height = theclientRectangle.Height + ( element.Borders.Top + element.Borders.Bottom );

			this.PaintSelectedElementRectangle( graphics, element.BackColor, theclientRectangle );
		}

		#endregion
		#region PaintHighlightedElement private method

		/// <summary>
		/// Fills with a solid brush: GetHighlightColor of the back color at HighlightedAlphaFactor
		/// alpha.
		/// </summary>
		private void PaintHighlightedElementRectangle( Graphics graphics, Color elementBackColor, Rectangle rectangle )
		{
			Color highlightColor = this.GetHighlightColor( elementBackColor );

			using( Brush highlightBrush = new SolidBrush( Color.FromArgb( GridControlEditor.HighlightedAlphaFactor, highlightColor ) ) )
			{
				graphics.FillRectangle( highlightBrush, rectangle );
			}
		}

		/// <summary>
		/// Uses the same bordered rectangle as PaintSelectedElement, but with the solid highlight
		/// fill.
		/// </summary>
		private void PaintHighlightedElement( Graphics graphics, VisualGridElement element )
		{
			Rectangle theclientRectangle;

			// Calculate the rectangle of the cell
			theclientRectangle = element.ClientRectangleToGrid( element.ClientRectangle );

			Borders border = element.Borders;
			theclientRectangle.Offset( -border.Left, -element.Borders.Top );
			theclientRectangle.Width = theclientRectangle.Width + ( element.Borders.Left + element.Borders.Right );
			theclientRectangle.Height = theclientRectangle.Height + ( element.Borders.Top + element.Borders.Bottom );

			this.PaintHighlightedElementRectangle( graphics, element.BackColor, theclientRectangle );
		}

		#endregion
		#region GridControlEditor private method

		/// <summary>
		/// Pairs the persisted cell for persistedCol in persistedRow with the built cell of the
		/// same field, then brings the built cell up to date. A data row with no template editor
		/// uses the DataRowTemplate of the IDE grid or of the built detail grid. When both cells
		/// exist, the persisted cell can be registered as a component, and the pair is mapped,
		/// subscribed and copied.
		/// </summary>
		private void UpdateCellComponent( Column persistedCol, CellRow persistedRow, bool createCellComponent )
		{
			if( persistedCol == null )
				throw new ArgumentNullException( "persistedCol" );

			if( persistedRow == null )
				throw new ArgumentNullException( "persistedRow" );

			CellRow builtCellRow = GetTemplateEditorOf( persistedRow ) as CellRow;

			if( ( builtCellRow == null ) && ( persistedRow is DataRow ) )
			{
				// this row is child of a detail grid, so template rows are in DataRowTemplate
				DetailGrid theParentBuiltDetailGrid = null;
				// The master grid's built rows live on the IDE grid; a detail grid's live on its
				// template editor.
				if( IsMasterGrid( persistedRow.ParentGrid ) == true )
					builtCellRow = this.IDEGridControl.DataRowTemplate;
				else
				{
					theParentBuiltDetailGrid = GetTemplateEditorOf( persistedRow.ParentGrid ) as DetailGrid;
					builtCellRow = theParentBuiltDetailGrid.DataRowTemplate;
				}
			}

			if( builtCellRow != null )
			{
				// Get the built cell and the persisted cell. When the column is being handled by the
				// persisted column, it can retrieve the built editors
				Cell builtEdCell = builtCellRow.Cells[ persistedCol.FieldName ];
				Cell persistedEdCell = persistedRow.Cells[ persistedCol.FieldName ];

				if( ( builtEdCell != null ) && ( persistedEdCell != null ) )
				{
					//AD-309 if the row is on the IDE grid and the cell doesn't have a corresponding component,
					// add the designer
					//AD-402 add the component if createCellComponent is true
					if( createCellComponent && !GridElementComponentExist( persistedEdCell ) )
					{
						// m_addingFromVerb is a counter raised around the container add and always
						// lowered in finally, so nested adds stay balanced.
						++m_addingFromVerb;
						try
						{
							// The add is wrapped in change notifications on the Cells property of
							// the cell's parent row.
							PropertyDescriptor cellsProperty = TypeDescriptor.GetProperties( typeof( CellRow ) ) [ "Cells" ];

							this.ComponentChangeService.OnComponentChanging( persistedEdCell.ParentRow,
								( MemberDescriptor )cellsProperty );
							this.DesignerHost.Container.Add( persistedEdCell,
							  this.CreateCellComponentName( persistedRow, persistedCol ) );
							this.ComponentChangeService.OnComponentChanged( persistedEdCell.ParentRow,
								( MemberDescriptor )cellsProperty, null, null );
						}
						finally
						{
							--m_addingFromVerb;
						}
					}

					// The mapping is made only when the persisted cell has none. An existing key
					// for the built cell is overwritten, otherwise a new entry is added.
					if( ( persistedEdCell != null ) && ( ( this.GetTemplateEditorOf( persistedEdCell ) ) == null ) )
					{
						//elses are there to be safe, should not be necessary
						if( m_templateEditorDictionary.Contains( builtEdCell ) )
						{
							m_templateEditorDictionary[ builtEdCell ] = persistedEdCell;
						}
						else
						{
							AddToTemplateEditorDictionary( builtEdCell, persistedEdCell );
						}
					}

					// Subscribe to this cell's events
					SubscribeToCellEvents( builtEdCell, true );

					//AD - 398 copy all properties of persisted cell.
					this.CopyComponentProperties( persistedEdCell, builtEdCell );

					if( persistedEdCell is SummaryCell )
					{
						// Summary cells are forced visible after the property copy, whatever the
						// persisted value.
						builtEdCell.Visible = true;
					}

					// NullText always equals data type when bound
					if( persistedRow is DataRow )
					{
						// Data-row cells show the column type's full name as null text, e.g.
						// "System.Int32".
						builtEdCell.NullText = persistedCol.DataType.ToString();
					}
				}
			}
		}

		///<summary>
		///This method updates the DataRowTemplate column components. It should be called each time
		///a column component is changed.
		///AD-369
		///</summary>
		private void UpdateDataRowComponent( bool createCellComponents )
		{
			// Without a designer host nothing is done. If the persisted DataRowTemplate still has
			// a component, the deleted look is turned off and the template pair is mapped;
			// otherwise the deleted look is shown.
			if( this.DesignerHost == null )
				return;

			//is true if NOT deleted
			if( GridElementComponentExist( this.PersistedGridControl.DataRowTemplate ) )
			{
				SetDeletedDataRowTemplateAppearance( false );

				if( GetTemplateEditorOf( this.PersistedGridControl.DataRowTemplate ) == null )
				{
					if( m_templateEditorDictionary.Contains( this.IDEGridControl.DataRowTemplate ) )
					{
						m_templateEditorDictionary[ this.IDEGridControl.DataRowTemplate ] = this.PersistedGridControl.DataRowTemplate;
					}
					else
					{
						AddToTemplateEditorDictionary( this.IDEGridControl.DataRowTemplate, this.PersistedGridControl.DataRowTemplate );
					}
				}
			}
			else
			{
				SetDeletedDataRowTemplateAppearance( true );
				// A deleted template never gets cell components, whatever the caller asked.
				createCellComponents = false;
			}
        	
			this.UpdateRowCells( this.PersistedGridControl.DataRowTemplate, createCellComponents );
		}

		///<summary>
		///This method updates the DataRowTemplate column components. It should be called each time
		///a column component is changed.
		///AD-369
		///</summary>
		private void UpdateDataRowComponent( DetailGrid newPersistedDetailGrid, DetailGrid newIDEDetailGrid, bool createCellComponents )
		{
			// Always applies the deleted look when the detail template has no component.
			this.UpdateDataRowComponent( newPersistedDetailGrid, newIDEDetailGrid, createCellComponents, true );
		}

		/// <summary>
		/// Detail-grid form of the master version. With setDeletedAppearence false, the IDE detail
		/// grid's look is left as is when its template is deleted, but cell creation is still
		/// turned off.
		/// </summary>
		private void UpdateDataRowComponent( DetailGrid newPersistedDetailGrid, DetailGrid newIDEDetailGrid,
			bool createCellComponents, bool setDeletedAppearence )
		{
			if( this.DesignerHost == null )
				return;

			if( GridElementComponentExist( newPersistedDetailGrid.DataRowTemplate ) )
			{
				SetDeletedDataRowTemplateAppearance( newIDEDetailGrid, false );

				if( GetTemplateEditorOf( newPersistedDetailGrid.DataRowTemplate ) == null )
				{
					if( m_templateEditorDictionary.Contains( newIDEDetailGrid.DataRowTemplate ) )
					{
						m_templateEditorDictionary[ newIDEDetailGrid.DataRowTemplate ] = newPersistedDetailGrid.DataRowTemplate;
					}
					else
					{
						AddToTemplateEditorDictionary( newIDEDetailGrid.DataRowTemplate, newPersistedDetailGrid.DataRowTemplate );
					}
				}
			}
			else
			{
				if( setDeletedAppearence )
				{
					SetDeletedDataRowTemplateAppearance( newIDEDetailGrid, true );
				}

				createCellComponents = false;
			}

			this.UpdateRowCells( newPersistedDetailGrid, newIDEDetailGrid, newPersistedDetailGrid.DataRowTemplate, createCellComponents );
		}

		/// <summary>
		/// Rebuilds the built detail grid's columns from the persisted template. First, unlinked
		/// DataBoundColumns are destroyed and removed, and columns that still have a component are
		/// collected in order. Then the built columns are cleared and recreated, registering
		/// uncollected columns as new components. An empty column is appended at the end.
		/// </summary>
		private void UpdateColumnComponents( DetailGrid persistedDetailGridTemplate, DetailGrid ideDetailGridTemplate, bool createPersistedElements )
		{
			if( this.DesignerHost == null )
				return;

			System.Collections.ArrayList persistedColumnsFound = new System.Collections.ArrayList();

			// Iterating backward keeps indexes valid while removing. Insert(0) then restores the
			// original order, e.g. i = 2, 1, 0 yields [c0, c1, c2].
			for( int i = persistedDetailGridTemplate.Columns.Count - 1; i >= 0; i-- )
			{
				Column column = persistedDetailGridTemplate.Columns[ i ];

				if( column is DataBoundColumn )
				{
					if( ( ( DataBoundColumn )column ).Linked )
					{
						if( GridElementComponentExist( column ) )
						{
							persistedColumnsFound.Insert( 0, column );
						}
					}
					else
					{
						this.DestroyComponent( column );
						persistedDetailGridTemplate.Columns.Remove( column );
					}
				}
				else if( GridElementComponentExist( column ) )
				{
					persistedColumnsFound.Insert( 0, column );
				}
			}

			this.IDEGridControl.BeginInit();
			ideDetailGridTemplate.BeginInit();

			try
			{
				ideDetailGridTemplate.Columns.Clear();

				foreach( Column persistedCol in persistedDetailGridTemplate.Columns )
				{
					// Columns without a component are registered, unless they are DataBoundColumns
					// that are not Linked.
					if( !( persistedColumnsFound.Contains( persistedCol ) ) && ( !( persistedCol is DataBoundColumn ) || ( persistedCol is DataBoundColumn && ( ( DataBoundColumn )persistedCol ).Linked ) ) )
					{
						// The component name is based on "col" plus the field name.
						string name = this.CreateComponentName( "col" + persistedCol.FieldName, false );

						// Add the designer at runtime
						// that way the cell template editors are retrieved when the designer will be loaded. 
						try
						{
							++m_addingFromVerb;
							this.DesignerHost.Container.Add( ( IComponent )persistedCol, name );
						}
						finally
						{
							--m_addingFromVerb;
						}

						// Add the corresponding built column to the appropriate built detail grid
						Column builtCol = new Column( persistedCol.FieldName, persistedCol.DataType );
						// The built column is created without a cell viewer.
						builtCol.CellViewer = null;

						ideDetailGridTemplate.Columns.Add( builtCol );
						this.SubscribeToColumnEvents( builtCol, true );

						// AD-398 Copy the properties and values of the persisted editor to the built editor.
						this.CopyComponentProperties( persistedCol, builtCol );
						this.AddToTemplateEditorDictionary( builtCol, persistedCol );

						// Creates the cells for the new column in the rows of both detail grids.
						CreateColumnCells( persistedDetailGridTemplate, ideDetailGridTemplate, persistedCol );
					}
				}

				foreach( Column persistedCol in persistedColumnsFound )
				{
					Column builtCol = this.GetTemplateEditorOf( persistedCol ) as Column;

					// A collected column with no built partner gets a fresh one, exactly as in the
					// first loop.
					if( builtCol == null )
					{
						// Create a new built column
						builtCol = new Column( persistedCol.FieldName, persistedCol.DataType );
						builtCol.CellViewer = null;
						ideDetailGridTemplate.Columns.Add( builtCol );
						this.SubscribeToColumnEvents( builtCol, true );

						// Copy the properties and values of the persisted editor to the built editor.
						this.CopyComponentProperties( persistedCol, builtCol );
						this.AddToTemplateEditorDictionary( builtCol, persistedCol );

						this.UpdateColumnCells( persistedDetailGridTemplate, ideDetailGridTemplate, persistedCol );
					}
					else
					{
						//VST 379
						if( !ideDetailGridTemplate.Columns.Contains( builtCol ) )
						{
							ideDetailGridTemplate.Columns.Add( builtCol );
							this.SubscribeToColumnEvents( builtCol, true );
						}

						//AD - 398
						this.CopyComponentProperties( persistedCol, builtCol );
						this.CreateColumnCells( persistedDetailGridTemplate, ideDetailGridTemplate, persistedCol );
					}
				}

				// A trailing empty column is added to the built detail grid.
				this.CreateEmptyDetailColumn( ideDetailGridTemplate, false );
			}
			finally
			{
				//AD - 432
				persistedColumnsFound.Clear();

				// The detail template ends init first, then the detail grids are refreshed, then
				// the IDE grid ends init.
				ideDetailGridTemplate.EndInit();
				this.IDEGridControl.UpdateDetailGrids();
				this.IDEGridControl.EndInit();
			}
		}

		///<summary>
		///This method updates the column components. It should be called each time
		///a columns collection property is changed.
		///</summary>
		private void UpdateColumnComponents( bool createPersistedElements )
		{
			// Master-grid form of the detail overload: it works on the IDE grid's own columns. It
			// passes createPersistedElements to UpdateColumnCells, adds an empty column with
			// CreateEmptyColumn, and does not call UpdateDetailGrids.
			if( this.DesignerHost == null )
				return;

			ArrayList persistedColumnsFound = new ArrayList();

			// Same backward pass as the detail overload: unlinked data-bound columns are destroyed
			// and removed, and columns with a component are kept in their original order.
			for( int i = this.PersistedGridControl.Columns.Count - 1; i >= 0; i-- )
			{
				Column column = this.PersistedGridControl.Columns[ i ];

				if( column is DataBoundColumn )
				{
					if( ( ( DataBoundColumn )column ).Linked )
					{
						if( GridElementComponentExist( column ) )
						{
							persistedColumnsFound.Insert( 0, column );
						}
					}
					else
					{
						this.DestroyComponent( column );
						this.PersistedGridControl.Columns.Remove( column );
					}
				}
				else if( GridElementComponentExist( column ) )
				{
					persistedColumnsFound.Insert( 0, column );
				}
			}

			this.IDEGridControl.BeginInit();

			try
			{
				// All built columns are dropped and rebuilt from the persisted list below.
				this.IDEGridControl.Columns.Clear();

				foreach( Column persistedCol in this.PersistedGridControl.Columns )
				{
					// skip column if already available
					if( !( persistedColumnsFound.Contains( persistedCol ) ) && ( !( persistedCol is DataBoundColumn ) || ( persistedCol is DataBoundColumn && ( ( DataBoundColumn )persistedCol ).Linked ) ) )
					{
						string name = this.CreateComponentName( "col" + persistedCol.FieldName, false );

						// Add the designer at runtime
						// that way the cell template editors are retrieved when the designer will be loaded. 
						try
						{
							++m_addingFromVerb;
							this.DesignerHost.Container.Add( ( IComponent )persistedCol, name );
						}
						finally
						{
							--m_addingFromVerb;
						}

						// Add the corresponding built column to the built grid
						Column builtCol = new Column( persistedCol.FieldName, persistedCol.DataType );
						builtCol.CellViewer = null;

						this.IDEGridControl.Columns.Add( builtCol );
						this.SubscribeToColumnEvents( builtCol, true );

						// AD-398 Copy the properties and values of the persisted editor to the built editor.
						this.CopyComponentProperties( persistedCol, builtCol );
						AddToTemplateEditorDictionary( builtCol, persistedCol );

						CreateColumnCells( persistedCol );

					}
				}

				foreach( Column persistedCol in persistedColumnsFound )
				{
					Column builtCol = this.GetTemplateEditorOf( persistedCol ) as Column;

					if( builtCol == null )
					{
						// Create a new built column
						builtCol = new Column( persistedCol.FieldName, persistedCol.DataType );
						builtCol.CellViewer = null;
						this.IDEGridControl.Columns.Add( builtCol );
						this.SubscribeToColumnEvents( builtCol, true );

						// AD-398 Copy the properties and values of the persisted editor to the built editor.
						this.CopyComponentProperties( persistedCol, builtCol );
						AddToTemplateEditorDictionary( builtCol, persistedCol );

						// Unlike the detail overload, cell updating here receives
						// createPersistedElements.
						this.UpdateColumnCells( persistedCol, createPersistedElements );
					}
					else
					{
						//VST #379
						if( !IDEGridControl.Columns.Contains( builtCol ) )
						{
							this.IDEGridControl.Columns.Add( builtCol );
							this.SubscribeToColumnEvents( builtCol, true );
						}

						// AD-398 Copy the properties and values of the persisted editor to the built editor.
						this.CopyComponentProperties( persistedCol, builtCol );
						CreateColumnCells( persistedCol );

					}
				}

				// A trailing empty column is added to the IDE grid.
				this.CreateEmptyColumn( false );
			}
			finally
			{
				this.IDEGridControl.EndInit();
				persistedColumnsFound.Clear();
			}
		}

		#endregion
	}
}
