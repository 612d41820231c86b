/*
 * Records the full paths of files with a given name as they are created anywhere on the machine's
 * logical drives, through one shared instance. StartWatcher first calls StopWatcher, which empties
 * the recorded list and disposes every existing watcher, then attaches a recursive
 * FileSystemWatcher to each existing drive with the requested name as its filter. Each Created
 * event goes to OnCreated, which appends the path unless it lies inside the local download temp
 * folder. GetTempFilePath copies the collected paths out, so callers start watching, let the file
 * appear, then read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;

namespace TordaZa.Utils
{
    /// <summary>
    /// 监控拖拽文件特殊解决方法
    /// </summary>
    public class FileDDWatcher
    {
        /// <summary>
        /// Last name passed to StartWatcher and used as each watcher's Filter, so a wildcard
        /// pattern would match many files.
        /// </summary>
        private string _fileName = "";

        /// <summary>
        ///单例模式线程锁
        /// </summary>
        private static readonly object _lockObject = new object();

        /// <summary>
        /// Keyed by drive root as returned by GetLogicalDrives, for example "C:\", so each drive
        /// gets at most one watcher.
        /// </summary>
        private Dictionary<string, FileSystemWatcher> _driveWathcersDict = new Dictionary<string, FileSystemWatcher>();

        /// <summary>
        /// Paths appended by OnCreated since the last StopWatcher, in event order, with duplicates
        /// kept.
        /// </summary>
        private List<string> _pathList = new List<string>();

        private static FileDDWatcher _instance;

        private FileDDWatcher()
        { }

        /// <summary>
        ///单例模式创建实例
        /// </summary>
        public static FileDDWatcher Instance
        {
            get
            {
                lock (_lockObject)
                {
                    // Under the lock the first caller creates the instance, and every later caller
                    // gets that same one.
                    return _instance ?? (_instance = new FileDDWatcher());
                }
            }
        }

        private void OnCreated(object source, FileSystemEventArgs e)
        {
            // A substring test against the cache's temp directory, so files the app writes there,
            // and any path containing that text, are not recorded.
            if (e.FullPath.Contains(Path.Combine(LocalSetting.LocalFileCache, LocalSetting.DownloadTempDir)))
            {
                return;
            }
            _pathList.Add(e.FullPath);
        }

        /// <summary>
        /// 开始监控
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        public bool StartWatcher(string fileName)
        {
            try
            {
                _fileName = fileName;
                // Clearing first means a second StartWatcher replaces the earlier paths and
                // watchers instead of adding to them.
                StopWatcher();
                foreach (var path in Directory.GetLogicalDrives())
                {
                    // A drive that is listed but not ready fails Directory.Exists and gets no
                    // watcher.
                    if (Directory.Exists(path) && !_driveWathcersDict.ContainsKey(path))
                    {
                        var watcher = new FileSystemWatcher
                        {
                            Filter = _fileName,
                            NotifyFilter = NotifyFilters.FileName
                        };
                        watcher.Created -= OnCreated;
                        watcher.Created += OnCreated;
                        // With recursion, a file created in any folder under the drive root raises
                        // Created.
                        watcher.IncludeSubdirectories = true;
                        watcher.Path = path;
                        // Events start only once Path is set and this is true; if a drive throws
                        // here, the loop stops, the method logs and returns false, and watchers
                        // already added stay running.
                        watcher.EnableRaisingEvents = true;
                        _driveWathcersDict.Add(path, watcher);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        public bool StopWatcher()
        {
            try
            {
                if (_pathList == null)
                {
                    _pathList = new List<string>();
                }
                else
                {
                    _pathList.Clear();
                }
                
                if (_driveWathcersDict == null)
                {
                    _driveWathcersDict = new Dictionary<string, FileSystemWatcher>();
                }
                else if(_driveWathcersDict.Count > 0)
                {
                    // Dispose stops each watcher from raising events before the dictionary is
                    // emptied.
                    foreach (var v in _driveWathcersDict.Keys)
                    {
                        _driveWathcersDict[v].Dispose();
                    }
                    _driveWathcersDict.Clear();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return false;
            }
        }

        /// <summary>
        ///获取
        /// </summary>
        public string[] GetTempFilePath()
        {
            try
            {
                // Returns a new empty array rather than null when nothing has been recorded.
                if (0 >= _pathList.Count)
                {
                    return new string[] { };
                }

                // Hands back a copy, so later events don't change the array the caller holds.
                return _pathList.ToArray();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                return new string[] { };
            }
        }
    }
}
