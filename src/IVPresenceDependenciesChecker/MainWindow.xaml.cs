/*
 * Checks whether the Windows dependency DLLs are present and shows the result in the window's
 * labels. When the window loads, a non-administrator run is ended with a message, unless a
 * debugger is attached. Otherwise the Windows folder is resolved and CheckDependencies runs.
 * CheckDependencies builds every path from that folder, so the folder must be set before it is
 * called. A hyperlink handler opens a link only after the user confirms it.
 */
using System;
using System.Windows.Controls;

namespace IVPresenceDependenciesInstaller
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        #region Variablen
        /// <summary>
        /// Set only in Window_Loaded, and used as the base of every System32 and SysWOW64 path in
        /// CheckDependencies.
        /// </summary>
        private string windowsFolder;
        #endregion
        public MainWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Wraps the current process's Windows identity in a principal and returns true only if it
        /// is in the built-in Administrators role.
        /// </summary>
        public bool IsAdministrator()
        {
            var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(identity);
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }
        /// <summary>
        /// These hold the result of the last CheckDependencies call for each DLL, and are true when
        /// either copy is absent.
        /// </summary>
        private bool msvcpMissing;
        private bool vcruntimeMissing;
        private bool ucrtMissing;
        #region Functions
        /// <summary>
        /// Each check sets its label's text and brush: black when the file is found, red when it is
        /// missing.
        /// </summary>
        public void CheckDependencies()
        {
            // VERSION.dll is looked for only in System32, and it has no missing flag.
            if (System.IO.File.Exists($"{windowsFolder}\\System32\\version.dll"))
            {
                this.versionLabel.Text = "VERSION.dll found!";
                this.versionLabel.Foreground = System.Windows.Media.Brushes.Black;
            }
            else
            {
                this.versionLabel.Text = "VERSION.dll MISSING!";
                this.versionLabel.Foreground = System.Windows.Media.Brushes.Red;
            }
            // Both copies are needed, so a file present in System32 but not in SysWOW64 is
            // reported as missing in red.
            if (System.IO.File.Exists($"{windowsFolder}\\System32\\MSVCP140D.dll") && System.IO.File.Exists($"{windowsFolder}\\SysWOW64\\MSVCP140D.dll"))
            {
                this.msvcpMissing = false;
                this.msvcpLabel.Text = "MSVCP140D.dll found!";
                this.msvcpLabel.Foreground = System.Windows.Media.Brushes.Black;
            }
            else
            {
                this.msvcpMissing = true;
                this.msvcpLabel.Text = "MSVCP140D.dll MISSING!";
                this.msvcpLabel.Foreground = System.Windows.Media.Brushes.Red;
            }
            if (System.IO.File.Exists($"{windowsFolder}\\System32\\VCRUNTIME140D.dll") && System.IO.File.Exists($"{windowsFolder}\\SysWOW64\\VCRUNTIME140D.dll"))
            {
                this.vcruntimeMissing = false;
                this.vcruntimeLabel.Text = "VCRUNTIME140D.dll found!";
                this.vcruntimeLabel.Foreground = System.Windows.Media.Brushes.Black;
            }
            else
            {
                this.vcruntimeMissing = true;
                this.vcruntimeLabel.Text = "VCRUNTIME140D.dll MISSING!";
                this.vcruntimeLabel.Foreground = System.Windows.Media.Brushes.Red;
            }
            if (System.IO.File.Exists($"{windowsFolder}\\System32\\ucrtbased.dll") && System.IO.File.Exists($"{windowsFolder}\\SysWOW64\\ucrtbased.dll"))
            {
                this.ucrtMissing = false;
                this.ucrtLabel.Text = "ucrtbased.dll found!";
                this.ucrtLabel.Foreground = System.Windows.Media.Brushes.Black;
            }
            else
            {
                this.ucrtMissing = true;
                this.ucrtLabel.Text = "ucrtbased.dll MISSING!";
                this.ucrtLabel.Foreground = System.Windows.Media.Brushes.Red;
            }
        }
        #endregion

        #region Events
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // With a debugger attached, a non-admin run skips the exit and goes on to the checks.
            if (!this.IsAdministrator())
            {
                //Program needs Admin, display Message, close after that
                if (!System.Diagnostics.Debugger.IsAttached)
                {
                    System.Windows.MessageBox.Show("Please run this program as an administrator. This program will close now.", "No Admin", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    // The process ends here, so windowsFolder is never set and no check runs.
                    Environment.Exit(0);
                }
            }
            // This must come before CheckDependencies, which reads it.
            this.windowsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            this.CheckDependencies();

        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Uri uri = e.Uri;
            // The dialog names the host and the full URI, and the link opens only on Yes; any
            // other answer does nothing.
            if (uri != null)
            {
                var response = System.Windows.MessageBox.Show($"This link takes you to {uri.Host} ({uri}). Do you want to go there?", "Open link?", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                switch (response)
                {
                    case System.Windows.MessageBoxResult.Yes:
                        System.Diagnostics.Process.Start(uri.ToString());
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // A null URI gets an error dialog instead of navigation.
                System.Windows.MessageBox.Show($"Sorry, this somehow didn't worked.{Environment.NewLine}Please report this error in the #bug-report channel in my discord server (https://invite.example/bugreports). Thanks!", "Unknown Error");
            }
        }
        #endregion
    }
}
