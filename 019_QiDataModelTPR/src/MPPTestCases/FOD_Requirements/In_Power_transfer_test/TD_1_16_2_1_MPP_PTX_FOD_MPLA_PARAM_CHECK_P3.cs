/*
 * Runs and checks one MPP foreign object detection test on a 360 kHz coil at the mpp15 power mode.
 * ExecuteTestcase starts the tester service, drives the run through the tester object and user
 * prompts, waits for messages, and stores the captured traffic as a QIvalidationhelper in the
 * shared list. ValidateTest then passes the first stored helper to ValidateSubtest.
 * ValidateSubtest walks the captured phases in order, from a baseline phase through negotiation to
 * a later baseline phase, and adds sub-results to the test's result object. ExecuteTestcase must
 * run with the case selected before ValidateTest, or the list is empty.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
    public class TD_1_16_2_1_MPP_PTX_FOD_MPLA_PARAM_CHECK_P3 : iTestCase
    {
        #region Private Members
        /// <summary>
        /// Tester communication object taken from GetTesterCommCfgObject(false); every tester and
        /// helper call in this class goes through it via ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets. ExecuteTestcase appends one per selected run, and ValidateTest
        /// reads only the entry at index 0, so a second run's capture is never validated unless the
        /// list is replaced.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the tester communication object and the list of validation helpers.
        /// </summary>
        public TD_1_16_2_1_MPP_PTX_FOD_MPLA_PARAM_CHECK_P3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region ICUEtesterCase(Interface) Implementation
        /// <summary>
        /// Gets or sets the details of the test case.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// This class property instantiates <see cref="ObjComm"/> to facilitate QI communication and implement QI operations.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// This property is used to return the Validation helper class elements
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }
        /// <summary>
        /// This function intializes the test instruments.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // The service is started before the selection check and stopped after it, so it runs
            // for this test ID even when the case is not selected and nothing is captured.
            ObjComm.Start_Service(testCase.TestId, null, false, 1000);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same 360 coil value goes to the run start, the power-up step and the stored
                // capture; only the DUT check is issued with the 128 coil.
                CoilType actualcointet = CoilType.Coil_Type360;

                ObjComm.startTestCase_MPP((int)PMCPower_Mode.mpp15, actualcointet, MPP_TestCase_Phase.PassiveForeignObjectDetection, true, true, null, 2, 0, false);

                // The DUT check on the 128 coil is issued before the 360 kHz power-up step, and
                // both come after startTestCase_MPP has set the mode and phase.
                ObjComm.Pol_UserInteractions(TestAction.CheckDut, CoilType.Coil_Type128, true, true);

                ObjComm.Pol_UserInteractions(TestAction.PowerUp360KHz, actualcointet, true, true);

                // Called before Getupdatedmsgs so that the capture is read only after this wait
                // returns; 10 and 180 are passed as given, with the current firmware message
                // count.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Wraps the updated messages as a baseline capture tagged with the 360 coil;
                // ValidateSubtest later reads its QIPhaseControl and FWassersionMsgs.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.baseline, actualcointet));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return result;
        }
        /// <summary>
        /// This function verifies the results
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool result = false;
            // Indexes the first stored capture. If ExecuteTestcase skipped an unselected case, the
            // list is empty and this throws ArgumentOutOfRangeException outside the try in
            // ValidateSubtest.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return result;
        }

        /// <summary>
        /// Each phase lookup starts from the index of the phase found before it, so later checks
        /// only see traffic after earlier phases. A missing phase stops the walk and records an
        /// Incomplete sub-result instead. Sub-results 1 and 3 are added only on those missing-data
        /// paths, so a full walk adds 2, 4 and 5.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool result_ = false;
            try
            {
                var subtestsub = new QITestResult("TD_1_16_2_1 : Establish communication with BSUT", 1);
                var testaderesp = new QITestResult("TD_1_16_2_1 : Verify TPR's PLAPX packet", 2);
                var t_pttestsub = new QITestResult("TD_1_16_2_1 : Verify PTphase 15W power", 3);
                var testaderespgc= new QITestResult("TD_1_16_2_1 : Verify PTx gCoil_Rx", 4);
                var nakrespsub = new QITestResult("TD_1_16_2_1 : Verify NAK response for PLAX packet", 5);

                // First anchor: a baseline collection phase searched from index 0 with the Ping
                // message type; its index is where the negotiation search starts.
                var Ptveriphasecntl360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.BASELINE_COLLECTION, 0, 0, MsgType.Ping, 0);
                if (Ptveriphasecntl360 != null)
                {
                    // Negotiation phase searched from the baseline phase's index with the
                    // Specific_Request type; both the parameter write check and the Get_Request
                    // check read its messages.
                    var txphase360Kh = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, Ptveriphasecntl360.index, 0, MsgType.Specific_Request, 0);
                    if (txphase360Kh != null)
                    {

                        // Looks up the Set_Sys_Op_Param message decoded as SysOpWrCoilG among the
                        // negotiation messages, passing 10000 as the last argument; its elements
                        // hold the three values checked below.
                        var qiMsgadeRequest = ObjComm.obj_MPPhelper.GetExpectedQIMessage(txphase360Kh.qIMsgs, MsgType.Set_Sys_Op_Param, MsgDecodedEnum.SysOpWrCoilG,10000);
                        if (qiMsgadeRequest != null)
                        {
                            var alphaFm = ExtensionMethods.GetMsgElement(qiMsgadeRequest.iMsgElements, MsgDecodedEnum.WriteAlphaFMrq);
                            var alphafn_dc= ExtensionMethods.GetMsgElement(qiMsgadeRequest.iMsgElements, MsgDecodedEnum.WriteAlphaFMDCrq);
                            var gcoil_tx = ExtensionMethods.GetMsgElement(qiMsgadeRequest.iMsgElements, MsgDecodedEnum.SysOpWrCoilG);
                            // All three checks write to the same sub-result; an Incomplete from
                            // any of them stays, so it is Passed only when all three match.
                            if (alphaFm != null)
                            {
                                // The first check writes PASS directly because nothing has set
                                // this sub-result yet; the later checks can only keep it at PASS.
                                // Example: values 260, 4080 and 9999 give PASS, PASS, then
                                // Incomplete.
                                if (alphaFm.ParamValue == 260)
                                    testaderesp.UpdateTestResult(TestResult.PASS);
                                else
                                {
                                    testaderesp.UpdateTestResult(TestResult.INCOMPLETE);
                                    testaderesp.UpdateTestDesc("Alpha_FM field was not updated with default value");
                                }
                            }
                            else
                            {
                                testaderesp.UpdateTestResult(TestResult.INCOMPLETE);
                                testaderesp.UpdateTestDesc("AlphaFM data not found, verify setup and rerun");
                            }

                            if (alphafn_dc != null)
                            {
                                // The ternary keeps an Incomplete set by the AlphaFM check;
                                // writing PASS unconditionally here would hide that mismatch.
                                if (alphafn_dc.ParamValue == 4080)
                                    testaderesp.UpdateTestResult(testaderesp.TestResult == TestResult.INCOMPLETE ? TestResult.INCOMPLETE : TestResult.PASS);
                                else
                                {
                                    testaderesp.TestResult = TestResult.INCOMPLETE;
                                    testaderesp.UpdateTestDesc("Alpha_FM_DC field was not updated with default value");
                                }
                            }
                            else
                            {
                                testaderesp.TestResult = TestResult.INCOMPLETE;
                                testaderesp.UpdateTestDesc("AlphaFM_DC data not found, verify setup and rerun");
                            }

                            if (gcoil_tx != null)
                            {
                                if (gcoil_tx.ParamValue == 10000)
                                    testaderesp.UpdateTestResult(testaderesp.TestResult == TestResult.INCOMPLETE ? TestResult.INCOMPLETE : TestResult.PASS);
                                else
                                {
                                    testaderesp.TestResult = TestResult.INCOMPLETE;
                                    testaderesp.UpdateTestDesc("G_Coil_Tx field was not updated with 5x default value");
                                }
                            }
                            else
                            {
                                testaderesp.TestResult = TestResult.INCOMPLETE;
                                testaderesp.UpdateTestDesc("G_Coil_Tx data not found, verify setup and rerun");
                            }
                            // Ties the sub-result to the write message and its start time in
                            // milliseconds; this runs whatever the three checks decided.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testaderesp, qiMsgadeRequest, "TPR initiated PLAPX packet at " + StaticHelpers.FormatTime(qiMsgadeRequest.dStartTime, Units.MILLI));
                            testobj.AddTest(testaderesp);
                        }
                        else
                        {
                            testaderesp.UpdateTestResult(TestResult.INCOMPLETE);
                            testaderesp.UpdateTestDesc("PLAPX packet not found, verify setup and rerun");
                            testobj.AddTest(testaderesp);
                        }

                        // Finds the Get_Request decoded as RpRqAlphaFM among the negotiation
                        // messages, passing 3 as the last argument, then its GcoilRqValue
                        // response. The result is Pass when the response exists, Fail when only
                        // the request exists, and Incomplete when neither does.
                        var qiMsgadeResponse = ObjComm.obj_MPPhelper.GetExpectedQIMessage(txphase360Kh.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.RpRqAlphaFM,3);
                        if (qiMsgadeResponse != null)
                        {
                            var qiMsgcoolResp = ObjComm.obj_MPPhelper.GetQImessageResponse(txphase360Kh.qIMsgs, qiMsgadeResponse, MsgDecodedEnum.GcoilRqValue);
                            if (qiMsgcoolResp != null)
                            {
                                testaderespgc.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testaderespgc, qiMsgcoolResp, "gcoil_Rx data found at " + StaticHelpers.FormatTime(qiMsgcoolResp.dStartTime, Units.MILLI));
                                testobj.AddTest(testaderespgc);
                            }
                            else
                            {
                                testaderespgc.UpdateTestResult(TestResult.FAIL);
                                // Mapped to the request rather than the response, since there is
                                // no response message to point at.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testaderespgc, qiMsgadeResponse, "Response message not found for Get_Request[PLAP] at " + StaticHelpers.FormatTime(qiMsgadeResponse.dStartTime, Units.MILLI));
                                testobj.AddTest(testaderespgc);
                            }
                        }
                        else
                        {
                           testaderespgc.UpdateTestResult(TestResult.INCOMPLETE);
                            testaderespgc.UpdateTestDesc("Get_Request[PLAP] was not found, Verify setup and rerun");
                            testobj.AddTest(testaderespgc);
                        }

                        // Second baseline collection phase, searched from the negotiation phase's
                        // index with the Get_Sys_Op_Param type; the PLA packet and its response
                        // are taken from its messages.
                        var Ptveriphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.BASELINE_COLLECTION, txphase360Kh.index, 0, MsgType.Get_Sys_Op_Param, 0);
                        if (Ptveriphase != null)
                        {
                            // This is only a gate that requires some firmware assertion message
                            // with EloadValue 1071. The timing anchor is found separately on the
                            // next line as the first EloadEnd message, which need not be the same
                            // message.
                            var msgLOadEnd = QIPktData.FWassersionMsgs.Find(x=> x.EloadValue == 1071);
                            if (msgLOadEnd != null)
                            {
                                var msgLoadEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.EloadEnd);
                                if (msgLoadEnd != null)
                                {
                                    // Takes the first LoadMotify message whose start is at least
                                    // 60 after the EloadEnd start time, in dStartTime units;
                                    // earlier LoadMotify packets are skipped.
                                    var qingpa = Ptveriphase.qIMsgs.Find(x => x.msgType == MsgType.LoadMotify && x.dStartTime >= msgLoadEnd.dStartTime + 60);
                                    if (qingpa != null)
                                    {
                                        var qinakresp = ObjComm.obj_MPPhelper.GetQImessageResponse(Ptveriphase.qIMsgs, qingpa, MsgDecodedEnum.ResponsePLAPX);
                                        if (qinakresp != null)
                                        {
                                            // NAK is the expected answer to this packet, so a NAK
                                            // passes and any other response type fails.
                                            if (qinakresp.msgType == MsgType.NAK)
                                            nakrespsub.UpdateTestResult(TestResult.PASS);
                                            else
                                                nakrespsub.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(nakrespsub, qinakresp, qinakresp.msgType.ToString() + " Response message found at " + StaticHelpers.FormatTime(qinakresp.dStartTime, Units.MILLI));
                                            testobj.AddTest(nakrespsub);
                                        }
                                        else
                                        {
                                            nakrespsub.UpdateTestResult(TestResult.INCOMPLETE);
                                            nakrespsub.UpdateTestDesc("Response for PLA packet at " + StaticHelpers.FormatTime(qingpa.dStartTime, Units.MILLI) + " was not found, verify setup and rerun");
                                            testobj.AddTest(nakrespsub);
                                        }
                                    }
                                    else
                                    {
                                        nakrespsub.UpdateTestResult(TestResult.INCOMPLETE);
                                        nakrespsub.UpdateTestDesc("PLAX packet was not found, verify setup and rerun");
                                        testobj.AddTest(nakrespsub);
                                    }
                                }
                                else
                                {
                                    t_pttestsub.UpdateTestResult(TestResult.INCOMPLETE);
                                    t_pttestsub.UpdateTestDesc("Maximum load to reach 15W was not found, verify setup and rerun");
                                    testobj.AddTest(t_pttestsub);
                                }
                            }
                            else
                            {
                                t_pttestsub.UpdateTestResult(TestResult.INCOMPLETE);
                                t_pttestsub.UpdateTestDesc("Maximum load to reach 15W was not found, verify setup and rerun");
                                testobj.AddTest(t_pttestsub);
                            }
                        }
                        else
                        {
                            t_pttestsub.UpdateTestResult(TestResult.INCOMPLETE);
                            t_pttestsub.UpdateTestDesc("360KHz PT phase sequence was not found verify setup and rerun");
                            testobj.AddTest(t_pttestsub);
                        }
                    }
                    else
                    {
                        subtestsub.UpdateTestResult(TestResult.INCOMPLETE);
                        subtestsub.UpdateTestDesc("360KHz Neg phase was not found verify setup and rerun");
                        testobj.AddTest(subtestsub);
                    }
                }
                else
                {
                    subtestsub.UpdateTestResult(TestResult.INCOMPLETE);
                    subtestsub.UpdateTestDesc("128KHz Power transfer phase was not found verify setup and rerun");
                    testobj.AddTest(subtestsub);
                }

            }
            catch (Exception ex)
            {
                // Logs the exception with the test ID. Sub-results added before the throw stay on
                // testobj, and later ones are not added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return result_;
        }
        #endregion
    }

}
