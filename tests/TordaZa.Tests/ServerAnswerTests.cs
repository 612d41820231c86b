/*
 * Tests push literal server bodies through the same two JsonUtil steps the app uses and check the
 * typed models that come out. They also check how a body that is not JSON fails at each step.
 */
using System;
using Newtonsoft.Json;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using Xunit;

namespace TordaZa.Tests
{
    /// <summary>
    /// The server's answers as APIFunc reads them: WebAPIHelper.Send parses the body with
    /// GetJsonResult, and CommonResultFunc turns its "result" into the job's model.
    /// </summary>
    public class ServerAnswerTests
    {
        private static T ReadResult<T>(string body)
        {
            // The parsed "result" is serialized to text again and then deserialized as T, so T's
            // member names must match the JSON keys under "result".
            WebResultModel answer = JsonUtil.GetJsonResult(body);
            return (T)JsonUtil.Json2Object(JsonUtil.Object2JsonString(answer.result), typeof(T));
        }

        [Fact]
        public void FileListAnswer_FillsTheFolderListing()
        {
            FilelistResultModel result = ReadResult<FilelistResultModel>(
                "{\"result\":{\"access_status\":{\"code\":20000,\"message\":\"\"}," +
                "\"path\":{\"path_num\":[\"0\",\"12\"],\"path_name\":\"/docs/\"}," +
                "\"filelist\":{\"count\":1,\"page\":1,\"total\":1,\"content\":[" +
                "{\"name\":\"a.txt\",\"object_num\":\"34\",\"type\":\"file\",\"size\":1536,\"access\":2,\"virus_result\":null}]}}}");

            // Casting the code to int and looking up its name checks that 20000 is the value of
            // the ResultCodeEnum member named "success".
            Assert.Equal("success", Enum.GetName(typeof(WebAPIHelper.ResultCodeEnum), (int)result.access_status.code));
            Assert.Equal(new[] { "0", "12" }, result.path.path_num);
            // Assert.Single fails unless the content array holds exactly one entry, and returns
            // that entry.
            var file = Assert.Single(result.filelist.content);
            Assert.Equal("a.txt", file.name);
            Assert.Equal("34", file.object_num);
            Assert.Equal(1536, file.size);
            Assert.Equal(2, file.access);
        }

        [Fact]
        public void UnreadableAnswer_GivesNoResultOrThrows()
        {
            // GetJsonResult returns null for a non-JSON body rather than throwing, while
            // Json2Object lets the JsonException through.
            Assert.Null(JsonUtil.GetJsonResult("<html>Bad Gateway</html>"));
            Assert.ThrowsAny<JsonException>(() => JsonUtil.Json2Object("<html>", typeof(JsonResultStatus)));
        }
    }
}
