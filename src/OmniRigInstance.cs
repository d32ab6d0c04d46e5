/*
 * Mirrors one rig's state from an OmniRig.RigX object into nullable properties that raise
 * PropertyChanged only when a value actually changes. Rig must be assigned before any public
 * setter, OmniRigEngineStatusChange or OmniRigEngineParamsChange runs, since they all dereference
 * _Rig. Public setters only write to the rig, and the cached values change only when
 * OmniRigEngineParamsChange reads them back. A status change triggers that refresh, and while
 * Status is not ST_ONLINE every cached value is null.
 */
using System;
using System.ComponentModel;

namespace CAT4Web
{
    public class OmniRigInstance : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each PM_ value is a distinct power of two. The RIT, XIT and PTT setters cast them to
        /// OmniRig.RigParamX, and the mode refresh uses PM_UNKNOWN as a lower bound.
        /// </summary>
        public const int PM_UNKNOWN = 1;
        public const int PM_FREQ = 2;
        public const int PM_FREQA = 4;
        public const int PM_FREQB = 8;
        public const int PM_PITCH = 16;
        public const int PM_RITOFFSET = 32;
        public const int PM_RIT0 = 64;
        public const int PM_VFOAA = 128;
        public const int PM_VFOAB = 256;
        public const int PM_VFOBA = 512;
        public const int PM_VFOBB = 1024;
        public const int PM_VFOA = 2048;
        public const int PM_VFOB = 4096;
        public const int PM_VFOEQUAL = 8192;
        public const int PM_VFOSWAP = 16384;
        public const int PM_SPLITON = 32768;
        public const int PM_SPLITOFF = 65536;
        public const int PM_RITON = 131072;
        public const int PM_RITOFF = 262144;
        public const int PM_XITON = 524288;
        public const int PM_XITOFF = 1048576;
        public const int PM_RX = 2097152;
        public const int PM_TX = 4194304;
        public const int PM_CW_U = 8388608;
        public const int PM_CW_L = 16777216;
        public const int PM_SSB_U = 33554432;
        public const int PM_SSB_L = 67108864;
        public const int PM_DIG_U = 134217728;
        public const int PM_DIG_L = 268435456;
        public const int PM_AM = 536870912;
        public const int PM_FM = 1073741824;

        /// <summary>
        /// Of these codes, the shown code compares Status only against ST_ONLINE.
        /// </summary>
        public const int ST_NOTCONFIGURED = 0;
        public const int ST_DISABLED = 1;
        public const int ST_PORTBUSY = 2;
        public const int ST_NOTRESPONDING = 3;
        public const int ST_ONLINE = 4;

        private int? mStatus = null;
        public int? Status { get { return mStatus; } }
        /// <summary>
        /// Callers only see the read-only Status. This private setter stores the value, raises the
        /// event and then refreshes every parameter, so going offline clears the cached values at
        /// once.
        /// </summary>
        private int? _Status
        {
            get { return mStatus; }
            set
            {
                // Nullable comparison treats null and null as equal, so repeating null raises no
                // event and causes no refresh.
                if (mStatus != value)
                {
                    mStatus = value;
                    OnPropertyChanged("Status");
                    OmniRigEngineParamsChange();
                }
            }
        }
        private string mStatusText = null;
        public string StatusText { get { return mStatusText; } }
        private string _StatusText
        {
            get { return mStatusText; }
            set
            {
                if (mStatusText != value)
                {
                    mStatusText = value;
                    OnPropertyChanged("StatusText");
                }
            }
        }

