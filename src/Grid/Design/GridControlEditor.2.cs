using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Collections;

using Xceed.Grid.Collections;

namespace Xceed.Grid.Design
{
	internal partial class GridControlEditor : Xceed.UI.ThemedControl
	{

		/// <summary>
		/// Walks a path of indexes down nested detail grid templates, one level per call. For the
		/// path [2, 0] starting at level 0, it returns
		/// detailGrid.DetailGridTemplates[2].DetailGridTemplates[0]. The path must have at least
		/// currentLevel + 1 entries.
		/// </summary>
		private DetailGrid GetGlobalDetailGridTemplate( DetailGrid detailGrid, ArrayList detailGridIndex, int currentLevel )
		{
			if( currentLevel != detailGridIndex.Count - 1 )
			{
				return this.GetGlobalDetailGridTemplate( detailGrid.DetailGridTemplates[ ( int )detailGridIndex[ currentLevel ] ], detailGridIndex, currentLevel + 1 );
			}
			else
			{
				// Last index of the path, so this template is the result.
				return detailGrid.DetailGridTemplates[ ( int )detailGridIndex[ currentLevel ] ];
			}
		}

		public IComponent GetComponentOfEditor( GridElement element )
		{
			// Built editors are looked up first, and template editors only when no built editor
			// gives a component.
			IComponent returnValue = m_builtEditorDictionary[ element ] as IComponent;
			if( returnValue == null )
			{
				returnValue = m_templateEditorDictionary[ element ] as IComponent;
			}
			return returnValue;
		}

		//
		// Calculate the min with necessary to display all the control properly
		//
		// Should be called before making the changes to have the original min with
		//
		public int GetRequiredMinHeight()
		{
			// Each row adds its height plus one pixel. For example, three header rows of 20 pixels
			// add 63.
			int minHeight = 0;

			// Rows are summed from the preview grid, not the persisted one, so it must already
			// exist.
			if( this.IDEGridControl == null )
			{
				throw new Exception( "Internal error in the grid designer. (17)" );
			}

			// Get the height of all the header and footer rows
			foreach( Row r in this.IDEGridControl.FixedHeaderRows )
			{
				minHeight += r.Height + 1;
			}

			foreach( Row r in this.IDEGridControl.HeaderRows )
			{
				minHeight += r.Height + 1;
			}

			foreach( Row r in this.IDEGridControl.FooterRows )
			{
				minHeight += r.Height + 1;
			}

			foreach( Row r in this.IDEGridControl.FixedFooterRows )
			{
				minHeight += r.Height + 1;
			}

			foreach( Group g in this.IDEGridControl.Groups )
			{
				// Groups add only their header and footer rows, including those of nested groups.
				minHeight += this.GetRequiredGroupMinHeight( g );
			}

			foreach( Row r in this.IDEGridControl.DataRows )
			{
				minHeight += r.Height + 1;
			}

			// Room for the horizontal scroll bar is added once, whatever the number of rows.
			minHeight += SystemInformation.HorizontalScrollBarHeight;

			// Add 4 pixel to make sure that the scroll bars are not visible

			minHeight += 4;

			return minHeight;
		}

		/// <summary>
		/// Recursive so that groups nested at any depth count toward the height.
		/// </summary>
		private int GetRequiredGroupMinHeight( Group group )
		{
			int minHeight = 0;

			// Get the height of all the header and footer rows
			foreach( Row r in group.HeaderRows )
			{
				minHeight += r.Height + 1;
			}

			foreach( Row r in group.FooterRows )
			{
				minHeight += r.Height + 1;
			}

			foreach( Group g in group.Groups )
			{
				minHeight += this.GetRequiredGroupMinHeight( g );
			}

			return minHeight;
		}

		public bool GridElementComponentExist( IComponent persistedElement )
		{
			bool returnValue = false;
			// Compares by reference over every component in the container. An equal but distinct
			// object does not count as present.
			foreach( IComponent component in this.DesignerHost.Container.Components )
			{
				if( component == persistedElement )
				{
					returnValue = true;
					break;
				}
			}
			return returnValue;
		}

