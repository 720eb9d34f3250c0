// Stands in for Oracle's SQL*Loader (sqlldr): reads the control file (OPTIONS SKIP, INFILE, the load method, INTO TABLE,
// FIELDS TERMINATED BY, OPTIONALLY ENCLOSED BY, TRAILING NULLCOLS, the column list, BEGINDATA rows),
// inserts each row through the stand-in for ODP.NET into the MariaDB table, writes the log file and
// writes the rejected rows to the bad file.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Oracle.DataAccess.Client;

namespace Oracle.Sqlldr
{
    /// <summary>
    /// sqlldr userid=用户/密码@别名 control=控制文件 [data=数据文件] [log=日志] [bad=错误行] [errors=允许的错误数]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Every argument is split at its first '=' as keyword=value. The real sqlldr also
            // accepts positional arguments (userid first, then control). Here a positional
            // argument is stored under an empty key and never read.
            foreach (string arg in args)
            {
                int index = arg.IndexOf('=');
                options[arg.Substring(0, Math.Max(index, 0))] = arg.Substring(index + 1);
            }
            string control = options["control"];
            string log = _Option(options, "log", Path.ChangeExtension(control, ".log"));
            string bad = _Option(options, "bad", Path.ChangeExtension(control, ".bad"));
            int errors = int.Parse(_Option(options, "errors", "50"));
            Match user = Regex.Match(options["userid"], "^([^/@]*)/?([^@]*)@?(.*)$");

