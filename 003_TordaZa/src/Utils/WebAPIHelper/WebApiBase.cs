/*
 * Plain data carriers for web API calls: MessageBasic describes a request, and MessageResult holds
 * the outcome.
 */
using System.IO;

namespace TordaZa.Utils
{
    public class MessageBasic
    {
        public string BaseUrl { get; set; }

        public string Action { get; set; }

        public string Method { get; set; }

        /// <summary>
        /// Starts as an empty string, so the body stays non-null unless it is set to null.
        /// </summary>
        public string JsonParameter { get; set; } = "";

        public FileStream UploadFileStream { get; set; }
    }

    public class MessageResult
    {
        public bool Success { get; set; }
        public object ResultValue { get; set; }
        public string Message { get; set; }
        public decimal MessageCode { get; set; }
        public object ErrorInfo { get; set; }
    }
}