		//
		// version added in 2.2.30
		//
		private void InsertDataRowStyle( DetailGrid targetPersistedDetailGrid, int insertionIndex )
		{
			//
			// This method add a new data row style component in the designer.
			//
			// When a style is addded, ideGrid.DataRowTemplate.ResetStyle()
			// and persistedGrid.DataRowTemplate.ResetStyle() are called.
			// It means that the DataRowTemplate must become available as a designer component.
			//
			// For the source generation to work, if it's the first datarow style
			// that is added into the grid, we have two options:
			//
			// 1)convert the DataRowTemplate into a designer component (GridControlEditor.RestoreDataRowTemplateComponent())
			// and then copy all the properties except the base properties from persistedGrid.DataRowTemplate into the new component.
			//
			// 2)create a new totaly default datarow style and add it into
			// the grid first (it can then be proprely visible into the IDE),
			// and add the other style at index 1.
			//
			// If DataRowTemplate already exists as a designer component,
			// just add the new style to the persistedGrid and IDEGrid.

			if( this.DesignerHost == null )
			{
				throw new Exception( "Internal error in the grid designer. (44)" );
			}
			if( this.PersistedGridControl == null )
			{
				throw new Exception( "Internal error in the grid designer. (45)" );
			}
			// An index of -1 means append. An index equal to Count also appends, through Insert.
			if( insertionIndex < -1 || insertionIndex > targetPersistedDetailGrid.DataRowTemplateStyles.Count )
			{
				throw new ArgumentOutOfRangeException( "insertionIndex", insertionIndex, "must be between -1 and DataRowTemplateStyles.Count." );
			}

			bool isMasterGrid = this.IsMasterGrid( targetPersistedDetailGrid );

			// If the target grid is the global master grid, we can simply call the internal insert function.
			// Avoids getting the IDE grid and just delegate the work to the master InsertDataRowStyle function.
			if( isMasterGrid )
			{
				// The master grid uses the overload that works on PersistedGridControl and
				// IDEGridControl directly.
				this.InsertDataRowStyle( insertionIndex );
				return;
			}

			// If the grid is not the master grid, get the matchin master grid equivalent of the style.
			DetailGrid equivalentIDEDetailGrid;
			VisualGridElementStyle firstCustomStyle = null;

			equivalentIDEDetailGrid = this.GetTemplateEditorOf( targetPersistedDetailGrid ) as DetailGrid;

			// With no styles yet, the loop runs twice. The first pass creates a style carrying the
			// current data row look, and the second adds the requested new style. With index -1
			// they end up at 0 and 1.
			int loopCount = 1;
			if( targetPersistedDetailGrid.DataRowTemplateStyles.Count == 0 )
			{
				loopCount = 2;
			}

			// Each pass commits its own transaction, so adding the first style leaves two undo
			// steps.
			for( int i = 0; i < loopCount; i++ )
			{
				//create the designer transaction (undo support)
				using( DesignerTransaction transAdd = this.DesignerHost.CreateTransaction( "Add data row style" ) )
				{
					// Create the new style component
					try
					{
						// The counter is raised only around CreateComponent and lowered in
						// finally, so a failed creation leaves it balanced.
						m_addingFromVerb++;

						//use datarowtemplateStyle default base name at first ("style")
						firstCustomStyle = (VisualGridElementStyle)this.DesignerHost.CreateComponent( typeof( VisualGridElementStyle ), this.CreateComponentName( "dataRowStyle", true ) ) ;
					}
					finally
					{
						m_addingFromVerb--;
					}

					// when the style component is added to the styles collection, the datarow default style is reseted
					// so we copy datarow props to style, then reset.
					if( loopCount > 1 && i == 0 )
					{
						CopyComponentProperties( targetPersistedDetailGrid.DataRowTemplate, firstCustomStyle );

						// reset datarow props, which are now set in the style
						targetPersistedDetailGrid.DataRowTemplate.ResetStyle();

						// The preview template is reset as well, so both grids stay in step.
						equivalentIDEDetailGrid.DataRowTemplate.ResetStyle();
					}

					// Add the component into the collection (updates the persisted grid)
					if( insertionIndex == -1 )
					{
						targetPersistedDetailGrid.DataRowTemplateStyles.Add( firstCustomStyle );
					}
					else
					{
						targetPersistedDetailGrid.DataRowTemplateStyles.Insert( insertionIndex, firstCustomStyle );
					}

					// Add an editor for the new component.
					// The editor will update the IDE grid.
					// If insertionIndex is invalid (-1 or > Count - 1), AddDataRowStyleEditor() will call DataRowTemplateStyles.Add().
					this.AddDataRowStyleEditor( equivalentIDEDetailGrid, insertionIndex, firstCustomStyle );

					// Select the new style component
					this.SelectComponent( firstCustomStyle, true );

					//commit the transaction (undo support)
					transAdd.Commit();
				}

			}

			// Build the IDE grid to show the new row style
			this.Build( true );

		}

