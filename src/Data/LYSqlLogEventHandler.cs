/*
 * The handler shape for ILYDB.Log: it receives the raising database and the log arguments.
 */
namespace OpenApi.Data
{
    public delegate void LYSqlLogEventHandler(ILYDB data, LYSqlLogEventArgs e);
}
