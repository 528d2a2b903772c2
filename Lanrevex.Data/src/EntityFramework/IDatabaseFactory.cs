/*
 * Supplies the DbContext that repositories use, and is disposable.
 */
using System;
using System.Data.Entity;

namespace Lanrevex.Data.EntityFramework
{
    public interface IDatabaseFactory : IDisposable
    {
        DbContext GetDbContext();
    }
}
