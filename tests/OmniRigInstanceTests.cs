/*
 * Tests OmniRigInstance against the simulated engine: each test builds a fresh OmniRigX, attaches
 * an instance to rig 1, writes either through the instance or straight to the radio, and then
 * checks what the instance reports once the engine's change events have run. The first test goes
 * through OmniRigClient so that both rigs exist. The others use Connect to attach one instance on
 * its own.
 */
using System.Collections.Generic;
using OmniRig;
using Xunit;

namespace CAT4Web.Tests
{
    public class OmniRigInstanceTests
    {
        [Fact]
        public void FrequencyWrittenThroughTheClientComesBackFromTheRadio()
        {
            OmniRigClient Client = new OmniRigClient();
            List<string> Changed = new List<string>();
            // Every property name is collected, so the check below passes as long as "Frequency"
            // was among the notifications, whatever else also changed.
            Client.Rig1Instance.PropertyChanged += (sender, e) => Changed.Add(e.PropertyName);

            Client.Rig1Instance.Frequency = 7100000;

            Assert.Equal(7100000, Client.Rig1Instance.Frequency);
            Assert.Contains("Frequency", Changed);
            // Rig 2 is a separate RigX whose active VFO A starts at 14074000, so an unchanged
            // value there shows the write reached rig 1 only.
            Assert.NotEqual(7100000, Client.Rig2Instance.Frequency);
        }

        /// <summary>
        /// Wires one instance the way OmniRigClient's constructor does, but without the dispatch on
        /// rig number. Each engine event goes to this instance, which is enough here because the
        /// tests only touch Rig1. The explicit status call reads the radio's starting state.
        /// </summary>
        private static OmniRigInstance Connect(OmniRigX Engine)
        {
            OmniRigInstance Instance = new OmniRigInstance(1);
            Instance.Rig = Engine.Rig1;
            Engine.StatusChange += (RigNumber) => Instance.OmniRigEngineStatusChange();
            Engine.ParamsChange += (RigNumber, Params) => Instance.OmniRigEngineParamsChange();
            Instance.OmniRigEngineStatusChange();
            return Instance;
        }

        [Fact]
        public void RigGoingOfflineClearsEveryValue()
        {
            OmniRigX Engine = new OmniRigX();
            OmniRigInstance Instance = Connect(Engine);
            // RigX starts with mStatus 4 and a frequency set, so the instance starts on-line with
            // a value.
            Assert.Equal(OmniRigInstance.ST_ONLINE, Instance.Status);
            Assert.NotNull(Instance.Frequency);

            // Setting Status raises StatusChange, which Connect routes to
            // OmniRigEngineStatusChange.
            Engine.Rig1.Status = OmniRigInstance.ST_NOTRESPONDING;

            Assert.Equal(OmniRigInstance.ST_NOTRESPONDING, Instance.Status);
            Assert.Equal("Not responding", Instance.StatusText);
            Assert.Null(Instance.Frequency);
            Assert.Null(Instance.RxFrequency);
            Assert.Null(Instance.TxFrequency);
            Assert.Null(Instance.FrequencyOffset);
            Assert.Null(Instance.Mode);
            Assert.Null(Instance.PTT);
            Assert.Null(Instance.RIT);
            Assert.Null(Instance.XIT);
        }

        /// <summary>
        /// Setting Vfo raises ParamsChange with the VFO value itself. With PM_VFOA, 3700000 goes to
        /// FreqA and FreqB keeps 7074000. With PM_VFOB it goes to FreqB and FreqA keeps 14074000.
        /// PM_UNKNOWN expects the same result as VFO A.
        /// </summary>
        [Theory]
        [InlineData(RigParamX.PM_VFOA, 3700000, 7074000)]
        [InlineData(RigParamX.PM_VFOB, 14074000, 3700000)]
        [InlineData(RigParamX.PM_UNKNOWN, 3700000, 7074000)]
        public void FrequencyIsWrittenToTheActiveVfo(RigParamX Vfo, int FreqA, int FreqB)
        {
            OmniRigX Engine = new OmniRigX();
            OmniRigInstance Instance = Connect(Engine);
            Engine.Rig1.Vfo = Vfo;

            Instance.Frequency = 3700000;

            Assert.Equal(FreqA, Engine.Rig1.FreqA);
            Assert.Equal(FreqB, Engine.Rig1.FreqB);
        }

        /// <summary>
        /// PM_PITCH is not a mode, and like PM_UNKNOWN it expects an empty string. The second
        /// assertion below requires Mode to be null only for PM_UNKNOWN, so PM_PITCH still yields a
        /// non-null Mode.
        /// </summary>
        [Theory]
        [InlineData(RigParamX.PM_CW_U, "CWR")]
        [InlineData(RigParamX.PM_CW_L, "CW")]
        [InlineData(RigParamX.PM_SSB_L, "LSB")]
        [InlineData(RigParamX.PM_SSB_U, "USB")]
        [InlineData(RigParamX.PM_FM, "FM")]
        [InlineData(RigParamX.PM_AM, "AM")]
        [InlineData(RigParamX.PM_DIG_L, "FSK")]
        [InlineData(RigParamX.PM_DIG_U, "FSR")]
        [InlineData(RigParamX.PM_PITCH, "")]
        [InlineData(RigParamX.PM_UNKNOWN, "")]
        public void ModeStringNamesTheMode(RigParamX Mode, string Expected)
        {
            OmniRigX Engine = new OmniRigX();
            OmniRigInstance Instance = Connect(Engine);

            Engine.Rig1.Mode = Mode;

            Assert.Equal(Expected, Instance.ModeString);
            Assert.Equal(Mode == RigParamX.PM_UNKNOWN, Instance.Mode == null);
        }

        // Sets PTT, RIT and XIT through the instance's setters and checks what the radio reports.
        private static void SetAndRead(OmniRigInstance Instance, bool? Value, bool Expected)
        {
            // The asserts read back right after each write, relying on the engine event raised by
            // each setter to update the instance synchronously.
            Instance.PTT = Value;
            Instance.RIT = Value;
            Instance.XIT = Value;
            Assert.Equal(Expected, Instance.PTT);
            Assert.Equal(Expected, Instance.RIT);
            Assert.Equal(Expected, Instance.XIT);
        }

        [Fact]
        public void PttRitAndXitReadOnOffOrUnknown()
        {
            OmniRigX Engine = new OmniRigX();
            OmniRigInstance Instance = Connect(Engine);

            SetAndRead(Instance, true, true);
            // Null switches each off.
            SetAndRead(Instance, null, false);

            // No instance setter writes PM_UNKNOWN, so it is written straight to the radio; each
            // of the three must then read as null rather than true or false.
            Engine.Rig1.Tx = RigParamX.PM_UNKNOWN;
            Engine.Rig1.Rit = RigParamX.PM_UNKNOWN;
            Engine.Rig1.Xit = RigParamX.PM_UNKNOWN;
            Assert.Null(Instance.PTT);
            Assert.Null(Instance.RIT);
            Assert.Null(Instance.XIT);
        }
    }
}
