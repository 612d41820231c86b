using Newtonsoft.Json;

namespace TordaZa.Model.Parameters
{
    /// <summary>
    /// ファイル共有ファイル編集の取得APIのリクエスト情報を設定します。
    /// 通常チーム変更のため、処理途中で遷移する画面ごとに使用するメンバは決まっているが、個別にパラメータを作成するのが面倒くさかったので
    /// 包括するパラメータを作ります。
    /// </summary>
    [JsonObject]
    public class FileOpenShareRequestModel : FileOpenRequestModel
    {
        // 共有元ユーザ番号
        [JsonProperty("from_user_num")]
        public string from_user_num { get; set; }
    }
}
