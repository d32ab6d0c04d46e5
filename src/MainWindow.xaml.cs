/*
 * Shows the state of two OmniRig rigs as string properties that the window binds to, with its
 * DataContext set to itself. On load it subscribes to both rig instances' PropertyChanged events
 * and forwards each change with the rig number appended to the property name, so a "Frequency"
 * change from rig 2 raises "Frequency2". It then raises all eight names once so the bindings read
 * their starting values. Every getter reads App.OmniRigClient directly, so the client must already
 * exist when the window loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;


namespace CAT4Web
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public String Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public String Status1
        {
            get
            {
                return App.OmniRigClient.Rig1Instance.StatusText;
            }
        }

        public String Status2
        {
            get
            {
                return App.OmniRigClient.Rig2Instance.StatusText;
            }
        }

        public String Frequency1
        {
            get
            {
                if (!App.OmniRigClient.Rig1Instance.Frequency.HasValue) return "";
                // With the "N0" format, a frequency of 14074000 shows as "14,074,000" using the
                // current culture's group separator and no decimals.
                return Convert.ToDouble(App.OmniRigClient.Rig1Instance.Frequency).ToString("N0");
            }
        }

        public String Frequency2
        {
            get 
            {
                if (!App.OmniRigClient.Rig2Instance.Frequency.HasValue) return "";
                return Convert.ToDouble(App.OmniRigClient.Rig2Instance.Frequency).ToString("N0");
            }
        }

        public String Mode1
        {
            get
            {
                return App.OmniRigClient.Rig1Instance.ModeString;
            }
        }

        public String Mode2
        {
            get
            {
                return App.OmniRigClient.Rig2Instance.ModeString;
            }
        }

        public String PTT1
        {
            get
            {
                // An unknown PTT state gives empty text rather than OFF.
                if (App.OmniRigClient.Rig1Instance.PTT == null) return "";
                if (App.OmniRigClient.Rig1Instance.PTT.Value) return "ON"; else return "OFF";
            }
        }

        public String PTT2
        {
            get
            {
                if (App.OmniRigClient.Rig2Instance.PTT == null) return "";
                if (App.OmniRigClient.Rig2Instance.PTT.Value) return "ON"; else return "OFF";
            }
        }

        public MainWindow()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public void RigInstance_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // The forwarded name only refreshes a binding when the rig property name plus
            // RigNumber equals one of the properties above. If the sender is not an
            // OmniRigInstance, the cast yields null and this line throws.
            OnPropertyChanged(e.PropertyName + (sender as OmniRigInstance).RigNumber.ToString());
        }

        protected virtual void OnPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            App.OmniRigClient.Rig1Instance.PropertyChanged += new PropertyChangedEventHandler(RigInstance_PropertyChanged);
            App.OmniRigClient.Rig2Instance.PropertyChanged += new PropertyChangedEventHandler(RigInstance_PropertyChanged);

            string[] PropertyNames = { "Status1", "Status2", "Frequency1", "Frequency2", "Mode1", "Mode2", "PTT1", "PTT2" };
            // Raises a notification for all eight bound properties so the display is filled before
            // any rig event arrives.
            foreach (string PropertyName in PropertyNames) OnPropertyChanged(PropertyName);
        }

        private void btnOmniRigSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from opening the dialog is caught and reported with a message
                // instead of ending the application.
                App.OmniRigClient.ShowSettingsDialog();    
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Could not open Omni-Rig settings window.");
            }
        }


        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link's address with the shell's default handler. Setting Handled stops the
            // navigation from being processed further.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }


    }
}
