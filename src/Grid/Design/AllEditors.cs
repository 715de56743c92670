/*
 * Static table mapping designed grid components to their editors; designers add entries on
 * initialize and remove them on dispose.
 */
using System.Collections;

namespace Xceed.Grid.Design
{
	internal class AllEditors
	{
		public AllEditors()
		{
		}
		/// <summary>
		/// Keyed by component, so adding the same component twice throws.
		/// </summary>
		public static Hashtable Editors = new Hashtable();
	}
}
