namespace OpenApi.Data
{
    /// <summary>
    /// Oracle服务器实现
    /// </summary>
    public struct LYOracleHost
    {
        /// <summary>
        /// 主机名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 端口
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="name">主机名</param>
        /// <param name="port">端口</param>
        public LYOracleHost(string name, int port) : this()
        {
            // The port is stored as given; 0 is later replaced with 1521 when the address list is
            // built.
            Name = name;
            Port = port;
        }
    }
}
