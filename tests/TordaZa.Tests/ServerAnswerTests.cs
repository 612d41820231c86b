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

            Assert.Equal("success", Enum.GetName(typeof(WebAPIHelper.ResultCodeEnum), (int)result.access_status.code));
            Assert.Equal(new[] { "0", "12" }, result.path.path_num);
            var file = Assert.Single(result.filelist.content);
            Assert.Equal("a.txt", file.name);
            Assert.Equal("34", file.object_num);
            Assert.Equal(1536, file.size);
            Assert.Equal(2, file.access);
            // A null from the server is skipped, so the list shows no virus state.
            Assert.Equal("", file.virus_result);
        }

        [Fact]
        public void LoginAnswer_FillsTheUserAndOperations()
        {
            LoginResultModel result = ReadResult<LoginResultModel>(
                "{\"result\":{\"access_status\":{\"code\":20000},\"access_token\":\"tok\",\"user_name\":\"Sato\"," +
                "\"user_level\":3,\"policy_show_flag\":true,\"operation\":{\"delete\":\"1\",\"rename\":\"0\"}}}");

            Assert.Equal("tok", result.access_token);
            Assert.Equal("Sato", result.user_name);
            Assert.Equal(3, result.user_level);
            Assert.True(result.policy_show_flag);
            Assert.Equal("1", result.operation.delete);
            Assert.Equal("0", result.operation.rename);
        }

        [Fact]
        public void ErrorAnswer_KeepsCodeMessageAndItemErrors()
        {
            ResultAccessErrors result = ReadResult<ResultAccessErrors>(
                "{\"result\":{\"access_status\":{\"code\":40031,\"message\":\"invalid\"}," +
                "\"errors\":[{\"item_name\":\"mail_address\",\"error_msg\":\"format\"}]}}");

            Assert.Equal("error_parameter_error", Enum.GetName(typeof(WebAPIHelper.ResultCodeEnum), (int)result.access_status.code));
            Assert.Equal("invalid", result.access_status.message);
            Assert.False(result.access_status.success);
            Assert.Equal("mail_address", result.errors[0].item_name);
        }

        [Fact]
        public void RestoreAnswers_NameTheCodesTheRestoreCheckHandles()
        {
            ResultAccessStatus conflict = ReadResult<ResultAccessStatus>("{\"result\":{\"access_status\":{\"code\":42204}}}");
            ResultAccessStatus notFound = ReadResult<ResultAccessStatus>("{\"result\":{\"access_status\":{\"code\":42210}}}");

            Assert.Equal((int)WebAPIHelper.ResultCodeEnum.errorconflict, conflict.access_status.code);
            Assert.Equal((int)WebAPIHelper.ResultCodeEnum.errornotfind, notFound.access_status.code);
        }

        [Fact]
        public void AnswerWithoutCode_LeavesCodeUnset()
        {
            // Send treats a missing code as an unreadable answer ("Server Error").
            JsonResultStatus status = (JsonResultStatus)JsonUtil.Json2Object("{\"result\":{\"access_status\":{\"message\":\"x\"}}}", typeof(JsonResultStatus));

            Assert.Null(status.result.access_status.code);
        }

        [Fact]
        public void UnreadableAnswer_GivesNoResultOrThrows()
        {
            Assert.Null(JsonUtil.GetJsonResult("<html>Bad Gateway</html>"));
            Assert.ThrowsAny<JsonException>(() => JsonUtil.Json2Object("<html>", typeof(JsonResultStatus)));
        }
    }
}
