/*
 * Pairs a display name with a StyleSheet, so a list that shows entries through ToString displays
 * the name while the selected item's StyleSheet stays reachable.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Xceed.Editors;
using Xceed.UI;
using Xceed.Grid;
using Xceed.Grid.Design;


namespace Xceed.Grid.Design 
{
	// Class needed to support listitems on designer tabs
	internal class StyleListItem
	{
		private StyleSheet m_styleSheet;
		private string m_name = string.Empty;

		public StyleListItem( string name, StyleSheet styleSheet )
		{
			m_name = name;
			m_styleSheet = styleSheet;
		}

		public Xceed.Grid.StyleSheet StyleSheet
		{
			get 
			{
				return m_styleSheet;
			}
		}

		/// <summary>
		/// A list shows this name as the entry's text.
		/// </summary>
		public override string ToString( )
		{
			return m_name;
		}
	}
}
