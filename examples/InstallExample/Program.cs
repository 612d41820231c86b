using System;
using System.Collections;
using System.Configuration.Install;
using TordaZaInstallDll;

namespace InstallExample
{
    /// <summary>
    /// Does the Windows installer's part for SecureSembaInstall:
    /// "install DIR" installs and commits with targetdir=DIR, "uninstall" uninstalls.
    /// </summary>
    public class Program
    {
        static int Main(string[] args)
        {
            using (InstallHost installer = new InstallHost())
            {
                if (args.Length == 2 && args[0] == "install")
                {
                    installer.InstallAndCommit(args[1]);
                    return 0;
                }
                if (args.Length == 1 && args[0] == "uninstall")
                {
                    installer.Uninstall();
                    return 0;
                }
            }
            Console.Error.WriteLine("usage: mono InstallExample.exe install DIR | uninstall");
            return 1;
        }
    }

    /// <summary>
    /// Runs SecureSembaInstall's steps in the order that .NET Framework's Installer.Install,
    /// Commit and Uninstall run them. Mono's versions of those three methods are empty, so the
    /// steps are called here directly.
    /// </summary>
    public class InstallHost : SecureSembaInstall
    {
        public void InstallAndCommit(string targetDir)
        {
            // The Windows installer hands the folder as the custom action's /targetdir parameter.
            Context = new InstallContext();
            Context.Parameters["targetdir"] = targetDir;
            IDictionary state = new Hashtable();
            OnBeforeInstall(state);
            OnAfterInstall(state);
            OnCommitting(state);
            OnCommitted(state);
        }

        public void Uninstall()
        {
            Context = new InstallContext();
            OnBeforeUninstall(null);
            OnAfterUninstall(null);
        }
    }
}
