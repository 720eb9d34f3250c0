// Stands in for Oracle's ODP.NET (Oracle.DataAccess.Client) and an Oracle server: the server's part of a
// change notification is played here, in the process: a write run through an OracleCommand raises
// OnChange for each registration whose query reads the written table.
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Text.RegularExpressions;

namespace Oracle.DataAccess.Client
{
    /// <summary>
    /// 变更通知的回调
    /// </summary>
    public delegate void OnChangeEventHandler(object sender, OracleNotificationEventArgs eventArgs);

    /// <summary>
    /// 通知是否带ROWID
    /// </summary>
    public enum OracleRowidInfo
    {
        Default,
        Include,
        Exclude,
    }

    /// <summary>
    /// 变更通知的内容
    /// </summary>
    public sealed class OracleNotificationEventArgs : EventArgs
    {
        internal OracleNotificationEventArgs(string resourceName)
        {
            // Only the table name is carried. ODP.NET's event arguments also have Details, Info,
            // Source and Type.
            ResourceNames = new string[] { resourceName };
        }

        /// <summary>
        /// 变更的表名（大写）
        /// </summary>
        public string[] ResourceNames { get; private set; }
    }

    /// <summary>
    /// 命令的通知请求
    /// </summary>
    public sealed class OracleNotificationRequest
    {
        internal OracleNotificationRequest()
        {
            IsNotifiedOnce = true;
        }

        /// <summary>
        /// 通知一次后即取消登记
        /// </summary>
        public bool IsNotifiedOnce { get; set; }

        /// <summary>
        /// 登记的有效秒数，0为不过期
        /// </summary>
        public long Timeout { get; set; }

        /// <summary>
        /// 登记保存在服务器上（替身只记在进程内）
        /// </summary>
        public bool IsPersistent { get; set; }
    }

    /// <summary>
    /// 变更通知：执行带本依赖的命令的读取时登记其查询的表
    /// </summary>
    public sealed class OracleDependency
    {
        static readonly List<OracleDependency> _Registered = new List<OracleDependency>();

        List<string> _Tables = new List<string>();
        OracleNotificationRequest _Request;
        DateTime _Expires;

        public OracleDependency(OracleCommand command)
        {
            command.Dependency = this;
        }

        /// <summary>
        /// 接收通知的端口（替身在进程内通知，不监听端口）
        /// </summary>
        public static int Port { get; set; }

        /// <summary>
        /// Stored only: any write to a table the query reads raises OnChange. ODP.NET's query-based
        /// notification fires only when the query's result changes.
        /// </summary>
        public bool QueryBasedNotification { get; set; }

        /// <summary>
        /// Stored only: notifications here never carry ROWIDs.
        /// </summary>
        public OracleRowidInfo RowidInfo { get; set; }

        public event OnChangeEventHandler OnChange;

        /// <summary>
        /// 如ODP.NET，取消登记要用已打开的连接
        /// </summary>
        public void RemoveRegistration(OracleConnection connection)
        {
            if (connection == null || connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("Connection must be open for this operation");
            }
            lock (_Registered)
            {
                _Registered.Remove(this);
            }
        }

        internal void Register(string query, OracleNotificationRequest request)
        {
            _Tables.Clear();
            foreach (Match match in Regex.Matches(query, @"\b(?:from|join)\s+([\w$#.""]+)", RegexOptions.IgnoreCase))
            {
                _Tables.Add(_Name(match.Groups[1].Value));
            }
            _Request = request;
            _Expires = request.Timeout > 0 ? DateTime.Now.AddSeconds(request.Timeout) : DateTime.MaxValue;
            lock (_Registered)
            {
                _Registered.Remove(this);
                _Registered.Add(this);
            }
        }

        /// <summary>
        /// 写入表的语句执行后，通知读取该表的登记
        /// </summary>
        internal static void Notify(string command)
        {
            Match write = Regex.Match(command, @"^\s*(?:insert\s+into|update|delete(?:\s+from)?|merge\s+into|truncate\s+table)\s+([\w$#.""]+)",
                RegexOptions.IgnoreCase);
            if (!write.Success)
            {
                return;
            }
            string table = _Name(write.Groups[1].Value);
            List<OracleDependency> changed;
            lock (_Registered)
            {
                _Registered.RemoveAll(dependency => dependency._Expires < DateTime.Now);
                changed = _Registered.FindAll(dependency => dependency._Tables.Contains(table));
                _Registered.RemoveAll(dependency => changed.Contains(dependency) && dependency._Request.IsNotifiedOnce);
            }
            changed.ForEach(dependency => ThreadPool.QueueUserWorkItem(state =>
            {
                OnChangeEventHandler handler = dependency.OnChange;
                if (handler != null)
                {
                    handler(dependency, new OracleNotificationEventArgs(table));
                }
            }));
        }

        /// <summary>
        /// 表名：去掉引号与用户名，大写
        /// </summary>
        static string _Name(string name)
        {
            name = name.Replace("\"", string.Empty);
            return name.Substring(name.LastIndexOf('.') + 1).ToUpper();
        }
    }
}
