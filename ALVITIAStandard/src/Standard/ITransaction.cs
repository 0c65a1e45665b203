using System;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A database transaction; disposing it without Commit rolls it back.
    /// </summary>
    public interface ITransaction : IDisposable
    {
        void Commit();

        void Rollback();
    }
}
