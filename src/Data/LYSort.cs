namespace OpenApi.Data
{
  /// <summary>
  /// 排序参数类
  /// </summary>
  public struct LYSort
  {
    /// <summary>
    /// 获取或设置排序字段
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// 获取或设置排序方式
    /// </summary>
    public LYOrderBy OrderBy { get; set; }

    /// <summary>
    /// 实例化排序参数类
    /// </summary>
    /// <param name="name">排序字段</param>
    /// <param name="orderBy">排序方式</param>
    public LYSort(string name, LYOrderBy orderBy)
    {
      Name = name;
      OrderBy = orderBy;
    }

    /// <summary>
    /// 实例化排序参数类
    /// </summary>
    /// <param name="name">排序字段</param>
    public LYSort(string name)
    {
      Name = name;
      // Ascending is the default direction.
      OrderBy = LYOrderBy.Asc;
    }

    /// <summary>
    /// 实例化排序参数类
    /// </summary>
    /// <param name="name">排序字段</param>
    /// <param name="orderBy">排序方式</param>
    public LYSort(string name, string orderBy)
    {
      Name = name;
      OrderBy = orderBy.Convert<LYOrderBy>();
    }

    public override string ToString()
    {
      // For example, new LYSort("Age") gives "Age Asc".
      return string.Format("{0} {1}", Name, OrderBy.ToString());
    }
  }
}
