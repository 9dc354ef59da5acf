using AppFrameWork;
using WelriNo;

namespace DorvoNor
{
    /// <summary>
    /// The TPT tester: its API (C3APILib_TPT for the C3 TPT, MPPApiLib_TPT for the MPP TPT), the
    /// common TPT commands it inherits, and the decoder of its packet stream.
    /// </summary>
    public class QiApiLib_TPT : CommonApiTPT
    {
        public iAPILibraryTPT ObjTesterAPI = null;
        public iMessageDecode m_qImessageDecodeEngine = null;

        public QiApiLib_TPT()
        {
            if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                ObjTesterAPI = new MPPApiLib_TPT();
            else
                ObjTesterAPI = new C3APILib_TPT();
            m_qImessageDecodeEngine = new LordeLix.QImessageDecodeEngine();
        }

        public bool CoilSelection(CoilType coilType, bool isEnable)
        {
            return SendCommand(TesterCommand.CoilSelection, coilType, isEnable);
        }

        public bool Disable_EXT_Current_Sense(bool isDisable)
        {
            return SendCommand(TesterCommand.Disable_EXT_Current_Sense, isDisable);
        }
    }
}
