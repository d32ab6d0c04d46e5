namespace CAT4Web
{
    /// <summary>
    /// Owns the OmniRig engine and the two OmniRigInstance objects, and hands each engine event to
    /// the instance of the rig that it names.
    /// </summary>
    public class OmniRigClient
    {
        private OmniRig.OmniRigX _OmniRigEngine;

        public OmniRigInstance Rig1Instance { get; private set; }
        public OmniRigInstance Rig2Instance { get; private set; }

        public OmniRigClient()
        {
            _OmniRigEngine = new OmniRig.OmniRigX();
            Rig1Instance = new OmniRigInstance(1);
            Rig1Instance.Rig = _OmniRigEngine.Rig1;
            Rig2Instance = new OmniRigInstance(2);
            Rig2Instance.Rig = _OmniRigEngine.Rig2;

            _OmniRigEngine.StatusChange += OmniRigEngine_StatusChange;
            _OmniRigEngine.ParamsChange += OmniRigEngine_ParamsChange;

            // The engine reports only changes, so the current state is read once here.
            Rig1Instance.OmniRigEngineStatusChange();
            Rig2Instance.OmniRigEngineStatusChange();
        }

        public void ShowSettingsDialog()
        {
            _OmniRigEngine.DialogVisible = true;
        }

        private void OmniRigEngine_StatusChange(int RigNumber)
        {
            if (RigNumber == 1) Rig1Instance.OmniRigEngineStatusChange();
            else if (RigNumber == 2) Rig2Instance.OmniRigEngineStatusChange();
        }

        private void OmniRigEngine_ParamsChange(int RigNumber, int Params)
        {
            if (RigNumber == 1) Rig1Instance.OmniRigEngineParamsChange();
            else if (RigNumber == 2) Rig2Instance.OmniRigEngineParamsChange();
        }
    }
}