		//
		// version added in 2.2.30
		//
		private void InsertDataRowStyle( int insertionIndex )
		{
			//
			// This method add a new data row style component in the designer.
			//
			// When a style is addded, ideGrid.DataRowTemplate.ResetStyle()
			// and persistedGrid.DataRowTemplate.ResetStyle() are called.
			// It means that the DataRowTemplate must become available as a designer component.
			//
			// For the source generation to work, if it's the first datarow style
			// that is added into the grid, we have two options:
			//
			// 1)convert the DataRowTemplate into a designer component (GridControlEditor.RestoreDataRowTemplateComponent())
			// and then copy all the properties except the base properties from persistedGrid.DataRowTemplate into the new component.
			//
			// 2)create a new totaly default datarow style and add it into
			// the grid first (it can then be proprely visible into the IDE),
			// and add the other style at index 1.
			//
			// If DataRowTemplate already exists as a designer component,
			// just add the new style to the persistedGrid and IDEGrid.

			if( this.DesignerHost == null )
			{
				throw new Exception( "Internal error in the grid designer. (44)" );
			}
			if( this.PersistedGridControl == null )
			{
				throw new Exception( "Internal error in the grid designer. (45)" );
			}
			if( insertionIndex < -1 || insertionIndex > this.PersistedGridControl.DataRowTemplateStyles.Count )
			{
				throw new ArgumentOutOfRangeException( "insertionIndex", insertionIndex, "must be between -1 and DataRowTemplateStyles.Count." );
			}

			VisualGridElementStyle firstCustomStyle = null;

			// Same two-pass rule as the detail grid overload: an empty style list first gets a
			// copy of the current data row look.
			int loopCount = 1;
			if( this.PersistedGridControl.DataRowTemplateStyles.Count == 0 )
			{
				loopCount = 2;
			}

			for( int i = 0; i < loopCount; i++ )
			{
				//create the designer transaction (undo support)
				using( DesignerTransaction transAdd = this.DesignerHost.CreateTransaction( "Add data row style" ) )
				{
					// Create the new style component
					try
					{
						m_addingFromVerb++;

						//use datarowtemplateStyle default base name at first ("style")
						firstCustomStyle = (VisualGridElementStyle)this.DesignerHost.CreateComponent( typeof( VisualGridElementStyle ), 
						this.CreateComponentName( "dataRowStyle", true ) ) ;
					}
					finally
					{
						m_addingFromVerb--;
					}

					// when the style component is added to the styles collection, the datarow default style is reseted
					// so we copy datarow props to style, then reset.
					if( loopCount > 1 && i == 0 )
					{
						CopyComponentProperties( this.PersistedGridControl.DataRowTemplate, firstCustomStyle );

						// reset datarow props, which are now set in the style
						this.PersistedGridControl.DataRowTemplate.ResetStyle();

						// Resets the preview template too, so the preview matches the persisted
						// grid.
						this.IDEGridControl.DataRowTemplate.ResetStyle();
					}

					// Add the component into the collection (updates the persisted grid)
					if( insertionIndex == -1 )
					{
						this.PersistedGridControl.DataRowTemplateStyles.Add( firstCustomStyle );
					}
					else
					{
						this.PersistedGridControl.DataRowTemplateStyles.Insert( insertionIndex, firstCustomStyle );
					}

					// Add an editor for the new component.
					// The editor will update the IDE grid.
					// If insertionIndex is invalid (-1 or > Count - 1), AddDataRowStyleEditor() will call DataRowTemplateStyles.Add().
					this.AddDataRowStyleEditor( insertionIndex, firstCustomStyle );

					// Select the new style component
					this.SelectComponent( firstCustomStyle, true );

					//commit the transaction (undo support)
					transAdd.Commit();
				}

			}

			// Build the IDE grid to show the new row style
			this.Build( true );

		}

		//
		// version added in 2.2.30
		//
		public void InsertDataRowStyle( DetailGrid targetPersistedDetailGrid, VisualGridElementStyle style )
		{
			//
			// inserter for designer verb, easier to get the index when working with 
			// targetPersistedDDetailGrid.DataRowTemplateStyles		
			//

			if( this.PersistedGridControl == null )
			{
				throw new Exception( "Internal error in the grid designer. (19)" );
			}

			if( style == null )
			{
				throw new ArgumentNullException( "style" );
			}

			try
			{
				// The counter is raised around the whole insertion and lowered in finally. The
				// nested calls raise it further.
				m_addingFromVerb++;

				// IndexOf places the new style before the given one. A style not in the collection
				// gives -1, which appends.
				this.InsertDataRowStyle( targetPersistedDetailGrid, targetPersistedDetailGrid.DataRowTemplateStyles.IndexOf( style ) );
			}
			finally
			{
				m_addingFromVerb--;
			}
		}

