using log4net;
using System;
using System.Data;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Velverix.MediaSync.WpfClient40.Code;
using Velverix.MediaSync.WpfClient40.Properties;
using Velverix.MediaSync.WpfClient40.Version;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

[assembly: log4net.Config.XmlConfigurator(Watch = true)]

namespace Velverix.MediaSync.WpfClient40 {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var exception = e.Exception;
            Log.Fatal("UI Thread exception", exception);
        }        

        private void Application_Startup(object sender, StartupEventArgs e) {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // Sets what "|DataDirectory|" in connection strings resolves to.
            AppDomain.CurrentDomain.SetData("DataDirectory", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            LogSystemInfo();
            ClearTempFiles();
            CheckLineArguments(e.Args);

            // The post runs off the UI thread so startup is not held up; an exception there
            // reaches CurrentDomain_UnhandledException, hooked above.
            var thread = new Thread(() =>
            {
                UpdateManager.PostSystemInfo();
            });
            thread.Start();
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            Log.Fatal("Other thread exception", exception);
        }

        public static string GetSystemInfo()
        {
            string result = "";

            // Each probe has its own try so one failing still lets the other append; the result
            // can be empty.
            try
            {
                var name = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem").Get()
                   .OfType<ManagementObject>().Select(x => x.GetPropertyValue("Caption")).FirstOrDefault();
                name = name != null ? name.ToString() : "Unknown";

                result += name;
            }
            catch { }

            try
            {
                // Both the Release cast and the fallback lookup can throw; the outer catch then
                // leaves the .NET part out of the result.
                using (var ndpKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
                {
                    if (ndpKey != null && ndpKey.GetValue("Release") != null)
                    {
                        result += " / .NET version: " + CheckFor45DotVersion((int)ndpKey.GetValue("Release"));
                    }
                    else
                    {
                        // The fallback takes the last name GetSubKeyNames returns; an empty list
                        // throws and is caught.
                        var subkeys = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP").GetSubKeyNames();
                        result += " / .NET version: " + subkeys[subkeys.Length - 1];
                    }
                }
            }
            catch {}

            return result;
        }

        private void LogSystemInfo()
        {
            Log.Info("Starting at: " + DateTime.Now.ToString());
            Log.Info("App version: " + VersionInfo.VersionWithRevision);

            string systemInfo = GetSystemInfo();
            Log.Info(systemInfo);
        }


        private static string CheckFor45DotVersion(int releaseKey)
        {
            // Thresholds are checked from highest to lowest so the first match names the newest
            // version; adding one means keeping that order.
            if (releaseKey >= 393295)
            {
                return "4.6 or later";
            }
            if ((releaseKey >= 379893))
            {
                return "4.5.2 or later";
            }
            if ((releaseKey >= 378675))
            {
                return "4.5.1 or later";
            }
            if ((releaseKey >= 378389))
            {
                return "4.5 or later";
            }
            // This code should never execute. A non-null release key should mean
            // that 4.5 or later is installed.
            return "No 4.5 or later version detected";
        }

        private void ClearTempFiles()
        {
            var di = new System.IO.DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\AprMedia\");
            // On a first start the folder does not exist yet; the players write their temporary
            // files into it.
            di.Create();
            // A "*.mp3" pattern also matches longer extensions such as ".mp3x", so the Where keeps
            // only exact ".mp3" files.
            var tempFiles = di.GetFiles("*.mp3").Where(p => (p.Extension == ".mp3")).ToArray();

            foreach (var f in tempFiles)
            {
                // A file still in use is skipped rather than stopping startup.
                try
                {
                    System.IO.File.Delete(f.FullName);
                }
                catch
                {
                }
            }
        }

        private void CheckLineArguments(string[] args) 
        {
            var regex = new System.Text.RegularExpressions.Regex(@"^\-SoundDeviceVersion=(\d+)$");

            foreach (var arg in args) {
                var match = regex.Match(arg);
                // A repeated argument saves each value, so the last one wins; a digit run beyond
                // Int32 range makes Parse throw.
                if (match.Success) {
                    int soundDeviceVersion = Int32.Parse(match.Groups[1].Value);
                    Settings.Default.SoundDeviceVersion = soundDeviceVersion;
                    Settings.Default.Save();
                }
            }
        }
    }

}
