namespace OpenApi
{
    /// <summary>
    /// 字节数组转换方式
    /// </summary>
    public enum LYConvertType
    {
        /// <summary>
        /// 按 BitConverter 转换
        /// </summary>
        Default,
        /// <summary>
        /// 按编码转换为文本
        /// </summary>
        String,
        /// <summary>
        /// 反转字节后转换为十六进制文本
        /// </summary>
        ReverseHex,
        /// <summary>
        /// 转换为 IP 地址
        /// </summary>
        IP
    }
}