		//
		// version added in 2.2.30
		//
		public void InsertDataRowStyle( VisualGridElementStyle style )
		{
			//
			// inserter for designer verb, easier to get the index when working with 
			// PersistedGridControl.datarowtemplateStyles
			//

			if( this.PersistedGridControl == null )
			{
				throw new Exception( "Internal error in the grid designer. (19)" );
			}

			if( style == null )
			{
				throw new ArgumentNullException( "style" );
			}

			try
			{
				m_addingFromVerb++;

				// Same rule as above: the new style goes before the given one, or at the end when
				// the style is absent.
				this.InsertDataRowStyle( this.PersistedGridControl.DataRowTemplateStyles.IndexOf( style ) );
			}
			finally
			{
				m_addingFromVerb--;
			}
		}

		public Row InsertRow( Type rowType, Row row )
		{
			if( this.DesignerHost == null )
			{
				throw new Exception( "Internal error in the grid designer. (20)" );
			}
			if( this.PersistedGridControl == null )
			{
				throw new Exception( "Internal error in the grid designer. (21)" );
			}
			if( row == null )
			{
				throw new ArgumentNullException( "row" );
			}

			int insertionIndex = 0;
			RowList persistedRows = null;
			RowList ideRows = null;
			DetailGrid ideDetailGrid = null;
			// A null parent grid takes the master grid branch below.
			DetailGrid persistedDetailGrid = row.ParentGrid;
			Group parentGroup = row.ParentGroup as Group;

			if( !this.IsMasterGrid( persistedDetailGrid ) && persistedDetailGrid != null )
			{
				ideDetailGrid = (DetailGrid)this.GetTemplateEditorOf( persistedDetailGrid );

				if( parentGroup == null )
				{
					if( persistedDetailGrid.FooterRows.IndexOf( row ) >= 0 )
					{
						persistedRows = persistedDetailGrid.FooterRows;
						ideRows = ideDetailGrid.FooterRows;
					}
					// Header rows are checked after footer rows, so if a row were in both lists,
					// the header list would win.
					if( persistedDetailGrid.HeaderRows.IndexOf( row ) >= 0 )
					{
						persistedRows = persistedDetailGrid.HeaderRows;
						ideRows = ideDetailGrid.HeaderRows;
					}
				}
				else
				{
					// Relies on persisted and preview group templates sharing the same order,
					// since the index found here is used on the preview grid.
					int groupIndex = persistedDetailGrid.GroupTemplates.IndexOf( parentGroup );

					if( parentGroup.FooterRows.IndexOf( row ) >= 0 )
					{
						persistedRows = parentGroup.FooterRows;
						ideRows = ideDetailGrid.GroupTemplates[ groupIndex ].FooterRows;
					}
					if( parentGroup.HeaderRows.IndexOf( row ) >= 0 )
					{
						persistedRows = parentGroup.HeaderRows;
						ideRows = ideDetailGrid.GroupTemplates[ groupIndex ].HeaderRows;
					}
				}

				// A data row is inserted at the end of the header rows
				if( persistedRows == null && row is DataRow )
				{
					persistedRows = persistedDetailGrid.HeaderRows;
					ideRows = ideDetailGrid.HeaderRows;
					insertionIndex = persistedDetailGrid.HeaderRows.Count;
				}
				else
				{
					// Otherwise the new row is inserted at the row's own index, so it lands just
					// before that row.
					insertionIndex = persistedRows.IndexOf( row );
				}
			}
			else
			{
				if( parentGroup == null )
				{
					if( this.PersistedGridControl.FixedFooterRows.IndexOf( row ) >= 0 )
					{
						persistedRows = this.PersistedGridControl.FixedFooterRows;
						ideRows = this.IDEGridControl.FixedFooterRows;
					}
					if( this.PersistedGridControl.FixedHeaderRows.IndexOf( row ) >= 0 )
					{
						persistedRows = this.PersistedGridControl.FixedHeaderRows;
						ideRows = this.IDEGridControl.FixedHeaderRows;
					}
					if( this.PersistedGridControl.FooterRows.IndexOf( row ) >= 0 )
					{
						persistedRows = this.PersistedGridControl.FooterRows;
						ideRows = this.IDEGridControl.FooterRows;
					}
					if( this.PersistedGridControl.HeaderRows.IndexOf( row ) >= 0 )
					{
						persistedRows = this.PersistedGridControl.HeaderRows;
						ideRows = this.IDEGridControl.HeaderRows;
					}
				}
				else
				{
					// Same index-matching rule between persisted and preview group templates as
					// for detail grids.
					int groupIndex = this.PersistedGridControl.GroupTemplates.IndexOf( parentGroup );

					if( parentGroup.FooterRows.IndexOf( row ) >= 0 )
					{
						persistedRows = parentGroup.FooterRows;
						ideRows = this.IDEGridControl.GroupTemplates[ groupIndex ].FooterRows;
					}
					if( parentGroup.HeaderRows.IndexOf( row ) >= 0 )
					{
						persistedRows = parentGroup.HeaderRows;
						ideRows = this.IDEGridControl.GroupTemplates[ groupIndex ].HeaderRows;
					}
				}

				// A data row is inserted at the end of the header rows
				if( persistedRows == null && row is DataRow )
				{
					persistedRows = this.PersistedGridControl.HeaderRows;
					ideRows = this.IDEGridControl.HeaderRows;
					insertionIndex = this.PersistedGridControl.HeaderRows.Count;
				}
				else
				{
					insertionIndex = persistedRows.IndexOf( row );
				}
			}

			Row newRow = null;
			Row newRowEditor = null;

			//create the designer transaction (undo support)
			using( DesignerTransaction transInsert = this.DesignerHost.CreateTransaction( "Insert row" ) )
			{
				try
				{
					m_addingFromVerb++;

					// Created before the list checks, inside the transaction, so the designer host
					// owns the row even if the checks below throw.
					newRow = (Row)this.DesignerHost.CreateComponent( rowType );
				}
				finally
				{
					m_addingFromVerb--;
				}

				if( persistedRows == null )
				{
					throw new Exception( "Internal error in the grid designer. (22)" );
				}
				if( ideRows == null )
				{
					throw new Exception( "Internal error in the grid designer. (23)" );
				}

				// The persisted list is updated first. The preview editor is then inserted at the
				// same index, so both lists keep matching positions.
				persistedRows.Insert( insertionIndex, newRow );

				newRowEditor = this.AddRowEditor( insertionIndex, ideRows, newRow );

				// A null preview detail grid means the row belongs to the master grid.
				if( ideDetailGrid == null )
				{
					this.CompleteAddRow( newRow );
				}
				else
				{
					this.CompleteAddRow( persistedDetailGrid, ideDetailGrid, newRow );
				}

				// Select the new row component
				this.SelectComponent( newRow, true );

				//commit the transaction (undo support)
				transInsert.Commit();
			}

			// Returns the preview-grid editor of the new row, not the persisted row.
			return newRowEditor;
		}

