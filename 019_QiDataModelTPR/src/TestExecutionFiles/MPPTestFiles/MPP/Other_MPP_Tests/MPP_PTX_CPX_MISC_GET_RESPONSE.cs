/*
 * Runs a transmitter test that sends Get requests through the ObjComm tester and then checks the
 * responses captured in a Negotiation phase and a later Power Transfer phase. ExecuteTestcase asks
 * the operator to confirm an SDF setting, starts the service, drives the run with a prepared byte
 * list, waits for messages and stores them as a QIvalidationhelper in qIvalidationhelpers.
 * ValidateTest hands the first stored helper to ValidateSubTest. ValidateSubTest locates the
 * phases in a fixed order and adds one QITestResult per Get request, or a failure entry naming the
 * phase it could not find.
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
    /// Uses ObjComm, testCase, FWAppObj and qIvalidationhelpers, none of which is declared in this
    /// class.
    /// </summary>
    public class MPP_PTX_CPX_MISC_GET_RESPONSE : TCExecutionAbstract
    {

        /// <summary>
        /// Nothing needs preparing here; the SDF prerequisite is handled by the operator prompt at
        /// the start of ExecuteTestcase.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Always lets validation go ahead; the check for an empty capture is made in ValidateTest
        /// instead.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool bOveralResult = false;

            DialogResult dialogResult = DialogResult.None;

            // Blocks until the operator answers. The SDF field can only be set by hand, so the run
            // depends on the operator having enabled it before pressing OK.
            dialogResult = FWAppObj.FWHost.ShowMessage("Before start Executing the test case, Kindly enable the GetRequest PTx Parameter Supported field in SDF", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

            // Cancel skips the whole run, including Start_Service and Stop_Service, so this run
            // adds nothing to qIvalidationhelpers.
            if (dialogResult == DialogResult.OK)
            {

                // Once started, the service is stopped at the end of this block whether or not the
                // case is selected.
                ObjComm.Start_Service(testCase.TestId);

                // An unselected case starts and stops the service but captures nothing, so
                // ValidateTest will report a capture failure.
                if (testCase.TestResultObject.m_IsSelected)
                {

                    // B03 is the coil under test. It is passed to startTestCase_MPP, removed by
                    // the operator afterwards, and stored with the captured messages.
                    CoilType currentCoil = CoilType.B03;

                    // Two three-byte groups that differ only in their last byte, handed to
                    // startTestCase_MPP as its final argument.
                    List<byte> iGetTxRequest = new List<byte>();
                    iGetTxRequest.Add((byte)0x28);//GetRequest  message id - 0x28
                    iGetTxRequest.Add(0x00);//MessageDecode
                    iGetTxRequest.Add(0x05);//message length
                    iGetTxRequest.Add((byte)0x28);//message id - 0x28
                    iGetTxRequest.Add(0x00);//MessageDecode
                    iGetTxRequest.Add(0x06);//message length

                    // Starts with power type MPP_Qi_MPP and phase CR_1206 before any operator
                    // action, so the tester is configured before the coils are changed.
                    ObjComm.startTestCase_MPP((int)PelvoTec.PowerType.MPP_Qi_MPP, currentCoil, MPP_TestCase_Phase.CR_1206, true, true, iGetTxRequest);
                    // The operator steps follow the start call in this order: connect B01, then
                    // remove the test coil.
                    ObjComm.Pol_UserInteractions(TestAction.Connect, CoilType.B01);
                    ObjComm.Pol_UserInteractions(TestAction.Remove, currentCoil);
                    // Waits on ObjComm.iFWmsupdateCount. Whatever Getupdatedmsgs returns
                    // afterwards is stored, and the phase lookups in ValidateSubTest are what
                    // reveal an incomplete capture.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage());

                    // One helper per run, tagged ComplianceSubtestEnum.NONE; ValidateTest only
                    // ever reads index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, currentCoil));

                }

                ObjComm.Stop_Service(testCase.TestId);
            }

            return bOveralResult;
        }

        /// <summary>
        /// Validates only the first captured helper. An empty list means no run reached the capture
        /// step, and the case is failed with a rerun hint.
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
        /// Builds all result entries first, then attaches only those that the located phases allow.
        /// If the 360kHz power transfer phase is missing, the six negotiation checks are already
        /// attached and the failure entry follows them.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool IsOveral = false;


            // One failure entry is reused for all three missing-phase cases; only its description
            // differs.
            QITestResult powerTransferPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", 1);
            QITestResult checkGetRequest_0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Get_Request_0", 2);
            QITestResult checkGetRequest_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Get_Request_2", 3);
            QITestResult checkGetRequest_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Get_Request_3", 4);
            QITestResult checkGetRequest_4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Get_Request_4", 5);
            QITestResult checkGetRequest_7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Get_Request_7", 6);
            QITestResult checkGetRequest_9 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Get_Request_9", 8);

            QITestResult checkGetRequest_5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Get_Request_5", 9);

            QITestResult checkGetRequest_6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Get_Request_6", 10);

            try
            {
                // Searches from index 0 for a power transfer phase tagged MPP_TX_MSG. Its index is
                // the start point for the negotiation search.
                QIPhaseControl powerTransferPhaseDetails = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.MPP_TX_MSG);

                if (powerTransferPhaseDetails != null)
                {
                    // Passing powerTransferPhaseDetails.index ties this lookup to the phase found
                    // above rather than to the start of the capture.
                    QIPhaseControl phaseNeg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, powerTransferPhaseDetails.index, 0, MsgType.MPP_RX_MSG);

                    if (phaseNeg != null)
                    {

                        // Each lookup filters phaseNeg.qIMsgs by MPP_GET_REQUEST, GetDataFromRx
                        // and the request code cast to double. The returned QIMsg goes straight
                        // into verifyResponseGetRequest with no null check here.
                        QIMsg get_Request_0 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phaseNeg.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_0);

                        QIMsg get_Request_2 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phaseNeg.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_2);

                        QIMsg get_Request_3 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phaseNeg.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_3);

                        QIMsg get_Request_4 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phaseNeg.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_4);

                        QIMsg get_Request_7 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phaseNeg.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_7);

                        QIMsg get_Request_9 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phaseNeg.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_9);

                        // Each verify call fills its QITestResult before AddTest attaches it, so
                        // this order must stay.
                        ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_0, phaseNeg, get_Request_0, (uint)MPP_Qi_MessageType.Get_Request_0, testCase.m_MeasurementObj, true);
                        testobj.AddTest(checkGetRequest_0, true);

                        ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_2, phaseNeg, get_Request_2, (uint)MPP_Qi_MessageType.Get_Request_2, testCase.m_MeasurementObj, true);
                        testobj.AddTest(checkGetRequest_2, true);

                        ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_3, phaseNeg, get_Request_3, (uint)MPP_Qi_MessageType.Get_Request_3, testCase.m_MeasurementObj, true);
                        testobj.AddTest(checkGetRequest_3, true);

                        ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_4, phaseNeg, get_Request_4, (uint)MPP_Qi_MessageType.Get_Request_4, testCase.m_MeasurementObj, true);
                        testobj.AddTest(checkGetRequest_4, true);

                        ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_7, phaseNeg, get_Request_7, (uint)MPP_Qi_MessageType.Get_Request_7, testCase.m_MeasurementObj, true);
                        testobj.AddTest(checkGetRequest_7, true);

                        ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_9, phaseNeg, get_Request_9, (uint)MPP_Qi_MessageType.Get_Request_9, testCase.m_MeasurementObj, true);
                        testobj.AddTest(checkGetRequest_9, true);

                        // The second power transfer phase is tagged MPP_TX_MSG2 and searched from
                        // phaseNeg.index. Get_Request_5 and Get_Request_6 are looked for only
                        // inside it.
                        QIPhaseControl powerTransferPhasePhase360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, phaseNeg.index, 0, MsgType.MPP_TX_MSG2);

                        if (powerTransferPhasePhase360 != null)
                        {
                            QIMsg get_Request_5 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(powerTransferPhasePhase360.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_5);

                            QIMsg get_Request_6 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(powerTransferPhasePhase360.qIMsgs, MsgType.MPP_GET_REQUEST, MsgDecodedEnum.GetDataFromRx, (double)MPP_Qi_MessageType.Get_Request_6);

                            ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_5, powerTransferPhasePhase360, get_Request_5, (uint)MPP_Qi_MessageType.Get_Request_5, testCase.m_MeasurementObj, true);
                            testobj.AddTest(checkGetRequest_5, true);

                            // Get_Request_6 is the only check in this method that passes the extra
                            // true argument to verifyResponseGetRequest.
                            ObjComm.obj_MPPhelper.verifyResponseGetRequest(checkGetRequest_6, powerTransferPhasePhase360, get_Request_6, (uint)MPP_Qi_MessageType.Get_Request_6, testCase.m_MeasurementObj, true, true);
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
                // An exception ends validation early. Entries attached so far stay in testobj,
                // later ones are never added, and the error goes only to the crash log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.crashlog, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return IsOveral;
        }
    }
}
