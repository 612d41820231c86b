namespace TordaZa.ViewModel
{
    /// <summary>
    /// Where the backup page stands: the folder's path inside one backup generation, its
    /// parent's path, and the region, generation, branch and user of that backup.
    /// </summary>
    public class BackupPathViewModel
    {
        public BackupPath BackupPathData { get; set; }
        public BackupPath ParentBackupPathData { get; set; }
        public string Branch { get; set; }
        public string Target { get; set; }
        public string BackupRegion { get; set; }
        public string GenerationNum { get; set; }
        public string BackupUserNum { get; set; }
        public string ObjectNum { get; set; }
        public string ObjectName { get; set; }
    }

    /// <summary>
    /// A path inside a backup: the object numbers from the root and the path's name.
    /// </summary>
    public class BackupPath
    {
        public string[] path_num { get; set; }
        public string path_name { get; set; }
    }
}