		//
		// Version added in 2.2.30
		//
		public void MoveGroup( DetailGrid persistedParentDetailGrid, int index, int insertAt )
		{
			if( index < 0 || index >= persistedParentDetailGrid.GroupTemplates.Count )
			{
				throw new ArgumentOutOfRangeException( "index", index, "index must be between 0 and GroupTemplates.Count - 1." );
			}
			// insertAt may equal Count, which moves the group to the end.
			if( insertAt < 0 || insertAt > persistedParentDetailGrid.GroupTemplates.Count )
			{
				throw new ArgumentOutOfRangeException( "insertAt", insertAt, "insertAt must be between 0 and GroupTemplates.Count." );
			}

			DetailGrid equivalentIDEDetailGrid = null;

			bool isMasterGrid = this.IsMasterGrid( persistedParentDetailGrid );

			if( isMasterGrid )
			{
				equivalentIDEDetailGrid = this.IDEGridControl.RowSelectorPane.ParentGrid;
			}
			else
			{
				equivalentIDEDetailGrid = this.GetTemplateEditorOf( persistedParentDetailGrid ) as DetailGrid;
			}

			GroupEditor moveColumn = 
				(GroupEditor)equivalentIDEDetailGrid.GroupTemplates[ index ];
			// The target group is captured before removal, so the index shift caused by removing
			// the moved group is accounted for. For example, with A, B, C, moving index 0 to
			// insertAt 2 keeps C as target. After A is removed, C sits at 1, giving B, A, C.
			Group moveBeforeColumn = null;

			// Dropped onto its own place, the group keeps it: the group after it is the target.
			if( insertAt == index )
			{
				insertAt = index + 1;
			}

			// If moveBefore is a valid index, retrieve the column at that index.
			if( insertAt < equivalentIDEDetailGrid.GroupTemplates.Count )
			{
				moveBeforeColumn = equivalentIDEDetailGrid.GroupTemplates[ insertAt ];
			}


			//========
			// Get the name of the group for the transaction

			string name = string.Empty;
			IComponent comp = (IComponent)moveColumn.PersistedGroup;
			if( comp.Site != null )
			{
				name = comp.Site.Name;
			}
			// Falls back to "group" when the component has no site or its site name is empty, so
			// the undo entry always has a label.
			if( name == "" )
			{
				name = "group";
			}


			//========
			// Create transaction and do the change

			//create the designer transaction (undo support)
			using( DesignerTransaction transMove = this.DesignerHost.CreateTransaction( "Move " + name ) )
			{
				//========
				// Notify we are about to change the collection
				PropertyDescriptor propDesc = null;

				// The change notifications bracket the collection edit, so the designer records
				// the GroupTemplates change for undo.
				if( isMasterGrid )
				{
					propDesc = TypeDescriptor.GetProperties( this.PersistedGridControl )[ "GroupTemplates" ];
					this.ComponentChangeService.OnComponentChanging( this.PersistedGridControl, propDesc );
				}
				else
				{
					propDesc = TypeDescriptor.GetProperties( persistedParentDetailGrid )[ "GroupTemplates" ];
					this.ComponentChangeService.OnComponentChanging( persistedParentDetailGrid, propDesc );
				}



				//========
				// Remove the group template from both grids

				persistedParentDetailGrid.GroupTemplates.Remove( moveColumn.PersistedGroup );
				equivalentIDEDetailGrid.GroupTemplates.Remove( moveColumn );



				//========
				// Find where the columns should be inserted in the IDEGrid based
				// on the column that was to be before this column in the persisted grid.
				int newIndex = equivalentIDEDetailGrid.GroupTemplates.IndexOf( moveBeforeColumn );
				// No target group, or the target is absent, means the group goes to the end.
				if( newIndex == -1 )
				{
					newIndex = equivalentIDEDetailGrid.GroupTemplates.Count;
				}



				//========
				// Insert the groups at their new spot
				persistedParentDetailGrid.GroupTemplates.Insert( newIndex, moveColumn.PersistedGroup );
				// The same index is used for both grids, which assumes their group templates are
				// in the same order.
				equivalentIDEDetailGrid.GroupTemplates.Insert( newIndex, moveColumn );


				//========
				// Notify we have changed the GroupTemplates collection
				if( isMasterGrid )
				{
					this.ComponentChangeService.OnComponentChanged( this.PersistedGridControl, propDesc, null, null );
				}
				else
				{
					this.ComponentChangeService.OnComponentChanged( persistedParentDetailGrid, propDesc, null, null );
				}

				//commit the transaction (undo support)
				transMove.Commit();
			}


			// Find out if the grouping should be removed from GroupBy
			this.CheckInvalidGroupBy( equivalentIDEDetailGrid );

			// Grouping on the preview grid is refreshed only after any invalid GroupBy has been
			// handled.
			equivalentIDEDetailGrid.UpdateGrouping();

			this.UpdateGrouping( false );

			// Rebuild only the current grid
			this.Build( false );
		}

