/*
 * Holds a color as hue in degrees plus lightness and saturation in 0–1. It converts from a
 * System.Drawing.Color when constructed and converts back through ToColor. The RGB-to-HLS step
 * scales each channel to 0–1 and derives the three values from the largest and smallest channel.
 * The reverse step computes two bounds, t1 and t2, from lightness and saturation. It then
 * evaluates each channel on a hue ramp at the hue shifted by +120, 0 and -120 degrees. All three
 * values go through range-checked property setters, so an instance cannot hold out-of-range
 * values.
 */
using System;
using System.Drawing;

namespace Xceed.Utils.Drawing
{
    internal class HLSColor
    {
        /// <summary>
        /// Degrees in [0, 360), because the setter stores 360 as 0.
        /// </summary>
        private double m_hue;
        private double m_lightness;
        private double m_saturation;

        public HLSColor( System.Drawing.Color color )
        {
            this.RGBToHLS( color );
        }

        public HLSColor( double hue, double lightness, double saturation )
        {
            this.Hue = hue;
            this.Lightness = lightness;
            this.Saturation = saturation;
        }

        public double Hue
        {
            get
            {
                return m_hue;
            }

            set
            {
                if( ( value < 0 ) || ( value > 360 ) )
                {
                    throw new ArgumentOutOfRangeException( "Hue", value, "The hue must be a between 0 and 360." );
                }

                // 360 and 0 are the same hue, so storing 0 keeps the field strictly below 360.
                m_hue = ( value == 360 ) ? 0.0 : value;
            }
        }

        public double Lightness
        {
            get
            {
                return m_lightness;
            }

            set
            {
                if( ( value < 0 ) || ( value > 1 ) )
                {
                    throw new ArgumentOutOfRangeException( "Lightness", value,
                        "The lightness must be a between 0 and 1." );
                }

                m_lightness = value;
            }
        }

        public double Saturation
        {
            get
            {
                return m_saturation;
            }

            set
            {
                if( ( value < 0 ) || ( value > 1 ) )
                {
                    throw new ArgumentOutOfRangeException( "Saturation", value,
                        "The saturation must be a between 0 and 1." );
                }

                m_saturation = value;
            }
        }

        public System.Drawing.Color ToColor()
        {
            return HLSToRGB();
        }

        private System.Drawing.Color HLSToRGB()
        {
            double t2;

            // t2 is the upper bound of the channel ramp, and its formula depends on which half of
            // the lightness range the color is in. t1 mirrors t2 around the lightness, so (t1 +
            // t2) / 2 equals the lightness.
            if( m_lightness <= 0.5 )
            {
                t2 = m_lightness * ( 1.0 + m_saturation );
            }
            else
            {
                t2 = ( m_lightness + m_saturation ) - ( m_lightness * m_saturation );
            }

            double t1 = ( 2.0 * m_lightness ) - t2;
            double r;
            double g;
            double b;

            // Zero saturation is a gray: every channel equals the lightness and the hue is
            // ignored.
            if( m_saturation == 0.0 )
            {
                r = m_lightness;
                g = m_lightness;
                b = m_lightness;
            }
            else
            {
                r = GetColorValue( t1, t2, m_hue + 120 );
                g = GetColorValue( t1, t2, m_hue );
                b = GetColorValue( t1, t2, m_hue - 120 );
            }

            // Each channel is scaled to 0–255 and the cast truncates, so a level of 0.5 becomes
            // 127. Alpha is not passed, so the result is always opaque.
            return System.Drawing.Color.FromArgb( ( int )( r * 255 ), ( int )( g * 255 ), ( int )( b * 255 ) );
        }

        /// <summary>
        /// Pure red (255, 0, 0) gives max 1, min 0, lightness 0.5, saturation 1 and hue 0. ToColor
        /// maps it back: t2 is 1 and t1 is 0, red is evaluated at 120 degrees and gives 1, and blue
        /// is evaluated at -120, wrapped to 240, and gives 0.
        /// </summary>
        private void RGBToHLS( System.Drawing.Color color )
        {
            double h = 0.0;
            double l = 0.0;
            double s = 0.0;

            double r = ( double )color.R / 255;
            double g = ( double )color.G / 255;
            double b = ( double )color.B / 255;

            double max = Math.Max( Math.Max( r, g ), b );
            double min = Math.Min( Math.Min( r, g ), b );

            l = ( max + min ) / 2;

            // Equal max and min means a gray, where hue has no meaning and is set to 0.
            if( max == min )
            {
                s = 0;
                h = 0;
            }
            else
            {
                if( l <= .5 )
                {
                    s = ( max - min ) / ( max + min );
                }
                else
                {
                    s = ( max - min ) / ( 2 - max - min );
                }

                double delta = max - min;

                // The hue sector comes from the largest channel. After the scaling by 60, red
                // covers -60 to 60, green 60 to 180 and blue 180 to 300. A negative result is
                // brought into range by adding 360.
                if( r == max )
                {
                    h = ( g - b ) / delta;
                }
                else if( g == max )
                {
                    h = 2 + ( b - r ) / delta;
                }
                else if( b == max )
                {
                    h = 4 + ( r - g ) / delta;
                }

                h *= 60;

                if( h < 0.0 )
                {
                    h += 360;
                }
            }

            this.Hue = h;
            this.Saturation = s;
            this.Lightness = l;
        }

        /// <summary>
        /// Returns a channel level from a piecewise ramp over the hue. The level rises from n1 to
        /// n2 over 0–60 degrees, stays at n2 up to 180, falls back to n1 at 240, and is n1 beyond
        /// that. For hue 30 with n1 0 and n2 1 the result is 0.5.
        /// </summary>
        private double GetColorValue( double n1, double n2, double hue )
        {
            // Callers pass a hue in [0, 360) shifted by at most ±120, so a single wrap brings it
            // back into range.
            if( hue > 360 )
            {
                hue -= 360;
            }
            else if( hue < 0 )
            {
                hue += 360;
            }

            double value = n1;

            if( hue < 60 )
            {
                value = n1 + ( ( n2 - n1 ) * hue / 60 );
            }
            else if( hue < 180 )
            {
                value = n2;
            }
            else if( hue < 240 )
            {
                value = n1 + ( ( n2 - n1 ) * ( 240 - hue ) / 60 );
            }

            return value;
        }
    }
}
