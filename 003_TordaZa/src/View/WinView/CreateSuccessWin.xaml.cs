/*
 * Holds a created item's file name, expiry, link, password, limit count and an operation type
 * code.
 */
using System.Windows;

namespace TordaZa.View.WinView
{
    public class CreateSuccesResult
    {
        public string fileName { get; set; }
        public string expireDate { get; set; }
        public string url { get; set; }
        public string password { get; set; }
        public string limitCount { get; set; }
        public int operType { get; set; }
    }
}