        private int? mFrequency = null;
        /// <summary>
        /// The setter targets the register of the active VFO. For example, with Vfo PM_VFOAB and
        /// PM_FREQA writeable it writes FreqA; otherwise it falls back to Freq. A null value goes
        /// through Convert.ToInt32 and is written as 0.
        /// </summary>
        public int? Frequency
        {
            get { return mFrequency; }
            set
            {
                if ((_Rig.Vfo == OmniRig.RigParamX.PM_VFOA) || ((_Rig.Vfo == OmniRig.RigParamX.PM_VFOAA) || (_Rig.Vfo == OmniRig.RigParamX.PM_VFOAB)))
                {
                    if (_Rig.get_IsParamWriteable(OmniRig.RigParamX.PM_FREQA))
                        _Rig.FreqA = Convert.ToInt32(value);
                    else
                        _Rig.Freq = Convert.ToInt32(value);
                }
                else if ((_Rig.Vfo == OmniRig.RigParamX.PM_VFOB) || ((_Rig.Vfo == OmniRig.RigParamX.PM_VFOBA) || (_Rig.Vfo == OmniRig.RigParamX.PM_VFOBB)))
                {
                    if (_Rig.get_IsParamWriteable(OmniRig.RigParamX.PM_FREQB))
                        _Rig.FreqB = Convert.ToInt32(value);
                    else
                        _Rig.Freq = Convert.ToInt32(value);
                }
                else
                {
                    // With no recognised VFO it prefers Freq, then FreqA. If neither is writeable,
                    // nothing is sent.
                    if (_Rig.get_IsParamWriteable(OmniRig.RigParamX.PM_FREQ))
                        _Rig.Freq = Convert.ToInt32(value);
                    else if (_Rig.get_IsParamWriteable(OmniRig.RigParamX.PM_FREQA))
                        _Rig.FreqA = Convert.ToInt32(value);
                }
            }
        }
        /// <summary>
        /// Only OmniRigEngineParamsChange assigns this, so the public Frequency getter shows what
        /// the rig reported, not what was last written.
        /// </summary>
        private int? _Frequency
        {
            get { return mFrequency; }
            set
            {
                if (mFrequency != value)
                {
                    mFrequency = value;
                    OnPropertyChanged("Frequency");
                }
            }
        }

        private int? mRxFrequency = null;
        public int? RxFrequency { get { return mRxFrequency; } }
        private int? _RxFrequency
        {
            get { return mRxFrequency; }
            set
            {
                if (mRxFrequency != value)
                {
                    mRxFrequency = value;
                    OnPropertyChanged("RxFrequency");
                }
            }
        }

        private int? mTxFrequency = null;
        public int? TxFrequency { get { return mTxFrequency; } }
        private int? _TxFrequency
        {
            get { return mTxFrequency; }
            set
            {
                if (mTxFrequency != value)
                {
                    mTxFrequency = value;
                    OnPropertyChanged("TxFrequency");
                }
            }
        }

        private int? mFrequencyOffset = null;
        public int? FrequencyOffset { get { return mFrequencyOffset; } }
        private int? _FrequencyOffset
        {
            get { return mFrequencyOffset; }
            set
            {
                if (mFrequencyOffset != value)
                {
                    mFrequencyOffset = value;
                    OnPropertyChanged("FrequencyOffset");
                }
            }
        }

        private bool? mRIT = null;
        public bool? RIT
        {
            get { return mRIT; }
            // Convert.ToBoolean turns null into false, so assigning null switches RIT off. The
            // same holds for XIT below.
            set { _Rig.Rit = (Convert.ToBoolean(value) == true) ? (OmniRig.RigParamX)PM_RITON : (OmniRig.RigParamX)PM_RITOFF; }
        }
        private bool? _RIT
        {
            get { return mRIT; }
            set
            {
                if (mRIT != value)
                {
                    mRIT = value;
                    OnPropertyChanged("RIT");
                }
            }
        }


        private bool? mXIT = null;
        public bool? XIT
        {
            get { return mXIT; }
            set { _Rig.Xit = (Convert.ToBoolean(value) == true) ? (OmniRig.RigParamX)PM_XITON : (OmniRig.RigParamX)PM_XITOFF; }
        }
        private bool? _XIT
        {
            get { return mXIT; }
            set
            {
                if (mXIT != value)
                {
                    mXIT = value;
                    OnPropertyChanged("XIT");
                }
            }
        }

        private int? mMode = null;
        public int? Mode
        {
            get { return mMode; }
            // The value is passed to the rig as a raw RigParamX. A null has no enum counterpart,
            // so unwrapping it throws InvalidOperationException.
            set { _Rig.Mode = (OmniRig.RigParamX)value; }
        }
        public string ModeString
        {
            get 
            { 
                if (Mode == null) { return ""; }
                else 
                { 
                    // Maps the stored mode back to a label. For example, 33554432 (PM_SSB_U) gives
                    // "USB". Any value not listed, including combined flags, falls through to the
                    // empty string.
                    switch ((OmniRig.RigParamX)Mode)
                    { 
                        case OmniRig.RigParamX.PM_CW_U: return "CWR"; 
                        case OmniRig.RigParamX.PM_CW_L: return "CW"; 
                        case OmniRig.RigParamX.PM_SSB_L: return "LSB"; 
                        case OmniRig.RigParamX.PM_SSB_U: return "USB"; 
                        case OmniRig.RigParamX.PM_FM: return "FM"; 
                        case OmniRig.RigParamX.PM_AM: return "AM"; 
                        case OmniRig.RigParamX.PM_DIG_L: return "FSK"; 
                        case OmniRig.RigParamX.PM_DIG_U: return "FSR"; 
                    } 
                } 
                return ""; 
            }
        }
        private int? _Mode
        {
            get { return mMode; }
            set
            {
                if (mMode != value)
                {
                    mMode = value;
                    OnPropertyChanged("Mode");
                }
            }
        }

