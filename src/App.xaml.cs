/*
 * Starts the application. It makes sure a settings folder exists under the roaming application
 * data path, and it stops if another copy already holds the named mutex. It then checks that the
 * OmniRig COM type is registered and that every running OmniRig process can be opened. Finally it
 * creates the rig client, the WebSocket server, the main window and the update object, in that
 * order. The static fields are shared state reached through App, so the main window relies on
 * OmniRigClient being created before it.
 */
using System;
using System.IO;
using System.Timers;
using System.Windows;
using System.Diagnostics;
using System.Security.Principal;
using System.Reflection;

namespace CAT4Web
{
    /// <summary>
    /// App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static string SettingsDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CAT4Web");
        public static MainWindow MainWin;
        public static Update UpdateIns;
        public static OmniRigClient OmniRigClient;
        public static WebSocketServer WebSocket;
        /// <summary>
        /// Null when the ProgID is not registered, which CheckOmniRig treats as OmniRig not being
        /// installed.
        /// </summary>
        public static Type RigComType = Type.GetTypeFromProgID("OmniRig.OmniRigX");

        /// <summary>
        /// Held in a static field so the mutex object stays referenced while the application runs.
        /// </summary>
        static System.Threading.Mutex InstanceCheckMutex;

        // Запуск
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            //Файл настроек
            if (!File.Exists(SettingsDirectory))
                Directory.CreateDirectory(SettingsDirectory);

            //Проверяем что уже не запущен
            if (!IsNew())
            {
                // Show blocks until the box is dismissed, so this timer ends the process after 10
                // seconds even if nobody closes the message.
                Timer Time = new Timer();
                Time.Interval = 10000;
                Time.Elapsed += (source, e2) => Environment.Exit(0);
                Time.Start();
                MessageBox.Show("You can not run two copies of applications at the same time.");
                Environment.Exit(0);
            }

            CheckOmniRig();
            OmniRigClient = new OmniRigClient();
            WebSocket = new WebSocketServer();

            MainWin = new MainWindow();
            MainWin.Show();
            UpdateIns = new Update();
        }

        private bool IsNew()
        {
            bool NewInst;
            // this is our named, would-be system-wide singleton
            InstanceCheckMutex = new System.Threading.Mutex(true, "cat4web", out NewInst);
            return NewInst;
        }


        private void CheckOmniRig()
        {
            // check if OmniRig is installed
            if (RigComType == null)
            {
                MessageBox.Show("OmniRig is not installed. Please, visit http://dxatlas.com/omnirig/ for download OmniRig.");
                Environment.Exit(0);
            }

            // if an OmniRig process is not accessible (it runs elevated) - restart this application as administrator
            Process[] processes = Process.GetProcessesByName("OmniRig");
            if (processes != null)
            {
                foreach (var process in processes)
                {
                    try
                    {
                        // Reading Handle throws when the process cannot be opened, for example
                        // when OmniRig runs elevated. The value itself is discarded.
                        process.Handle.ToString();
                    }
                    catch (Exception)
                    {
                        Process proc = new Process();
                        proc.StartInfo.Verb = "runas";
                        // Relaunches this executable with the "runas" verb, which asks for
                        // elevation. A refused prompt throws and is ignored, and this copy exits
                        // at the first inaccessible process either way.
                        proc.StartInfo.FileName = Assembly.GetEntryAssembly().Location;
                        try
                        {
                            proc.Start();
                        }
                        catch (Exception)
                        {
                        }
                        Environment.Exit(0);

                    }
                }
            }
        }
    }
}
