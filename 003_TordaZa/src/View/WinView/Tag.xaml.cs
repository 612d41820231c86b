using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using TordaZa.ViewModel;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// Tag.xaml の相互作用ロジック
    /// </summary>
    public partial class Tag : Window
    {
        /// <summary>
        /// Message for the caller after the dialog closes: the saved text with DialogResult true,
        /// the server or network message with DialogResult false, and empty on cancel.
        /// </summary>
        public string _dilogResult = "";

        /// <summary>
        /// 保存したタグ（呼び出し元が一覧の object_tag に書き戻す）
        /// </summary>
        public string _tagValue = "";

        private PathViewModel _pathView = new PathViewModel();
        private string _type = "";
        private string _target = "";
        private int _favoriteNum = 0;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pathView">ParentPathData は対象のあるフォルダ</param>
        /// <param name="objectTag">現在のタグ</param>
        /// <param name="type">file / dir</param>
        /// <param name="target">対象の範囲</param>
        public Tag(PathViewModel pathView, string objectTag, string type, string target)
            : this(pathView, objectTag, type, target, 0)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pathView">ParentPathData は対象のあるフォルダ</param>
        /// <param name="objectTag">現在のタグ</param>
        /// <param name="type">file / dir</param>
        /// <param name="target">対象の範囲</param>
        /// <param name="favoriteNum">1: お気に入りからの操作（FileInfoWin と同じ）</param>
        public Tag(PathViewModel pathView, string objectTag, string type, string target, int favoriteNum)
        {
            InitializeComponent();
            // The callers show this dialog without setting an owner, so it centers on the main
            // window itself.
            this.Owner = LocalSetting.MainWind;
            _pathView = pathView;
            _type = type;
            _target = target;
            _favoriteNum = favoriteNum;

            txb_ObjectName.Text = pathView?.ObjectName;
            txt_Tag.Text = objectTag;
        }

        /// <summary>
        /// [OK]ボタンクリック時：タグを保存する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Btn_TagSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                stp_Main.IsEnabled = false;

                string tagValue = txt_Tag.Text.Trim();
                // An emptied tag is sent as a removal (delete_flag), any other text as the new tag.
                TagRequestModel tagRequest = new TagRequestModel()
                {
                    parameters = new TagParameters()
                    {
                        target = _target,
                        path_num = _pathView.ParentPathData?.path_num,
                        path_name = _pathView.ParentPathData?.path_name,
                        new_tag_name = tagValue,
                        delete_flag = string.IsNullOrEmpty(tagValue),
                        file_list = new object[]
                        {
                            new FileList()
                            {
                                object_num = _pathView.ObjectNum,
                                object_name = _pathView.ObjectName,
                                type = _type
                            }
                        },
                        operation_origin = 1 == _favoriteNum ? FileScopeEnum.favorite.ToString() : ""
                    }
                };

                ResultAccessStatus result = await Task.Factory.StartNew(() =>
                {
                    return APIFunc.TagOperation(tagRequest);
                });

                if (result != null && result.access_status != null)
                {
                    if (result.access_status.success)
                    {
                        _tagValue = tagValue;
                        _dilogResult = LocalSetting.GetLanguageResources("Msg_Saved");
                        this.DialogResult = true;
                    }
                    else
                    {
                        _dilogResult = string.IsNullOrWhiteSpace(result.access_status.message) ? "" : result.access_status.message;
                        this.DialogResult = false;
                    }
                }
                else
                {
                    _dilogResult = LocalSetting.GetLanguageResources("Msg_NetworkUnConnected");
                    this.DialogResult = false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                stp_Main.IsEnabled = true;
            }
        }
    }
}
