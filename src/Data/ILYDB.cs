/*
 * Declares a database abstraction covering opening and closing a connection, provider-specific
 * parameter and value formatting, and queries that return readers, tables, scalars or row counts.
 * It also covers transactions, stored procedures and schema work on tables, indexes and sequences.
 * Read either fills a caller's DataSet and returns bool, or returns a new DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace OpenApi.Data
{
    public interface ILYDB
    {
        string DbUser { get; }
        LYConnection Connection { get; set; }
        bool SupportParameter { get; }
        char ParemeterChar { get; }
        string Enclosed { get; }
        string EnclosedStart { get; }
        string EnclosedStop { get; }
        bool TranscationRunning { get; }

        /// <summary>
        /// Handlers receive the ILYDB that raised the event, so one handler can serve several
        /// connections.
        /// </summary>
        event LYSqlLogEventHandler Log;

        void Open();
        void Close();

        DbParameter CreateParameter(LYDMLAttribute field, object value);
        DbParameter CreateParameter(string name, object value);
        DbParameter CreateParameter(string name, DbType type, object value);
        /// <summary>
        /// This array form takes and returns a whole parameter set rather than a single value.
        /// </summary>
        DbParameter[] CreateParameter(DbParameter[] parameter);

        string GetValueString(object value, Type type);

        LYDataReader CreateReader(string command);
        LYDataReader CreateReader(string command, DbParameter[] parameters);

        bool Read(string command, DataSet ds);
        bool Read(string command, DbParameter[] parameters, DataSet ds);
        DataTable Read(string command);
        DataTable Read(string command, DbParameter[] parameters);

        string Scalar(string command);
        string Scalar(string command, DbParameter[] parameters);
        T Scalar<T>(string command);
        T Scalar<T>(string command, DbParameter[] parameters);
        /// <summary>
        /// This is the only Scalar&lt;T&gt; overload that takes a fallback value of type T.
        /// </summary>
        T Scalar<T>(string command, DbParameter[] parameters, T defaultValue);

        int Write(string command);
        int Write(string command, DbParameter[] parameters);

        int Execute(string command);
        int Execute(string command, DbParameter[] parameters);
        bool TryExecute(string command, DbParameter[] parameters);
        bool TryExecute(string command);

        int Insert(string command);
        int Insert(string command, DbParameter[] parameters);

        void BeginTransaction();
        /// <summary>
        /// commit defaults to true, so calling EndTransaction() with no argument requests a commit.
        /// </summary>
        void EndTransaction(bool commit = true);

        /// <summary>
        /// Returns the parameter collection rather than a count or a table.
        /// </summary>
        DbParameterCollection ExecuteProc(string storedProc, DbParameter[] parameters);

        bool Truncate(string tableName);
        /// <summary>
        /// Takes a type name as well as the object name, unlike DropTable.
        /// </summary>
        bool Drop(string typeName, string name);
        bool DropTable(string name);

        bool Exists(string command);
        bool Exists(string command, DbParameter[] parameters);

        DataTable Distinct(string tableName, string name, string where, DbParameter[] parameters);
        DataTable Distinct(string tableName, string name, string where);
        DataTable Distinct(string tableName, string name);

        List<string> GetAllUser();
        List<string> GetTables();
        bool TableExists(string tableName);
        DataTable GetTableColumns(string tableName);
        void Rename(string oldName, string newName);
        bool CreateTable(string tableName, List<LYDBFieldBase> fields);
        void CreateIndex(string tableName, string fields);
        bool CreateSequence(string sequence);

        DateTime GetDate();
        int GetNextSequence(string name);

        /// <summary>
        /// Clone is typed as ILYDB, so callers get a copy without knowing the concrete class.
        /// </summary>
        ILYDB Clone();
        Type GetBaseType();

        string DateTimeToString(DateTime value);
        string DateTimeToString(string fieldName);
    }
}