		public void RemoveCellComponents( CellRow row )
		{
			// Remove all the cells from persisted grid
			for( int i = row.Cells.Count - 1; i >= 0; --i )
			{
				// Only cells still registered in the designer container are destroyed. Others are
				// skipped.
				if( this.GridElementComponentExist( row.Cells[ i ] ) )
				{
					this.DestroyComponent( row.Cells[ i ] );
				}
			}
			this.Build( true );
		}

		public void RemoveGroup( DetailGrid persistedParentGrid, int index )
		{
			if( index < 0 || index >= persistedParentGrid.GroupTemplates.Count )
			{
				throw new ArgumentOutOfRangeException( "index", index, "index must be between 0 and GroupTemplates.Count - 1." );
			}

			// Removal goes through DestroyComponent, not through the collection directly.
			this.DestroyComponent( persistedParentGrid.GroupTemplates[ index ] );
		}

		public void RestoreCellComponents( CellRow row )
		{
			try
			{
				m_addingFromVerb++;

				CellRow builtRow;
				CellRow templateRow;

				foreach( Cell cell in row.Cells )
				{
					// Only cells with a column that are not yet registered as components are
					// restored.
					if( this.GridElementComponentExist( cell ) == false && cell.ParentColumn != null )
					{
						// Change the name of the cell to restore so there is no conflict
						// See #27812 (1.0) - The cell's name wasn't loaded in memory.

						DesignerHost.Container.Add( cell, CreateCellComponentName( row, cell.ParentColumn ) );

						// rebuild all the cell editors of the restored row
						builtRow = this.GetBuiltEditorOf( row ) as CellRow;
						templateRow = this.GetTemplateEditorOf( row ) as CellRow;

						if( builtRow != null )
						{
							// The preview template cell is adjusted before the built cell is
							// fetched and subscribed to.
							Cell cellNoLongerExisting = templateRow.Cells[ cell.FieldName ];
							// required to avoid getting an ArgumentOutOfRangeException
							// when the background is set in the on built editor event.
							// Also : if the column doesn't exist, the VGE won't be able to figure
							// out the font and catch an ArgumentNullException
							// when handling the BackgroundImageChanged event.

							// 2.2: Set the nulltext to System.String, so the persisted cell will be correctly
							//       displayed with its propert column.
							cellNoLongerExisting.NullText = cell.ParentColumn.DataType.ToString();
							cellNoLongerExisting.ResetBackgroundImage();
							cellNoLongerExisting.ResetBackgroundImageAlignment();

							Cell newCell = builtRow.Cells[ cell.FieldName ];

							// Subscribe to cell events from ide grid
							this.SubscribeToCellEvents( newCell, true );

							// no reason to select the cell.
						}
					}
				}
			}
			finally
			{
				m_addingFromVerb--;
			}

			// Build the grid since the generator doesn't know about the new cell
			// only the column
			this.Build( true );
		}

