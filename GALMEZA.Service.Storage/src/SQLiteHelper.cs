using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace GALMEZA.Service.Storage
{
    /// <summary>
    /// SQLite 数据库访问帮助类（单例），每次执行打开一个新连接
    /// </summary>
    public class SQLiteHelper
    {
        public static readonly SQLiteHelper instance = new SQLiteHelper();

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        private string connectionString;

        private SQLiteHelper()
        {
        }

        /// <summary>
        /// 设置数据库连接字符串
        /// The served System.Data.SQLite build has no encryption (the legacy RC4 cipher was removed in
        /// 1.0.113 and SEE needs a licence), so the password is not applied and the file stays plain.
        /// </summary>
        public void SetConnectionString(string dbPath, string password)
        {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = dbPath;
            builder.Version = 3;
            connectionString = builder.ToString();
        }

        /// <summary>
        /// 创建数据库文件（密码见 SetConnectionString）
        /// </summary>
        public void CreateDB(bool isPassword, string dbPath, string password)
        {
            SQLiteConnection.CreateFile(dbPath);
        }

        private SQLiteCommand CreateCommand(SQLiteConnection conn, string sql, SQLiteParameter[] parameters)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, conn);
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }
            return cmd;
        }

        /// <summary>
        /// 执行增删改，返回受影响行数
        /// </summary>
        public int ExecuteNonQuery(string sql, params SQLiteParameter[] parameters)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = CreateCommand(conn, sql, parameters))
                {
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 在一个事务中批量执行
        /// </summary>
        public void ExecuteNonQueryBatch(List<KeyValuePair<string, SQLiteParameter[]>> list)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                    foreach (var item in list)
                    {
                        using (SQLiteCommand cmd = CreateCommand(conn, item.Key, item.Value))
                        {
                            cmd.Transaction = tran;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    tran.Commit();
                }
            }
        }

        /// <summary>
        /// 查询，返回DataTable
        /// </summary>
        public DataTable ExecuteQuery(string sql, params SQLiteParameter[] parameters)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = CreateCommand(conn, sql, parameters))
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                {
                    DataTable dataTable = new DataTable();
                    adapter.Fill(dataTable);
                    return dataTable;
                }
            }
        }

        /// <summary>
        /// 查询，返回DataReader（关闭Reader时关闭连接）
        /// </summary>
        public SQLiteDataReader ExecuteReader(string sql, params SQLiteParameter[] parameters)
        {
            SQLiteConnection conn = new SQLiteConnection(connectionString);
            conn.Open();
            SQLiteCommand cmd = CreateCommand(conn, sql, parameters);
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// 查询第一行第一列
        /// </summary>
        public object ExecuteScalar(string sql, params SQLiteParameter[] parameters)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = CreateCommand(conn, sql, parameters))
                {
                    return cmd.ExecuteScalar();
                }
            }
        }
    }
}