        private bool? mPTT = null;
        public bool? PTT
        {
            get { return mPTT; }
            // Only true keys the transmitter. False and null both write PM_RX.
            set { _Rig.Tx = (value == true) ? (OmniRig.RigParamX)PM_TX : (OmniRig.RigParamX)PM_RX; }
        }
        private bool? _PTT
        {
            get { return mPTT; }
            set
            {
                if (mPTT != value)
                {
                    mPTT = value;
                    OnPropertyChanged("PTT");
                }
            }
        }

        /// <summary>
        /// The rig object is write-only from outside and has no null check here.
        /// </summary>
        private OmniRig.RigX _Rig; public OmniRig.RigX Rig { set { _Rig = value; } }

        private int _RigNumber; public int RigNumber { get { return _RigNumber; } }

        public OmniRigInstance(int RigNumber)
        {
            _RigNumber = RigNumber;
        }
        /// <summary>
        /// StatusText is assigned before Status because the Status setter immediately refreshes
        /// every parameter. Listeners therefore see the new text before the status and parameter
        /// events arrive.
        /// </summary>
        public void OmniRigEngineStatusChange()
        {
            _StatusText = _Rig.StatusStr;
            _Status = Convert.ToInt32(_Rig.Status);
        }
        public void OmniRigEngineParamsChange()
        {
            // The chained assignments run right to left, each passing null along. A property
            // raises its event only if it was not already null.
            if (Status != ST_ONLINE)
            {
                _Frequency = _RxFrequency = _TxFrequency = _Mode = _FrequencyOffset = null;
                _PTT = _RIT = _XIT = null;
                return;
            }
            // Freq is preferred and FreqA is the fallback. A zero or negative reading counts as
            // unknown and becomes null.
            if (_Rig.Freq > 0) { _Frequency = _Rig.Freq; }
            else if (_Rig.FreqA > 0) { _Frequency = _Rig.FreqA; }
            else { _Frequency = null; }

            // Each getter is called twice, once for the test and once for the value. Non-positive
            // results become null.
            _RxFrequency = (_Rig.GetRxFrequency() > 0) ? (int?)_Rig.GetRxFrequency() : null;
            _TxFrequency = (_Rig.GetTxFrequency() > 0) ? (int?)_Rig.GetTxFrequency() : null;

            // The RIT offset is copied as reported, including zero, with no validity check.
            _FrequencyOffset = _Rig.RitOffset;

            // The reading is three-state: PM_RITON gives true, PM_RITOFF gives false, and any
            // other value gives null, meaning unknown.
            if ((_Rig.Rit == OmniRig.RigParamX.PM_RITON) || (_Rig.Rit == OmniRig.RigParamX.PM_RITOFF))
                _RIT = (_Rig.Rit == OmniRig.RigParamX.PM_RITON) ? true : false;
            else
                _RIT = null;

            // Same three-state mapping as RIT, using the XIT flags.
            if ((_Rig.Xit == OmniRig.RigParamX.PM_XITON) || (_Rig.Xit == OmniRig.RigParamX.PM_XITOFF))
                _XIT = (_Rig.Xit == OmniRig.RigParamX.PM_XITON) ? true : false;
            else
                _XIT = null;

            // Only values above PM_UNKNOWN (1) are kept. For example, 33554432 is stored, while 0
            // or 1 becomes null. The value is stored as a plain int, so ModeString has to cast it
            // back to read it.
            _Mode = (Convert.ToInt32(_Rig.Mode) > PM_UNKNOWN) ? Convert.ToInt32(_Rig.Mode) : (int?)null;

            // PM_TX maps to true and PM_RX to false. Any other report leaves PTT unknown.
            if ((_Rig.Tx == OmniRig.RigParamX.PM_TX) || (_Rig.Tx == OmniRig.RigParamX.PM_RX))
                _PTT = (_Rig.Tx == OmniRig.RigParamX.PM_TX) ? true : false;
            else
                _PTT = null;
        }
        /// <summary>
        /// The names passed in are the public property names, so bindings refresh the public
        /// getters. With no subscribers, nothing is raised.
        /// </summary>
        protected virtual void OnPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
