namespace OpenApi.Data
{
    /// <summary>
    /// Excel 2007 操作描述类
    /// </summary>
    public class LYExcel2007 : LYExcel
    {
        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="connection">连接</param>
        public LYExcel2007(LYConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 克隆一个当前实例对象
        /// </summary>
        /// <returns>克隆的实例</returns>
        public override ILYDB Clone()
        {
            return new LYExcel2007(Connection.Clone());
        }
    }
}
