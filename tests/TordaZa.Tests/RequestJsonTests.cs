/*
 * Each test fills a request model, serializes it with JsonUtil.Object2JsonString and parses the
 * text back into a JObject to check which keys appear and at what level. The folder request nests
 * its FoldersParameters under a "parameters" key, while the file-list request keeps every field at
 * the top level. Both tests build their models through WithoutCommonInfo, so no model constructor
 * runs.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using TordaZa.Model.Parameters;
using TordaZa.Utils;
using Xunit;

namespace TordaZa.Tests
{
    /// <summary>
    /// The request JSON that CommonResultFunc sends (JsonUtil.Object2JsonString of the model).
    /// The parameter models' constructor copies LocalSetting.CommonInfo, and LocalSetting needs
    /// WPF to load, so they are made as that constructor leaves them without CommonInfo.
    /// </summary>
    public class RequestJsonTests
    {
        /// <summary>
        /// Gives an instance whose fields all hold their defaults (null, zero, false), so the
        /// serialized JSON carries only the fields each test sets plus those defaults.
        /// </summary>
        private static T WithoutCommonInfo<T>()
        {
#pragma warning disable SYSLIB0050
            return (T)FormatterServices.GetUninitializedObject(typeof(T));
#pragma warning restore SYSLIB0050
        }

        [Fact]
        public void CreateFolderRequest_WrapsItsFieldsInParameters()
        {
            FoldersParameters parameters = WithoutCommonInfo<FoldersParameters>();
            parameters.target = "home";
            parameters.path_num = new[] { "0", "12" };
            parameters.path_name = "/docs/";
            parameters.name = "new";
            parameters.upload_create_flag = true;

            // Parsing back into a JObject makes the checks independent of key order and whitespace
            // in the serialized text.
            JObject json = JObject.Parse(JsonUtil.Object2JsonString(new FoldersRequestModel { parameters = parameters }));

            JToken sent = json["parameters"];
            Assert.Equal("home", (string)sent["target"]);
            Assert.Equal(new[] { "0", "12" }, sent["path_num"].ToObject<string[]>());
            Assert.Equal("/docs/", (string)sent["path_name"]);
            Assert.Equal("new", (string)sent["name"]);
            Assert.True((bool)sent["upload_create_flag"]);
        }

        [Fact]
        public void FileListRequest_SendsPagingAndSortAtTopLevel()
        {
            FilelistRequestModel request = WithoutCommonInfo<FilelistRequestModel>();
            request.target = "home";
            request.object_num = "12";
            request.branch = "recycle";
            request.need_thumbnail = true;
            request.rows = 80;
            request.page = 2;
            request.sidx = "delete_time";
            request.sord = "desc";

            JObject json = JObject.Parse(JsonUtil.Object2JsonString(request));

            // A null here shows the list request has no wrapper key, unlike FoldersRequestModel.
            Assert.Null(json["parameters"]);
            Assert.Equal("12", (string)json["object_num"]);
            Assert.Equal("recycle", (string)json["branch"]);
            Assert.True((bool)json["need_thumbnail"]);
            Assert.Equal(80, (int)json["rows"]);
            Assert.Equal(2, (int)json["page"]);
            Assert.Equal("delete_time", (string)json["sidx"]);
            Assert.Equal("desc", (string)json["sord"]);
        }
    }
}
