/*
 * Runs WebSocketServer end to end with a real client. The test fills App.OmniRigClient, starts the
 * server on the loopback port and connects a ClientWebSocket. It then checks the two opening state
 * messages, the round trip of a frequency command back as a broadcast, and that a malformed
 * message leaves the connection usable.
 */
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CAT4Web
{
    // App itself is WPF and can't load here; this holds the one field that WebSocketServer reads.
    public class App
    {
        /// <summary>
        /// This must be set before WebSocketServer is constructed, since its constructor and every
        /// page read the rig instances from it.
        /// </summary>
        public static OmniRigClient OmniRigClient;
    }
}

namespace CAT4Web.Tests
{
    public class WebSocketServerTests
    {
        private static async Task<JObject> Receive(ClientWebSocket Socket)
        {
            // One ReceiveAsync call is made per message; the 10-second token makes a missing
            // message fail the test rather than hang it.
            byte[] Buffer = new byte[4096];
            using (CancellationTokenSource Timeout = new CancellationTokenSource(10000))
            {
                WebSocketReceiveResult Result = await Socket.ReceiveAsync(new ArraySegment<byte>(Buffer), Timeout.Token);
                return JObject.Parse(Encoding.UTF8.GetString(Buffer, 0, Result.Count));
            }
        }

        private static Task Send(ClientWebSocket Socket, string Text)
        {
            return Socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(Text)), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        // Reads messages until rig 2 reports the given frequency.
        private static async Task ReceiveRig2Frequency(ClientWebSocket Socket, int Frequency)
        {
            // A broadcast goes out for every property change on either rig, and one command may
            // cause several, so messages are skipped until rig 2 shows the target value.
            JObject State;
            do State = await Receive(Socket);
            while ((int)State["RigNumber"] != 2 || (int?)State["Frequency"] != Frequency);
        }

        [Fact]
        public async Task PageReceivesBothRigsAndSetsAFrequency()
        {
            App.OmniRigClient = new OmniRigClient();
            // The server object is not kept; its listener is already started and its rig
            // subscriptions hold it.
            new WebSocketServer();
            using (ClientWebSocket Socket = new ClientWebSocket())
            {
                await Socket.ConnectAsync(new Uri("ws://localhost:" + WebSocketServer.Port + "/"), CancellationToken.None);

                JObject Rig1 = await Receive(Socket);
                JObject Rig2 = await Receive(Socket);
                Assert.Equal(1, (int)Rig1["RigNumber"]);
                Assert.Equal(2, (int)Rig2["RigNumber"]);
                Assert.Equal(App.OmniRigClient.Rig2Instance.Frequency, (int?)Rig2["Frequency"]);
                // Rig 2 reads "USB" because RigX starts in PM_SSB_U.
                Assert.Equal("USB", (string)Rig2["ModeString"]);

                await Send(Socket, "{\"RigNumber\":2,\"Frequency\":3573000}");
                await ReceiveRig2Frequency(Socket, 3573000);
                Assert.Equal(3573000, App.OmniRigClient.Rig2Instance.Frequency);

                // Only if the session survives the bad text does the second command's result
                // arrive, which is what the wait below proves.
                await Send(Socket, "not json");
                await Send(Socket, "{\"RigNumber\":2,\"Frequency\":3574000}");
                await ReceiveRig2Frequency(Socket, 3574000);
            }
        }
    }
}
