namespace OpenApi.Shell
{
    /// <summary>
    /// 表示命令行参数数据类型
    /// </summary>
    public enum LYArgumentType
    {
        /// <summary>
        /// 文本
        /// </summary>
        String,
        /// <summary>
        /// 整数
        /// </summary>
        Int32,
        /// <summary>
        /// 小数
        /// </summary>
        Double,
        /// <summary>
        /// 布尔值
        /// </summary>
        Boolean
    }
}
