namespace OpenApi.Data
{
    /// <summary>
    /// Asc is 0, so a default-initialised value sorts ascending.
    /// </summary>
    public enum LYOrderBy
    {
        /// <summary>
        /// 升序
        /// </summary>
        Asc = 0,
        /// <summary>
        /// 降序
        /// </summary>
        Desc,
    }
}
