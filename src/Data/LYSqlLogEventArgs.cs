/*
 * Carries one SQL command's log data as event arguments: user, command text, parameters and time,
 * plus outcome fields whose setters are internal. It renders this data as XML fragments with the
 * command text and parameter values escaped.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace OpenApi.Data
{
    /// <summary>
    /// SQL 日志事件参数
    /// </summary>
    public class LYSqlLogEventArgs : EventArgs
    {
        /// <summary>
        /// 数据库用户
        /// </summary>
        public string DbUser { get; private set; }

        /// <summary>
        /// 执行的命令
        /// </summary>
        public string Command { get; private set; }

        /// <summary>
        /// 命令参数
        /// </summary>
        public DbParameter[] Parameters { get; private set; }

        /// <summary>
        /// 命令时间
        /// </summary>
        public DateTime CommandDate { get; private set; }

        /// <summary>
        /// 影响的行数
        /// </summary>
        public int ResultCount { get; internal set; }

        /// <summary>
        /// 是否执行成功
        /// </summary>
        public bool Success { get; internal set; }

        /// <summary>
        /// 异常信息
        /// </summary>
        public string ExceptionMessage { get; internal set; }

        /// <summary>
        /// CommandDate is taken from the local clock at construction. The outcome properties stay
        /// at their defaults (0, false, null) until set internally.
        /// </summary>
        public LYSqlLogEventArgs(string dbUser, string command, DbParameter[] parameters)
        {
            this.DbUser = dbUser;
            this.Command = command;
            this.Parameters = parameters;
            this.CommandDate = DateTime.Now;
        }

        public LYSqlLogEventArgs(string dbUser, string command)
            : this(dbUser, command, null)
        {
        }

        /// <summary>
        /// Copies the user from the exception's database, and the command and parameters from the
        /// exception itself. The outcome properties are left at their defaults.
        /// </summary>
        public LYSqlLogEventArgs(LYDBException e)
        {
            this.DbUser = e.DB.DbUser;
            this.Command = e.Command;
            this.Parameters = e.Parameters;
            this.CommandDate = DateTime.Now;
        }

        /// <summary>
        /// 生成日志的 XML 片断
        /// </summary>
        public string ToXml()
        {
            // The parameters element is always written, and is empty when there are none.
            // Convert.ToString turns a null value into an empty string before escaping.
            List<string> xml = new List<string>();
            xml.Add("<sql>");
            xml.Add(string.Format("<user>{0}</user>", this.DbUser));
            xml.Add(string.Format("<command>{0}</command>", System.Security.SecurityElement.Escape(this.Command)));
            xml.Add("<parameters>");
            if (this.Parameters != null)
            {
                foreach (DbParameter p in this.Parameters)
                    xml.Add(string.Format("<parameter name=\"{0}\" value=\"{1}\" />", p.ParameterName, System.Security.SecurityElement.Escape(Convert.ToString(p.Value))));
            }
            xml.Add("</parameters>");
            xml.Add("</sql>");
            return LYCollectionExtension.Join<string>(xml);
        }

        /// <summary>
        /// 生成参数的 XML 片断，没有参数时返回空串
        /// </summary>
        public string CreateParametersXml()
        {
            List<string> xml = new List<string>();
            // Unlike ToXml, null or empty parameters produce no element at all, so the result is
            // an empty join.
            if (this.Parameters != null && this.Parameters.Length != 0)
            {
                xml.Add("<parameters>");
                foreach (DbParameter p in this.Parameters)
                    xml.Add(string.Format("<parameter name=\"{0}\" value=\"{1}\" />", p.ParameterName, System.Security.SecurityElement.Escape(Convert.ToString(p.Value))));
                xml.Add("</parameters>");
            }
            return LYCollectionExtension.Join<string>(xml);
        }
    }
}
