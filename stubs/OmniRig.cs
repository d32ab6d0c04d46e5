// Stand-in for OmniRig, the Windows rig-control program whose COM type library supplies this
// namespace. It simulates two radios so that the project builds and its tests run off Windows; on
// Windows the interop made from OmniRig's own type library takes this file's place. Only the
// members that the project calls are here.
namespace OmniRig
{
    public enum RigParamX
    {
        PM_UNKNOWN = 1, PM_FREQ = 2, PM_FREQA = 4, PM_FREQB = 8, PM_PITCH = 16, PM_RITOFFSET = 32,
        PM_RIT0 = 64, PM_VFOAA = 128, PM_VFOAB = 256, PM_VFOBA = 512, PM_VFOBB = 1024,
        PM_VFOA = 2048, PM_VFOB = 4096, PM_VFOEQUAL = 8192, PM_VFOSWAP = 16384,
        PM_SPLITON = 32768, PM_SPLITOFF = 65536, PM_RITON = 131072, PM_RITOFF = 262144,
        PM_XITON = 524288, PM_XITOFF = 1048576, PM_RX = 2097152, PM_TX = 4194304,
        PM_CW_U = 8388608, PM_CW_L = 16777216, PM_SSB_U = 33554432, PM_SSB_L = 67108864,
        PM_DIG_U = 134217728, PM_DIG_L = 268435456, PM_AM = 536870912, PM_FM = 1073741824
    }

    public delegate void IOmniRigXEvents_StatusChangeEventHandler(int RigNumber);
    public delegate void IOmniRigXEvents_ParamsChangeEventHandler(int RigNumber, int Params);

    public class OmniRigX
    {
        public event IOmniRigXEvents_StatusChangeEventHandler StatusChange;
        public event IOmniRigXEvents_ParamsChangeEventHandler ParamsChange;

        public RigX Rig1 { get; private set; }
        public RigX Rig2 { get; private set; }

        // There is no settings dialog here; the flag is only kept.
        public bool DialogVisible { get; set; }

        public OmniRigX()
        {
            Rig1 = new RigX(this, 1);
            Rig2 = new RigX(this, 2);
        }

        internal void OnStatusChange(int RigNumber)
        {
            if (StatusChange != null) StatusChange(RigNumber);
        }

        internal void OnParamsChange(int RigNumber, RigParamX Params)
        {
            if (ParamsChange != null) ParamsChange(RigNumber, (int)Params);
        }
    }

    /// <summary>
    /// A simulated radio: it keeps what is written to it and reports each write to its engine.
    /// </summary>
    public class RigX
    {
        private static readonly string[] StatusTexts = { "Not configured", "Disabled", "Port busy", "Not responding", "On-line" };

        private OmniRigX _Engine;
        private int _RigNumber;
        private int mStatus = 4; // on-line
        private RigParamX mVfo = RigParamX.PM_VFOA;
        private int mFreqA = 14074000;
        private int mFreqB = 7074000;
        private int mRitOffset = 0;
        private RigParamX mRit = RigParamX.PM_RITOFF;
        private RigParamX mXit = RigParamX.PM_XITOFF;
        private RigParamX mMode = RigParamX.PM_SSB_U;
        private RigParamX mTx = RigParamX.PM_RX;

        internal RigX(OmniRigX Engine, int RigNumber)
        {
            _Engine = Engine;
            _RigNumber = RigNumber;
        }

        public int Status
        {
            get { return mStatus; }
            set { mStatus = value; _Engine.OnStatusChange(_RigNumber); }
        }
        public string StatusStr { get { return StatusTexts[mStatus]; } }

        public RigParamX Vfo { get { return mVfo; } set { mVfo = value; _Engine.OnParamsChange(_RigNumber, value); } }
        public int FreqA { get { return mFreqA; } set { mFreqA = value; _Engine.OnParamsChange(_RigNumber, RigParamX.PM_FREQA); } }
        public int FreqB { get { return mFreqB; } set { mFreqB = value; _Engine.OnParamsChange(_RigNumber, RigParamX.PM_FREQB); } }
        public int RitOffset { get { return mRitOffset; } set { mRitOffset = value; _Engine.OnParamsChange(_RigNumber, RigParamX.PM_RITOFFSET); } }
        public RigParamX Rit { get { return mRit; } set { mRit = value; _Engine.OnParamsChange(_RigNumber, value); } }
        public RigParamX Xit { get { return mXit; } set { mXit = value; _Engine.OnParamsChange(_RigNumber, value); } }
        public RigParamX Mode { get { return mMode; } set { mMode = value; _Engine.OnParamsChange(_RigNumber, value); } }
        public RigParamX Tx { get { return mTx; } set { mTx = value; _Engine.OnParamsChange(_RigNumber, value); } }

        // Freq is the register of the receiving VFO.
        public int Freq
        {
            get { return ReceivesOnB() ? mFreqB : mFreqA; }
            set
            {
                if (ReceivesOnB()) mFreqB = value; else mFreqA = value;
                _Engine.OnParamsChange(_RigNumber, RigParamX.PM_FREQ);
            }
        }

        // Every parameter of the simulated radio can be written.
        public bool get_IsParamWriteable(RigParamX Param)
        {
            return true;
        }

        // RIT shifts the receive frequency and XIT the transmit frequency by the RIT offset.
        public int GetRxFrequency()
        {
            return Freq + (mRit == RigParamX.PM_RITON ? mRitOffset : 0);
        }

        public int GetTxFrequency()
        {
            bool TransmitsOnB = (mVfo == RigParamX.PM_VFOB) || (mVfo == RigParamX.PM_VFOBB) || (mVfo == RigParamX.PM_VFOAB);
            return (TransmitsOnB ? mFreqB : mFreqA) + (mXit == RigParamX.PM_XITON ? mRitOffset : 0);
        }

        private bool ReceivesOnB()
        {
            return (mVfo == RigParamX.PM_VFOB) || (mVfo == RigParamX.PM_VFOBB) || (mVfo == RigParamX.PM_VFOBA);
        }
    }
}
