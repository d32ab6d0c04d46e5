using System;
using System.Configuration;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace CAT4Web
{
    /// <summary>
    /// Checks in the background whether a newer version is published at the update address, the
    /// appSettings key "UpdateUrl" of App.config.
    /// </summary>
    public class Update
    {
        public Update()
        {
            Task.Run(() => Check());
        }

        private void Check()
        {
            try
            {
                string Published;
                using (WebClient Client = new WebClient())
                    Published = Client.DownloadString(ConfigurationManager.AppSettings["UpdateUrl"]);
                Version Latest;
                if (Version.TryParse(Published.Trim(), out Latest) && Latest > Assembly.GetExecutingAssembly().GetName().Version)
                    MessageBox.Show("CAT4Web version " + Latest + " is available.");
            }
            catch (Exception)
            {
                // An update address that can't be reached leaves the program as it is.
            }
        }
    }
}
