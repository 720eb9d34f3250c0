/*
 * Pages the results of a base SQL command. QueryCommand wraps it with an optional QueryWhere
 * filter and replaces its ordering with Sort, and Parameters joins the base and filter parameters.
 * ReadPage counts the merged query's rows, then sets PerPage and CurrentPage, whose setter clamps
 * the page and derives StartIndex, and loads the rows from StartIndex to StopIndex as entities.
 * CurrentPage is clamped against TotalPage, so RecordCount and PerPage must be set before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Data;

namespace OpenApi.Data
{
  /// <summary>
  /// 分页读取类
  /// </summary>
  public class LYDataPage
  {
    private ILYDB _DB;
    private string _Command;
    private DbParameter[] _Parameters;
    private int _CurrentPage;
    private int _StartIndex;

    /// <summary>
    /// 获取或设置用于搜索的查询条件
    /// </summary>
    public string QueryWhere { get; set; }
    /// <summary>
    /// 获取或设置查询所需的参数
    /// </summary>
    public DbParameter[] QueryWhereParameters { get; set; }
    /// <summary>
    /// 获取或设置排序字符串
    /// </summary>
    public string Sort { get; set; }

    /// <summary>
    /// 获取查询记录总数
    /// </summary>
    public int RecordCount { get; set; }
    /// <summary>
    /// 获取或设置每一页显示的记录数
    /// </summary>
    public int PerPage { get; set; }
    /// <summary>
    /// 获取总页数
    /// </summary>
    public int TotalPage
    {
      get
      {
        // Ceiling division: 95 records at 40 per page give 95/40 = 2, and 80 < 95 adds one for 3;
        // no records give 0 pages.
        int value = PerPage == 0 ? 1 : RecordCount / PerPage;
        if (PerPage * value < RecordCount)
        {
          value += 1;
        }
        return value;
      }
    }
    /// <summary>
    /// 获取或设置当前页
    /// </summary>
    public int CurrentPage
    {
      get
      {
        return _CurrentPage;
      }
      set
      {
        // For 95 records at 40 per page, page 5 is clamped to 3 with start 80. The loop backs up a
        // page while the start lies beyond RecordCount. With no records TotalPage is 0, so the
        // page becomes 0 and the start of -40 is floored to 0.
        _CurrentPage = value;
        if (_CurrentPage > TotalPage)
        {
          _CurrentPage = TotalPage;
        }
        _StartIndex = PerPage * (_CurrentPage - 1);
        while (_StartIndex > RecordCount)
        {
          _StartIndex = PerPage * ((--_CurrentPage) - 1);
        }
        if (_StartIndex < 0)
        {
          _StartIndex = 0;
        }
      }
    }
    /// <summary>
    /// 获取当前页起始记录索引位置
    /// </summary>
    public int StartIndex
    {
      get
      {
        return _StartIndex;
      }
    }
    /// <summary>
    /// 获取当前页结束记录索引位置
    /// </summary>
    public int StopIndex
    {
      get
      {
        int value = _StartIndex + PerPage;
        if (PerPage == 0 || value > RecordCount)
        {
          value = RecordCount;
        }
        return value;
      }
    }

    /// <summary>
    /// 实例化分页读取类
    /// </summary>
    /// <param name="db">数据库接口</param>
    /// <param name="command">数据库命令</param>
    /// <param name="parameters">数据库命令参数列表</param>
    public LYDataPage(ILYDB db, string command, DbParameter[] parameters)
    {
      _DB = db;
      _Command = command;
      _Parameters = parameters;
      // PerPage is set before CurrentPage because the setter uses it; with RecordCount still 0,
      // CurrentPage ends at 0 until ReadPage recounts.
      PerPage = 40;
      CurrentPage = 1;
      RecordCount = 0;
    }

    /// <summary>
    /// 实例化分页读取类
    /// </summary>
    /// <param name="db">数据库接口</param>
    /// <param name="command">数据库命令</param>
    public LYDataPage(ILYDB db, string command) : this(db, command, null) { }

    private int _GetRecordCount()
    {
      // Counts the merged query as a subquery aliased t, passing new parameter objects with the
      // same names and values.
      string countCommand = string.Format("select count(*) from ({0}) t", QueryCommand);
      DbParameter[] parameters = new DbParameter[Parameters.Length];
      for (int i = 0; i < parameters.Length; i++)
      {
        DbParameter parameter = Parameters[i];
        parameters[i] = _DB.CreateParameter(parameter.ParameterName, parameter.Value);
      }
      return _DB.Scalar<int>(countCommand, parameters);
    }
    /// <summary>
    /// 读取分页数据
    /// </summary>
    /// <typeparam name="T">数据实体类</typeparam>
    /// <param name="page">页数</param>
    /// <param name="perPage">页记录数</param>
    /// <returns>返回数据集</returns>
    public List<T> ReadPage<T>(int page, int perPage)
      where T : class, ILYDataEntity
    {
      // RecordCount comes first, then PerPage, then CurrentPage, since each step reads the earlier
      // values; perPage 0 puts every record on one page, and a page below 1 becomes 1.
      RecordCount = _GetRecordCount();
      PerPage = perPage == 0 ? RecordCount : perPage;
      CurrentPage = page < 1 ? 1 : page;

      LYDataEntity<T> entity = new LYDataEntity<T>(_DB);
      return entity.Collection(QueryCommand, Parameters, StartIndex, StopIndex);
    }

    /// <summary>
    /// 创建数据读取对象
    /// </summary>
    /// <returns>返回数据读取</returns>
    public LYDataReader OpenRead()
    {
      return _DB.CreateReader(QueryCommand, Parameters);
    }

    /// <summary>
    /// 获取合并后的查询命令
    /// </summary>
    public string QueryCommand
    {
      get
      {
        string command = _Command;
        if (!string.IsNullOrEmpty(QueryWhere))
        {
          // The base command becomes derived table t, so QueryWhere must use the column names the
          // base query outputs.
          command = string.Format("select * from ({0}) t where {1}", command, QueryWhere);
        }
        if (!string.IsNullOrEmpty(Sort))
        {
          // Window clauses matching partition by ... order by are set aside as {partition}
          // placeholders, each remaining order by up to a closing parenthesis or the end is
          // removed, Sort is appended, and the placeholders are restored in order; select * from x
          // order by a with Sort b desc becomes select * from x order by b desc.
          Regex partitionReg = new Regex("partition by .+?order by [^)]", RegexOptions.IgnoreCase);
          MatchCollection partitions = partitionReg.Matches(command);
          command = partitionReg.Replace(command, "{partition}");
          Regex orderByReg = new Regex("order by [^)]+", RegexOptions.IgnoreCase);
          command = orderByReg.Replace(command, string.Empty);
          command = string.Format("{0} order by {1}", command, Sort);
          int i = 0;
          command = Regex.Replace(command, @"\{partition\}", partition => partitions[i++].Value);
        }
        return command;
      }
    }
    /// <summary>
    /// 获取合并后的参数列表
    /// </summary>
    public DbParameter[] Parameters
    {
      get
      {
        // Base parameters come first, then the filter's, matching the textual order of the merged
        // command; each read builds a new array holding the same parameter objects.
        List<DbParameter> parameters = new List<DbParameter>();
        if (_Parameters != null && _Parameters.Length > 0)
        {
          parameters.AddRange(_Parameters.ToList());
        }
        if (QueryWhereParameters != null && QueryWhereParameters.Length > 0)
        {
          parameters.AddRange(QueryWhereParameters.ToList());
        }
        return parameters.ToArray();
      }
    }

    /// <summary>
    /// 获取读取字段的不重复数据集合
    /// </summary>
    /// <param name="fieldName">字段名</param>
    /// <returns>返回不重复数据集合</returns>
    public List<string> Distinct(string fieldName)
    {
      List<string> values = new List<string>();
      string command = string.Format("select distinct {0} from ({1}) t order by {0}", fieldName, QueryCommand);
      DataTable table = _DB.Read(command, Parameters);
      foreach (DataRow row in table.Rows)
      {
        string value = row[0].ToString();
        // DateTime values drop zero seconds and, at exact midnight, the time: 14:30:00 prints as
        // the date plus 14:30, and 00:00:00 as the date alone. DateTime.MinValue keeps plain
        // ToString, and DBNull gives an empty string.
        if (row[0].GetType().Name.Equals("DateTime"))
        {
          DateTime date = (DateTime)row[0];
          if (!date.Equals(DateTime.MinValue))
          {
            string format = "yyyy-MM-dd HH:mm:ss";
            if (date.Second.Equals(0))
            {
              format = format.Replace(":ss", string.Empty);
              if (date.Minute.Equals(0) && date.Hour.Equals(0))
              {
                format = format.Replace(" HH:mm", string.Empty);
              }
            }
            value = date.ToString(format);
          }
        }
        values.Add(value);
      }
      return values;
    }
  }
}
