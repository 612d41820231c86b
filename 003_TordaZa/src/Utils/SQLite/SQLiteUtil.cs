/*
 * Manages a local SQLite database file that is encrypted with the password held in LocalSetting.
 * It offers file creation and deletion, generic static command helpers, and typed read, insert,
 * update and delete methods for tb_config, tb_terms, tb_user_login, tb_proxy, tb_user,
 * tb_offline_file, tb_size, tb_account_info and tb_user_config. The generic helpers open a fresh
 * connection on _dbFileName for each call. The table methods instead build a new SQLiteHelper on
 * LocalSetting.SQLitePathName, assemble SQL with named parameters, run it and close the helper.
 * Each Save method does an upsert in two calls: a read, then either an update or an insert.
 * Methods with a try block log through LogUtil and return 0, -1, null or false instead of
 * throwing, while Query and GetOfflineFileInfoModel have none, so their exceptions reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Text;
using TordaZa.Model.WebResult;
using TordaZa.ViewModel;

namespace TordaZa.Utils.SQLite
{
    /// <summary>
    /// Holds only static members, so every caller shares _dbFileName and there is no per-instance
    /// state to set up or dispose.
    /// </summary>
    public class SQLiteUtil
    {
        /// <summary>
        /// Path read by CreateConnectionString, and so by the static ExecuteNonQuery, ExecuteScalar
        /// and Query helpers; it has to be assigned before any of them runs. The table methods
        /// further down never read it and open LocalSetting.SQLitePathName instead, so the two
        /// paths are independent and can name different files.
        /// </summary>
        public static string _dbFileName { get; set; }
        /// <summary>
        /// 创建DB
        /// </summary>
        public static bool CreateDBFile(string fileName)
        {
            // Returns false for an empty name and false when directory creation, file creation or
            // keying a new file throws. For an existing file it returns true even when re-keying
            // fails, because that step has its own catch.
            try
            {
                // Rejected before any path work, since GetDirectoryName and CreateFile below need
                // a real file path.
                if (string.IsNullOrEmpty(fileName))
                {
                    return false;
                }

                // 取得文件所在路径
                string path = System.IO.Path.GetDirectoryName(fileName);

                // 判断文件夹存在
                if (!System.IO.Directory.Exists(path))
                {
                    // The folder is created only when missing, because SQLiteConnection.CreateFile
                    // writes the file into that directory and cannot create the directory itself.
                    CommonUtils.CreateDirectorySecurity(path);
                }

                // 判断文件的存在
                if (!System.IO.File.Exists(fileName))
                {
                    // 创建数据库文件
                    SQLiteConnection.CreateFile(fileName);
                    // A freshly created file has no key yet, so it is opened without a password
                    // and ChangePassword then encrypts it with LocalSetting.SQLitePassword. From
                    // then on every connection has to supply that same password through
                    // SetPassword before Open, as the helpers below do.
                    using (SQLiteConnection conn = new SQLiteConnection("Data Source = " + fileName))
                    {
                        conn.Open();
                        conn.ChangePassword(LocalSetting.SQLitePassword);
                    }
                }
                else
                {
                    // 设置密码
                    using (SQLiteConnection conn = new SQLiteConnection("Data Source = " + fileName))
                    {
                        // For an existing file the same open-and-rekey is attempted. Any exception
                        // is swallowed by the empty catch, so the outer method still reaches
                        // return true whatever key the file had.
                        try
                        {
                            conn.Open();
                            conn.ChangePassword(LocalSetting.SQLitePassword);
                            conn.Close();
                        }
                        catch { }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return false;
            }
        }

        /// <summary>
        /// 删除DB
        /// </summary>
        public static bool DeleteDBFile(string fileName)
        {
            // Both the empty name and the missing file count as success. Only an exception from
            // File.Delete, for example an IOException while another connection holds the file
            // open, produces false.
            try
            {
                // Unlike CreateDBFile, which returns false for an empty name, an empty name here
                // means there is nothing to delete and gives true.
                if (string.IsNullOrEmpty(fileName))
                {
                    return true;
                }

                // 判断数据库文件是否存在
                if (System.IO.File.Exists(fileName))
                {
                    System.IO.File.Delete(fileName);
                }

                return true;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return false;
            }
        }

        /// <summary>
        /// 创建连接字符串
        /// </summary>
        static string CreateConnectionString()
        {
            // Only the data source is put into the connection string. The password is not part of
            // it and is applied with SetPassword before each Open instead.
            SQLiteConnectionStringBuilder cb = new SQLiteConnectionStringBuilder();
            cb.DataSource = _dbFileName;

            return cb.ToString();
        }

        /// <summary>
        /// 在数据库中要把null使用DBNull.Value来代替
        /// </summary>
        public static object ToDbValue(object value)
        {
            // ADO.NET parameters express SQL NULL as DBNull.Value, so a C# null is swapped for it.
            // Any other value, including an empty string, passes through unchanged.
            if (value == null)
            {
                return DBNull.Value;
            }

            return value;
        }

        /// <summary>
        /// 把DBNull.Value 替换成Null
        /// </summary>
        public static object FromDbValue(object value)
        {
            // Inverse of ToDbValue: a DBNull read from a DataRow or a scalar result becomes null,
            // and any other value is returned as is.
            if (value == DBNull.Value)
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// 执行数据库SQLStr语句，如果SQLStr语句用于写数据库则返回受影响的行数，否则返回-1
        /// </summary>
        public static int ExecuteNonQuery(string sqlString, IList<DbParameterEn> parameters)
        {
            // Each call opens its own connection on _dbFileName and disposes it on leaving the
            // using block. No connection or transaction spans two calls, so several calls that
            // must succeed together are not atomic.
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(CreateConnectionString()))
                {
                    // SetPassword takes effect at the next Open, so it has to come before
                    // connection.Open() for the encrypted file to be readable.
                    connection.SetPassword(LocalSetting.SQLitePassword);
                    connection.Open();

                    using (SQLiteCommand cmd = connection.CreateCommand())
                    {
                        // 通过传入的SQLStr语句得到一个SQLiteCommand实体对象
                        cmd.CommandText = sqlString;

                        // 给函数传入的参数实例化为SQLiteParameter对象
                        if (parameters != null && parameters.Count > 0)
                        {
                            // Each DbParameterEn becomes one command parameter: ColumnName is the
                            // parameter name that must match a placeholder in sqlString, DbType
                            // sets how ColumnValue is bound, and the value is used as given. A
                            // null or empty list simply binds nothing.
                            foreach (DbParameterEn parameter in parameters)
                            {
                                IDbDataParameter dataParameter = cmd.CreateParameter();

                                dataParameter.ParameterName = parameter.ColumnName;
                                dataParameter.DbType = parameter.DbType;
                                dataParameter.Value = parameter.ColumnValue;

                                cmd.Parameters.Add(dataParameter);
                            }
                        }

                        // Returns the driver's affected-row count. The catch below returns 0, the
                        // same value as a write that matched no rows, so 0 alone does not tell a
                        // failure from an empty match.
                        return cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 执行数据库SQLStr语句，如果SQLStr语句用于写数据库则返回受影响的行数，否则返回-1
        /// </summary>
        public static int ExecuteNonQuery(string sqlString, params SQLiteParameter[] parameters)
        {
            // Starts at 0 so that a failure in the try block leaves 0 as the returned value.
            int result = 0;

            try
            {
                // Opens a new connection on _dbFileName with the shared password, the same way as
                // the list-based overload above.
                using (SQLiteConnection connection = new SQLiteConnection(CreateConnectionString()))
                {
                    connection.SetPassword(LocalSetting.SQLitePassword);
                    connection.Open();

                    using (SQLiteCommand cmd = connection.CreateCommand())
                    {
                        // 通过传入的SQLStr语句得到一个SQLiteCommand实体对象
                        cmd.CommandText = sqlString;

                        // 给函数传入的参数实例化为SQLiteParameter对象
                        foreach (SQLiteParameter parameter in parameters)
                        {
                            cmd.Parameters.Add(parameter);
                        }
                        IDbDataParameter dataParameter = cmd.CreateParameter();
                        dataParameter.ParameterName = "";
                        dataParameter.DbType = DbType.String;
                        dataParameter.Value = "";

                        cmd.Parameters.Add(dataParameter);

                        // Holds the affected-row count reported by the driver, or stays 0 when
                        // anything above threw and the catch ran.
                        result = cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// 执行SQLite语句并且返回查询结果第一行第一列的值
        /// </summary>
        public static Object ExecuteScalar(string sqlString, IList<DbParameterEn> parameters)
        {
            // Builds the connection and binds parameters exactly like the list-based
            // ExecuteNonQuery. Only the final execute call differs.
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(CreateConnectionString()))
                {
                    connection.SetPassword(LocalSetting.SQLitePassword);
                    connection.Open();

                    using (SQLiteCommand cmd = connection.CreateCommand())
                    {
                        // 通过传入的SQLStr语句得到一个SQLiteCommand实体对象
                        cmd.CommandText = sqlString;

                        // 给函数传入的参数实例化为SQLiteParameter对象
                        if (parameters != null && parameters.Count > 0)
                        {
                            foreach (DbParameterEn parameter in parameters)
                            {
                                IDbDataParameter dataParameter = cmd.CreateParameter();

                                dataParameter.ParameterName = parameter.ColumnName;
                                dataParameter.DbType = parameter.DbType;
                                dataParameter.Value = parameter.ColumnValue;

                                cmd.Parameters.Add(dataParameter);
                            }
                        }

                        // Gives the first column of the first row. ADO.NET returns null when the
                        // query yields no rows and DBNull.Value when that cell is NULL, and the
                        // catch also returns null, so a null result can mean either no rows or a
                        // failure.
                        return cmd.ExecuteScalar();
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 执行查询
        /// </summary>
        public static DataTable Query(string sqlString, IList<DbParameterEn> parameters)
        {
            // No try block here, so a failed Open, invalid SQL or a binding error throws straight
            // to the caller instead of being logged and converted.
            using (SQLiteConnection connection = new SQLiteConnection(CreateConnectionString()))
            {
                connection.SetPassword(LocalSetting.SQLitePassword);
                connection.Open();

                // Parameters are bound with the same ColumnName, DbType and ColumnValue mapping as
                // the other helpers.
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    // 通过传入的SQLStr语句得到一个SQLiteCommand实体对象
                    cmd.CommandText = sqlString;

                    // 给函数传入的参数实例化为SQLiteParameter对象
                    if (parameters != null && parameters.Count > 0)
                    {
                        foreach (DbParameterEn parameter in parameters)
                        {
                            IDbDataParameter dataParameter = cmd.CreateParameter();

                            dataParameter.ParameterName = parameter.ColumnName;
                            dataParameter.DbType = parameter.DbType;
                            dataParameter.Value = parameter.ColumnValue;

                            cmd.Parameters.Add(dataParameter);
                        }
                    }

                    // 得到结果在转换为DataSet对象
                    DataSet ds = new DataSet();
                    // The adapter executes the command and loads every result set into ds, then is
                    // disposed right away because the filled DataSet does not depend on it. Only
                    // ds.Tables[0] is returned, so the statement has to produce at least one
                    // result set, and any later result sets are dropped.
                    SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                    da.Fill(ds);
                    da.Dispose();

                    // 返回DataTable对象
                    return ds.Tables[0];
                }
            }
        }

        /// <summary>
        /// 判断表中某字段是否存在
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="columnName">某字段名</param>
        public static bool ExistsColumn(string tableName, string columnName)
        {
            // Uses a SQLiteHelper on LocalSetting.SQLitePathName rather than the static helpers,
            // so it checks that file, not _dbFileName.
            try
            {
                bool result = false;
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // sqlite_master keeps each table's CREATE statement text in its sql column, so the
                // check is a text search. The table is found by exact name, and the column by a
                // LIKE match against that statement text.
                strSql.Append(@"SELECT * 
                               FROM sqlite_master
                              WHERE type = 'table' and name = @tablename and sql like @columnname
                            ");

                // The column name is wrapped in % on both sides, so it may sit anywhere in the
                // CREATE text; for columnName "scope" the bound pattern is %scope%. The parameter
                // names are given without the @ that the SQL placeholders carry.
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("tablename", tableName, DbType.String),
                    new DbParameterEn("columnname", "%" + columnName + "%", DbType.String)
                };

                DataTable dt = db.Query(strSql.ToString(), parameters);
                // Any returned row means true. A null table, an empty table or an exception caught
                // below all give false.
                if (dt != null && dt.Rows.Count > 0)
                {
                    result = true;
                }

                db.CloseDb();

                return result;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return false;
            }
        }

        /// <summary>
        /// 获取数据库配置信息
        /// </summary>
        public static DataTable GetTbConfig(string config_key = "")
        {
            try
            {
                // Each call gets its own SQLiteHelper, which is closed with CloseDb after the
                // query, so no handle outlives the call.
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                strSql.Append(@"SELECT config_key, config_value FROM tb_config");
                IList<DbParameterEn> parameters = new List<DbParameterEn>();
                // An empty config_key (the default) leaves out the WHERE clause and returns every
                // configuration row. Any other value narrows the result to rows whose config_key
                // equals it.
                if (!"".Equals(config_key))
                {
                    parameters.Add(new DbParameterEn("config_key", config_key, DbType.String));
                    strSql.Append(@" WHERE config_key = @config_key");
                }

                DataTable dt = db.Query(strSql.ToString(), parameters);
                db.CloseDb();
                parameters.Clear();

                // Returns null only when the catch runs. A key that simply does not exist gives a
                // table with zero rows, which SaveTbConfig relies on to choose the insert path.
                return dt;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 插入配置信息
        /// </summary>
        public static int InsertTbConfig(string config_key, string config_value)
        {
            try
            {
                // Plain INSERT with no check for an existing key. Callers that want one row per
                // key go through SaveTbConfig, which reads first.
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                string strSql = @"INSERT INTO tb_config (config_key, config_value) VALUES (@config_key,@config_value);";

                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("config_key", config_key, DbType.String),
                    new DbParameterEn("config_value", config_value, DbType.String)
                };

                // The count is 1 when the row was inserted. It is 0 if the catch below ran.
                int nRet = db.ExecuteNonQuery(strSql, parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 修改配置信息
        /// </summary>
        public static int UpateTbConfig(string config_key, string config_value)
        {
            try
            {
                // Only config_value changes. The row is found by config_key, so an unknown key
                // writes nothing and returns 0.
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                string strSql = @" UPDATE tb_config
                                   SET 
                                       config_value = @config_value
                                 WHERE config_key = @config_key;
                              ";
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("config_key", config_key, DbType.String),
                    new DbParameterEn("config_value", config_value, DbType.String)
                };

                int nRet = db.ExecuteNonQuery(strSql, parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public static int SaveTbConfig(string config_key, string config_value)
        {
            // Upsert in two round trips: GetTbConfig reads the key, then the value is either
            // updated in place or inserted as a new row.
            try
            {
                DataTable dt = GetTbConfig(config_key);
                // A null table means the read failed. In that case nothing is written and 0 is
                // returned, whereas SaveTbUserLogin, SaveTbProxy and SaveTbUser go on to insert
                // when their read returns null.
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        return UpateTbConfig(config_key, config_value);
                    }
                    else
                    {
                        return InsertTbConfig(config_key, config_value);
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 用于重启时将config_value全部置为空
        /// </summary>
        public static int ClearTbConfigValue()
        {
            try
            {
                // Blanks config_value on every row but keeps the keys. Later SaveTbConfig calls
                // for those keys therefore take the update path rather than inserting duplicates.
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                string strSql = @" UPDATE tb_config SET config_value = ''";
                IList<DbParameterEn> parameters = new List<DbParameterEn>();

                // The empty list binds no placeholders, which matches the statement having none.
                // The result is the number of rows blanked.
                int nRet = db.ExecuteNonQuery(strSql, parameters);

                db.CloseDb();
                parameters.Clear();
                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 部分删除配置信息
        /// </summary>
        public static int DeleteTbConfig(string config_key)
        {
            try
            {
                // Removes only the rows whose config_key equals the argument. The parameterless
                // overload below empties the whole table.
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                string strSql = @"DELETE FROM tb_config WHERE config_key = @config_key";
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("config_key", config_key, DbType.String)
                };

                int nRet = db.ExecuteNonQuery(strSql, parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 删除全部配置信息
        /// </summary>
        public static int DeleteTbConfig()
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                // Has no WHERE clause, so every tb_config row is deleted and the returned value is
                // how many there were.
                string strSql = @"DELETE FROM tb_config";
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    
                };

                int nRet = db.ExecuteNonQuery(strSql, parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 更新常用语时获取数据
        /// </summary>
        public static DataTable GetTerms()
        {
            try
            {
                // Reads every tb_terms row with no filter and no ORDER BY, so the row order is
                // whatever SQLite returns.
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                strSql.Append(@"SELECT update_date,english,japan FROM tb_terms");
                IList<DbParameterEn> parameters = new List<DbParameterEn>();

                DataTable dt = db.Query(strSql.ToString(), parameters);
                db.CloseDb();

                return dt;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 更新常用语时插入数据
        /// </summary>
        public static int InsertTerms(string update_date,string english,string japan)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                // Appends one row each time and does not check for existing rows, so repeated
                // calls leave several rows in tb_terms.
                string strSql = @"INSERT INTO tb_terms (update_date,english,japan) VALUES (@update_date,@english,@japan);";

                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("update_date", update_date, DbType.String),
                    new DbParameterEn("english", english, DbType.String),
                    new DbParameterEn("japan", japan, DbType.String)
                };

                int nRet = db.ExecuteNonQuery(strSql, parameters);

                db.CloseDb();
                parameters.Clear();
                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 更新常用语时更新数据
        /// </summary>
        public static int UpateTerms(string update_date, string english, string japan)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                // The statement has no WHERE clause, so it writes the same update_date, english
                // and japan values into every row of tb_terms. It returns how many rows that was:
                // 0 on an empty table.
                string strSql = @"UPDATE tb_terms SET update_date = @update_date, english = @english, japan = @japan;";

                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("update_date", update_date, DbType.String),
                    new DbParameterEn("english", english, DbType.String),
                    new DbParameterEn("japan", japan, DbType.String)
                };

                int nRet = db.ExecuteNonQuery(strSql, parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 获取登录账户信息
        /// </summary>
        public static DataTable GetTbUserLogin(string user_id = "")
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                strSql.Append(@"select user_id, password, last_manual_login_date, login_time from tb_user_login ");
                IList<DbParameterEn> parameters = new List<DbParameterEn>();
                // An empty user_id returns every saved login. Otherwise only rows with that exact
                // user_id are returned.
                if (!"".Equals(user_id))
                {
                    parameters.Add(new DbParameterEn("user_id", user_id, DbType.String));
                    strSql.Append(@" where user_id = @user_id");
                }
                // Newest login_time first, so Rows[0] is the most recent login whether or not a
                // user filter was applied.
                strSql.Append(" order by login_time desc");

                DataTable dt = db.Query(strSql.ToString(), parameters);
                db.CloseDb();
                parameters.Clear();

                return dt;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 插入登录账户信息
        /// </summary>
        public static int InsertTbUserLogin(string user_id, string password, string last_manual_login_date)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                // login_time is not a parameter. SQLite fills it with datetime('now','localtime'),
                // which is local time as text in YYYY-MM-DD HH:MM:SS form, so these values sort
                // correctly as strings in the ORDER BY above.
                string strSql = @"INSERT INTO tb_user_login (user_id, password, last_manual_login_date, login_time) 
                               VALUES (@user_id, @password, @last_manual_login_date, datetime('now','localtime'));";

                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                     new DbParameterEn("user_id", user_id, DbType.String),
                     new DbParameterEn("password", password, DbType.String),
                     new DbParameterEn("last_manual_login_date", last_manual_login_date, DbType.String)
                };

                int nRet = db.ExecuteNonQuery(strSql, parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 修改登录账户信息
        /// </summary>
        public static int UpateTbUserLogin(string user_id, string password, string last_manual_login_date)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // The password and login_time are always rewritten, and login_time becomes the
                // current local time on every update.
                strSql.Append(@" UPDATE tb_user_login
                                   SET password = @password, login_time = datetime('now','localtime')
                              ");
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("user_id", user_id, DbType.String),
                    new DbParameterEn("password", password, DbType.String)
                };
                // last_manual_login_date is changed only when a non-blank value is given. Passing
                // null, an empty string or whitespace keeps the stored date.
                if (!string.IsNullOrWhiteSpace(last_manual_login_date))
                {
                    parameters.Add(new DbParameterEn("last_manual_login_date", last_manual_login_date, DbType.String));
                    strSql.Append(@", last_manual_login_date = @last_manual_login_date ");
                }
                // The WHERE clause is appended after the optional SET item, so the statement stays
                // valid SQL whether or not that item was added.
                strSql.Append(@" WHERE user_id = @user_id;");

                int nRet = db.ExecuteNonQuery(strSql.ToString(), parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 保存登录账户信息
        /// </summary>
        public static int SaveTbUserLogin(string user_id, string password, string last_manual_login_date)
        {
            try
            {
                // Looks the user up by user_id: an existing row is updated, and no rows or a
                // failed read (null) both lead to an insert. With an empty user_id the lookup
                // returns every saved login, so any existing row sends the call to the update
                // path.
                DataTable dt = GetTbUserLogin(user_id);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return UpateTbUserLogin(user_id, password, last_manual_login_date);
                }
                else
                {
                    return InsertTbUserLogin(user_id, password, last_manual_login_date);
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 获取客户端代理设置信息
        /// </summary>
        public static DataTable GetTbProxy()
        {
            try
            {
                // Reads every tb_proxy row with no filter. SaveTbProxy only checks whether any row
                // exists.
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                strSql.Append(@"SELECT proxy_mode, proxy_auth, proxy_ip, proxy_port, user_id, password FROM tb_proxy ");

                IList<DbParameterEn> parameters = new List<DbParameterEn>();

                DataTable dt = db.Query(strSql.ToString(), parameters);
                db.CloseDb();
                parameters.Clear();

                return dt;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 新增客户端代理设置信息
        /// </summary>
        public static int InsertTbProxy(ProxyInfoModel proxyInfo)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                // Every proxy field, including Proxy_Port, is bound as a string.
                string strSql = @"INSERT INTO tb_proxy (proxy_mode,proxy_auth,proxy_ip,proxy_port,user_id,password)
                                             VALUES (@proxy_mode,@proxy_auth,@proxy_ip,@proxy_port,@user_id,@password);";

                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("proxy_mode", proxyInfo.Proxy_Mode, DbType.String),
                    new DbParameterEn("proxy_auth", proxyInfo.Proxy_Auth, DbType.String),
                    new DbParameterEn("proxy_ip", proxyInfo.Proxy_Ip, DbType.String),
                    new DbParameterEn("proxy_port", proxyInfo.Proxy_Port, DbType.String),
                    new DbParameterEn("user_id", proxyInfo.Proxy_UserId, DbType.String),
                    new DbParameterEn("password", proxyInfo.Proxy_Psd, DbType.String)
                };

                int nRet = db.ExecuteNonQuery(strSql, parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 更新客户端代理设置信息
        /// </summary>
        public static int UpdateTbProxy(ProxyInfoModel proxyInfo)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // The UPDATE has no WHERE clause, so every row in tb_proxy receives these values.
                // When writes go through SaveTbProxy, an insert happens only while the table is
                // empty.
                strSql.Append(@"UPDATE tb_proxy
                               SET proxy_mode = @proxy_mode,
                                   proxy_auth = @proxy_auth,
                                   proxy_ip = @proxy_ip,
                                   proxy_port = @proxy_port,
                                   user_id = @user_id,
                                   password = @password
                              ");

                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("proxy_mode", proxyInfo.Proxy_Mode, DbType.String),
                    new DbParameterEn("proxy_auth", proxyInfo.Proxy_Auth, DbType.String),
                    new DbParameterEn("proxy_ip", proxyInfo.Proxy_Ip, DbType.String),
                    new DbParameterEn("proxy_port", proxyInfo.Proxy_Port, DbType.String),
                    new DbParameterEn("user_id", proxyInfo.Proxy_UserId, DbType.String),
                    new DbParameterEn("password", proxyInfo.Proxy_Psd, DbType.String)
                };

                int nRet = db.ExecuteNonQuery(strSql.ToString(), parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 保存客户端代理设置
        /// </summary>
        public static int SaveTbProxy(ProxyInfoModel proxyInfo)
        {
            try
            {
                // Update when tb_proxy has any row, insert otherwise. A failed read that returns
                // null also leads to an insert.
                DataTable dt = GetTbProxy();
                if (dt != null && dt.Rows.Count > 0)
                {
                    return UpdateTbProxy(proxyInfo);
                }
                else
                {
                    return InsertTbProxy(proxyInfo);
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }


        /// <summary>
        /// 用户信息-离线登录
        /// </summary>
        public static DataTable LoginOffline(string user_id, string password, string domain)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // user_id may match either the user_id or the user_mail_address column, and
                // password and domain must both equal the stored values. The password is compared
                // exactly as passed in, with no hashing or trimming here.
                strSql.Append(@"select key_user, user_id, password, domain, user_num,
                                   user_name, company_name, user_level, ai_search_flag, full_search_flag, version_flag, ad_ldap_evn_flag,
                                   last_manual_login_date, login_time, user_mail_address, login_name_show
                              from tb_user t where (t.user_id = @user_id or t.user_mail_address = @user_id) and t.password = @password and t.domain = @domain");
                IList<DbParameterEn> parameters = new List<DbParameterEn>();
                parameters.Add(new DbParameterEn("user_id", user_id, DbType.String));
                parameters.Add(new DbParameterEn("password", password, DbType.String));
                parameters.Add(new DbParameterEn("domain", domain, DbType.String));

                DataTable dt = db.Query(strSql.ToString(), parameters);
                db.CloseDb();
                parameters.Clear();

                // Returns every matching row, possibly none. A table with rows means the offline
                // credentials matched, and null means the catch ran.
                return dt;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 获取账户信息
        /// </summary>
        public static DataTable GetTbUser(string user_id = "", string domain = "", string password = "", int key_user = -1)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                strSql.Append(@"select key_user, user_id, password, domain, user_num,
                                   user_name, company_name, user_level, ai_search_flag, full_search_flag, version_flag, ad_ldap_evn_flag,
                                   last_manual_login_date, login_time, user_mail_address, login_name_show
                              from tb_user t ");
                IList<DbParameterEn> parameters = new List<DbParameterEn>();
                // Filters are chosen by priority. A key_user other than -1 wins and ignores
                // user_id, domain and password. Otherwise a non-empty user_id filters by id or
                // mail address together with domain. With neither, no WHERE clause is added and
                // the most recently logged-in user overall is returned.
                if (key_user != -1)
                {
                    parameters.Add(new DbParameterEn("key_user", key_user, DbType.Int32));
                    strSql.Append(@" where t.key_user = @key_user");
                }
                else if (!"".Equals(user_id))
                {
                    parameters.Add(new DbParameterEn("user_id", user_id, DbType.String));
                    parameters.Add(new DbParameterEn("domain", domain, DbType.String));
                    strSql.Append(@" where (t.user_id = @user_id or t.user_mail_address = @user_id) and t.domain = @domain");
                    // The password is checked only when one is given. SaveTbUser passes "" here so
                    // that it finds a user whatever the stored password is.
                    if (!string.IsNullOrEmpty(password))
                    {
                        parameters.Add(new DbParameterEn("password", password, DbType.String));
                        strSql.Append(" and t.password = @password");
                    }
                }
                // LIMIT 0,1 keeps at most one row, the one with the greatest login_time. For
                // example, two rows matching the same id with login times at 09:00 and 10:00 on
                // the same day return only the 10:00 row.
                strSql.Append(" order by t.login_time desc limit 0,1");

                DataTable dt = db.Query(strSql.ToString(), parameters);
                db.CloseDb();
                parameters.Clear();

                return dt;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 插入账户信息
        /// </summary>
        public static int InsertTbUser(string user_id, string password, string domain, LoginResultModel loginUserInfo)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                // key_user is inserted as null and is never taken from loginUserInfo. login_time
                // comes from SQLite's current local time rather than from the caller.
                string strSql = @"INSERT INTO tb_user (key_user, user_id, password, domain, user_num, user_name, company_name, user_level,
                                                    ai_search_flag, full_search_flag, version_flag, ad_ldap_evn_flag, last_manual_login_date, login_time, user_mail_address, login_name_show)
                                    VALUES (null, @user_id, @password, @domain, @user_num, @user_name, @company_name, @user_level,
                                            @ai_search_flag, @full_search_flag, @version_flag, @ad_ldap_evn_flag, @last_manual_login_date, datetime('now','localtime'), @user_mail_address, @login_name_show);";

                // The user_id column prefers the id in loginUserInfo and falls back to the
                // argument when that is blank. The four boolean flags are stored as the text "1"
                // or "0". login_name_show falls back to the user_id argument, not to
                // loginUserInfo.user_id. Example: argument "a@b", loginUserInfo.user_id "u01" and
                // a blank login_name_show store user_id "u01" and login_name_show "a@b".
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("user_id", string.IsNullOrWhiteSpace(loginUserInfo.user_id)?user_id:loginUserInfo.user_id, DbType.String),
                    new DbParameterEn("password", password, DbType.String),
                    new DbParameterEn("domain", domain, DbType.String),
                    new DbParameterEn("user_num", loginUserInfo.user_num, DbType.String),
                    new DbParameterEn("user_name", loginUserInfo.user_name, DbType.String),
                    new DbParameterEn("company_name", loginUserInfo.company_name, DbType.String),
                    new DbParameterEn("user_level", loginUserInfo.user_level, DbType.String),
                    new DbParameterEn("ai_search_flag", (loginUserInfo.ai_search_flag?"1":"0"), DbType.String),
                    new DbParameterEn("full_search_flag", (loginUserInfo.full_search_flag?"1":"0"), DbType.String),
                    new DbParameterEn("version_flag", (loginUserInfo.version_flag?"1":"0"), DbType.String),
                    new DbParameterEn("ad_ldap_evn_flag", (loginUserInfo.ad_ldap_evn_flag?"1":"0"), DbType.String),
                    new DbParameterEn("last_manual_login_date", loginUserInfo.last_manual_login_date, DbType.String),
                    new DbParameterEn("user_mail_address", loginUserInfo.user_mail_address, DbType.String),
                    new DbParameterEn("login_name_show", string.IsNullOrWhiteSpace(loginUserInfo.login_name_show)?user_id:loginUserInfo.login_name_show, DbType.String)
                };

                int nRet = db.ExecuteNonQuery(strSql, parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 更新账户信息
        /// </summary>
        public static int UpateTbUser(int key_user, string user_id, string password, string domain, LoginResultModel loginUserInfo, string login_time = "")
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // Rewrites every profile column of the row unconditionally. last_manual_login_date
                // and login_time are added below only under their own conditions.
                strSql.Append(@"UPDATE tb_user
                               SET user_id = @user_id,
                                   password = @password,
                                   domain = @domain,
                                   user_num = @user_num,
                                   user_name = @user_name,
                                   company_name = @company_name,
                                   user_level = @user_level,
                                   ai_search_flag = @ai_search_flag,
                                   full_search_flag = @full_search_flag,
                                   version_flag = @version_flag,
                                   ad_ldap_evn_flag = @ad_ldap_evn_flag,
                                   user_mail_address = @user_mail_address,
                                   login_name_show = @login_name_show");
                // Uses the same fallbacks as InsertTbUser: the returned user_id is preferred over
                // the argument, the flags become "1"/"0", and a blank login_name_show falls back
                // to the user_id argument.
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("key_user", key_user, DbType.Int32),
                    new DbParameterEn("user_id", string.IsNullOrWhiteSpace(loginUserInfo.user_id)?user_id:loginUserInfo.user_id, DbType.String),
                    new DbParameterEn("password", password, DbType.String),
                    new DbParameterEn("domain", domain, DbType.String),
                    new DbParameterEn("user_num", loginUserInfo.user_num, DbType.String),
                    new DbParameterEn("user_name", loginUserInfo.user_name, DbType.String),
                    new DbParameterEn("company_name", loginUserInfo.company_name, DbType.String),
                    new DbParameterEn("user_level", loginUserInfo.user_level, DbType.String),
                    new DbParameterEn("ai_search_flag", (loginUserInfo.ai_search_flag?"1":"0"), DbType.String),
                    new DbParameterEn("full_search_flag", (loginUserInfo.full_search_flag?"1":"0"), DbType.String),
                    new DbParameterEn("version_flag", (loginUserInfo.version_flag?"1":"0"), DbType.String),
                    new DbParameterEn("ad_ldap_evn_flag", (loginUserInfo.ad_ldap_evn_flag?"1":"0"), DbType.String),
                    new DbParameterEn("user_mail_address", loginUserInfo.user_mail_address, DbType.String),
                    new DbParameterEn("login_name_show", string.IsNullOrWhiteSpace(loginUserInfo.login_name_show)?user_id:loginUserInfo.login_name_show, DbType.String)
                };

                // last_manual_login_date is overwritten only when loginUserInfo carries a
                // non-blank value, so a login result without one keeps the stored date.
                if (!string.IsNullOrWhiteSpace(loginUserInfo.last_manual_login_date))
                {
                    parameters.Add(new DbParameterEn("last_manual_login_date", loginUserInfo.last_manual_login_date, DbType.String));
                    strSql.Append(@", last_manual_login_date = @last_manual_login_date");
                }

                // login_time has three modes. An empty string (the default) sets the current local
                // time, "-1" leaves the column untouched, and any other string is stored as given.
                // For example, login_time "-1" produces a SET list with no login_time at all.
                if (string.IsNullOrEmpty(login_time))
                {
                    strSql.Append(@", login_time = datetime('now', 'localtime') ");
                }
                else if(login_time != "-1")
                {
                    parameters.Add(new DbParameterEn("login_time", login_time, DbType.String));
                    strSql.Append(@", login_time = @login_time ");
                }

                // The row is always located by key_user, never by user_id. A changed user_id from
                // loginUserInfo is therefore written into the row rather than used to find it.
                strSql.Append(" WHERE key_user = @key_user");

                int nRet = db.ExecuteNonQuery(strSql.ToString(), parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 更新账户登录时间
        /// </summary>
        public static int UpateTbUserLoginTime(int key_user, string login_time = "", string login_name_show = "")
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                strSql.Append(@"UPDATE tb_user SET ");
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("key_user", key_user, DbType.Int32)
                };

                // login_time is always the first SET item, which lets the optional login_name_show
                // item start with a comma. An empty login_time means the current local time, and
                // anything else is stored as given.
                if (string.IsNullOrEmpty(login_time))
                {
                    strSql.Append(@" login_time = datetime('now', 'localtime') ");
                }
                else
                {
                    parameters.Add(new DbParameterEn("login_time", login_time, DbType.String));
                    strSql.Append(@" login_time = @login_time ");
                }

                // login_name_show is changed only when non-empty, so the default keeps the stored
                // display name.
                if (!string.IsNullOrEmpty(login_name_show))
                {
                    parameters.Add(new DbParameterEn("login_name_show", login_name_show, DbType.String));
                    strSql.Append(@", login_name_show = @login_name_show ");
                }

                strSql.Append(" WHERE key_user = @key_user");

                int nRet = db.ExecuteNonQuery(strSql.ToString(), parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 保存账户信息
        /// </summary>
        public static int SaveTbUser(string user_id, string password, string domain, LoginResultModel loginUserInfo, int key_user = -1)
        {
            try
            {
                string user_id_new = user_id;
                // With a blank user_id, the id is taken from loginUserInfo (null if loginUserInfo
                // itself is null) and the password is cleared. The stored password is then kept
                // below instead of being overwritten by whatever was passed.
                if (string.IsNullOrWhiteSpace(user_id_new))
                {
                    user_id_new = loginUserInfo?.user_id;
                    password = "";
                }

                // The lookup ignores the password. With key_user -1 it searches by user_id_new and
                // domain, and a known key_user overrides that search entirely.
                DataTable dt = GetTbUser(user_id_new, domain, "", key_user);
                if (dt != null && dt.Rows.Count > 0)
                {
                    if(key_user == -1)
                    {
                        // When the caller did not know the key, it is read from the matched row,
                        // so the following update targets exactly that row.
                        key_user = int.Parse(dt.Rows[0]["key_user"].ToString());
                    }
                    // Keeps the stored password when the call had no usable id or an empty
                    // password. Example: SaveTbUser("", "x", domain, info) clears the password to
                    // "" at the top, so the row's saved password is reused instead.
                    if(string.IsNullOrWhiteSpace(user_id) || string.IsNullOrEmpty(password))
                    {
                        password = dt.Rows[0]["password"].ToString();
                    }
                    // No login_time is passed, so UpateTbUser's default "" stamps the current
                    // local time on the row.
                    return UpateTbUser(key_user, user_id_new, password, domain, loginUserInfo);
                }
                else
                {
                    // Without a match, and also when the read failed and returned null, a new row
                    // is inserted using the possibly cleared password.
                    return InsertTbUser(user_id_new, password, domain, loginUserInfo);
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 获取离线文件信息
        /// </summary>
        public static DataTable GetTbOfflineFile(int key_file, int key_user, int parent_key, string local_path_num, string local_path_name, string local_name, string type = "", int rowNum = 0, int offsetNum = 0)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // Selects exactly the columns that GetOfflineFileInfoModel reads by name. A column
                // removed from this list makes that method's row lookup throw.
                strSql.Append(@"SELECT key_file,
                                   key_user,
                                   parent_key,
                                   local_name,
                                   local_path_num,
                                   local_path_name,
                                   local_update_time,
                                   local_size,
                                   download_time,
                                   object_num,
                                   name,
                                   path_num,
                                   path_name,
                                   type,
                                   size,
                                   update_time,
                                   access,
                                   extension,
                                   picture_thumbnail,
                                   scope,
                                   parent_object_num,
                                   video_preview_flag,
                                   delete_time,
                                   from_user_num,
                                   from_user_name,
                                   share_flag,
                                   change_status
                              FROM tb_offline_file t");

                IList<DbParameterEn> parameters = new List<DbParameterEn>();
                // A key_file other than -1 selects one row directly and every other filter is
                // ignored. With -1 the search is always scoped to key_user and narrowed by
                // whichever of the remaining arguments are set.
                if (key_file != -1)
                {
                    parameters.Add(new DbParameterEn("key_file", key_file, DbType.Int32));
                    strSql.Append(@" WHERE t.key_file = @key_file");
                }
                else
                {
                    parameters.Add(new DbParameterEn("key_user", key_user, DbType.Int32));
                    strSql.Append(@" WHERE t.key_user = @key_user");
                    // -1 for parent_key means rows under any parent.
                    if (parent_key != -1)
                    {
                        parameters.Add(new DbParameterEn("parent_key", parent_key, DbType.Int32));
                        strSql.Append(@" AND t.parent_key = @parent_key");
                    }
                    // A null, empty or whitespace string means no filter on that column.
                    if (!string.IsNullOrWhiteSpace(local_path_num))
                    {
                        parameters.Add(new DbParameterEn("local_path_num", local_path_num, DbType.String));
                        strSql.Append(@" AND t.local_path_num = @local_path_num");
                    }
                    if (!string.IsNullOrWhiteSpace(local_path_name))
                    {
                        parameters.Add(new DbParameterEn("local_path_name", local_path_name, DbType.String));
                        // Path name and local name use COLLATE NOCASE, so "Doc.TXT" matches
                        // "doc.txt"; SQLite's NOCASE folds only ASCII letters. local_path_num and
                        // type are compared exactly.
                        strSql.Append(@" AND t.local_path_name = @local_path_name COLLATE NOCASE");
                    }
                    if (!string.IsNullOrWhiteSpace(local_name))
                    {
                        parameters.Add(new DbParameterEn("local_name", local_name, DbType.String));
                        strSql.Append(@" AND t.local_name = @local_name COLLATE NOCASE");
                    }
                    if (!string.IsNullOrWhiteSpace(type))
                    {
                        parameters.Add(new DbParameterEn("type", type, DbType.String));
                        strSql.Append(@" AND t.type = @type");
                    }
                }
                // Sorts by the type text descending, then newest local_update_time within each
                // type. For example, a type value "folder" would sort ahead of "file".
                strSql.Append(@" ORDER BY t.type DESC,t.local_update_time DESC");

                // Paging is applied only when rowNum > 0, using LIMIT offset,count. rowNum 20 with
                // offsetNum 40 returns rows 41 to 60 of the ordered result, and rowNum 0 returns
                // every match.
                if (rowNum > 0)
                {
                    strSql.Append(@" LIMIT @offsetNum,@rowNum");
                    parameters.Add(new DbParameterEn("offsetNum", offsetNum, DbType.Int32));
                    parameters.Add(new DbParameterEn("rowNum", rowNum, DbType.Int32));
                }

                DataTable dt = db.Query(strSql.ToString(), parameters);
                db.CloseDb();
                parameters.Clear();

                return dt;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 获取离线文件信息
        /// </summary>
        public static DataTable GetTbOfflineFileByObjectNum(int key_file, int key_user, int parent_key, string local_path_num, string local_path_name, string local_name, string type, string object_num, string scope)
        {
            try
            {
                // Uses the same filter scheme as GetTbOfflineFile, with two extra optional filters
                // (object_num and scope) and without paging.
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                strSql.Append(@"SELECT key_file,
                                   key_user,
                                   parent_key,
                                   local_name,
                                   local_path_num,
                                   local_path_name,
                                   local_update_time,
                                   local_size,
                                   download_time,
                                   object_num,
                                   name,
                                   path_num,
                                   path_name,
                                   type,
                                   size,
                                   update_time,
                                   access,
                                   extension,
                                   picture_thumbnail,
                                   scope,
                                   parent_object_num,
                                   video_preview_flag,
                                   delete_time,
                                   from_user_num,
                                   from_user_name,
                                   share_flag,
                                   change_status
                              FROM tb_offline_file t");

                IList<DbParameterEn> parameters = new List<DbParameterEn>();
                if (key_file != -1)
                {
                    parameters.Add(new DbParameterEn("key_file", key_file, DbType.Int32));
                    strSql.Append(@" WHERE t.key_file = @key_file");
                }
                else
                {
                    parameters.Add(new DbParameterEn("key_user", key_user, DbType.Int32));
                    strSql.Append(@" WHERE t.key_user = @key_user");
                    if (parent_key != -1)
                    {
                        parameters.Add(new DbParameterEn("parent_key", parent_key, DbType.Int32));
                        strSql.Append(@" AND t.parent_key = @parent_key");
                    }
                    if (!string.IsNullOrWhiteSpace(local_path_num))
                    {
                        parameters.Add(new DbParameterEn("local_path_num", local_path_num, DbType.String));
                        strSql.Append(@" AND t.local_path_num = @local_path_num");
                    }
                    if (!string.IsNullOrWhiteSpace(local_path_name))
                    {
                        parameters.Add(new DbParameterEn("local_path_name", local_path_name, DbType.String));
                        strSql.Append(@" AND t.local_path_name = @local_path_name COLLATE NOCASE");
                    }
                    if (!string.IsNullOrWhiteSpace(local_name))
                    {
                        parameters.Add(new DbParameterEn("local_name", local_name, DbType.String));
                        strSql.Append(@" AND t.local_name = @local_name COLLATE NOCASE");
                    }
                    if (!string.IsNullOrWhiteSpace(type))
                    {
                        parameters.Add(new DbParameterEn("type", type, DbType.String));
                        // Unlike GetTbOfflineFile, type is compared case-insensitively here, so
                        // "FILE" and "file" match the same rows.
                        strSql.Append(@" AND t.type = @type COLLATE NOCASE");
                    }
                    if (!string.IsNullOrWhiteSpace(object_num))
                    {
                        parameters.Add(new DbParameterEn("object_num", object_num, DbType.String));
                        strSql.Append(@" AND t.object_num = @object_num");
                    }
                    if (!string.IsNullOrWhiteSpace(scope))
                    {
                        parameters.Add(new DbParameterEn("scope", scope, DbType.String));
                        strSql.Append(@" AND t.scope = @scope");
                    }
                }
                // Same ordering as GetTbOfflineFile, so both lists present matching rows in the
                // same sequence.
                strSql.Append(@" ORDER BY t.type DESC,t.local_update_time DESC");

                DataTable dt = db.Query(strSql.ToString(), parameters);
                db.CloseDb();
                parameters.Clear();

                return dt;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 获取离线文件信息 总数用
        /// </summary>
        public static int GetTbOfflineFileCount(int key_file, int key_user, int parent_key, string local_path_num = "", string local_path_name = "", string local_name = "", string type = "")
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // COUNT(*) is aliased as count so the value can be read by that column name below.
                strSql.Append(@"SELECT COUNT(*) count FROM tb_offline_file t");

                IList<DbParameterEn> parameters = new List<DbParameterEn>();
                // Builds the same WHERE clause as GetTbOfflineFile but without ORDER BY or LIMIT.
                // For the same arguments, its total therefore equals the unpaged row count of that
                // method, which makes it usable for page counts.
                if (key_file != -1)
                {
                    parameters.Add(new DbParameterEn("key_file", key_file, DbType.Int32));
                    strSql.Append(@" WHERE t.key_file = @key_file");
                }
                else
                {
                    parameters.Add(new DbParameterEn("key_user", key_user, DbType.Int32));
                    strSql.Append(@" WHERE t.key_user = @key_user");
                    if (parent_key != -1)
                    {
                        parameters.Add(new DbParameterEn("parent_key", parent_key, DbType.Int32));
                        strSql.Append(@" AND t.parent_key = @parent_key");
                    }
                    if (!string.IsNullOrWhiteSpace(local_path_num))
                    {
                        parameters.Add(new DbParameterEn("local_path_num", local_path_num, DbType.String));
                        strSql.Append(@" AND t.local_path_num = @local_path_num");
                    }
                    if (!string.IsNullOrWhiteSpace(local_path_name))
                    {
                        parameters.Add(new DbParameterEn("local_path_name", local_path_name, DbType.String));
                        strSql.Append(@" AND t.local_path_name = @local_path_name COLLATE NOCASE");
                    }
                    if (!string.IsNullOrWhiteSpace(local_name))
                    {
                        parameters.Add(new DbParameterEn("local_name", local_name, DbType.String));
                        strSql.Append(@" AND t.local_name = @local_name COLLATE NOCASE");
                    }
                    if (!string.IsNullOrWhiteSpace(type))
                    {
                        parameters.Add(new DbParameterEn("type", type, DbType.String));
                        strSql.Append(@" AND t.type = @type");
                    }
                }
                DataTable dt = db.Query(strSql.ToString(), parameters);
                db.CloseDb();
                parameters.Clear();

                // -1 means no count could be read, either because the result table was missing or
                // empty or because the catch ran. A real count of zero comes back as 0.
                if (dt != null && dt.Rows.Count > 0)
                {
                    return int.Parse(dt.Rows[0]["count"].ToString());
                }
                return -1;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return -1;
            }
        }

        /// <summary>
        /// 获取OfflineFileInfoModel
        /// </summary>
        public static OfflineFileInfoModel GetOfflineFileInfoModel(DataRow dr)
        {
            // There is no try block. int.Parse and long.Parse throw FormatException when a numeric
            // column is NULL, because DBNull converts to an empty string, and a column missing
            // from the row throws from the indexer; both reach the caller. Text columns that are
            // NULL become empty strings rather than null.
            OfflineFileInfoModel offlineFileInfo = new OfflineFileInfoModel
            {
                key_file = int.Parse(dr["key_file"].ToString()),
                key_user = int.Parse(dr["key_user"].ToString()),
                parent_key = int.Parse(dr["parent_key"].ToString()),
                local_name = dr["local_name"].ToString(),
                local_path_num = dr["local_path_num"].ToString(),
                local_path_name = dr["local_path_name"].ToString(),
                local_update_time = dr["local_update_time"].ToString(),
                local_size = long.Parse(dr["local_size"].ToString()),
                download_time = dr["download_time"].ToString(),
                object_num = dr["object_num"].ToString(),
                name = dr["name"].ToString(),
                path_num = dr["path_num"].ToString(),
                path_name = dr["path_name"].ToString(),
                type = dr["type"].ToString(),
                size = long.Parse(dr["size"].ToString()),
                update_time = dr["update_time"].ToString(),
                access = dr["access"].ToString(),
                extension = dr["extension"].ToString(),
                picture_thumbnail = dr["picture_thumbnail"].ToString(),
                scope = dr["scope"].ToString(),
                parent_object_num = dr["parent_object_num"].ToString(),
                video_preview_flag = dr["video_preview_flag"].ToString(),
                delete_time = dr["delete_time"].ToString(),
                from_user_name = dr["from_user_name"].ToString(),
                from_user_num = dr["from_user_num"].ToString(),
                share_flag = dr["share_flag"].ToString(),
                change_status = dr["change_status"].ToString(),
            };
            // SizeShow is filled only when type equals the name of FileTypeEnum.file, using
            // CommonUtils.FileSizeConvert on size. Any other type gets an empty string.
            if (FileTypeEnum.file.ToString() == offlineFileInfo.type)
            {
                offlineFileInfo.SizeShow = CommonUtils.FileSizeConvert(offlineFileInfo.size);
            }
            else
            {
                offlineFileInfo.SizeShow = "";
            }
            // These two fields are not read from the row; they always start at 0 and an empty
            // string.
            offlineFileInfo.EditNameTag = 0;
            offlineFileInfo.EditFileName = "";

            return offlineFileInfo;
        }

        /// <summary>
        /// 按文件名称获取本地文件信息
        /// </summary>
        public static DataTable GetOfflineFolder(int key_file, int key_user, int parent_key, string local_path_num, string local_name, string type)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // Only the location columns and local time and size are selected. The table this
                // returns cannot be passed row by row to GetOfflineFileInfoModel, which reads
                // columns that are absent here.
                strSql.Append(@"SELECT key_file,
                                   key_user,
                                   parent_key,
                                   local_name,
                                   local_path_num,
                                   local_path_name,
                                   local_update_time,
                                   local_size
                              FROM tb_offline_file t");

                IList<DbParameterEn> parameters = new List<DbParameterEn>();
                // type is bound before the branch because both WHERE clauses below compare t.type
                // to it, so type is always a filter in this method.
                parameters.Add(new DbParameterEn("type", type, DbType.String));
                if (key_file != -1)
                {
                    parameters.Add(new DbParameterEn("key_file", key_file, DbType.Int32));
                    strSql.Append(@" WHERE t.key_file = @key_file AND t.type = @type");
                }
                else
                {
                    parameters.Add(new DbParameterEn("key_user", key_user, DbType.Int32));
                    strSql.Append(@" WHERE t.key_user = @key_user AND t.type = @type");
                    if (parent_key != -1)
                    {
                        parameters.Add(new DbParameterEn("parent_key", parent_key, DbType.Int32));
                        strSql.Append(@" AND t.parent_key = @parent_key");
                    }
                    if (!string.IsNullOrWhiteSpace(local_path_num))
                    {
                        parameters.Add(new DbParameterEn("local_path_num", local_path_num, DbType.String));
                        // Here local_path_num is compared case-insensitively, unlike in
                        // GetTbOfflineFile where it must match exactly.
                        strSql.Append(@" AND t.local_path_num = @local_path_num COLLATE NOCASE");
                    }
                    if (!string.IsNullOrWhiteSpace(local_name))
                    {
                        parameters.Add(new DbParameterEn("local_name", local_name, DbType.String));
                        strSql.Append(@" AND t.local_name = @local_name COLLATE NOCASE");
                    }
                }
                strSql.Append(@" ORDER BY t.local_update_time DESC");

                DataTable dt = db.Query(strSql.ToString(), parameters);
                db.CloseDb();
                parameters.Clear();

                return dt;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 获取客户端change_status不为0文件
        /// </summary>
        public static DataTable GetTbOfflineFileChanged(int key_user, string change_status)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                strSql.Append(@"SELECT key_file,
                                   key_user,
                                   parent_key,
                                   local_name,
                                   local_path_num,
                                   local_path_name,
                                   local_update_time,
                                   local_size,
                                   download_time,
                                   object_num,
                                   name,
                                   path_num,
                                   path_name,
                                   type,
                                   size,
                                   update_time,
                                   access,
                                   extension,
                                   picture_thumbnail,
                                   scope,
                                   parent_object_num,
                                   video_preview_flag,
                                   delete_time,
                                   from_user_num,
                                   from_user_name,
                                   share_flag,
                                   change_status
                              FROM tb_offline_file t
                             WHERE t.key_user = @key_user ");
                IList<DbParameterEn> parameters = new List<DbParameterEn>();
                parameters.Add(new DbParameterEn("key_user", key_user, DbType.Int32));
                // "-1" selects every row whose change_status is not the text '0'. Any other value
                // selects rows with exactly that status.
                if (change_status == "-1")
                {
                    strSql.Append(@" AND t.change_status != '0' ");
                }
                else
                {
                    parameters.Add(new DbParameterEn("change_status", change_status, DbType.Int32));
                    strSql.Append(@" AND t.change_status = @change_status ");
                }

                // Ordered by parent_key ascending, then by newest local change first within each
                // parent.
                strSql.Append(@" ORDER BY t.parent_key ASC, t.local_update_time DESC");

                DataTable dt = db.Query(strSql.ToString(), parameters);
                db.CloseDb();
                parameters.Clear();

                return dt;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 插入离线文件信息
        /// </summary>
        public static int InsertTbOfflineFile(OfflineFileInfoModel offlineFileInfo)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                // key_file is inserted as null and the model's key_file is not used. key_user and
                // every other column come from the model, with local_size and size bound as Int64.
                string strSql = @"INSERT INTO tb_offline_file (
                                key_file, key_user, parent_key, local_name, local_path_num, local_path_name, local_update_time, local_size, download_time,
                                object_num, name, path_num, path_name, type, size, update_time, access, extension, picture_thumbnail,
                                scope, parent_object_num, video_preview_flag, delete_time, from_user_num, from_user_name, share_flag, change_status)
                            VALUES (
                                null,@key_user,@parent_key,@local_name,@local_path_num,@local_path_name,@local_update_time,@local_size,@download_time,
                                @object_num,@name,@path_num,@path_name,@type,@size,@update_time,@access,@extension,@picture_thumbnail,
                                @scope,@parent_object_num,@video_preview_flag,@delete_time,@from_user_num,@from_user_name,@share_flag,@change_status);";

                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("key_user", offlineFileInfo.key_user, DbType.Int32),
                    new DbParameterEn("parent_key", offlineFileInfo.parent_key, DbType.Int32),
                    new DbParameterEn("local_name", offlineFileInfo.local_name, DbType.String),
                    new DbParameterEn("local_path_num", offlineFileInfo.local_path_num, DbType.String),
                    new DbParameterEn("local_path_name", offlineFileInfo.local_path_name, DbType.String),
                    new DbParameterEn("local_update_time", offlineFileInfo.local_update_time, DbType.String),
                    new DbParameterEn("local_size", offlineFileInfo.local_size, DbType.Int64),
                    new DbParameterEn("download_time", offlineFileInfo.download_time, DbType.String),
                    new DbParameterEn("object_num", offlineFileInfo.object_num, DbType.String),
                    new DbParameterEn("name", offlineFileInfo.name, DbType.String),
                    new DbParameterEn("path_num", offlineFileInfo.path_num, DbType.String),
                    new DbParameterEn("path_name", offlineFileInfo.path_name, DbType.String),
                    new DbParameterEn("type", offlineFileInfo.type, DbType.String),
                    new DbParameterEn("size", offlineFileInfo.size, DbType.Int64),
                    new DbParameterEn("update_time", offlineFileInfo.update_time, DbType.String),
                    new DbParameterEn("access", offlineFileInfo.access, DbType.String),
                    new DbParameterEn("extension", offlineFileInfo.extension, DbType.String),
                    new DbParameterEn("picture_thumbnail", offlineFileInfo.picture_thumbnail, DbType.String),
                    new DbParameterEn("scope", offlineFileInfo.scope, DbType.String),
                    new DbParameterEn("parent_object_num", offlineFileInfo.parent_object_num, DbType.String),
                    new DbParameterEn("video_preview_flag", offlineFileInfo.video_preview_flag, DbType.String),
                    new DbParameterEn("delete_time", offlineFileInfo.delete_time, DbType.String),
                    new DbParameterEn("from_user_num", offlineFileInfo.from_user_num, DbType.String),
                    new DbParameterEn("from_user_name", offlineFileInfo.from_user_name, DbType.String),
                    new DbParameterEn("share_flag", offlineFileInfo.share_flag, DbType.String),
                    new DbParameterEn("change_status", offlineFileInfo.change_status, DbType.String)
                };

                int nRet = db.ExecuteNonQuery(strSql, parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 更新离线文件信息
        /// </summary>
        public static int UpdateTbOfflineFile(OfflineFileInfoModel offlineFileInfo)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // Overwrites every model column except key_file and key_user, so the caller must
                // pass a fully populated model; blank fields are written as they are.
                strSql.Append(@"UPDATE tb_offline_file
                               SET 
                                   parent_key = @parent_key,
                                   local_name = @local_name,
                                   local_path_num = @local_path_num,
                                   local_path_name = @local_path_name,
                                   local_update_time = @local_update_time,
                                   local_size = @local_size,
                                   download_time = @download_time,
                                   object_num = @object_num,
                                   name = @name,
                                   path_num = @path_num,
                                   path_name = @path_name,
                                   type = @type,
                                   size = @size,
                                   update_time = @update_time,
                                   access = @access,
                                   extension = @extension,
                                   picture_thumbnail = @picture_thumbnail,
                                   scope = @scope,
                                   parent_object_num = @parent_object_num,
                                   video_preview_flag = @video_preview_flag,
                                   delete_time = @delete_time,
                                   from_user_num = @from_user_num,
                                   from_user_name = @from_user_name,
                                   share_flag = @share_flag,
                                   change_status = @change_status
                          ");
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("parent_key", offlineFileInfo.parent_key, DbType.Int32),
                    new DbParameterEn("local_name", offlineFileInfo.local_name, DbType.String),
                    new DbParameterEn("local_path_num", offlineFileInfo.local_path_num, DbType.String),
                    new DbParameterEn("local_path_name", offlineFileInfo.local_path_name, DbType.String),
                    new DbParameterEn("local_update_time", offlineFileInfo.local_update_time, DbType.String),
                    new DbParameterEn("local_size", offlineFileInfo.local_size, DbType.Int64),
                    new DbParameterEn("download_time", offlineFileInfo.download_time, DbType.String),
                    new DbParameterEn("object_num", offlineFileInfo.object_num, DbType.String),
                    new DbParameterEn("name", offlineFileInfo.name, DbType.String),
                    new DbParameterEn("path_num", offlineFileInfo.path_num, DbType.String),
                    new DbParameterEn("path_name", offlineFileInfo.path_name, DbType.String),
                    new DbParameterEn("type", offlineFileInfo.type, DbType.String),
                    new DbParameterEn("size", offlineFileInfo.size, DbType.Int64),
                    new DbParameterEn("update_time", offlineFileInfo.update_time, DbType.String),
                    new DbParameterEn("access", offlineFileInfo.access, DbType.String),
                    new DbParameterEn("extension", offlineFileInfo.extension, DbType.String),
                    new DbParameterEn("picture_thumbnail", offlineFileInfo.picture_thumbnail, DbType.String),
                    new DbParameterEn("scope", offlineFileInfo.scope, DbType.String),
                    new DbParameterEn("parent_object_num", offlineFileInfo.parent_object_num, DbType.String),
                    new DbParameterEn("video_preview_flag", offlineFileInfo.video_preview_flag, DbType.String),
                    new DbParameterEn("delete_time", offlineFileInfo.delete_time, DbType.String),
                    new DbParameterEn("from_user_num", offlineFileInfo.from_user_num, DbType.String),
                    new DbParameterEn("from_user_name", offlineFileInfo.from_user_name, DbType.String),
                    new DbParameterEn("share_flag", offlineFileInfo.share_flag, DbType.String),
                    new DbParameterEn("change_status", offlineFileInfo.change_status, DbType.String)
                };

                // With a known key_file only that row is updated. With -1 the row is located
                // through key_user and the model's own parent_key, local_path_num, local_path_name
                // and local_name. Those are the same values being written, so the WHERE reuses the
                // SET parameters instead of adding new ones.
                if (offlineFileInfo.key_file != -1)
                {
                    parameters.Add(new DbParameterEn("key_file", offlineFileInfo.key_file, DbType.Int32));
                    strSql.Append(@" WHERE key_file = @key_file");
                }
                else
                {
                    parameters.Add(new DbParameterEn("key_user", offlineFileInfo.key_user, DbType.Int32));
                    strSql.Append(@" WHERE key_user = @key_user");
                    // Each optional condition follows the same -1-or-blank rule as
                    // GetTbOfflineFile. With all of them unset, every row of that key_user
                    // receives the model's values.
                    if (offlineFileInfo.parent_key != -1)
                    {
                        strSql.Append(@" AND parent_key = @parent_key");
                    }
                    if (!string.IsNullOrWhiteSpace(offlineFileInfo.local_path_num))
                    {
                        strSql.Append(@" AND local_path_num = @local_path_num");
                    }
                    if (!string.IsNullOrWhiteSpace(offlineFileInfo.local_path_name))
                    {
                        strSql.Append(@" AND local_path_name = @local_path_name COLLATE NOCASE");
                    }
                    if (!string.IsNullOrWhiteSpace(offlineFileInfo.local_name))
                    {
                        strSql.Append(@" AND local_name = @local_name COLLATE NOCASE");
                    }
                }

                int nRet = db.ExecuteNonQuery(strSql.ToString(), parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 更新离线文件信息
        /// </summary>
        public static int UpdateTbOfflineFilePath(int key_file, int parent_key, string local_path_num_new, string local_name, string local_path_name_new, string local_update_time, string change_status = "")
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // Always rewrites parent_key, local_name, local_path_num and local_path_name of
                // the single row identified by key_file.
                strSql.Append(@"UPDATE tb_offline_file
                               SET 
                                   parent_key = @parent_key,
                                   local_name = @local_name,
                                   local_path_num = @local_path_num,
                                   local_path_name = @local_path_name");
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("key_file", key_file, DbType.Int32),
                    new DbParameterEn("parent_key", parent_key, DbType.Int32),
                    new DbParameterEn("local_name", local_name, DbType.String),
                    new DbParameterEn("local_path_num", local_path_num_new, DbType.String),
                    new DbParameterEn("local_path_name", local_path_name_new, DbType.String)
                };

                // local_update_time and change_status are optional. An empty string leaves the
                // stored value, so a move without those arguments keeps the row's timestamp and
                // status.
                if (!string.IsNullOrEmpty(local_update_time))
                {
                    parameters.Add(new DbParameterEn("local_update_time", local_update_time, DbType.String));
                    strSql.Append(@",local_update_time = @local_update_time");
                }

                if (!string.IsNullOrEmpty(change_status))
                {
                    parameters.Add(new DbParameterEn("change_status", change_status, DbType.String));
                    strSql.Append(@",change_status = @change_status");
                }

                strSql.Append(@" WHERE key_file = @key_file ");

                int nRet = db.ExecuteNonQuery(strSql.ToString(), parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 更新离线文件信息 修改日期
        /// </summary>
        public static int UpdateTbOfflineFileChangeTime(OfflineFileInfoModel offlineFileInfo)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // Writes only the local modification time, local size and change status.
                // Server-side columns stay as they are.
                strSql.Append(@"UPDATE tb_offline_file
                               SET 
                                   local_update_time = @local_update_time,
                                   local_size = @local_size,
                                   change_status = @change_status
                          ");
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("local_update_time", offlineFileInfo.local_update_time, DbType.String),
                    new DbParameterEn("local_size", offlineFileInfo.local_size, DbType.Int64),
                    new DbParameterEn("change_status", offlineFileInfo.change_status, DbType.String)
                };

                // Selects rows the same way as UpdateTbOfflineFile, but these filter values are
                // not in the SET list, so each condition adds its own parameter.
                if (offlineFileInfo.key_file != -1)
                {
                    parameters.Add(new DbParameterEn("key_file", offlineFileInfo.key_file, DbType.Int32));
                    strSql.Append(@" WHERE key_file = @key_file");
                }
                else
                {
                    parameters.Add(new DbParameterEn("key_user", offlineFileInfo.key_user, DbType.Int32));
                    strSql.Append(@" WHERE key_user = @key_user");
                    if (offlineFileInfo.parent_key != -1)
                    {
                        parameters.Add(new DbParameterEn("parent_key", offlineFileInfo.parent_key, DbType.Int32));
                        strSql.Append(@" AND parent_key = @parent_key");
                    }
                    if (!string.IsNullOrWhiteSpace(offlineFileInfo.local_path_num))
                    {
                        parameters.Add(new DbParameterEn("local_path_num", offlineFileInfo.local_path_num, DbType.String));
                        strSql.Append(@" AND local_path_num = @local_path_num");
                    }
                    if (!string.IsNullOrWhiteSpace(offlineFileInfo.local_path_name))
                    {
                        parameters.Add(new DbParameterEn("local_path_name", offlineFileInfo.local_path_name, DbType.String));
                        strSql.Append(@" AND local_path_name = @local_path_name COLLATE NOCASE");
                    }
                    if (!string.IsNullOrWhiteSpace(offlineFileInfo.local_name))
                    {
                        parameters.Add(new DbParameterEn("local_name", offlineFileInfo.local_name, DbType.String));
                        strSql.Append(@" AND local_name = @local_name COLLATE NOCASE");
                    }
                }

                int nRet = db.ExecuteNonQuery(strSql.ToString(), parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 更新离线文件信息 修改change_status
        /// </summary>
        public static int UpdateTbOfflineFileChangeStatus(int key_file, string change_status)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // Single-row update keyed by key_file, with change_status bound as text. It
                // returns 0 when no row has that key.
                strSql.Append(@"UPDATE tb_offline_file
                               SET 
                                   change_status = @change_status
                             WHERE key_file = @key_file
                          ");
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("key_file", key_file, DbType.Int32),
                    new DbParameterEn("change_status", change_status, DbType.String)
                };

                int nRet = db.ExecuteNonQuery(strSql.ToString(), parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 删除离线文件信息 
        /// </summary>
        public static int DeleteTbOfflineFile(int key_file, int key_user, int parent_key)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                strSql.Append(@"DELETE FROM tb_offline_file");
                IList<DbParameterEn> parameters = new List<DbParameterEn>();
                // A key_file other than -1 deletes one row. Otherwise all rows of key_user are
                // deleted, limited to one parent when parent_key is not -1. Example: (-1, 5, -1)
                // removes every offline record of user 5.
                if (key_file != -1)
                {
                    parameters.Add(new DbParameterEn("key_file", key_file, DbType.Int32));
                    strSql.Append(@" WHERE key_file = @key_file");
                }
                else
                {
                    parameters.Add(new DbParameterEn("key_user", key_user, DbType.Int32));
                    strSql.Append(@" WHERE key_user = @key_user");
                    if (parent_key != -1)
                    {
                        parameters.Add(new DbParameterEn("parent_key", parent_key, DbType.Int32));
                        strSql.Append(@" AND parent_key = @parent_key");
                    }
                }
                int nRet = db.ExecuteNonQuery(strSql.ToString(), parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 删除离线文件夹信息及其子文件
        /// </summary>
        public static int DeleteTbOfflineFolder(int key_file)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                // Deletes the folder row, its direct children by parent_key, and deeper rows found
                // by a text search in local_path_num. The integer key is written into the LIKE
                // pattern between commas, so for key_file 12 the pattern '%,12,%' matches
                // ',3,12,40,' but not ',112,' or a value ending in ',12' without a trailing comma.
                string strSql = @"DELETE FROM tb_offline_file WHERE key_file = @key_file OR parent_key = @key_file OR local_path_num LIKE '%," + key_file.ToString() + @",%'";
                IList<DbParameterEn> parameters = new List<DbParameterEn>();
                parameters.Add(new DbParameterEn("key_file", key_file, DbType.Int32));

                int nRet = db.ExecuteNonQuery(strSql, parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 获取容量信息
        /// </summary>
        public static DataTable GetTbSize(int key_user)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // Reads the single size row for key_user. An empty table means no sizes have been
                // saved for that user yet.
                strSql.Append(@"SELECT key_user,user_used_size,user_size,user_download_size,company_download_limit,company_download_size 
                               FROM tb_size 
                              WHERE key_user = @key_user");

                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("key_user", key_user, DbType.Int32)
                };

                DataTable dt = db.Query(strSql.ToString(), parameters);
                db.CloseDb();
                parameters.Clear();

                return dt;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 插入容量信息
        /// </summary>
        public static int InsertTbSize(int key_user, SizeResultModel sizeResult)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                string strSql = @"INSERT INTO tb_size (key_user,user_used_size,user_size,user_download_size,company_download_limit,company_download_size)
                                            VALUES (@key_user,@user_used_size,@user_size,@user_download_size,@company_download_limit,@company_download_size);";

                // The five size figures are bound as Double, so fractional values are kept as they
                // are.
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("key_user", key_user, DbType.Int32),
                    new DbParameterEn("user_used_size", sizeResult.user_used_size, DbType.Double),
                    new DbParameterEn("user_size", sizeResult.user_size, DbType.Double),
                    new DbParameterEn("user_download_size", sizeResult.user_download_size, DbType.Double),
                    new DbParameterEn("company_download_limit", sizeResult.company_download_limit, DbType.Double),
                    new DbParameterEn("company_download_size", sizeResult.company_download_size, DbType.Double)
                };

                int nRet = db.ExecuteNonQuery(strSql, parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 更新容量信息
        /// </summary>
        public static int UpdateTbSize(int key_user, SizeResultModel sizeResult)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // Updates by key_user only. A user without a row is left unchanged and 0 is
                // returned, which is why SaveTbSize reads first.
                strSql.Append(@"UPDATE tb_size
                               SET 
                                   user_used_size = @user_used_size,
                                   user_size = @user_size,
                                   user_download_size = @user_download_size,
                                   company_download_limit = @company_download_limit,
                                   company_download_size = @company_download_size
                             WHERE key_user = @key_user
                              ");

                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("key_user", key_user, DbType.Int32),
                    new DbParameterEn("user_used_size", sizeResult.user_used_size, DbType.Double),
                    new DbParameterEn("user_size", sizeResult.user_size, DbType.Double),
                    new DbParameterEn("user_download_size", sizeResult.user_download_size, DbType.Double),
                    new DbParameterEn("company_download_limit", sizeResult.company_download_limit, DbType.Double),
                    new DbParameterEn("company_download_size", sizeResult.company_download_size, DbType.Double)
                };

                int nRet = db.ExecuteNonQuery(strSql.ToString(), parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 保存容量信息
        /// </summary>
        public static int SaveTbSize(int key_user, SizeResultModel sizeResult)
        {
            try
            {
                DataTable dt = GetTbSize(key_user);
                // A failed read returns 0 without writing, an empty result inserts, and an
                // existing row is updated.
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        return UpdateTbSize(key_user, sizeResult);
                    }
                    else
                    {
                        return InsertTbSize(key_user, sizeResult);
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 获取账户信息
        /// </summary>
        public static DataTable GetTbAccountInfo(int key_user)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // The operation_* columns flatten the fields of userInfo.operation into the same
                // per-user row as the profile data.
                strSql.Append(@"SELECT key_user,
                                   user_level,
                                   user_name,
                                   user_furigana,
                                   user_id,
                                   mail_address,
                                   user_account_date,
                                   user_disk_limit,
                                   google_account,
                                   apple_account,
                                   apple_hide_account,
                                   pass_effective_date,
                                   user_push_lang,
                                   smart_device_flag,
                                   user_updated_date,
                                   smart_updated_date,
                                   password_policy,
                                   operation_delete,
                                   operation_rename,
                                   operation_move,
                                   operation_copy,
                                   operation_mkdir,
                                   operation_upload,
                                   operation_link,
                                   operation_timeout,
                                   operation_camera,
                                   operation_printer
                              FROM tb_account_info
                             WHERE key_user = @key_user");

                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("key_user", key_user, DbType.Int32)
                };

                DataTable dt = db.Query(strSql.ToString(), parameters);
                db.CloseDb();
                parameters.Clear();

                return dt;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 插入账户信息
        /// </summary>
        public static int InsertTbAccountInfo(int key_user, UserInfoResultModel userInfo)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                string strSql = @"INSERT INTO tb_account_info (
                                key_user, user_level, user_name, user_furigana, user_id, mail_address, user_account_date, user_disk_limit, google_account, apple_account,
                                apple_hide_account, pass_effective_date, user_push_lang, smart_device_flag, user_updated_date, smart_updated_date, password_policy,
                                operation_delete, operation_rename, operation_move, operation_copy, operation_mkdir, operation_upload, operation_link, operation_timeout,
                                operation_camera, operation_printer
                            )
                            VALUES (
                                @key_user, @user_level, @user_name, @user_furigana, @user_id, @mail_address, @user_account_date, @user_disk_limit, @google_account, @apple_account, 
                                @apple_hide_account, @pass_effective_date, @user_push_lang, @smart_device_flag, @user_updated_date, @smart_updated_date, @password_policy,
                                @operation_delete, @operation_rename, @operation_move, @operation_copy, @operation_mkdir, @operation_upload, @operation_link, @operation_timeout,
                                @operation_camera, @operation_printer
                            );";

                // userInfo.operation has to be non-null. Otherwise the NullReferenceException from
                // reading its fields is caught below, and 0 is returned with nothing inserted.
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("key_user", key_user, DbType.Int32),
                    new DbParameterEn("user_level", userInfo.user_level, DbType.String),
                    new DbParameterEn("user_name", userInfo.user_name, DbType.String),
                    new DbParameterEn("user_furigana", userInfo.user_furigana, DbType.String),
                    new DbParameterEn("user_id", userInfo.user_id, DbType.String),
                    new DbParameterEn("mail_address", userInfo.mail_address, DbType.String),
                    new DbParameterEn("user_account_date", userInfo.user_account_date, DbType.String),
                    new DbParameterEn("user_disk_limit", userInfo.user_disk_limit, DbType.Int64),
                    new DbParameterEn("google_account", userInfo.google_account, DbType.String),
                    new DbParameterEn("apple_account", userInfo.apple_account, DbType.String),
                    new DbParameterEn("apple_hide_account", userInfo.apple_hide_account, DbType.String),
                    new DbParameterEn("pass_effective_date", userInfo.pass_effective_date, DbType.String),
                    new DbParameterEn("user_push_lang", userInfo.user_push_lang, DbType.String),
                    new DbParameterEn("smart_device_flag", userInfo.smart_device_flag, DbType.String),
                    new DbParameterEn("user_updated_date", userInfo.user_updated_date, DbType.String),
                    new DbParameterEn("smart_updated_date", userInfo.smart_updated_date, DbType.String),
                    new DbParameterEn("password_policy", userInfo.password_policy, DbType.String),
                    new DbParameterEn("operation_delete", userInfo.operation.delete, DbType.String),
                    new DbParameterEn("operation_rename", userInfo.operation.rename, DbType.String),
                    new DbParameterEn("operation_move", userInfo.operation.move, DbType.String),
                    new DbParameterEn("operation_copy", userInfo.operation.copy, DbType.String),
                    new DbParameterEn("operation_mkdir", userInfo.operation.mkdir, DbType.String),
                    new DbParameterEn("operation_upload", userInfo.operation.upload, DbType.String),
                    new DbParameterEn("operation_link", userInfo.operation.link, DbType.String),
                    new DbParameterEn("operation_timeout", userInfo.operation.timeout, DbType.String),
                    new DbParameterEn("operation_camera", userInfo.operation.camera, DbType.String),
                    new DbParameterEn("operation_printer", userInfo.operation.printer, DbType.String),
                };

                int nRet = db.ExecuteNonQuery(strSql, parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 更新账户信息
        /// </summary>
        public static int UpdateTbAccountInfo(int key_user, UserInfoResultModel userInfo)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // key_user also appears in SET, assigned the same value it is matched on, so the
                // key never actually changes.
                strSql.Append(@"UPDATE tb_account_info
                               SET key_user = @key_user,
                                   user_level = @user_level,
                                   user_name = @user_name,
                                   user_furigana = @user_furigana,
                                   user_id = @user_id,
                                   mail_address = @mail_address,
                                   user_account_date = @user_account_date,
                                   user_disk_limit = @user_disk_limit,
                                   google_account = @google_account,
                                   apple_account = @apple_account,
                                   apple_hide_account = @apple_hide_account,
                                   pass_effective_date = @pass_effective_date,
                                   user_push_lang = @user_push_lang,
                                   smart_device_flag = @smart_device_flag,
                                   user_updated_date = @user_updated_date,
                                   smart_updated_date = @smart_updated_date,
                                   password_policy = @password_policy,
                                   operation_delete = @operation_delete,
                                   operation_rename = @operation_rename,
                                   operation_move = @operation_move,
                                   operation_copy = @operation_copy,
                                   operation_mkdir = @operation_mkdir,
                                   operation_upload = @operation_upload,
                                   operation_link = @operation_link,
                                   operation_timeout = @operation_timeout,
                                   operation_camera = @operation_camera,
                                   operation_printer = @operation_printer
                             WHERE key_user = @key_user");

                // Builds the same parameter set as InsertTbAccountInfo, so both methods expect the
                // same fields on userInfo, including a non-null operation.
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("key_user", key_user, DbType.Int32),
                    new DbParameterEn("user_level", userInfo.user_level, DbType.String),
                    new DbParameterEn("user_name", userInfo.user_name, DbType.String),
                    new DbParameterEn("user_furigana", userInfo.user_furigana, DbType.String),
                    new DbParameterEn("user_id", userInfo.user_id, DbType.String),
                    new DbParameterEn("mail_address", userInfo.mail_address, DbType.String),
                    new DbParameterEn("user_account_date", userInfo.user_account_date, DbType.String),
                    new DbParameterEn("user_disk_limit", userInfo.user_disk_limit, DbType.Int64),
                    new DbParameterEn("google_account", userInfo.google_account, DbType.String),
                    new DbParameterEn("apple_account", userInfo.apple_account, DbType.String),
                    new DbParameterEn("apple_hide_account", userInfo.apple_hide_account, DbType.String),
                    new DbParameterEn("pass_effective_date", userInfo.pass_effective_date, DbType.String),
                    new DbParameterEn("user_push_lang", userInfo.user_push_lang, DbType.String),
                    new DbParameterEn("smart_device_flag", userInfo.smart_device_flag, DbType.String),
                    new DbParameterEn("user_updated_date", userInfo.user_updated_date, DbType.String),
                    new DbParameterEn("smart_updated_date", userInfo.smart_updated_date, DbType.String),
                    new DbParameterEn("password_policy", userInfo.password_policy, DbType.String),
                    new DbParameterEn("operation_delete", userInfo.operation.delete, DbType.String),
                    new DbParameterEn("operation_rename", userInfo.operation.rename, DbType.String),
                    new DbParameterEn("operation_move", userInfo.operation.move, DbType.String),
                    new DbParameterEn("operation_copy", userInfo.operation.copy, DbType.String),
                    new DbParameterEn("operation_mkdir", userInfo.operation.mkdir, DbType.String),
                    new DbParameterEn("operation_upload", userInfo.operation.upload, DbType.String),
                    new DbParameterEn("operation_link", userInfo.operation.link, DbType.String),
                    new DbParameterEn("operation_timeout", userInfo.operation.timeout, DbType.String),
                    new DbParameterEn("operation_camera", userInfo.operation.camera, DbType.String),
                    new DbParameterEn("operation_printer", userInfo.operation.printer, DbType.String),
                };

                int nRet = db.ExecuteNonQuery(strSql.ToString(), parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 保存账户信息
        /// </summary>
        public static int SaveTbAccountInfo(int key_user, UserInfoResultModel userInfo)
        {
            try
            {
                DataTable dt = GetTbAccountInfo(key_user);
                // As in SaveTbConfig, a failed read (null) writes nothing and returns 0. Only an
                // empty result leads to an insert.
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        return UpdateTbAccountInfo(key_user, userInfo);
                    }
                    else
                    {
                        return InsertTbAccountInfo(key_user, userInfo);
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 设置画面的设定项目-检索
        /// </summary>
        public static DataTable GetTbUserConfig(int key_user, string config_key = "")
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // Settings are kept per user: key_user is always filtered, while config_key is
                // filtered only when it is non-empty. An empty key therefore returns all of that
                // user's settings.
                strSql.Append(@"SELECT key_user, config_key, config_value
                               FROM tb_user_config 
                              WHERE key_user = @key_user");

                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("key_user", key_user, DbType.Int32)
                };

                if (!"".Equals(config_key))
                {
                    parameters.Add(new DbParameterEn("config_key", config_key, DbType.String));
                    strSql.Append(@" AND config_key = @config_key");
                }

                DataTable dt = db.Query(strSql.ToString(), parameters);
                db.CloseDb();
                parameters.Clear();

                return dt;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 插入设置信息
        /// </summary>
        public static int InsertTbUserConfig(int key_user, string config_key, string config_value)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                // Inserts one setting row for the user without checking for an existing one.
                // SaveTbUserConfig performs that check.
                string strSql = @"INSERT INTO tb_user_config (key_user, config_key, config_value)
                                    VALUES (@key_user, @config_key, @config_value);";

                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("key_user", key_user, DbType.Int32),
                    new DbParameterEn("config_key", config_key, DbType.String),
                    new DbParameterEn("config_value", config_value, DbType.String)
                };

                int nRet = db.ExecuteNonQuery(strSql, parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 修改设置信息
        /// </summary>
        public static int UpdateTbUserConfig(int key_user, string config_key, string config_value)
        {
            try
            {
                SQLiteHelper db = new SQLiteHelper(LocalSetting.SQLitePathName);

                StringBuilder strSql = new StringBuilder();
                // Matches on both key_user and config_key, so the same key stored for another user
                // is untouched.
                strSql.Append(@"UPDATE tb_user_config
                               SET 
                                   config_value = @config_value
                             WHERE key_user = @key_user
                               AND config_key = @config_key
                              ");
                IList<DbParameterEn> parameters = new List<DbParameterEn>
                {
                    new DbParameterEn("key_user", key_user, DbType.Int32),
                    new DbParameterEn("config_key", config_key, DbType.String),
                    new DbParameterEn("config_value", config_value, DbType.String)
                };

                int nRet = db.ExecuteNonQuery(strSql.ToString(), parameters);

                db.CloseDb();
                parameters.Clear();

                return nRet;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        public static int SaveTbUserConfig(int key_user, string config_key, string config_value)
        {
            try
            {
                // With an empty config_key, the lookup returns all of that user's settings. Any
                // existing setting then sends the call to the update path, which matches only rows
                // whose config_key is empty.
                DataTable dt = GetTbUserConfig(key_user, config_key);
                // A null table from a failed read writes nothing and returns 0. An empty table
                // leads to an insert and an existing row to an update.
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        return UpdateTbUserConfig(key_user, config_key, config_value);
                    }
                    else
                    {
                        return InsertTbUserConfig(key_user, config_key, config_value);
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                return 0;
            }
        }
    }
}
