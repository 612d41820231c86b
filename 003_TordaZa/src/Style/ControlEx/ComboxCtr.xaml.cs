using System;
using System.Windows;
using System.Windows.Controls;
using TordaZa.Utils;
using TordaZa.Utils.SQLite;
using TordaZa.ViewModel;

namespace TordaZa.Style.ControlEx
{
    /// <summary>
    /// ComboxCtr.xaml の相互作用ロジック: the language switcher. It shows
    /// LocalSetting.AppLanguage, and a change is saved to tb_config "Language" and takes effect
    /// by putting that language's dictionary last, as App.InitLanguage does at start.
    /// </summary>
    public partial class ComboxCtr : UserControl
    {
        public ComboxCtr()
        {
            InitializeComponent();
            // The windows attach their own handlers after this, so showing the current language
            // reloads nothing.
            foreach (ComboBoxItem item in cmb_Lang.Items)
            {
                if (item.Tag.ToString() == LocalSetting.AppLanguage)
                {
                    cmb_Lang.SelectedItem = item;
                }
            }
        }

        private void Cmb_Lang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBoxItem item = cmb_Lang.SelectedItem as ComboBoxItem;
                if (item == null || item.Tag.ToString() == LocalSetting.AppLanguage)
                {
                    return;
                }
                LocalSetting.AppLanguage = item.Tag.ToString();
                SQLiteUtil.SaveTbConfig("Language", LocalSetting.AppLanguage);

                string source = "pack://application:,,,/Style/Lang/" + (LanguageEnum.en.ToString() == LocalSetting.AppLanguage ? "EnLangDict.xaml" : "JaLangDict.xaml");
                var dictionaries = Application.Current.Resources.MergedDictionaries;
                foreach (ResourceDictionary dictionary in dictionaries)
                {
                    if (dictionary.Source != null && source == dictionary.Source.OriginalString)
                    {
                        // The last merged dictionary that defines a key wins.
                        dictionaries.Remove(dictionary);
                        dictionaries.Add(dictionary);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }
    }
}