		//---------
		// version added in 2.2.30
		// Use this version of RestoreDataRowTemplateComponent instead of the overloaded one
		//---------
		public void RestoreDataRowTemplateComponent( bool initialCreation )
		{
			// If the datarow already exists in the designer stack, only select it.

			if( this.GridElementComponentExist( this.PersistedGridControl.DataRowTemplate ) )
			{
				SelectComponent( this.PersistedGridControl.DataRowTemplate, true );
				return;
			}

			// Raised before the try, so finally lowers it even if the transaction fails.
			m_addingFromVerb++;

			try
			{
				using( DesignerTransaction trans = this.DesignerHost.CreateTransaction( "Restore datarowtemplate" ) )
				{
					// Get the property descriptor..
					PropertyDescriptor propDesc = TypeDescriptor.GetProperties( this.PersistedGridControl )[ "DataRowTemplate" ];

					DataRow oldDataRow = this.PersistedGridControl.DataRowTemplate;

					// All the customProperties are overwritten when doing this
					// Remember to set all the defaults of the template that are not the defaults of an item 
					// If datarowStyle was used before, we want to create the component

					// Specify a valid name for the masterdetail grid's datarow, so auto-generated code works.
					// Only reason to know if initialCreation: masterDetailGrid name ( see method calls CreateComponentName )
					string dataRowTemplateComponentName = this.CreateComponentName( "dataRowTemplate", true );

					// Pass in the component name to the method that creates the component
					// Create the component the right way
					IComponent newDataRowTemplate = this.DesignerHost.CreateComponent( this.PersistedGridControl.DataRowTemplate.GetType(),
					dataRowTemplateComponentName );

					// Notify that the property will change
					this.ComponentChangeService.OnComponentChanging( this.PersistedGridControl, propDesc );

					// Create the new grid control with the new components
					this.PersistedGridControl.DataRowTemplate = (DataRow)newDataRowTemplate;

					// Notify that the property has changed
					this.ComponentChangeService.OnComponentChanged( this.PersistedGridControl, propDesc,
						oldDataRow, this.PersistedGridControl.DataRowTemplate );

					// On initial creation the template is only swapped in. Selection, event
					// subscription and the rebuild are skipped.
					if( initialCreation == false )
					{
						SelectComponent( this.PersistedGridControl.DataRowTemplate, true );

						// Update the properties of the component
						this.UpdateDataRowComponent( true );

						// Subscribe to persisted datarow template events
						this.SubscribeToRowEvents( this.IDEGridControl.DataRowTemplate, true );

						// Build the control to force the regeneration of the datarow in the
						// designer crea
						this.Build( true );
					}

					//commit the transaction (undo support)
					trans.Commit();
				}
			}
			finally
			{
				m_addingFromVerb--;
			}
		}

