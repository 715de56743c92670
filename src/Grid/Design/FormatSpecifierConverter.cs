/*
 * Converts a format-string property between short format specifiers and readable descriptions, and
 * offers those descriptions as a non-exclusive drop-down list in a property grid. Each member
 * first resolves the data type behind the edited object through GetSelectedObjectsDataType and
 * GetDataType. DateTime selects the date table, the types accepted by IsNumericType select the
 * number table, and any other or unknown type leaves strings untouched. ConvertTo turns a stored
 * specifier into its description for display, and ConvertFrom maps a chosen description back to
 * the specifier.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections;
using System.Collections.Specialized;

namespace Xceed.Grid.Design
{
	internal class FormatSpecifierConverter : StringConverter
	{

		/// <summary>
		/// Pairs a format specifier with the text shown for it in the drop-down list.
		/// </summary>
		private struct StandardValue
		{
			public string Format;
			public string Description;
			public StandardValue( string format, string description )
			{
				this.Format = format;
				this.Description = description;
			}
		}

		private static StandardValue[] NumberStandardValueList = new StandardValue[]
		{
			new StandardValue("g", "General"),  
			new StandardValue("c", "Currency"),  
			new StandardValue("f", "Fixed-point"),  
			new StandardValue("n", "Number"),  
			new StandardValue("p", "Percent"),  
			new StandardValue("d", "Decimal"),  
			new StandardValue("e", "Scientific"),  
			new StandardValue("x", "Hexadecimal")		};

		/// <summary>
		/// The same letter can mean different things in each table: "d" shows as "Decimal" for a
		/// number but "Short date" for a DateTime. Matching is case-sensitive, so "d" and "D" are
		/// distinct.
		/// </summary>
		private static StandardValue[] DateStandardValueList = new StandardValue[]
		{
			new StandardValue("d", "Short date"),  
			new StandardValue("D", "Long date"),  
			new StandardValue("g", "General date"),  
			new StandardValue("F", "Full date"),  
			new StandardValue("m", "MonthDay"),  
			new StandardValue("y", "YearMonth"),  
			new StandardValue("t", "Short time"),  
			new StandardValue("T", "Long time")		};

		public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
		{
			if( sourceType == typeof(string))
				return true;

			return base.CanConvertFrom( context, sourceType );
		}

		public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
		{
			if( destinationType == typeof(string))
				return true;

			return base.CanConvertTo( context, destinationType );
		}

		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			if( value is string )
			{
				Type dataType = this.GetSelectedObjectsDataType( context );
				StandardValue[] standardValues = null;

				if( dataType == typeof(DateTime))
				{
					standardValues = DateStandardValueList;
				}
				else if( this.IsNumericType( dataType ) )
				{
					standardValues = NumberStandardValueList;
				}

				if( standardValues != null )
				{
					for( int i = 0; i < standardValues.Length; i++ )
					{
						// Text that matches no description, such as a typed custom pattern, falls
						// through to the base converter and is kept as entered.
						if( (string)value == standardValues[i].Description )
						{
							return standardValues[i].Format;
						}
					}
				}
			}

			return base.ConvertFrom( context, culture, value );
		}

		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			if( destinationType == typeof(string))
			{
				Type dataType = this.GetSelectedObjectsDataType( context );
				StandardValue[] standardValues = null;

				if( dataType == typeof(DateTime))
				{
					standardValues = DateStandardValueList;
				}
				else if( this.IsNumericType( dataType ) )
				{
					standardValues = NumberStandardValueList;
				}

				if( standardValues != null )
				{
					for( int i = 0; i < standardValues.Length; i++ )
					{
						// For a numeric type a stored "c" is shown as "Currency". A specifier that
						// is not in the table is shown as is by the base converter.
						if( (string)value == standardValues[i].Format)
						{
							return standardValues[i].Description;
						}
					}
				}
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}

		public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
		{
			Type dataType = this.GetSelectedObjectsDataType( context );

			if( dataType != null )
			{
				if( this.IsNumericType( dataType ) || ( dataType == typeof( DateTime ) ) )
					return true;
			}

			return false;
		}

		public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
		{
			// Stays null when the data type is unknown or is neither numeric nor DateTime, so no
			// list is offered.
			StandardValuesCollection values = null;

			Type dataType = this.GetSelectedObjectsDataType( context );

			if( dataType != null )
			{
				StringCollection stringList = new StringCollection();
				StandardValue[] standardValues = null;

				if( dataType == typeof( DateTime ) )
				{
					standardValues = DateStandardValueList;
				}
				else if( this.IsNumericType( dataType ) )
				{
					standardValues = NumberStandardValueList;
				}

				if( ( standardValues != null ) && ( standardValues.Length > 0 ) )
				{
					foreach( StandardValue s in standardValues)
					{
						stringList.Add( s.Description );
					}

					values = new StandardValuesCollection( stringList );
				}
			}
			return values;
		}

		public override bool GetStandardValuesExclusive( ITypeDescriptorContext context )
		{
			// Returning false lets the user type any format, not only the listed ones.
			return false;
		}

		private bool IsNumericType( Type dataType )
		{
			// char counts as numeric here, while sbyte, ushort, uint and ulong do not.
			if ( dataType == typeof(int) ||
				dataType == typeof(long) ||
				dataType == typeof(byte) ||
				dataType == typeof(char) ||
				dataType == typeof(decimal) ||
				dataType == typeof(double) ||
				dataType == typeof(short) ||
				dataType == typeof(float))
				return true;

			return false;
		}

		private Type GetSelectedObjectsDataType( ITypeDescriptorContext context )
		{
			if( context != null )
			{
				// For a multi-selection the instance is an array. A shared data type is returned
				// only if every element resolves to the same type; a mixed selection or an empty
				// array gives null.
				if( context.Instance is Array )
				{
					IEnumerator enumerator = ((Array)context.Instance).GetEnumerator();

					if( enumerator.MoveNext() )
					{
						Type previousDataType = this.GetDataType( enumerator.Current );

						while( enumerator.MoveNext() )
						{
							if( this.GetDataType( enumerator.Current ) != previousDataType )
							{
								return null;
							}
						}

						return previousDataType;
					}
				}
				else
				{
					return this.GetDataType( context.Instance );
				}
			}

			return null;
		}

		private Type GetDataType( object instance )
		{
			if( instance != null )
			{
				// Columns and data or insertion cells use the column's DataType, and summary cells
				// use their ResultDataType. The numeric text box editor is treated as long, which
				// picks the number table. Anything else yields null.
				if( instance is Column )
				{
					return ( (Column)instance ).DataType;
				}
				else if( instance is Cell )
				{
					if( ( instance is DataCell ) || ( instance is InsertionCell ) )
					{
						Cell dc = ( (Cell)instance );
						if( dc.ParentColumn != null )
						{
							return dc.ParentColumn.DataType;
						}
					}
					else if( instance is SummaryCell )
					{
						return ( (SummaryCell)instance ).ResultDataType;
					}
				}
				else if( instance is Xceed.Grid.Editors.GridNumericTextBox )
				{
					return typeof( long );
				}
			}

			return null;
		}
	}
}
