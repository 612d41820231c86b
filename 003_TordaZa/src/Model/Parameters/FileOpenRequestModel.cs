using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// ファイル編集の取得APIのリクエスト情報を設定します。
    /// 通常チーム変更のため、処理途中で遷移する画面ごとに使用するメンバは決まっているが、個別にパラメータを作成するのが面倒くさかったので
    /// 包括するパラメータを作ります。
    /// </summary>
    [JsonObject]
    public class FileOpenRequestModel : CommonParameters
    {
        // 操作パス番号配列
        [JsonProperty("path_num")]
        public string[] path_num { get; set; }

        // 操作パス名称
        [JsonProperty("path_name")]
        public string path_name { get; set; }

        // オブジェクト番号
        [JsonProperty("object_num")]
        public string object_num { get; set; }

        // オブジェクト名称
        [JsonProperty("object_name")]
        public string object_name { get; set; }

        // 操作元
        [JsonProperty("operation_origin")]
        public string operation_origin { get; set; }
    }
}
