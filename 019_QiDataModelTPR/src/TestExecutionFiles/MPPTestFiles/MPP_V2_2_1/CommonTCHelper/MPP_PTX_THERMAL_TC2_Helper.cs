/*
 * Checks that the power transmitter's reply to the last EDS packet found in the negotiation phase
 * has bit 2 of its EDS value set, and records the verdict in the given test result. The MPP helper
 * looks up the phase, then the request, then the reply, in that order. The first item that is
 * missing decides the outcome. Only a reply of the EDS message type is decoded.
 */
using static QiDataResultsModel.CommonHelper;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper
{
    public static class MPP_PTX_THERMAL_TC2_Helper
    {
        public static void TR1_ValidateEDSresponse(QI_TesterCommCfg ObjComm, QITestResult testobj1, QIvalidationhelper QiPktData)
        {
            QIPhaseControl qiphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.EPP_ReservedSet_ID8a, 0);
            QIMsg eds = null;
            QIMsg edsresponse = null;
            // Each lookup runs only when the one before it found something, so qiphase.qIMsgs is
            // never read from a null phase.
            if (qiphase != null)
                eds = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qiphase.qIMsgs, MsgType.EPP_ReservedSet_ID8a, MsgDecodedEnum.EDS_VALUE, 4, -1);
            if (eds != null)
                edsresponse = ObjComm.obj_MPPhelper.GetQImessageResponse(qiphase.qIMsgs, eds, MsgDecodedEnum.EDS_VALUE);

            // A missing phase or request gives NotSure, since there is nothing to judge. A request
            // with no reply is a FAIL.
            if (qiphase == null)
            {
                testobj1.UpdateTestResult(TestResult.NotSure);
                testobj1.UpdateTestDesc("Negotiation phase with EDS packet was not found.", -1);
            }
            else if (eds == null)
            {
                testobj1.UpdateTestResult(TestResult.NotSure);
                testobj1.UpdateTestDesc("EDS packet was not found.", -1);
            }
            else if (edsresponse == null)
            {
                testobj1.UpdateTestResult(TestResult.FAIL);
                testobj1.UpdateTestDesc("PTx failed to respond with EDS packet.", -1);
            }
            else
            {
                if (edsresponse.msgType == MsgType.EPP_ReservedSet_ID8a)
                {
                    double EDSValue = edsresponse.iMsgElements.GetMsgElement(MsgDecodedEnum.EDS_VALUE).DecodedVal;
                    // Shift binds tighter than &, so this is (value >> 2) & 1. An EDS value of 6
                    // (binary 110) gives N = 1 and passes, while 3 (binary 011) gives N = 0 and
                    // fails.
                    byte N = (byte)((byte)EDSValue >> 2 & 0x01);
                    if (N == 1)
                        testobj1.UpdateTestResult(TestResult.PASS);
                    else
                        testobj1.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj1, edsresponse, $"Bit 2 of EDS packet is set to {N}");
                }
                else
                {
                    // A reply of any other message type counts as no EDS reply.
                    testobj1.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj1, edsresponse, $"PTx failed to respond with EDS packet.");
                }
            }
        }
    }
}
