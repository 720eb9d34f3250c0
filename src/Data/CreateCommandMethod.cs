/*
 * A callback that takes an ILYDB, returns command text and hands back its parameters through the
 * out array.
 */
using System.Data.Common;

namespace OpenApi.Data
{
    public delegate string CreateCommandMethod(ILYDB db, out DbParameter[] parameters);
}
