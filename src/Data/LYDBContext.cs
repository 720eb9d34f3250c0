/*
 * Queues LYDBCommand entries in Commands and applies them together in SaveChanges, which sends
 * each through DB.Write in one transaction and then commits and starts a fresh list, or rolls back
 * and rethrows. CreateEntity hands this context to each new LYDataEntity.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;

namespace OpenApi.Data
{
  /// <summary>
  /// 数据库上下文类
  /// </summary>
  public class LYDBContext
  {
    /// <summary>
    /// 获取数据库接口
    /// </summary>
    public ILYDB DB { get; private set; }
    /// <summary>
    /// 获取命令列表
    /// </summary>
    public List<LYDBCommand> Commands { get; private set; }

    /// <summary>
    /// 实例化数据库上下文实例
    /// </summary>
    /// <param name="db">数据库接口</param>
    public LYDBContext(ILYDB db)
    {
      DB = db;
      Commands = new List<LYDBCommand>();
    }

    public LYDataEntity<T> CreateEntity<T>(T entity)
      where T : class, ILYDataEntity
    {
      return new LYDataEntity<T>(this, entity);
    }

    public LYDataEntity<T> CreateEntity<T>()
      where T : class, ILYDataEntity
    {
      return new LYDataEntity<T>(this);
    }
    /// <summary>
    /// 保存所有修改
    /// </summary>
    public void SaveChanges()
    {
      // An empty queue does nothing, not even opening the connection.
      if (Commands.Count > 0)
      {
        DB.Open();
        DB.BeginTransaction();
        try
        {
          Commands.ForEach(command => DB.Write(command.Command, command.Parameters));
          DB.EndTransaction();
          // The list is replaced only after a successful commit, so after a failure the same
          // commands stay queued.
          Commands = new List<LYDBCommand>();
        }
        catch (Exception e)
        {
          // A failed command rolls back the ones before it.
          if (DB.TranscationRunning) DB.EndTransaction(false);
          throw e;
        }
        finally
        {
          DB.Close();
        }
      }
    }
  }
}
