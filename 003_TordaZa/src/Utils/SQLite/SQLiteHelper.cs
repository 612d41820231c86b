/*
 * Wraps one System.Data.SQLite connection per SQLiteHelper instance and runs parameterized SQL on
 * it. The connection is opened in the constructor with LocalSetting.SQLitePassword.
 * ExecuteNonQuery, ExecuteScalar and Query each build a fresh command on the shared connection,
 * copy the DbParameterEn entries into command parameters, run it and dispose the command. On
 * failure they log and return 0 or null instead of throwing. A flag tracks transactions:
 * BeginTransaction sets it, Commit and Rollback act only while it is set, and CloseDb may commit
 * before closing. The static CreateDBFile prepares the file and applies the password before a
 * helper opens it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace TordaZa.Utils.SQLite
{
    /// <summary>
    /// SQLite参数实体
    /// </summary>
    public class DbParameterEn
    {
        /// <summary>
        /// 参数名称
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// 参数值
        /// </summary>
        public object ColumnValue { get; set; }

        /// <summary>
        /// 参数类型
        /// </summary>
        public DbType DbType { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name">参数名称</param>
        /// <param name="value">参数值</param>
        /// <param name="dbType">参数类型</param>
        public DbParameterEn(string name, object value, DbType dbType)
        {
            ColumnName = name;
            ColumnValue = value;
            DbType = dbType;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name">参数名称</param>
        /// <param name="value">参数值</param>
        public DbParameterEn(string name, object value)
        {
            // With this overload DbType keeps the enum's default value, DbType.AnsiString, and
            // that is the type the Execute and Query methods give the command parameter.
            ColumnName = name;
            ColumnValue = value;
        }
    }

    /// <summary>
    /// SQLite数据库连接操作类
    /// </summary>
    public class SQLiteHelper
    {
        /// <summary>
        /// SQLite数据库连接
        /// </summary>
        private SQLiteConnection _sqliteConnection;

        /// <summary>
        /// 使用SQLite数据库连接事务
        /// </summary>
        private SQLiteTransaction _sqliteTransaction;

        /// <summary>
        /// 数据库文件名
        /// </summary>
        private string _dbFileName = "";

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        private string _sqliteConnString = "";

        /// <summary>
        /// 是否执行了Transaction
        /// </summary>
        private bool _isRunTrans;

        /// <summary>
        /// 是否自动提交Transaction
        /// </summary>
        private bool _autoCommit;

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public string SQLiteConnString
        {
            get { return _sqliteConnString; }
            // Changing the string does not affect the connection already open; it is only used by
            // the next call to the parameterless OpenDb.
            set { _sqliteConnString = value; }
        }


        /// <summary>
        /// SQLiteHelper构造函数
        /// </summary>
        /// <param name="dbPath">SQLite数据库文件路径</param>
        public SQLiteHelper(string dbPath)
        {
            // The connection opens at once. If opening fails the error is only logged, so
            // construction alone does not tell the caller, and later statement methods log their
            // own failures and return 0 or null.
            _dbFileName = dbPath;
            _sqliteConnString = "Data Source=" + dbPath;
            OpenDb();
        }

        /// <summary>
        /// 创建SQLite文件
        /// </summary>
        /// <param name="fileName"></param>
        public static bool CreateDBFile(string fileName)
        {
            try
            {
                // A null or empty name returns false before any file system access.
                if (string.IsNullOrEmpty(fileName))
                {
                    return false;
                }

                // The parent folder is created through CommonUtils.CreateDirectorySecurity when
                // missing, because SQLiteConnection.CreateFile writes into that folder.
                string dirPath = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(dirPath))
                {
                    CommonUtils.CreateDirectorySecurity(dirPath);
                }

                if (!File.Exists(fileName))
                {
                    // A new file is created empty, opened without a password, and then encrypted
                    // by ChangePassword, so later opens through OpenDb() must supply the same
                    // password.
                    SQLiteConnection.CreateFile(fileName);
                    SQLiteConnection conn = new SQLiteConnection("Data Source = " + fileName);
                    conn.Open();
                    conn.ChangePassword(LocalSetting.SQLitePassword);
                    conn.Close();
                    conn.Dispose();
                }
                else
                {
                    #region 加密数据

                    // For an existing file the same rekey is attempted. Any failure in opening or
                    // rekeying is swallowed, so an existing file yields true whether or not the
                    // password was applied.
                    SQLiteConnection conn = new SQLiteConnection("Data Source = " + fileName);
                    try
                    {
                        conn.Open();
                        conn.ChangePassword(LocalSetting.SQLitePassword);
                        conn.Close();
                    }
                    catch
                    {
                        
                    }

                    conn.Dispose();
                    #endregion
                }

                return true;
            }
            catch (Exception ex)
            {
                // Errors outside the inner rekey block, such as folder or file creation, are
                // logged and reported as false.
                LogUtil.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 打开数据库
        /// </summary>
        public bool OpenDb()
        {
            try
            {
                _sqliteConnection = new SQLiteConnection(_sqliteConnString);
                // The password is set before Open so a file encrypted by CreateDBFile can be read.
                _sqliteConnection.SetPassword(LocalSetting.SQLitePassword);
                _sqliteConnection.Open();
                return true;
            }

            catch (Exception ex)
            {
                LogUtil.Error(ex);
                // On failure the field still refers to the new, unopened connection.
                return false;
            }
        }

        /// <summary>
        /// 打开数据库
        /// </summary>
        /// <param name="dbPath">SQLite数据库文件路径</param>
        public bool OpenDb(string dbPath)
        {
            try
            {
                var connectionString = "Data Source=" + dbPath;
                // This overload also replaces the stored file name and connection string, so a
                // later parameterless OpenDb reopens this path.
                _dbFileName = dbPath;
                _sqliteConnString = connectionString;
                _sqliteConnection = new SQLiteConnection(connectionString);
                _sqliteConnection.Open();
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        public void CloseDb()
        {
            try
            {
                // Closing is skipped when there is no connection or it is already closed; after
                // Dispose the state is Closed, so a second CloseDb does nothing.
                if (null != _sqliteConnection && _sqliteConnection.State != ConnectionState.Closed)
                {
                    // A running transaction is committed only when _autoCommit is also set;
                    // otherwise the connection is closed with the transaction not committed.
                    if (_isRunTrans && _autoCommit)
                        Commit();

                    _sqliteConnection.Close();
                    _sqliteConnection.Dispose();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// 创建一个数据事务
        /// </summary>
        public void BeginTransaction()
        {
            // Needs an open connection, and exceptions here are not caught, so they reach the
            // caller. Only one transaction reference is kept, so a second call overwrites
            // _sqliteTransaction.
            _sqliteTransaction = _sqliteConnection.BeginTransaction();
            _isRunTrans = true;
        }

        /// <summary>
        /// 创建一个数据事务
        /// </summary>
        /// <param name="isoLevel">指定数据事务的IsolationLevel</param>
        public void BeginTransaction(IsolationLevel isoLevel)
        {
            _sqliteTransaction = _sqliteConnection.BeginTransaction(isoLevel);
            _isRunTrans = true;
        }

        /// <summary>
        /// 如果创建了数据事务就提交
        /// </summary>
        public void Commit()
        {
            // Without a prior BeginTransaction this does nothing. Clearing the flag makes a second
            // Commit or a later Rollback a no-op.
            if (_isRunTrans)
            {
                _sqliteTransaction.Commit();
                _isRunTrans = false;
            }
        }

        /// <summary>
        /// 如果创建了数据事务就回滚
        /// </summary>
        public void Rollback()
        {
            // Same guard as Commit; after a rollback the flag is cleared so CloseDb will not
            // commit.
            if (_isRunTrans)
            {
                _sqliteTransaction.Rollback();
                _isRunTrans = false;
            }
        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        public int ExecuteNonQuery(string sqlString, IList<DbParameterEn> parameters)
        {
            var cmd = new SQLiteCommand();
            try
            {
                cmd = _sqliteConnection.CreateCommand();
                cmd.CommandText = sqlString;

                // A null or empty list runs the SQL as written. Each DbParameterEn becomes one
                // command parameter with its name, DbType and value, and the name has to match a
                // placeholder in the SQL text.
                if (parameters != null && parameters.Count > 0)
                {
                    foreach (var param in parameters)
                    {
                        IDbDataParameter cmdParam = cmd.CreateParameter();
                        cmdParam.ParameterName = param.ColumnName;
                        cmdParam.DbType = param.DbType;
                        cmdParam.Value = param.ColumnValue;
                        cmd.Parameters.Add(cmdParam);
                    }
                }

                // Returns the affected row count. Failures also return 0, so 0 alone does not show
                // that the statement ran.
                return cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return 0;
            }
            finally
            {
                // The command is disposed on every path, including after an exception.
                cmd.Dispose();
            }
        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        public object ExecuteScalar(string sqlString, IList<DbParameterEn> parameters)
        {
            var cmd = new SQLiteCommand();
            try
            {
                cmd = _sqliteConnection.CreateCommand();
                cmd.CommandText = sqlString;

                if (parameters != null && parameters.Count > 0)
                {
                    foreach (var param in parameters)
                    {
                        IDbDataParameter cmdParam = cmd.CreateParameter();
                        cmdParam.ParameterName = param.ColumnName;
                        cmdParam.DbType = param.DbType;
                        cmdParam.Value = param.ColumnValue;
                        cmd.Parameters.Add(cmdParam);
                    }
                }

                // Returns the first column of the first row. Null comes back both on error and
                // when there are no rows, while a NULL column value comes back as DBNull.
                return cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return null;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        public DataTable Query(string sqlString, IList<DbParameterEn> parameters)
        {
            var cmd = new SQLiteCommand();
            try
            {
                cmd = _sqliteConnection.CreateCommand();
                cmd.CommandText = sqlString;
                if (parameters != null && parameters.Count > 0)
                {
                    foreach (var param in parameters)
                    {
                        var cmdParam = cmd.CreateParameter();
                        cmdParam.ParameterName = param.ColumnName;
                        cmdParam.DbType = param.DbType;
                        cmdParam.Value = param.ColumnValue;
                        cmd.Parameters.Add(cmdParam);
                    }
                }

                // The adapter fills a DataSet and only its first table is returned, so further
                // result sets are dropped. If the statement produced no result set, Tables[0]
                // throws and the catch returns null.
                var ds = new DataSet();
                var dataAdapter = new SQLiteDataAdapter(cmd);
                dataAdapter.Fill(ds);
                dataAdapter.Dispose();
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                // Null means failure; a query that matches nothing returns a DataTable with zero
                // rows, not null.
                return null;
            }
            finally
            {
                cmd.Dispose();
            }
        }
    }
}
