/*
 * Reads and writes properties by name through reflection, including non-public ones declared on
 * base classes. Both extension methods find the property with GetPropertyInfo and catch every
 * exception, logging it through Log.Fatal, so callers never see a throw. A failed get returns
 * default(T), and a failed set simply returns.
 */
using System;
using System.Reflection;
using ALVITIA.Forms;

namespace ALVITIA.PlatformAndroid
{
    public static class ReflectionHelper
    {
        #region Private Methods

        /// <summary>
        /// GetProperty with these flags skips private properties declared on base types, so the
        /// loop retries on each base type until a match is found or the chain ends. An ambiguous
        /// name throws AmbiguousMatchException, which the callers catch.
        /// </summary>
        private static PropertyInfo GetPropertyInfo (Type type,
            string propertyName)
        {
            PropertyInfo propertyInfo = null;
            do
            {
                propertyInfo = type.GetProperty (propertyName,
                    BindingFlags.Public | BindingFlags.NonPublic |
                    BindingFlags.Instance);
                type = type.BaseType;
            } while (propertyInfo == null && type != null);

            return propertyInfo;
        }

        #endregion

        #region Public Methods

        public static T GetPropertyValue<T> (this object obj,
            string propertyName)
        {
            try
            {
                // The null and not-found checks throw only to reach the catch below, where they
                // are logged and turned into default(T).
                if (obj == null)
                {
                    throw new ArgumentNullException(nameof(obj));
                }

                var objType = obj.GetType ();
                var propInfo = GetPropertyInfo (objType, propertyName);
                if (propInfo == null)
                {
                    throw new ArgumentOutOfRangeException (nameof (propertyName),
                        string.Format ("Couldn't find property {0} in type {1}", propertyName, objType.FullName));
                }

                // A null property value becomes default(T), e.g. a boxed 0 for int, which casts
                // cleanly. A value of the wrong type throws InvalidCastException and also ends as
                // default(T).
                return (T) (propInfo.GetValue (obj, null) ?? default(T));
            }
            catch (Exception e)
            {
                Log.Fatal(e);
                return default(T);
            }
        }

        public static void SetPropertyValue<T> (this object obj,
            string propertyName, T val)
        {
            try
            {
                if (obj == null)
                {
                    throw new ArgumentNullException(nameof(obj));
                }

                var objType = obj.GetType ();
                var propInfo = GetPropertyInfo (objType, propertyName);
                if (propInfo == null)
                {
                    throw new ArgumentOutOfRangeException (nameof (propertyName),
                        string.Format ("Couldn't find property {0} in type {1}", propertyName, objType.FullName));
                }

                propInfo.SetValue (obj, val, null);
            }
            catch (Exception e)
            {
                Log.Fatal(e);
            }
        }

        #endregion
    }
}
