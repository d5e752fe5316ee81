/*
 * Starts the application: it stops if another process with the same executable name is running,
 * reads the /TRAY, /DEBUG and /LANG= switches from the command line, and then runs the main form
 * with the resulting flags on this STA thread.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace ValvoRa
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                bool startInTray = false;
                bool debugMode = true;

                string moduleName = Process.GetCurrentProcess().MainModule.ModuleName;
                string processName = Path.GetFileNameWithoutExtension(moduleName);
                // The list includes this process, so more than one match means another copy is
                // already running.
                Process[] processes = Process.GetProcessesByName(processName);
                if (processes.Length > 1)
                {
                    MessageBox.Show("There is another instance running already.", "VelsaVik", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                foreach (string arg in args)
                {
                    // Each argument is upper-cased before comparing, so switches match in any
                    // letter case, and unknown arguments are ignored.
                    if (arg.ToUpper() == "/TRAY")
                    {
                        startInTray = true;
                    }
                    if (arg.ToUpper() == "/DEBUG")
                    {
                        debugMode = true;
                    }
                    if (arg.ToUpper().StartsWith("/LANG="))
                    {
                        // For "/lang=de-CH", parts[1] is "de-CH", and any text after a second '='
                        // is not used.
                        string[] parts = arg.Split(new char[] { '=' });
                        if (parts.Length > 1)
                        {
                            try
                            {
                                // An unknown culture name throws, and the empty catch keeps the
                                // current cultures; setting the UI culture before any form is
                                // built lets later resource lookups that pass no culture use it.
                                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(parts[1]);
                                Thread.CurrentThread.CurrentUICulture = new CultureInfo(parts[1]);
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new frmVelsaVik(startInTray, debugMode));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VelsaVik", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
