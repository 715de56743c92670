/*
 * Draws a fixed-height row that cannot be made current or selected and shows an upper-cased
 * caption as a label on a tinted band. The constructors set Height, MinHeight and MaxHeight to the
 * 12-pixel DefaultHeight. PaintForeground then paints the band, a lighter label box sized to the
 * measured text, and the caption inside that box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace Xceed.Grid.Design
{
	internal class EmptySectionRow : TextRow
	{
		private const int RowHeight = 12;
		private const int LeftMargin = 20;

		private const string DescriptionFontFamily = "Arial";
		private const int DescriptionFontSize = 7;

		public EmptySectionRow()
		{
			// Setting Height, MinHeight and MaxHeight to the same value keeps the row at exactly
			// 12 pixels.
			base.Height = DefaultHeight;
			base.MinHeight = DefaultHeight;
			base.MaxHeight = DefaultHeight;
			base.CanBeCurrent = false;
			base.CanBeSelected = false;
		}

		public EmptySectionRow( string description )
		{
			base.Height = DefaultHeight;
			base.MinHeight = DefaultHeight;
			base.MaxHeight = DefaultHeight;
			base.CanBeCurrent = false;
			base.CanBeSelected = false;
			base.Text = description.ToUpper( CultureInfo.InvariantCulture );
		}

		protected override int DefaultHeight
		{
			get
			{
				return RowHeight;
			}
		}

		protected override void PaintForeground( GridPaintEventArgs e )
		{
			base.PaintForeground( e );

			using( Font f = new Font( DescriptionFontFamily, DescriptionFontSize ) )
			{
				// Size.Ceiling rounds the measured size up, so a width of 41.3 becomes 42 and the
				// last glyph is not clipped.
				Size descriptionSize = Size.Ceiling( e.Graphics.MeasureString( base.Text, f ) );

				Rectangle descriptionBounds = e.DisplayRectangle;
				// The label starts at an absolute x of 20, not at an offset from the display
				// rectangle's left edge.
				descriptionBounds.X = LeftMargin;
				descriptionBounds.Width = descriptionSize.Width;

				using( Brush backBrush = new SolidBrush( Color.FromArgb( SystemColors.Control.A, ControlPaint.Light( SystemColors.Control ) ) ) )
				{
					// These fills come after the base foreground, so they cover whatever it drew
					// in the row.
					e.Graphics.FillRectangle( backBrush, e.DisplayRectangle );
				}
				using( Brush backBrush = new SolidBrush( Color.FromArgb( SystemColors.Control.A, ControlPaint.LightLight( SystemColors.Control ) ) ) )
				{
					e.Graphics.FillRectangle( backBrush, descriptionBounds );
				}

				using( Brush foreBrush = new SolidBrush( Color.FromArgb( SystemColors.Control.A, ControlPaint.Dark( SystemColors.Control ) ) ) )
				{
					e.Graphics.DrawString( base.Text, f, foreBrush, descriptionBounds );
				}
			}
		}
	}
}
