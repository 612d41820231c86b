using System;
using NLog;

using TordaZa.ViewModel;

namespace TordaZa.Utils
{
    /// <summary>
    /// The static methods write to the shared "nlog" logger. Its name must match a logger rule in
    /// the NLog config.
    /// </summary>
    public class LogUtil
    {
        //根据配置文件创建NLog.Logger实例 
        //以下创建的实例为配置文件中声明的名称为nlog的记录器 
        //注：如果配置文件中没有指定名称，则创建的Logger实例名称是框架定义的默认名称，
        //此名称与配置文件中的<rules>节中logger元素的name不匹配，达不到为该Logger使用其他配置写入条件的清况
        public static Logger _logger;

        /// <summary>
        /// A logger named after this class.
        /// </summary>
        public static Logger DefaultLog { get; private set; }

        private LogUtil(Logger logger)
        {
            // _logger is static, so creating any instance redirects all LogUtil output, including
            // the static methods, to this instance's logger.
            _logger = logger;
        }

        static LogUtil()
        {
            // Runs before first use, so _logger is set before any static call.
            _logger = LogManager.GetLogger("nlog");
            //创建一个和调用类名称相同的Logger实例 
            DefaultLog = LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// The name selects which NLog rules apply to this logger.
        /// </summary>
        public LogUtil(string name) : this(LogManager.GetLogger(name))
        {
        }

        #region Outputs

        #region 官方文档解释

        /*   
        Trace - trace messages - the most verbose log level useful for tracking down the most fine-grained information.
        Debug - debugging messages -less verbose than trace, still useful for debugging.
        EmitInfo - informational messages - track the general flow of application and its most important actions.
        Warn - warning messages - track an abnormal or unexpected events; these are often handled issues.
        Error - error messages - track issues and errors at the application level.
        Fatal - fatal messages - log the most severe problems after which the application can no longer function.
       
         Off - turns logging off.
       
         * 
         *Trace 堆栈信息和输出同 Debug - 不会详细记录，但更加 Debug
         Debug 堆栈信息和输出同 Infor 还加上堆栈中函数参数信息
         Infor 堆栈信息加上简要被调用方的函数调用
         Warn 堆栈信息同 Infor，输出加有*
         Error 堆栈信息同 Infor，输出加有*，并打印出异常的内部信息
         Fatal 堆栈信息同 Infor，输出加有*，并打印出异常的内部信息
     */


        #endregion

        /// <summary>
        ///     该级别的消息包括一些调试信息，但不是很有用
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="args"></param>
        public void Debug(string msg, params object[] args)
        {
            _logger.Debug(msg, args);
        }

        public void Debug(string msg, Exception err)
        {
            _logger.Debug(err, msg);
        }

        /// <summary>
        ///     显示系统、应用或服务器的运行信息：如，“服务器已启动”等消息
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="args"></param>
        public static  void Info(string msg, params object[] args)
        {
            // Logging failures are swallowed so that writing a log line never throws into the
            // caller. The Exception overloads without try do not have this guard.
            try
            {
                _logger.Info(msg, args);
            }
            catch
            {

            }
        }

        public static void Info(string msg, Exception err)
        {
            _logger.Info(err, msg);
        }

        /// <summary>
        ///     显示程序可以继续运行，但潜在危机仍然存在。如：警告磁盘空间过低，
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="args"></param>
        public static void Warn(string msg, params object[] args)
        {
            try
            {
                _logger.Warn(msg, args);
            }
            catch
            {

            }
        }

        public static void Warn(string msg, Exception err)
        {
            _logger.Warn(err, msg);
        }

        public static void Warn(Exception err)
        {
            try
            {
                // LogKind decides the detail. Message writes only the text, Exception writes the
                // full exception with its stack, and any other value writes nothing.
                switch (LocalSetting.LogKind)
                {
                    case LogKindEnum.Message:
                        _logger.Warn(err.Message);
                        break;
                    case LogKindEnum.Exception:
                        _logger.Warn(err);
                        break;
                    default:
                        break;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        ///     我们无法对该级别的日志进行定义时使用的级别，通常是输出变量的详细信息等所谓的最详细可能是debug下的某个级别
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="args"></param>
        public void Trace(string msg, params object[] args)
        {
            _logger.Trace(msg, args);
        }

        public void Trace(string msg, Exception err)
        {
            _logger.Trace(err, msg);
        }

        /// <summary>
        ///     错误信息以及程序的异常信息输出，具体做法一般是在每个方法提取出异常的时候，然后将异常信息写入到日志.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="args"></param>
        public static void Error(string msg, params object[] args)
        {
            try
            {
                _logger.Error(msg, args);
            }
            catch
            {

            }
        }

        public static void Error(Exception err)
        {
            try
            {
                // Same LogKind switch as Warn(Exception): message only, full exception, or
                // nothing.
                switch (LocalSetting.LogKind)
                {
                    case LogKindEnum.Message:
                        _logger.Error(err.Message);
                        break;
                    case LogKindEnum.Exception:
                        _logger.Error(err);
                        break;
                    default:
                        break;
                }
            }
            catch
            {

            }
        }

        public static void Error(string msg, Exception err)
        {
            _logger.Error(err, msg);
        }

        /// <summary>
        ///     非常会严重的错误日志，可能会关闭程序等。
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="args"></param>
        public void Fatal(string msg, params object[] args)
        {
            _logger.Fatal(msg, args);
        }

        public void Fatal(string msg, Exception err)
        {
            _logger.Fatal(err, msg);
        }

        public void Flush(int? timeoutMilliseconds = null)
        {
            if (timeoutMilliseconds != null)
            {
                // A timeout only adds a bounded flush first. A second flush with NLog's default
                // timeout always follows.
                LogManager.Flush((int)timeoutMilliseconds);
            }

            LogManager.Flush();
        }

        #endregion Outputs
    }
}
