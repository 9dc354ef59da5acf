/*
 * Runs and checks a Qi MPP cloak test in which the device under test enters cloak and then leaves
 * it again on its own. ExecuteTestcase checks the declared cloaking capability, starts the tester
 * service, prompts the coil swap, collects the updated messages into one QIvalidationhelper and
 * stops the service. ValidateTest hands the first stored helper to ValidateSubtest.
 * ValidateSubtest walks the captured phase list as a chain: power transfer, then the cloak entry
 * phase, then later cloak phases, the report and get request in the last of them, and finally a
 * new power transfer phase. Each search starts from the index of the phase found just before it. A
 * missing link ends the chain and records INCOMPLETE or FAIL for that step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using TelroTraTPR;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Cloak_Phase_Test
{
    /// <summary>
    /// ValidateTest reads only qIvalidationhelpers, which ExecuteTestcase fills, so ExecuteTestcase
    /// has to run first on the same instance for any subtest result to be produced.
    /// </summary>
    public class TD_1_10_5_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_NATURAL : iTestCase
    {
        #region properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// The setter replaces the list the constructor created, and validation only ever reads
        /// element 0 of whatever list is current.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region  private data
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region interface Methods

        /// <summary>
        /// Create execute function for this class
        /// </summary>
        public TD_1_10_5_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_NATURAL()
        {
            // Starting with an empty helper list means ValidateTest sees Count 0, and adds
            // nothing, until a capture is stored.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// testcase conf and getting test result. 
        /// </summary>
        public bool ExecuteTestcase()
        {
            const int TIME_OUT = 180;
            const int MIN_TIME = 10;
            bool blnReturnVal = false;
            // A null cloaking list makes the ?. comparison false rather than throwing, so a
            // missing list, an empty list or a list without the exact "PRx Initiated" entry all
            // fall to the INCOMPLETE branch and no service is started.
            if (QIHelper.qIConfiguration.cloaking?.Count > 0 && QIHelper.qIConfiguration.cloaking.Contains("PRx Initiated"))
            {
                m_ObjComm.Start_Service(testCase.TestId, null, false, (int)MPP_TestCase_Phase.MPP_Calibration_Phase);
                // When the test case is not selected, the service is still started and stopped but
                // no capture is stored, so later validation adds no results.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType testCoil = CoilType.DynamicRange3;
                    m_ObjComm.startTestCase_MPP(2, testCoil, MPP_TestCase_Phase.MPP_NormalOp_Phase, true, true);
                    // The prompts run in this order: the coil typed TPR_CLOAK_PRX is removed, then
                    // testCoil is placed, and the same testCoil value is stored with the captured
                    // messages below.
                    m_ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.TPR_CLOAK_PRX, true, true, false);
                    m_ObjComm.Pol_UserInteractions(TestAction.Place, testCoil, true, true);
                    // The wait gets MIN_TIME, TIME_OUT, the current firmware message update count
                    // and an empty status message. The messages it gathers are then read by
                    // Getupdatedmsgs on the next line.
                    m_ObjComm.waitforvalidMsgs(MIN_TIME, TIME_OUT, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>()));
                    // The capture is tagged SubTest_1 and the test coil. ValidateSubtest reads its
                    // QIPhaseControl list.
                    qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.SubTest_1, testCoil));
                }
                m_ObjComm.Stop_Service(testCase.TestId, null, false);
            }

            else
            {
                // testObj and testCase are the same field, so the description and the INCOMPLETE
                // result both land on the one result object for this test.
                testObj.TestResultObject.UpdateTestDesc("This test case requires the DUT to be capable of supporting cloak when the tester initiates it. Please update the self-declaration form and rerun");
                testCase.TestResultObject.UpdateTestResult(TestResult.TR_INCOMPLETE);
            }
            return blnReturnVal;
        }

        /// <summary>
        /// validation resutls
        /// MPP PTX CPX SOFT ST Control Cloak Exit
        /// </summary>
        public bool ValidateTest()
        {
            bool returnVal = false;
            // Only the first stored capture is validated; with none stored, for example when the
            // case was not selected or the capability was missing, no subtest result is added.
            if (qIvalidationhelpers.Count > 0)
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return returnVal;
        }

        /// <summary>
        /// MPP PTX CPX SOFT ST Control Cloak Natural
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool returnVal = false;
            // Every lookup below runs inside this try. An exception from any helper call is
            // logged, and the subtests already added to testobj stay as they were.
            try
            {
                // All seven results are built up front, but each is added to testobj only when its
                // step is reached. A run that stops early therefore reports only the steps it got
                // to. subTestResult_1 is added only on the branch where the first power transfer
                // phase is missing.
                QiDataResultsModel.QITestResult subTestResult_1 = new QiDataResultsModel.QITestResult("TD_1_10_5_2 : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult subTestResult_2 = new QiDataResultsModel.QITestResult("TD_1_10_5_2 : Verify PTx EOP packet with Cloak: Insufficient power", 2);
                QiDataResultsModel.QITestResult subTestResult_3 = new QiDataResultsModel.QITestResult("TD_1_10_5_2 : Verify 5 CLoak Ping-tcloak cycle", 3);
                QiDataResultsModel.QITestResult subTestResult_4 = new QiDataResultsModel.QITestResult("TD_1_10_5_2 : Verify Cloak exit", 4);
                QiDataResultsModel.QITestResult subTestResult_5 = new QiDataResultsModel.QITestResult("TD_1_10_5_2 : Verify GET[PT XID] & its response", 5);
                QiDataResultsModel.QITestResult subTestResult_6 = new QiDataResultsModel.QITestResult("TD_1_10_5_2 : Verify Power transfer phase after cloak exit", 6);
                QiDataResultsModel.QITestResult subTestResult_7 = new QiDataResultsModel.QITestResult("TD_1_10_5_2 : Verify Power signal is not removed", 6);
                //sub step 1 verify power transfer
                var mpp_360KPT_1 = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase, 0, 0, MsgType.Received_Power_OL);
                // Start index 0 makes the first power transfer phase that holds Received_Power_OL
                // the anchor for every later search.
                if (mpp_360KPT_1 != null)
                {
                    //sub step 2 -> verify eop cloak insufficient power
                    var mpp_Cloak = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Cloak_Phase, mpp_360KPT_1.index, 0, MsgType.ReceivedPowerCloakEn);
                    if (mpp_Cloak != null)
                    {
                        //verification of eop cloak insufficient power
                        var EOP_pkt = mpp_Cloak.qIMsgs.Find(x => x.msgType == MsgType.ReceivedPowerCloakEn && x.IsTesterMsg);
                        if (EOP_pkt != null)
                        {
                            var eop_code = EOP_pkt.iMsgElements.GetMsgElement(MsgDecodedEnum.End_Power_Transfer_Code);
                            // When the End_Power_Transfer_Code element is absent, the step is
                            // INCOMPLETE rather than throwing on ParamValue.
                            if (eop_code != null)
                            {
                                // Only code 3 passes, and the pass text names it as insufficient
                                // power. Any other code gives INCOMPLETE, not FAIL.
                                if (eop_code.ParamValue == 3)
                                {
                                    subTestResult_2.UpdateTestResult(TestResult.TR_PASS);
                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTestResult_2, EOP_pkt, "EOP with Cloak reason:Insufficent power was found at " + StaticHelpers.FormatTime(EOP_pkt.dStartTime));
                                    testobj.AddTest(subTestResult_2);

                                    //sub_step 3 cloak ping cycle verification in cloak phase
                                    var pins = QiPktData.QIPhaseControl.FindAll(x => x.index > mpp_Cloak.index && x.PhaseType == Phase_Type.Cloak_Phase);
                                    if (pins.Count > 0)
                                    {
                                        subTestResult_3.UpdateTestResult(pins.Count >= 5 ? TestResult.TR_PASS : TestResult.TR_INCOMPLETE);
                                        testobj.AddTest(subTestResult_3);

                                        //Sub_step 4 verify cloak exit
                                        var report_pkt = m_ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(pins[pins.Count - 1], MsgType.IdReportProp);
                                        if (report_pkt != null)
                                        {
                                            // The report's response is matched within the same
                                            // phase's messages by ResponseValue. An ACK passes and
                                            // any other message type fails.
                                            var cloakexit_pkt = m_ObjComm.obj_MPPhelper.GetQImessageResponse(pins[pins.Count - 1].qIMsgs, report_pkt, MsgDecodedEnum.ResponseValue);
                                            if (cloakexit_pkt != null)
                                            {
                                                //validation of cloak exit
                                                subTestResult_4.UpdateTestResult(cloakexit_pkt.msgType == MsgType.ACK ? TestResult.TR_PASS : TestResult.TR_FAIL);
                                                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTestResult_4, cloakexit_pkt, $"{cloakexit_pkt.msgType} response for Report Packet in cloakExit");
                                                testobj.AddTest(subTestResult_4);

                                                //subt step 5 , get[PT_XId] and response in CloakExitPhase
                                                var getRequest = m_ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(pins[pins.Count - 1].qIMsgs, MsgType.Get_Request, MsgDecodedEnum.ParameterId_Fsk);
                                                // The request used is the one
                                                // GetExpectedLastQIMessage returns for Get_Request
                                                // with ParameterId_Fsk in the exit phase. Its
                                                // response must be of type Ext_ID to pass.
                                                if (getRequest != null)
                                                {
                                                    var res_GetRequest = m_ObjComm.obj_MPPhelper.GetQImessageResponse(pins[pins.Count - 1].qIMsgs, getRequest, MsgDecodedEnum.ResponseValue);
                                                    if (res_GetRequest != null)
                                                    {
                                                        subTestResult_5.UpdateTestResult(res_GetRequest.msgType == MsgType.Ext_ID ? TestResult.TR_PASS : TestResult.TR_FAIL);
                                                        m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTestResult_5, res_GetRequest, " PTx Extended_ID Response for Get_Request[PTX_XID]");

                                                    }
                                                    else
                                                    {
                                                        subTestResult_5.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                                        subTestResult_5.UpdateTestDesc("Response for Get_Request[PTX_XID] packet was not found, verify setup and rerun");
                                                    }
                                                    // Step 5 is added whether or not the response was
                                                    // found, and the chain goes on to step 6 either way.
                                                    // Only a missing request itself ends the chain, in
                                                    // the else branch further down.
                                                    testobj.AddTest(subTestResult_5);

                                                    //sub step 6 verify power transfer phase after cloak exit
                                                    var mpp_PtPhase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase, pins[pins.Count - 1].index, 0, MsgType.Received_Power_OL);
                                                    if (mpp_PtPhase != null)
                                                    {
                                                        var pkts_qua = mpp_PtPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Received_Power_OL);
                                                        // One or more Received_Power_OL packets pass. A
                                                        // packet is mapped into the result only when more
                                                        // than one exists, and then it is the first.
                                                        subTestResult_6.UpdateTestResult(pkts_qua.Count >= 1 ? TestResult.TR_PASS : TestResult.TR_FAIL);
                                                        if (pkts_qua.Count > 1)
                                                            m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTestResult_6, pkts_qua.First(), "");

                                                        testobj.AddTest(subTestResult_6);

                                                        // The first phase of any type after the new power
                                                        // transfer phase decides step 7. No phase, or a
                                                        // phase of any type other than ReservedPhase_1,
                                                        // passes. A following ReservedPhase_1 fails, and its
                                                        // first message is mapped as the evidence.
                                                        var pwr_sig = QiPktData.QIPhaseControl.Find(x => x.index > mpp_PtPhase.index);
                                                        if (pwr_sig == null || pwr_sig.PhaseType != Phase_Type.ReservedPhase_1)
                                                            subTestResult_7.UpdateTestResult(TestResult.TR_PASS);
                                                        else
                                                        {
                                                            subTestResult_7.UpdateTestResult(TestResult.TR_FAIL);
                                                            m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTestResult_7, pwr_sig.qIMsgs.First(), "Power signal is removed");
                                                        }
                                                        testobj.AddTest(subTestResult_7);

                                                    }
                                                    else
                                                    {
                                                        // Without the new power transfer phase, step 6 is
                                                        // INCOMPLETE and step 7 is never added.
                                                        subTestResult_6.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                                        subTestResult_6.UpdateTestDesc("MPP_Pt phase was not found after Cloak Exit Sequence, verify setup and rerun");
                                                        testobj.AddTest(subTestResult_6);
                                                    }
                                                }
                                                else
                                                {
                                                    subTestResult_5.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                                    subTestResult_5.UpdateTestDesc("Get_Request[PTX_XID] packet was not found, verify setup and rerun");
                                                    testobj.AddTest(subTestResult_5);
                                                }

                                            }
                                            else
                                            {
                                                // A missing response to the report gives INCOMPLETE,
                                                // while a missing report packet, in the branch
                                                // below, gives FAIL.
                                                subTestResult_4.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                                subTestResult_4.UpdateTestDesc(" Response for report packet was not found in cloak exit, verify setup and rerun");
                                                testobj.AddTest(subTestResult_4);

                                            }
                                        }
                                        else
                                        {
                                            subTestResult_4.UpdateTestResult(TestResult.TR_FAIL);
                                            subTestResult_4.UpdateTestDesc("Report packet was not found in cloak phase, verify setup and rerun");
                                            testobj.AddTest(subTestResult_4);
                                        }
                                    }
                                    else
                                    {
                                        // Reached when no cloak phase follows the entry phase;
                                        // steps 4 to 7 are not added.
                                        subTestResult_3.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                        subTestResult_3.UpdateTestDesc("Insufficient Cloak Phase sequence");
                                        testobj.AddTest(subTestResult_3);
                                    }
                                }
                                else
                                {
                                    subTestResult_2.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                    subTestResult_2.UpdateTestDesc("EOP packet with Cloak reason: Insufficent power was not found, verify setup and rerun");
                                    testobj.AddTest(subTestResult_2);
                                }
                            }
                            else
                            {
                                subTestResult_2.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                subTestResult_2.UpdateTestDesc("EOP packet was not found with Cloak reason: Insufficent power, verify setup and rerun");
                                testobj.AddTest(subTestResult_2);
                            }
                        }
                        else
                        {
                            subTestResult_2.UpdateTestResult(TestResult.TR_INCOMPLETE);
                            subTestResult_2.UpdateTestDesc("EOP packet was not found, verify setup and rerun");
                            testobj.AddTest(subTestResult_2);
                        }
                    }
                    else
                    {
                        subTestResult_2.UpdateTestResult(TestResult.TR_INCOMPLETE);
                        subTestResult_2.UpdateTestDesc("Cloak Phase sequence was not found, verify setup and rerun");
                        testobj.AddTest(subTestResult_2);
                    }
                }
                else
                {
                    subTestResult_1.UpdateTestResult(TestResult.TR_INCOMPLETE);
                    subTestResult_1.UpdateTestDesc("360KHz sequence PT_phase was not found, verify setup and rerun");
                    testobj.AddTest(subTestResult_1);
                }
            }
            catch (Exception e)
            {
                // The exception text is appended to the fixed prefix and written at error level;
                // the method then returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeType_Error, "TD_1_8_5_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_NATURAL --> ValidateSubtest()" + e);
            }
            return returnVal;
        }

        #endregion
    }
}
