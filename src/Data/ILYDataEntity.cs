namespace OpenApi.Data
{
    /// <summary>
    /// 数据实体接口，标记可由 LYDataEntity 操作的实体类。
    /// </summary>
    public interface ILYDataEntity
    {
    }
}
