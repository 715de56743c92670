/*
 * Static helpers that each build one exception type from their arguments and throw it. None of
 * these methods returns normally.
 */
using System;
using System.ComponentModel;

namespace Xceed.Utils.Exceptions
{
    internal class ThrowException
    {
        #region Private Contructors

        private ThrowException()
        {
        }

        #endregion

        #region Public Methods

        public static void ThrowArgumentException( string message, string paramName, Exception innerExcept )
        {
            throw new ArgumentException( message, paramName, innerExcept );
        }

        /// <summary>
        /// Takes paramName first, then value, then message, which matches the
        /// ArgumentOutOfRangeException constructor. ThrowArgumentException instead takes the
        /// message first.
        /// </summary>
        public static void ThrowArgumentOutOfRangeException( string paramName, object value, string message )
        {
            throw new ArgumentOutOfRangeException( paramName, value, message );
        }

        public static void ThrowLicenseException( Type type, object instance, string message )
        {
            throw new LicenseException( type, instance, message );
        }

        #endregion
    }
}
