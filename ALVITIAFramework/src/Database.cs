/*
 * Looks up the DatabaseService registered in a Wrapper, and throws ArgumentNullException when
 * either the wrapper or the service it returns is null.
 */
using ALVITIA.DatabaseSchema;
using System;
using System.Collections.Immutable;

namespace ALVITIA.Framework
{
    public static class Database
    {
        public static DatabaseService Of(Wrapper wrapper)
        {
            if (wrapper is null)
            {
                throw new ArgumentNullException(nameof(wrapper));
            }
            return wrapper.Get<DatabaseService>() ?? throw new ArgumentNullException(nameof(DatabaseService));
        }
    }
}