            string text = File.ReadAllText(control);
            Match data = Regex.Match(text, @"^BEGINDATA\r?\n", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            string head = data.Success ? text.Substring(0, data.Index) : text;
            List<string> lines = new List<string>();
            MatchCollection files = Regex.Matches(head, @"INFILE\s+(?:\*|'([^']*)')", RegexOptions.IgnoreCase);
            if (files.Count == 0 && options.ContainsKey("data"))
            {
                lines.AddRange(Regex.Split(File.ReadAllText(options["data"]), @"\r?\n"));
            }
            foreach (Match file in files)
            {
                string rows = !file.Groups[1].Success ? text.Substring(data.Index + data.Length)
                    : File.ReadAllText(_Option(options, "data", file.Groups[1].Value));
                options.Remove("data");
                lines.AddRange(Regex.Split(rows, @"\r?\n"));
            }
            lines.RemoveAll(line => line.Trim().Length == 0);
            Match skip = Regex.Match(head, @"OPTIONS\s*\([^)]*\bSKIP\s*=\s*(\d+)", RegexOptions.IgnoreCase);
            lines.RemoveRange(0, Math.Min(lines.Count, skip.Success ? int.Parse(skip.Groups[1].Value) : 0));

            string table = Regex.Match(head, @"INTO\s+TABLE\s+(\S+)", RegexOptions.IgnoreCase).Groups[1].Value;
            // The load method is found only on a line of its own. With none, the method stays
            // empty and no table is cleared or checked, so the load acts like APPEND. The real
            // sqlldr defaults to INSERT and then requires an empty table.
            string method = Regex.Match(head, @"^\s*(INSERT|APPEND|REPLACE|TRUNCATE)\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Groups[1].Value.ToUpper();
            Match terminated = Regex.Match(head, @"TERMINATED\s+BY\s+(?:X'([0-9A-F]{2})'|'([^']*)'|WHITESPACE)", RegexOptions.IgnoreCase);
            string terminator = terminated.Groups[1].Success ? ((char)Convert.ToInt32(terminated.Groups[1].Value, 16)).ToString()
                : terminated.Groups[2].Success ? terminated.Groups[2].Value : null;
            string enclosure = Regex.Match(head, @"ENCLOSED\s+BY\s+'([^']*)'", RegexOptions.IgnoreCase).Groups[1].Value;
            bool nullcols = Regex.IsMatch(head, @"TRAILING\s+NULLCOLS", RegexOptions.IgnoreCase);
            List<string> columns = new List<string>(), values = new List<string>();
            string list = Regex.Match(head, @"\(((?:[^()']|'[^']*')*)\)\s*$").Groups[1].Value;
            // Of each field specification, only a DATE mask is taken and applied through to_date.
            // Other field clauses that the real sqlldr honours, such as POSITION, NULLIF or
            // FILLER, get no handling here.
            foreach (Match column in Regex.Matches(list, @"(""?[\w$#]+""?)(?:\s+DATE\s+'([^']*)')?", RegexOptions.IgnoreCase))
            {
                columns.Add(column.Groups[1].Value);
                values.Add(column.Groups[2].Success ? string.Format("to_date(:p{0}, '{1}')", values.Count, column.Groups[2].Value) : ":p" + values.Count);
            }

            StringBuilder report = new StringBuilder();
            report.AppendFormat("SQL*Loader stand-in: control file {0}, table {1}, {2}{3}", control, table, method, Environment.NewLine);
            List<string> rejected = new List<string>();
            int loaded = 0, result = 0;
            using (OracleConnection connection = new OracleConnection(string.Format("Data Source={0};User Id={1};Password={2}",
                user.Groups[3].Value, user.Groups[1].Value, user.Groups[2].Value)))
            {
                connection.Open();
                if (method == "REPLACE" || method == "TRUNCATE")
                {
                    new OracleCommand((method == "REPLACE" ? "delete from " : "truncate table ") + table, connection).ExecuteNonQuery();
                }
                if (method == "INSERT" && (decimal)new OracleCommand("select count(*) from " + table, connection).ExecuteScalar() > 0)
                {
                    lines.Clear();
                    result = 1;
                    report.AppendLine("SQL*Loader-601: For INSERT option, table must be empty.");
                }
                OracleCommand insert = new OracleCommand(string.Format("insert into {0} ({1}) values ({2})",
                    table, string.Join(",", columns), string.Join(",", values)), connection);
                foreach (string line in lines)
                {
                    try
                    {
                        List<string> fields = _Fields(terminator == null ? line.Trim() : line, terminator, enclosure);
                        if (fields.Count < columns.Count && !nullcols)
                        {
                            throw new InvalidOperationException("Column not found before end of logical record (use TRAILING NULLCOLS)");
                        }
                        insert.Parameters.Clear();
                        for (int i = 0; i < columns.Count; i++)
                        {
                            DbParameter parameter = insert.CreateParameter();
                            parameter.ParameterName = "p" + i;
                            parameter.Value = i < fields.Count && fields[i].Length > 0 ? (object)fields[i] : DBNull.Value;
                            insert.Parameters.Add(parameter);
                        }
                        insert.ExecuteNonQuery();
                        loaded++;
                    }
                    catch (Exception e)
                    {
                        rejected.Add(line);
                        report.AppendFormat("Record {0}: Rejected - Error on table {1}.{2}{3}{2}", loaded + rejected.Count, table, Environment.NewLine, e.Message);
                        if (rejected.Count > errors)
                        {
                            report.AppendLine("MAXIMUM ERROR COUNT EXCEEDED - Above statistics reflect partial run.");
                            break;
                        }
                    }
                }
            }
            report.AppendFormat("{0} Rows successfully loaded.{2}{1} Rows not loaded due to data errors.{2}", loaded, rejected.Count, Environment.NewLine);
            File.WriteAllText(log, report.ToString());
            if (rejected.Count > 0)
            {
                File.WriteAllLines(bad, rejected);
            }
            return rejected.Count > 0 ? 2 : result;
        }

        static string _Option(Dictionary<string, string> options, string name, string value)
        {
            return options.ContainsKey(name) ? options[name] : value;
        }

        /// <summary>
        /// 按结束符（null为空白）拆分一行，封闭符中的两个封闭符为一个
        /// </summary>
        static List<string> _Fields(string line, string terminator, string enclosure)
        {
            string t = terminator == null ? @"\s+" : Regex.Escape(terminator);
            string value = "(?<v>(?:(?!" + t + ").)*)";
            if (enclosure.Length > 0)
            {
                string e = Regex.Escape(enclosure);
                value = e + "(?<e>(?:" + e + e + "|(?!" + e + ").)*)" + e + "|" + value;
            }
            Regex field = new Regex(@"\G(?:" + value + ")(?:(?<t>" + t + ")|$)");
            List<string> fields = new List<string>();
            Match match;
            int start = 0;
            do
            {
                match = field.Match(line, start);
                if (!match.Success)
                {
                    throw new InvalidOperationException("No terminator found after TERMINATED and ENCLOSED field");
                }
                fields.Add(match.Groups["e"].Success ? match.Groups["e"].Value.Replace(enclosure + enclosure, enclosure) : match.Groups["v"].Value);
                start = match.Index + match.Length;
            }
            while (match.Groups["t"].Success);
            return fields;
        }
    }
}
