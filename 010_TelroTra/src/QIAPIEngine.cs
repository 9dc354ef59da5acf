/*
 * Keeps one shared set of Qi API helpers for the process: a protocol library chosen by application
 * mode (TPT or TPR), a common API controller and a power measurement helper. Callers get it only
 * through GetQIAPIEngine, which builds it lazily under a lock. Asking for a new object replaces
 * the shared instance.
 */
using ElteNor;
using LordeLix;
using System.IO.Compression;
using AppFrameWork;

namespace TelroTra
{
    public class QIAPIEngine
    {
        private static QIAPIEngine m_qiAPIeng = null;
        private static readonly object m_readonly = new object();

        public CommonAPILib m_CommonAPIcontroller = null;
        public DorvoNor.QiApiLib_TPT qiApiLib_TPT = null;
        public TelroTraTPR.QiApiLib_TPR qiApiLib_TPR = null;
        public QiPowerMeasurementHlpr objQIControllerHelper = null;

        private QIAPIEngine()
        {
            // C3_TPT and MPP_TPT both use the TPT library; every other mode gets the TPR library, so
            // the unused field stays null.
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                qiApiLib_TPT = new DorvoNor.QiApiLib_TPT();
            else
                qiApiLib_TPR = new TelroTraTPR.QiApiLib_TPR();
            m_CommonAPIcontroller = new CommonAPILib();
            objQIControllerHelper = new QiPowerMeasurementHlpr();
        }

        public static QIAPIEngine GetQIAPIEngine(bool isNewObjReq = false)
        {
            // The null check runs twice, outside and inside the lock, so two threads that both see
            // null build only one engine. Passing true always builds a fresh engine, while callers
            // holding the previous reference keep using its libraries.
            if (m_qiAPIeng == null ||isNewObjReq )
            {
                lock (m_readonly)
                {
                    if (isNewObjReq || m_qiAPIeng == null)
                        m_qiAPIeng = new QIAPIEngine();
                }
            }
            return m_qiAPIeng;
        }
    }
}