		//---------
		// version added in 2.2.30
		//---------
		public void RestoreDataRowTemplateComponent( DetailGrid persistedDetailGrid, bool initialCreation )
		{
			// The preview detail grid editor is found from the persisted grid before delegating.
			RestoreDataRowTemplateComponent( persistedDetailGrid, 
				(DetailGridEditor)this.GetTemplateEditorOf( persistedDetailGrid ), 
				initialCreation );
		}

		//---------
		// version added in 2.2.30
		//---------
		public void RestoreDataRowTemplateComponent( 
			DetailGrid persistedDetailGrid, 
			DetailGridEditor ideDetailGrid, 
			bool initialCreation )
		{
			// If the datarow already exists in the designer stack, only select it.
			if( this.GridElementComponentExist( persistedDetailGrid.DataRowTemplate ) )
			{
				SelectComponent( persistedDetailGrid.DataRowTemplate, true );
				return;
			}

			try
			{
				m_addingFromVerb++;

				//create the designer transaction (undo support)
				using( DesignerTransaction trans = this.DesignerHost.CreateTransaction( "Restore datarowtemplate" ) )
				{
					// Get the property descriptor..
					PropertyDescriptor propDesc = TypeDescriptor.GetProperties( persistedDetailGrid )[ "DataRowTemplate" ];

					DataRow oldDataRow = persistedDetailGrid.DataRowTemplate;

					// All the customProperties are overwritten when doing this
					// Remember to set all the defaults of the template that are not the defaults of an item 
					// If datarowStyle was used before, we want to create the component

					// Specify a valid name for the masterdetail grid's datarow, so auto-generated code works.
					// Only reason to know if initialCreation: masterDetailGrid name ( see method calls CreateComponentName )
					string dataRowTemplateComponentName = this.CreateComponentName( "dataRowTemplate", true );

					// Pass in the component name to the method that creates the component
					// Create the component the right way
					IComponent newDataRowTemplate = this.DesignerHost.CreateComponent( persistedDetailGrid.DataRowTemplate.GetType(), 
						dataRowTemplateComponentName );

					// Notify that the property will change
					this.ComponentChangeService.OnComponentChanging( persistedDetailGrid, propDesc );

					// Create the new grid control with the new components
					persistedDetailGrid.DataRowTemplate = (DataRow)newDataRowTemplate;

					// Notify that the property has changed
					this.ComponentChangeService.OnComponentChanged( persistedDetailGrid, propDesc, 
						oldDataRow, persistedDetailGrid.DataRowTemplate );

					// Initial creation skips selection, the component update and the rebuild.
					if( initialCreation == false )
					{
						SelectComponent( persistedDetailGrid.DataRowTemplate, true );

						// Update the properties of the component
						this.UpdateDataRowComponent( persistedDetailGrid, (DetailGrid)ideDetailGrid, true );

						// Subscribe to persisted datarow template events
						this.SubscribeToRowEvents( ideDetailGrid.DataRowTemplate, true );

						// Build the control to force the regeneration of the datarow in the
						// designer crea
						this.Build( true );
					}

					//commit the transaction (undo support)
					trans.Commit();
				}
			}
			finally
			{
				m_addingFromVerb--;
			}
		}

		public void UnSelectAllComponents()
		{
			this.HighlightedElement = null;

			if( this.SelectionService != null )
			{
				// Replace with null clears the whole selection.
				this.SelectionService.SetSelectedComponents( null, System.ComponentModel.Design.SelectionTypes.Replace );
			}
		}

		public void SelectComponent( object componentToSelect, bool replaceSelection )
		{
			// No need to select something that is null
			if( componentToSelect == null )
			{
				// Null is ignored, which lets callers pass results that may be null.
				return;
			}

			// Check if it is component
			if( componentToSelect is IComponent == false )
			{
				// The selection service only takes components, so anything else is rejected here.
				throw new Exception( "Internal error in the grid designer. (24)" );
			}

			if( this.SelectionService != null )
			{
				// replaceSelection false selects as a click does: replaces the selection unless Ctrl
				// or Shift is held.
				this.SelectionService.SetSelectedComponents( new IComponent[]{ (IComponent)componentToSelect }, replaceSelection ? System.ComponentModel.Design.SelectionTypes.Replace : System.ComponentModel.Design.SelectionTypes.Auto );
			}
		}

	}
}
