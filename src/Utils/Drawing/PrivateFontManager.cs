/*
 * Keeps one process-wide PrivateFontCollection and loads fonts into it from files on disk or from
 * an assembly's manifest resources. CreateFont then builds Font objects whose family is looked up
 * by name in that collection, not among the installed system fonts. Every access to the collection
 * happens inside a lock on the collection object itself, so loading and font creation from several
 * threads are serialized. A font must be added before CreateFont is called with its family name.
 * The class has only static members and a private constructor, so it is never instantiated.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Xceed.Utils.Drawing
{
    internal sealed class PrivateFontManager
    {
        private PrivateFontManager()
        {
        }

        #region Static Fields Management

        /// <summary>
        /// Shared by all callers for the life of the process, and also used as the lock object.
        /// </summary>
        private static PrivateFontCollection _fontCollection = new PrivateFontCollection();

        public static System.Drawing.FontFamily[] Families
        {
            get
            {
                lock( _fontCollection )
                {
                    // Returns the collection's families array as read while the lock is held.
                    return _fontCollection.Families;
                }
            }
        }

        public static void AddFontFile( string fileName )
        {
            if( fileName == null )
                throw new ArgumentNullException( "fileName" );

            if( fileName.Length == 0 )
                throw new ArgumentException( "The name of the file cannot be an empty string.", "fileName" );

            // The path is checked before the lock is taken, so a missing file fails here with
            // ArgumentException rather than inside the collection.
            if( !File.Exists( fileName ) )
                throw new ArgumentException( "The font file must exist.", "fileName" );

            lock( _fontCollection )
            {
                _fontCollection.AddFontFile( fileName );
            }
        }

        public static void AddFontResource( string fontResourceName )
        {
            // Uses the assembly that contains this class as the resource source.
            AddFontResource( typeof( PrivateFontManager ).Assembly, fontResourceName );
        }

        public static void AddFontResource( Assembly assembly, string fontResourceName )
        {
            if( assembly == null )
                throw new ArgumentNullException( "assembly" );

            if( fontResourceName == null )
                throw new ArgumentNullException( "fontResourceName" );

            if( fontResourceName.Length == 0 )
                throw new ArgumentException( "The name of the resource cannot be an empty string.", "fontResourceName" );

            using( Stream stream = assembly.GetManifestResourceStream( fontResourceName ) )
            {
                // A resource name that is not found gives a null stream, which is reported as an
                // ArgumentException.
                if( stream == null )
                    throw new ArgumentException( "The specified resource name was not found in the specified assembly.", "fontResourceName" );

                // The whole resource is read into a managed buffer sized from the stream length.
                // It is then copied into an unmanaged block, because AddMemoryFont takes a pointer
                // and a byte count.
                int size = ( int )stream.Length;
                byte[] buffer = new byte[ size ];
                stream.Read( buffer, 0, size );

                IntPtr unmanagedRawBuffPtr = Marshal.AllocHGlobal( size );

                try
                {
                    Marshal.Copy( buffer, 0, unmanagedRawBuffPtr, size );

                    lock( _fontCollection )
                    {
                        _fontCollection.AddMemoryFont( unmanagedRawBuffPtr, size );
                    }
                }
                finally
                {
                    // The unmanaged block is released whether or not AddMemoryFont succeeds.
                    Marshal.FreeHGlobal( unmanagedRawBuffPtr );
                }
            }
        }

        /// <summary>
        /// Builds the family by name from the private collection; a name that was never loaded
        /// makes the FontFamily constructor throw ArgumentException. The family object is disposed
        /// once the Font has been constructed from it. The overloads below follow the same pattern
        /// and differ only in the arguments passed through to the Font constructor.
        /// </summary>
        public static System.Drawing.Font CreateFont( string familyName, float emSize )
        {
            lock( _fontCollection )
            {
                using( System.Drawing.FontFamily fontFamily = new System.Drawing.FontFamily( familyName, _fontCollection ) )
                {
                    return new System.Drawing.Font( fontFamily, emSize );
                }
            }
        }

        public static System.Drawing.Font CreateFont( string familyName, float emSize, FontStyle style )
        {
            lock( _fontCollection )
            {
                using( System.Drawing.FontFamily fontFamily = new System.Drawing.FontFamily( familyName, _fontCollection ) )
                {
                    return new System.Drawing.Font( fontFamily, emSize, style );
                }
            }
        }

        public static System.Drawing.Font CreateFont( string familyName, float emSize, GraphicsUnit unit )
        {
            lock( _fontCollection )
            {
                using( System.Drawing.FontFamily fontFamily = new System.Drawing.FontFamily( familyName, _fontCollection ) )
                {
                    return new System.Drawing.Font( fontFamily, emSize, unit );
                }
            }
        }

        public static System.Drawing.Font CreateFont( string familyName, float emSize, FontStyle style, GraphicsUnit unit )
        {
            lock( _fontCollection )
            {
                using( System.Drawing.FontFamily fontFamily = new System.Drawing.FontFamily( familyName, _fontCollection ) )
                {
                    return new System.Drawing.Font( fontFamily, emSize, style, unit );
                }
            }
        }

        /// <summary>
        /// gdiCharSet, and gdiVerticalFont in the next overload, are passed unchanged to the Font
        /// constructor.
        /// </summary>
        public static System.Drawing.Font CreateFont( string familyName, float emSize, FontStyle style, GraphicsUnit unit, byte gdiCharSet )
        {
            lock( _fontCollection )
            {
                using( System.Drawing.FontFamily fontFamily = new System.Drawing.FontFamily( familyName, _fontCollection ) )
                {
                    return new System.Drawing.Font( fontFamily, emSize, style, unit, gdiCharSet );
                }
            }
        }

        public static System.Drawing.Font CreateFont( string familyName, float emSize, FontStyle style, GraphicsUnit unit, byte gdiCharSet, bool gdiVerticalFont )
        {
            lock( _fontCollection )
            {
                using( System.Drawing.FontFamily fontFamily = new System.Drawing.FontFamily( familyName, _fontCollection ) )
                {
                    return new System.Drawing.Font( fontFamily, emSize, style, unit, gdiCharSet, gdiVerticalFont );
                }
            }
        }

        #endregion
    }
}
