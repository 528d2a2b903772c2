/*
 * Writes a ChinetData object over an open DbConnection, with a flag to overwrite, and reads one
 * back by its Guid.
 */
using System;
using System.Data.Common;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services
{
    public interface IDbService
    {
        void Write(DbConnection conn, ChinetData data, bool overwrite);

        ChinetData Read(DbConnection conn, Guid dataId);
    }
}
