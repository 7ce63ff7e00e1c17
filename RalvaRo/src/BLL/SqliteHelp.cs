/*
 * Stores and queries recorded speech in a local SQLite file, one row per utterance keyed by a
 * unique filename. Every public method takes dbLock and opens a fresh connection through Open,
 * which builds the path once and creates the table if missing; the connection is disposed before
 * returning. Calls are therefore serialized and hold no connection between them. Timestamps are
 * stored as text in TimeFormat, so string comparison and ordering on createtime follow time order,
 * which the date filter, sorting and MIN/MAX rely on. Errors are logged and turned into false,
 * JSON with empty parts, or a partial list instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;
using ShanliTech.Json;
using ShanliTech.Utils.Log;

namespace RalvaRo.BLL
{
    /// <summary>
    /// 本地语音记录库（SQLite）：每条发言一行，文件名、语音数据、发言者 uid、群组 gid、发言者名称、存储时间。
    /// 数据格式与 AudioManager.EvrcRecordBuffer 相同：byte[数据流长度(4 字节)，数据]...
    /// </summary>
    public static class SqliteHelp
    {
        //每页显示的记录数
        public const int PageSize = 10;
        /// <summary>
        /// Fixed-width and most-significant field first, so text order equals time order. Seconds
        /// are the finest step, which is why the queries break ties on id.
        /// </summary>
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        private static readonly object dbLock = new object();
        /// <summary>
        /// Built on the first Open; every Open in this class runs under dbLock, so it is assigned
        /// without a race.
        /// </summary>
        private static string connectionString;

        //库文件在本机用户的应用数据目录下：RalvaRo\SpeakRecord.db
        private static SqliteConnection Open()
        {
            if (connectionString == null)
            {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalvaRo");
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(dir);
                connectionString = "Data Source=" + Path.Combine(dir, "SpeakRecord.db") + ";Version=3;";
            }
            SqliteConnection conn = new SqliteConnection(connectionString);
            conn.Open();
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                // Runs on every open, and IF NOT EXISTS makes it a no-op after the first time.
                // filename is UNIQUE and NOT NULL, so InsertFile fails for a repeated or null
                // name.
                cmd.CommandText = "CREATE TABLE IF NOT EXISTS SpeakRecord (id INTEGER PRIMARY KEY AUTOINCREMENT, filename TEXT NOT NULL UNIQUE, data BLOB, uid INTEGER, gid INTEGER, speaker TEXT, createtime TEXT)";
                cmd.ExecuteNonQuery();
            }
            return conn;
        }

        private static SqliteCommand Command(SqliteConnection conn, string sql, params object[] nameValues)
        {
            SqliteCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            // nameValues alternates parameter name and value, so it must have an even length; for
            // example, "@f", name adds one parameter @f.
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
            }
            return cmd;
        }

        /// <summary>
        /// 保存一条发言，时间为存储时间
        /// </summary>
        public static bool InsertFile(string filename, byte[] data, uint uid, uint gid, string username)
        {
            try
            {
                lock (dbLock)
                using (SqliteConnection conn = Open())
                using (SqliteCommand cmd = Command(conn,
                    "INSERT INTO SpeakRecord (filename, data, uid, gid, speaker, createtime) VALUES (@f, @d, @u, @g, @n, @t)",
                    "@f", filename, "@d", data, "@u", (long)uid, "@g", (long)gid, "@n", username ?? "", "@t", DateTime.Now.ToString(TimeFormat)))
                {
                    // Exactly one inserted row means success; a duplicate filename raises a
                    // constraint error, which the catch turns into false.
                    return cmd.ExecuteNonQuery() == 1;
                }
            }
            catch (Exception ex)
            {
                AppLogger.Instance.Log.Error("SqliteHelp.InsertFile:" + ex.Message + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 分页查询发言记录，新的在前。
        /// </summary>
        /// <param name="groupID">群组ID，0 为所有群组</param>
        /// <param name="createtime">发言日期，DateTime.MinValue 为不限</param>
        /// <param name="speakerName">发言成员名称（包含即可），空为不限</param>
        /// <param name="pageIndex">显示页，从0开始</param>
        /// <param name="pageCount">总页数</param>
        /// <returns>{f:[{id:文件名,n:发言者,t:时间,u:uid}],o:{min:最早时间,max:最晚时间}}，min/max 为该群组所有记录的时间范围</returns>
        public static string QuerySpeakRecord(uint groupID, DateTime createtime, string speakerName, int pageIndex, out int pageCount)
        {
            pageCount = 0;
            JavaScriptArray files = new JavaScriptArray();
            JavaScriptObject option = new JavaScriptObject();
            try
            {
                // WHERE 1=1 lets each filter append with AND whichever others are present. The
                // same clause and values feed both the count query and the page query.
                StringBuilder where = new StringBuilder(" WHERE 1=1");
                List<object> nameValues = new List<object>();
                if (groupID > 0)
                {
                    where.Append(" AND gid = @g");
                    nameValues.AddRange(new object[] { "@g", (long)groupID });
                }
                if (createtime != DateTime.MinValue)
                {
                    where.Append(" AND createtime >= @from AND createtime < @to");
                    // Covers the whole calendar day of createtime: from D 00:00:00 inclusive to
                    // D+1 00:00:00 exclusive, compared as text.
                    nameValues.AddRange(new object[] { "@from", createtime.Date.ToString(TimeFormat), "@to", createtime.Date.AddDays(1).ToString(TimeFormat) });
                }
                if (!string.IsNullOrEmpty(speakerName))
                {
                    where.Append(" AND speaker LIKE @n");
                    // Matches the name anywhere in speaker; % or _ inside speakerName also act as
                    // LIKE wildcards.
                    nameValues.AddRange(new object[] { "@n", "%" + speakerName + "%" });
                }
                object[] values = nameValues.ToArray();

                lock (dbLock)
                using (SqliteConnection conn = Open())
                {
                    using (SqliteCommand cmd = Command(conn, "SELECT COUNT(*) FROM SpeakRecord" + where, values))
                    {
                        long total = Convert.ToInt64(cmd.ExecuteScalar());
                        // Ceiling division: 25 rows give (25+9)/10 = 3 pages, and 0 rows give 0.
                        pageCount = (int)((total + PageSize - 1) / PageSize);
                    }
                    using (SqliteCommand cmd = Command(conn, "SELECT filename, speaker, createtime, uid FROM SpeakRecord" + where
                        + " ORDER BY createtime DESC, id DESC LIMIT @size OFFSET @skip", values))
                    {
                        // @size and @skip are added after Command, so they join the filter
                        // parameters on this command only.
                        cmd.Parameters.AddWithValue("@size", PageSize);
                        cmd.Parameters.AddWithValue("@skip", (long)pageIndex * PageSize);
                        using (SqliteDataReader r = cmd.ExecuteReader())
                        {
                            while (r.Read())
                            {
                                JavaScriptObject f = new JavaScriptObject();
                                f.Add("id", r.GetString(0));
                                f.Add("n", r.GetString(1));
                                f.Add("t", r.GetString(2));
                                f.Add("u", r.GetInt64(3));
                                files.Add(f);
                            }
                        }
                    }
                    // min and max span all rows of the group, or of every group when groupID is 0,
                    // ignoring the date and name filters.
                    using (SqliteCommand cmd = groupID > 0
                        ? Command(conn, "SELECT MIN(createtime), MAX(createtime) FROM SpeakRecord WHERE gid = @g", "@g", (long)groupID)
                        : Command(conn, "SELECT MIN(createtime), MAX(createtime) FROM SpeakRecord"))
                    using (SqliteDataReader r = cmd.ExecuteReader())
                    {
                        // MIN over no rows gives NULL, so o stays {} when there are no records.
                        if (r.Read() && !r.IsDBNull(0))
                        {
                            option.Add("min", r.GetString(0));
                            option.Add("max", r.GetString(1));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.Instance.Log.Error("SqliteHelp.QuerySpeakRecord:" + ex.Message + ex.StackTrace);
            }
            // Built even after an error, so the caller always gets the f/o shape, possibly with
            // empty parts; pageCount may already be set if the error came later.
            JavaScriptObject result = new JavaScriptObject();
            result.Add("f", files);
            result.Add("o", option);
            return JavaScriptConvert.SerializeObject(result);
        }

        /// <summary>
        /// 群组最后一条发言：{t:语音发布时间,f:语音文件名,n:发布者}，没有时为 {}
        /// </summary>
        public static string GetLastRecord(uint groupID)
        {
            JavaScriptObject last = new JavaScriptObject();
            try
            {
                lock (dbLock)
                using (SqliteConnection conn = Open())
                using (SqliteCommand cmd = Command(conn,
                    "SELECT createtime, filename, speaker FROM SpeakRecord WHERE gid = @g ORDER BY createtime DESC, id DESC LIMIT 1", "@g", (long)groupID))
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    // At most one row comes back; with no records for the group the object stays
                    // empty and serializes as {}.
                    if (r.Read())
                    {
                        last.Add("t", r.GetString(0));
                        last.Add("f", r.GetString(1));
                        last.Add("n", r.GetString(2));
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.Instance.Log.Error("SqliteHelp.GetLastRecord:" + ex.Message + ex.StackTrace);
            }
            return JavaScriptConvert.SerializeObject(last);
        }

        /// <summary>
        /// 读出逗号分隔的各个文件的语音数据。filenames 改为找到的文件名（逗号分隔），与返回的数据一一对应。
        /// </summary>
        public static List<byte[]> ReadFile(ref string filenames)
        {
            List<byte[]> list = new List<byte[]>();
            List<string> found = new List<string>();
            try
            {
                lock (dbLock)
                using (SqliteConnection conn = Open())
                {
                    // Each name is looked up on its own. Missing names are dropped so list and the
                    // rewritten filenames stay index-aligned, and a name given twice appears
                    // twice.
                    foreach (string name in filenames.Split(','))
                    {
                        using (SqliteCommand cmd = Command(conn, "SELECT data FROM SpeakRecord WHERE filename = @f", "@f", name))
                        {
                            // ExecuteScalar returns null when no row matches, and a NULL data
                            // column also fails the cast, so both count as not found.
                            byte[] data = cmd.ExecuteScalar() as byte[];
                            if (data != null)
                            {
                                list.Add(data);
                                found.Add(name);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.Instance.Log.Error("SqliteHelp.ReadFile:" + ex.Message + ex.StackTrace);
            }
            // Written back even after an error, listing only the files read so far. For example,
            // "a,x,b" with x absent becomes "a,b", with two entries in list.
            filenames = string.Join(",", found.ToArray());
            return list;
        }

        /// <summary>
        /// 删除这些文件，至少删除一个时返回 true
        /// </summary>
        public static bool DeleteFileByName(List<string> filenames)
        {
            try
            {
                int deleted = 0;
                lock (dbLock)
                using (SqliteConnection conn = Open())
                {
                    foreach (string name in filenames)
                    {
                        using (SqliteCommand cmd = Command(conn, "DELETE FROM SpeakRecord WHERE filename = @f", "@f", name))
                        {
                            // ExecuteNonQuery returns the rows removed, and filename is unique, so
                            // each name adds 0 or 1. There is no transaction, so deletes done
                            // before an error stay done while false is returned.
                            deleted += cmd.ExecuteNonQuery();
                        }
                    }
                }
                return deleted > 0;
            }
            catch (Exception ex)
            {
                AppLogger.Instance.Log.Error("SqliteHelp.DeleteFileByName:" + ex.Message + ex.StackTrace);
                return false;
            }
        }
    }
}
