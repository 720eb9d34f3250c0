namespace OpenApi.IO
{
    /// <summary>
    /// 引用类型
    /// </summary>
    public struct LYPEResource
    {
        /// <summary>
        /// 引用名称
        /// </summary>
        public uint[] Name;

        /// <summary>
        /// 引用数据
        /// </summary>
        public byte[] Buffer;
    }
}
