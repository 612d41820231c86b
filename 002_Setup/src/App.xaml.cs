/*
 * Runs as a WPF setup launcher that checks the machine and then hands off to an installer. At
 * startup it requires OS major version 10 or higher and a .NET Framework Release registry value of
 * at least 394254, and shows an error dialog if either check fails. If both pass, it shows a
 * splash screen, starts the MSI that matches the OS bitness, and exits without waiting. Any
 * exception ends the process quietly with exit code 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using Microsoft.Win32;

namespace Setup
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // WindowsOSチェック
                if (Environment.OSVersion.Version.Major < 10)
                {
                    InstallErrorMessage();
                    Application.Current.Shutdown();
                    // Environment.Exit ends the process at once with exit code 0, even though the
                    // check failed.
                    Environment.Exit(0);
                    return;
                }

                //.NET Framework 4.6.1インストールチェック
                var isSucceed = false;

                // Reads the 32-bit registry view of HKLM. If the key or its Release value is
                // missing, isSucceed stays false and the error path runs.
                using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
                {
                    if (ndpKey != null && ndpKey.GetValue("Release") != null)
                    {
                        // The cast expects a DWORD value. Any other type throws, and the outer
                        // catch then exits without showing a message.
                        if ((int)ndpKey.GetValue("Release") >= 394254)
                        {
                            isSucceed = true;
                        }
                    }
                }

                if (!isSucceed)
                {
                    InstallErrorMessage();
                    Application.Current.Shutdown();
                    Environment.Exit(0);
                    return;
                }

                SplashScreen splashScreen = new SplashScreen("/Image/logo_main.png");
                splashScreen.Show(true);

                //ツールインストール
                if (Environment.Is64BitOperatingSystem)
                {
                    // The path is built from the current directory, not the executable's folder.
                    // Starting a .msi file relies on the shell's file association, and the
                    // launcher does not wait for the installer to finish.
                    Process.Start(Path.Combine(Environment.CurrentDirectory,"bin", "TordaZaExplorer_x64.msi") );
                    Application.Current.Shutdown();
                    Environment.Exit(0);
                }
                else
                {
                    Process.Start(Path.Combine(Environment.CurrentDirectory, "bin", "TordaZaExplorer_x86.msi"));
                    Application.Current.Shutdown();
                    Environment.Exit(0);
                }
            }
            catch
            {
                // Any failure in the steps above exits silently, with no dialog.
                Application.Current.Shutdown();
                Environment.Exit(0);
            }
        }

        private void InstallErrorMessage()
        {
            // Errors while showing the dialog are swallowed, so the caller still goes on to shut
            // down.
            try
            {
                // Only the exact culture name "en-US" gets English. Every other culture, including
                // "en-GB", gets the Japanese text.
                if ("en-US" == Thread.CurrentThread.CurrentCulture.Name)
                {
                    MessageBox.Show("The following environment is required to run this application.\n・Windows 10\n・.NET Framework 4.6.1 or above", "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show("このアプリケーションを実行するには以下の環境が必要です。\n・Windows 10\n・.NET Framework 4.6.1 以上", "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch
            {
            }
        }
    }
}
