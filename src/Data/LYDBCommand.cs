using System.Data.Common;

namespace OpenApi.Data
{
    /// <summary>
    /// DBCommand基本参数
    /// </summary>
    public class LYDBCommand
    {
        /// <summary>
        /// 查询名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 命令
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// 查询参数
        /// </summary>
        public DbParameter[] Parameters { get; set; }

        /// <summary>
        /// 创建DBCommand基本参数
        /// </summary>
        /// <param name="name">查询名称</param>
        /// <param name="command">命令</param>
        /// <param name="parameters">命令参数</param>
        public LYDBCommand(string name, string command, DbParameter[] parameters)
        {
            // Stores the values as passed; the parameter array is held by reference.
            this.Name = name;
            this.Command = command;
            this.Parameters = parameters;
        }
    }
}
