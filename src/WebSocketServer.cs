using System;
using System.ComponentModel;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace CAT4Web
{
    /// <summary>
    /// Serves the state of both rigs to web pages over a WebSocket on this machine and takes their
    /// commands back. A rig's state is its OmniRigInstance serialized as JSON.
    /// </summary>
    public class WebSocketServer
    {
        public const int Port = 8765;

        private WebSocketSharp.Server.WebSocketServer _Server;

        public WebSocketServer()
        {
            _Server = new WebSocketSharp.Server.WebSocketServer(IPAddress.Loopback, Port);
            _Server.AddWebSocketService<RigPage>("/");
            _Server.Start();
            App.OmniRigClient.Rig1Instance.PropertyChanged += Rig_PropertyChanged;
            App.OmniRigClient.Rig2Instance.PropertyChanged += Rig_PropertyChanged;
        }

        private void Rig_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each page's sends are serialized by the library, and closed pages are left out.
            _Server.WebSocketServices["/"].Sessions.Broadcast(JsonConvert.SerializeObject(sender));
        }

        /// <summary>
        /// One connected page.
        /// </summary>
        private class RigPage : WebSocketBehavior
        {
            protected override void OnOpen()
            {
                Send(JsonConvert.SerializeObject(App.OmniRigClient.Rig1Instance));
                Send(JsonConvert.SerializeObject(App.OmniRigClient.Rig2Instance));
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                try
                {
                    JObject Command = JObject.Parse(e.Data);
                    int? RigNumber = (int?)Command["RigNumber"];
                    OmniRigInstance Rig = (RigNumber == 1) ? App.OmniRigClient.Rig1Instance : (RigNumber == 2) ? App.OmniRigClient.Rig2Instance : null;
                    if (Rig == null) return;
                    // The setters write to the radio; the new state reaches the pages when OmniRig
                    // reports it.
                    if (Command["Frequency"] != null) Rig.Frequency = (int?)Command["Frequency"];
                    if (Command["Mode"] != null) Rig.Mode = (int?)Command["Mode"];
                    if (Command["PTT"] != null) Rig.PTT = (bool?)Command["PTT"];
                    if (Command["RIT"] != null) Rig.RIT = (bool?)Command["RIT"];
                    if (Command["XIT"] != null) Rig.XIT = (bool?)Command["XIT"];
                }
                catch (Exception)
                {
                    // A message that is not a command is ignored and the page stays connected.
                }
            }
        }
    }
}
