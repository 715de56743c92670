/*
 * Hosts a borderless checked list that lets a user pick a combination of ErrorBehaviors flags. The
 * constructor lists each enum name whose value is nonzero. The ErrorBehaviors property converts
 * between the check states and the combined enum value by parsing each item's name back to its
 * value.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.ComponentModel;
using System.Design;

namespace Xceed.Grid.Design
{
	internal class ErrorBehaviorsSelector : Control
	{
		private CheckedListBox m_checkedListBox;

		public ErrorBehaviorsSelector()
		{
			m_checkedListBox = new CheckedListBox();
			m_checkedListBox.BorderStyle = BorderStyle.None;
			m_checkedListBox.Dock = DockStyle.Fill;
			m_checkedListBox.CheckOnClick = true;
			m_checkedListBox.IntegralHeight = false;

			// Add items
			m_checkedListBox.Items.Clear();
			string[] names = Enum.GetNames( typeof( ErrorBehaviors ) );
			for( int i = 0; i < names.Length; i++ )
			{
				// Zero-valued names are left out because they carry no bit that could be checked.
				if( (int)Enum.Parse( typeof( ErrorBehaviors ), names[ i ], true ) != 0 )
					m_checkedListBox.Items.Add( names[ i ], false );
			}

			this.Height = m_checkedListBox.PreferredHeight;

			this.Controls.Add( m_checkedListBox );
		}

		public ErrorBehaviors ErrorBehaviors
		{
			get
			{
				ErrorBehaviors result = (ErrorBehaviors)0;

				for( int i = m_checkedListBox.Items.Count - 1; i >= 0 ; i-- )
				{
					string val = (string)m_checkedListBox.Items[ i ];
					bool isChecked = m_checkedListBox.GetItemChecked( i );

					if( isChecked )
						result = result | (ErrorBehaviors)Enum.Parse( typeof( ErrorBehaviors ), val, false );
				}

				return result;
			}

			set
			{
				for( int i = m_checkedListBox.Items.Count - 1; i >= 0 ; i-- )
				{
					string val = (string)m_checkedListBox.Items[ i ];

					// An item is checked when it shares any bit with value. An item whose value is
					// 5 would be checked for a value of 1, and the getter would then OR in all of
					// 5.
					if( ( value & (ErrorBehaviors)Enum.Parse( typeof( ErrorBehaviors ), val, false ) ) != (ErrorBehaviors)0 )
						m_checkedListBox.SetItemChecked( i, true );
					else
						m_checkedListBox.SetItemChecked( i, false );
				}
			}
		}
	}
}
