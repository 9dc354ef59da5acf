/*
 * Runs the same Get request capture as the non-timing variant, but judges the tResponse of each
 * response rather than its content. ExecuteTestcase prompts for the SDF setting, runs the tester
 * with power type MPP_Qi_Supp_Fr and a prepared byte list, waits, and stores the captured messages
 * in qIvalidationhelpers. ValidateTest passes the first helper to ValidateSubTest. ValidateSubTest
 * finds a power transfer phase, then a negotiation phase after it, then a second power transfer
 * phase. It calls verifyResponseGetRequest with an added trailing flag on every check and records
 * one result per request, or a single failure naming the missing phase.
 */
using AppFrameWork;
using PelvoTec;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Other_MPP_Tests
{
    /// <summary>
    /// Relies on ObjComm, testCase, FWAppObj and qIvalidationhelpers, none of which is declared in
    /// this class.
    /// </summary>
    public class MPP_PTX_CPX_MISC_GET_RESPONSE_TIME : TCExecutionAbstract
    {

        /// <summary>
        /// Intentionally empty; the SDF prerequisite is confirmed by the prompt in ExecuteTestcase.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Returns true unconditionally; an empty capture is detected later in ValidateTest.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool bOveralResult = false;

            DialogResult dialogResult = DialogResult.None;

            // The operator must have enabled the field in the SDF before pressing OK, because
            // nothing here can set it.
            dialogResult = FWAppObj.FWHost.ShowMessage("Before start Executing the test case, Kindly enable the GetRequest PTx Parameter Supported field in SDF", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

            // Any answer other than OK skips Start_Service, the run and Stop_Service alike,
            // leaving qIvalidationhelpers without a new entry.
            if (dialogResult == DialogResult.OK)
            {
                // Paired with Stop_Service below, which runs even when the case is not selected.
                ObjComm.Start_Service(testCase.TestId);

                // A deselected case still starts and stops the service but captures nothing.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // B03 is both the coil removed by the operator and the coil recorded in the
                    // stored helper.
                    CoilType currentCoil = CoilType.B03;

                    // Two three-byte groups that differ only in the final byte, passed as the last
                    // argument of startTestCase_MPP.
                    List<byte> iGetTxRequest = new List<byte>();
                    iGetTxRequest.Add((byte)0x28);//GetRequest  message id - 0x28
                    iGetTxRequest.Add(0x00);//MessageDecode
                    iGetTxRequest.Add(0x05);//message length
                    iGetTxRequest.Add((byte)0x28);//message id - 0x28
                    iGetTxRequest.Add(0x00);//MessageDecode
                    iGetTxRequest.Add(0x06);//message length

                    // The power type differs from the non-timing case.
                    ObjComm.startTestCase_MPP((int)PelvoTec.PowerType.MPP_Qi_Supp_Fr, currentCoil, MPP_TestCase_Phase.CR_1206, true, true, iGetTxRequest);
                    ObjComm.Pol_UserInteractions(TestAction.Connect, CoilType.B01);
                    ObjComm.Pol_UserInteractions(TestAction.Remove, currentCoil);
                    // Waits on ObjComm.iFWmsupdateCount before reading messages. An incomplete
                    // capture is not caught here but shows up as a missing phase during
                    // validation.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage());

                    // Stores one helper per run; only index 0 is ever validated.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, currentCoil));
                }

                ObjComm.Stop_Service(testCase.TestId);
            }

            return bOveralResult;
        }

        /// <summary>
        /// Fails the case with a rerun hint when nothing was captured; otherwise the first helper
        /// decides the outcome.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bOveralResult = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
            }

            return bOveralResult;
        }

        /// <summary>
        /// Creates every result entry up front but attaches each one only when its phase lookup
        /// succeeds. A missing 360kHz power transfer phase leaves the six negotiation checks
        /// already attached, followed by the failure entry.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool IsOveral = false;


            // Shared failure entry for the three missing-phase branches; only the description text
            // changes.
            QITestResult powerTransferPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", 1);
            QITestResult checkGetRequest_0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tResponse for Get_Request_0", 2);
            QITestResult checkGetRequest_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tResponse for Get_Request_2", 3);
            QITestResult checkGetRequest_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tResponse for Get_Request_3", 4);
            QITestResult checkGetRequest_4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tResponse for Get_Request_4", 5);
            QITestResult checkGetRequest_7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tResponse for Get_Request_7", 6);
            QITestResult checkGetRequest_9 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tResponse for Get_Request_9", 8);

            QITestResult checkGetRequest_5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tResponse for Get_Request_5", 9);

            QITestResult checkGetRequest_6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "  : Verify tResponse for Get_Request_6", 10);

            try
            {
                // Searching from index 0 for a phase tagged MPP_TX_MSG gives the anchor index used
                // by the negotiation lookup.
                QIPhaseControl powerTransferPhaseDetails = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.MPP_TX_MSG);

                if (powerTransferPhaseDetails != null)
                {
                    // The start point is the earlier phase's index, so this search is tied to the
                    // phase just found.
                    QIPhaseControl phaseNeg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, powerTransferPhaseDetails.index, 0, MsgType.MPP_RX_MSG);

                    if (phaseNeg != null)
                    {

                        // Requests are matched by MPP_GET_REQUEST, GetDataFromRx and the request
                        // code cast to double. The result is passed on without a null check, so
                        // verifyResponseGetRequest receives whatever the lookup returned.
                        QIMsg get_Request_0 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phaseNeg.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_0);

                        QIMsg get_Request_2 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phaseNeg.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_2);

                        QIMsg get_Request_3 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phaseNeg.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_3);

                        QIMsg get_Request_4 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phaseNeg.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_4);

                        QIMsg get_Request_7 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phaseNeg.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_7);

                        QIMsg get_Request_9 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phaseNeg.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_9);

                        // The trailing false, true arguments separate these calls from the
                        // non-timing variant, which passes only the first true flag.
                        ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_0, phaseNeg, get_Request_0, (uint)MPP_Qi_MessageType.Get_Request_0, testCase.m_MeasurementObj, true, false, true);
                        testobj.AddTest(checkGetRequest_0, true);

                        ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_2, phaseNeg, get_Request_2, (uint)MPP_Qi_MessageType.Get_Request_2, testCase.m_MeasurementObj, true, false, true);
                        testobj.AddTest(checkGetRequest_2, true);

                        ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_3, phaseNeg, get_Request_3, (uint)MPP_Qi_MessageType.Get_Request_3, testCase.m_MeasurementObj, true, false, true);
                        testobj.AddTest(checkGetRequest_3, true);

                        ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_4, phaseNeg, get_Request_4, (uint)MPP_Qi_MessageType.Get_Request_4, testCase.m_MeasurementObj, true, false, true);
                        testobj.AddTest(checkGetRequest_4, true);

                        ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_7, phaseNeg, get_Request_7, (uint)MPP_Qi_MessageType.Get_Request_7, testCase.m_MeasurementObj, true, false, true);
                        testobj.AddTest(checkGetRequest_7, true);

                        ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_9, phaseNeg, get_Request_9, (uint)MPP_Qi_MessageType.Get_Request_9, testCase.m_MeasurementObj, true, false, true);
                        testobj.AddTest(checkGetRequest_9, true);

                        
                        
                        // Looks for the MPP_TX_MSG2 power transfer phase starting from
                        // phaseNeg.index. Get_Request_5 and Get_Request_6 are checked only within
                        // it.
                        QIPhaseControl powerTransferPhasePhase360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, phaseNeg.index, 0, MsgType.MPP_TX_MSG2);

                        if (powerTransferPhasePhase360 != null)
                        {
                            QIMsg get_Request_5 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(powerTransferPhasePhase360.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_5);

                            QIMsg get_Request_6 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(powerTransferPhasePhase360.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_6);

                            ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_5, powerTransferPhasePhase360, get_Request_5, (uint)MPP_Qi_MessageType.Get_Request_5, testCase.m_MeasurementObj, true, false, true);
                            testobj.AddTest(checkGetRequest_5, true);

                            // This is the only call passing true in both optional positions, so
                            // Get_Request_6 is verified differently from the other seven requests.
                            ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_6, powerTransferPhasePhase360, get_Request_6, (uint)MPP_Qi_MessageType.Get_Request_6, testCase.m_MeasurementObj, true, true, true);
                            testobj.AddTest(checkGetRequest_6, true);
                        }
                        else
                        {
                            powerTransferPhase.UpdateTestResult(TestResult.FAIL);
                            powerTransferPhase.UpdateTestDesc("360kHz sequence power transfer phase was not found, Verify setup and rerun");
                            testobj.AddTest(powerTransferPhase, true);
                        }
                    }
                    else
                    {
                        powerTransferPhase.UpdateTestResult(TestResult.FAIL);
                        powerTransferPhase.UpdateTestDesc("360kHz sequence Neg phase was not found, Verify setup and rerun");
                        testobj.AddTest(powerTransferPhase, true);
                    }
                }
                else
                {
                    powerTransferPhase.UpdateTestResult(TestResult.FAIL);
                    powerTransferPhase.UpdateTestDesc("128kHz Power transfer phase was not found, Verify setup and rerun");
                    testobj.AddTest(powerTransferPhase, true);
                }
            }
            catch (Exception ex)
            {
                // A thrown exception stops validation at that point. Already attached entries
                // remain, the rest are never added, and the details go only to the crash log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.crashlog, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return IsOveral;
        }
    }
}
