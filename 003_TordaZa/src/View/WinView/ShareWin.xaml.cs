/*
 * Dialog that shares one file or folder with chosen users. The caller builds it with the object
 * and its folder, calls Window_Loaded with an already fetched user list, then shows it. Each
 * user's share_flag follows a checkbox in lv_ShareUser. On OK, one share request per checked user
 * runs on a worker task. The outcome goes to _dilogResult and DialogResult for the caller to read.
 */
using TordaZa.Model.Parameters;
using TordaZa.Model.WebResult;
using TordaZa.Utils;
using TordaZa.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// ShareWin.xaml の相互作用ロジック
    /// </summary>
    public partial class ShareWin : Window
    {
        /// <summary>
        /// Message for the caller after the dialog closes: the saved text with DialogResult true,
        /// the server or network message with DialogResult false, and empty on cancel.
        /// </summary>
        public string _dilogResult = "";

        /// <summary>
        /// Kept from the constructor and copied into every share request built by
        /// Btn_ShareSave_Click.
        /// </summary>
        private string _objectNum = "";
        private string _type = "";
        private string _scope = "";
        private PathViewModel _pathView = new PathViewModel();

        /// <summary>
        /// 共有ユーザー一覧（share_flag はチェックボックスと結び付く）
        /// </summary>
        private List<ContentList> _userList = new List<ContentList>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="objectNum">共有するファイル・フォルダの番号</param>
        /// <param name="type">file / dir</param>
        /// <param name="pathView">ParentPathData は対象のあるフォルダ</param>
        /// <param name="shareType">追加 / 編集</param>
        /// <param name="scope">操作元（operation_origin）</param>
        public ShareWin(string objectNum, string type, PathViewModel pathView, ShareTypeEnum shareType, string scope)
        {
            InitializeComponent();
            _objectNum = objectNum;
            _type = type;
            _pathView = pathView;
            _scope = scope;

            // 追加と編集でタイトルを切り替える
            this.Title = ShareTypeEnum.Edit == shareType ? LocalSetting.GetLanguageResources("Share_EditTitle") : LocalSetting.GetLanguageResources("Menu_Share");
            // The in-window title label shows the same text as the window's title bar.
            lab_Title.Content = this.Title;
        }

        /// <summary>
        /// 取得済みの共有ユーザー一覧を画面に表示する（表示前に呼び出し元が呼ぶ）
        /// </summary>
        /// <param name="shareUserList">"share-userlist" の結果</param>
        public void Window_Loaded(ShareUserListResultModel shareUserList)
        {
            try
            {
                // A null result leaves the path text empty.
                txb_FilePath.Text = shareUserList?.file_path;
                // Without a user list the field keeps its empty list, so ItemsSource is never
                // null.
                if (shareUserList?.userList?.content != null)
                {
                    _userList = shareUserList.userList.content;
                }
                lv_ShareUser.ItemsSource = _userList;
                // The lifted comparison is false when shareUserList is null, so the box starts
                // unchecked; only a flag of 1 checks it.
                chk_SharePush.IsChecked = 1 == shareUserList?.share_push_flag;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        /// [OK]ボタンクリック時：共有を保存する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Btn_ShareSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disabling the grid keeps OK from starting a second round while requests are
                // pending; finally re-enables it on every path.
                grid_Main.IsEnabled = false;

                // share_to_user_num names one recipient, so each checked user gets a "share"
                // POST of his own; the first failure's message is the one shown.
                FileShareRequestModel fileShareRequest = new FileShareRequestModel()
                {
                    parameters = new FileShareParameters()
                    {
                        target = _pathView.Target,
                        type = _type,
                        path_num = _pathView.ParentPathData?.path_num,
                        path_name = _pathView.ParentPathData?.path_name,
                        object_num = _objectNum,
                        object_name = _pathView.ObjectName,
                        operation_origin = _scope,
                        share_push_flag = true == chk_SharePush.IsChecked ? 1 : 0
                    }
                };

                // With no user checked the loop does nothing, so saved stays true and the dialog
                // reports Msg_Saved without any request.
                bool saved = true;
                // ToList takes the checked users at click time, so later checkbox changes don't
                // alter this round.
                foreach (ContentList user in _userList.Where(user => user.share_flag).ToList())
                {
                    // The same request object is reused; awaiting each task before the next
                    // assignment makes each request carry its own user number.
                    fileShareRequest.parameters.share_to_user_num = user.user_num.ToString();
                    ResultAccessStatus result = await Task.Factory.StartNew(() =>
                    {
                        return APIFunc.ShareOperation(fileShareRequest);
                    });

                    // Requests after a failure are still sent; only their results are skipped.
                    if (!saved)
                    {
                        continue;
                    }
                    // A null result or missing status is reported as no network connection.
                    if (result == null || result.access_status == null)
                    {
                        _dilogResult = LocalSetting.GetLanguageResources("Msg_NetworkUnConnected");
                        saved = false;
                    }
                    else if (!result.access_status.success)
                    {
                        // A failure without a server message leaves the result text empty.
                        _dilogResult = string.IsNullOrWhiteSpace(result.access_status.message) ? "" : result.access_status.message;
                        saved = false;
                    }
                }

                if (saved)
                {
                    _dilogResult = LocalSetting.GetLanguageResources("Msg_Saved");
                }
                // For a window opened with ShowDialog, setting DialogResult closes it. If an
                // exception is caught, DialogResult is never set and the dialog stays open.
                this.DialogResult = saved;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
            finally
            {
                grid_Main.IsEnabled = true;
            }
        }
    }
}
