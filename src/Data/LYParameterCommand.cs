using System.Data.Common;

namespace OpenApi.Data
{
    /// <summary>
    /// Pairs command text with its parameters; as a struct it is copied by value, but both copies
    /// share the same Parameters array.
    /// </summary>
    public struct LYParameterCommand
    {
        /// <summary>
        /// Sql命令
        /// </summary>
        public string Command;
        /// <summary>
        /// SQL参数
        /// </summary>
        public DbParameter[] Parameters;
    }
}
