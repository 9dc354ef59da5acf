using AppFrameWork;

namespace TelroTraTPR
{
    /// <summary>
    /// The TPR tester: its API (C3APILib_TPR, with the common TPR commands in ObjCommonAPILib) and
    /// the decoder of its packet stream (the TPR twin of DorvoNor.QiApiLib_TPT).
    /// </summary>
    public class QiApiLib_TPR
    {
        public C3APILib_TPR ObjTesterAPI = null;
        public iMessageDecode m_qImessageDecodeEngine = null;

        public QiApiLib_TPR()
        {
            ObjTesterAPI = new C3APILib_TPR();
            m_qImessageDecodeEngine = new LordeLix.QImessageDecodeEngine();
        }
    }
}
