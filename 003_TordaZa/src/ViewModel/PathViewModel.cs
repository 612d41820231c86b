using TordaZa.Model.Common;

namespace TordaZa.ViewModel
{
    /// <summary>
    /// Where a page or tree node stands: the folder's path, its parent's path and the folder
    /// object itself.
    /// </summary>
    public class PathViewModel
    {
        public FilePath PathData { get; set; }
        public FilePath ParentPathData { get; set; } = new FilePath();
        public string ObjectNum { get; set; }
        public string ObjectName { get; set; }
        public string Target { get; set; }
        public string Type { get; set; }
        public int Access { get; set; }
    }
}
