/*
 * Shows one e-mail address as a WPF user control whose data context is its own nested model
 * holding the address and a command; the host fills in _emailCommand, and a delete click passes
 * the address to that command.
 */
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using Prism.Mvvm;
using System.Windows;
using System.Windows.Controls;

namespace TordaZa.Style.ControlEx
{
	/// <summary>
	/// EmailBtn.xaml の相互作用ロジック
	/// </summary>
	public partial class EmailBtn : UserControl
	{
		public class EmailBtnCommandModel:BindableBase
		{
			public DelegateCommand<string>       EmailCommand { get; set; }
			public string       Email{ get ; set; }
		}
		public EmailBtnCommandModel _emailCommand { get; set; }


		public EmailBtn()
		{
			InitializeComponent();

			_emailCommand = new EmailBtnCommandModel();
			this.DataContext = _emailCommand;
		}

		/// <summary>
		/// 削除ボタン：呼び出し元が設定した EmailCommand にこのアドレスを渡す
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Btn_Delete_Click(object sender, RoutedEventArgs e)
		{
			// Does nothing when no command is set; a null Email is passed on as is.
			_emailCommand.EmailCommand?.Execute(_emailCommand.Email);
		}

	}
}
