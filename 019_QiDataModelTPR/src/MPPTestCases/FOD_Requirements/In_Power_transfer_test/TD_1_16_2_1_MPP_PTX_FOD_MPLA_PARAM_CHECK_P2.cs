/*
 * Runs and checks an MPP in-power-transfer test. ExecuteTestcase starts the tester service, drives
 * a session with automatic coil selection, waits for traffic and stores the captured message set
 * in qIvalidationhelpers. ValidateTest later hands the first stored set to ValidateSubtest.
 * ValidateSubtest walks a chain of phases: a 128 kHz power-transfer phase, then a 350 kHz
 * negotiation phase, then a 350 kHz 95 W power-transfer phase. Each check records its outcome as a
 * sub-result on the test's result object. The boolean returns stay false.
 */
using System.Collections.Generic;
using TelroTra;
using LordeLix;
using TelbeTix;
using AppFrameWork;
using QiDataResultsModel;
using TelroTraTPR;
using System.Windows.Forms;
using System;

namespace QiDataModelTPR.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
    /// <summary>
    /// Holds the tester communication object taken in the constructor, the test case details and
    /// the captured message sets. The caller must set testCase before calling ExecuteTestcase or
    /// ValidateTest, since both dereference it.
    /// </summary>
    public class TD_1_16_2_1_MPP_PTX_FOD_MPLA_PARAM_CHECK_P2 : iTestCase
    {
        #region const
        #endregion
        #region fields
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds one entry per run in which the test is selected, and ValidateTest
        /// reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Enums
        #endregion

        #region ctor

        public TD_1_16_2_1_MPP_PTX_FOD_MPLA_PARAM_CHECK_P2()
        {
            // Takes whatever object GetTesterCommCfgObject returns rather than building one. The
            // ObjComm setter can replace it later.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region Static Method

        #endregion
        #region Methods

        #endregion

        #region Properties
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Public Methods

        public bool ExecuteTestcase()
        {
            bool result = false;
            // Start_Service runs before the selection check, and Stop_Service at the end runs
            // either way. For an unselected test the service is started and stopped, but no
            // session runs and no capture is stored.
            ObjComm.Start_Service(testCase.TestId, null, false);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType coilAuto = CoilType.auto;
                ObjComm.startTestCase_MPP(1, coilAuto, MPP_TestCase_Phase.InPTPhase, true, true, null, 1);
                ObjComm.Pol_UserInteractions(TestAction.ptInitialization, CoilType.sCoil, true);

                ObjComm.Pol_UserInteractions(TestAction.Close, coilAuto, true);
                // The call blocks until waitforvalidMsgs returns, so Getupdatedmsgs on the next
                // line snapshots the traffic gathered by then. The coil stored with the helper is
                // the auto value used for the session.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE,coilAuto));
            }
            ObjComm.Stop_Service(testCase.TestId);
            
            return result;
        }

        /// <summary>
        /// Requires ExecuteTestcase to have added at least one helper. With an empty list the index
        /// 0 access throws ArgumentOutOfRangeException, outside ValidateSubtest's try block.
        /// Outcomes are written to testCase.TestResultObject, not to the return value.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return result;
        }

        /// <summary>
        /// Creates five named sub-results but adds only those its path reaches. A missing 128 kHz
        /// or negotiation phase adds just subtest1. Otherwise subtest2 (PLAPX fields) and subtest4
        /// (gCoil response) are always added, followed by either subtest5 or subtest3 for the 95 W
        /// phase checks.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool result = false;
            try
            {
                QITestResult subtest1 = new QITestResult("TD_1_16_2_1 : Establish communication with BSUT", 1);
                QITestResult subtest2 = new QITestResult("TD_1_16_2_1 : Verify TPR's PLAPX packet", 2);
                QITestResult subtest3 = new QITestResult("TD_1_16_2_1 : Verify PTphase 15W power", 3);
                QITestResult subtest4 = new QITestResult("TD_1_16_2_1 : Verify PTx gCoil_Rx", 3);
                QITestResult subtest5 = new QITestResult("TD_1_16_2_1 : Verify NAK response for PLAX packet", 4);


                // This search passes 0, while the later searches pass the index of the phase found
                // before. Each later phase is therefore looked up relative to the one found
                // earlier in the capture.
                QIPhaseControl expfirstphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, PowerTransfer_Phase.PTX_15W_128kHz_aa, 0);

                if (expfirstphase != null)
                {
                    // Passes expfirstphase.index so the negotiation phase is sought in relation to
                    // the 128 kHz phase found above. If it is missing, none of the later checks
                    // run.
                    QIPhaseControl expphasenegrenegotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, expfirstphase.index, 0,
                        PowerTransfer_Phase.PTX_15W_350kHz_aa_NEG, 0);

                    if (expphasenegrenegotiation != null)
                    {
                        // Searches only the negotiation phase's messages for a proprietary packet
                        // carrying Alpha_FM. The same 26 is the Alpha_FM value expected below.
                        QIMsg msgPLAX = ObjComm.obj_MPPhelper.GetExpectedQIMessage(expphasenegrenegotiation.qIMsgs, MsgType.PROP, MsgDecodedEnum.Alpha_FM, 26);
                        // check packet to validate
                        if (msgPLAX != null)
                        {
                            var Alphavalue = msgPLAX.iMsgElements.GetMsgElement(MsgDecodedEnum.Alpha_FM);
                            var AlphaDC = msgPLAX.iMsgElements.GetMsgElement(MsgDecodedEnum.MSG_Alpha_FM_DC);
                            var GCoil = msgPLAX.iMsgElements.GetMsgElement(MsgDecodedEnum.MSG_G_Coil_Tx);

                            // The packet is mapped into subtest2 before the field checks, so the
                            // mapping text is present whatever result the checks set.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest2, msgPLAX, "TPR initiated PLAPX packet at " + msgPLAX.dStartTime.FormatTime());

                            // The three field checks write the same subtest in turn; an error
                            // from any of them stays, so the subtest passes only when all match.
                            if (Alphavalue != null)
                            {
                                // This first check sets the result outright, PASS or
                                // ValidationError, and the two later checks keep an error once
                                // set. Example: Alpha_FM 26, Alpha_FM_DC 400 and G_Coil_Tx 50000
                                // leave subtest2 at ValidationError with the Alpha_FM_DC
                                // description.
                                if (Alphavalue.ParamValue == 26)
                                    subtest2.UpdateTestResult(TestResult.PASS);
                                else
                                {
                                    subtest2.UpdateTestResult(TestResult.ValidationError);
                                    subtest2.UpdateTestDesc("Alpha_FM field was not updated with default value");
                                }
                            }
                            else
                            {
                                subtest2.UpdateTestResult(TestResult.ValidationError);
                                subtest2.UpdateTestDesc("AlphaFM data not found, verify setup and rerun");
                            }

                            if (AlphaDC != null)
                            {
                                if (AlphaDC.ParamValue == 408)
                                    subtest2.UpdateTestResult(subtest2.TestResult == TestResult.ValidationError ? TestResult.ValidationError : TestResult.PASS);
                                else
                                {
                                    subtest2.TestResult = TestResult.ValidationError;
                                    subtest2.UpdateTestDesc("Alpha_FM_DC field was not updated with default value");
                                }
                            }
                            else
                            {
                                subtest2.TestResult = TestResult.ValidationError;
                                subtest2.UpdateTestDesc("AlphaFM_DC data not found, verify setup and rerun");
                            }

                            if (GCoil != null)
                            {
                                if (GCoil.ParamValue == 50000)
                                    subtest2.UpdateTestResult(subtest2.TestResult == TestResult.ValidationError ? TestResult.ValidationError : TestResult.PASS);
                                else
                                {
                                    subtest2.TestResult = TestResult.ValidationError;
                                    subtest2.UpdateTestDesc("G_Coil_Tx field was not updated with 5x default value");
                                }
                            }
                            else
                            {
                                subtest2.TestResult = TestResult.ValidationError;
                                subtest2.UpdateTestDesc("G_Coil_Tx data not found, verify setup and rerun");
                            }

                            // Added only after all three field checks, so the stored state
                            // reflects every field.
                            testobj.AddTest(subtest2);
                        }
                        else
                        {
                            subtest2.UpdateTestResult(TestResult.ValidationError);
                            subtest2.UpdateTestDesc("PLAPX packet not found, verify setup and rerun");
                            testobj.AddTest(subtest2);
                        }

                        // This lookup does not depend on the PLAPX result above. It runs whenever
                        // the negotiation phase exists.
                        QIMsg msgGreq = ObjComm.obj_MPPhelper.GetExpectedQIMessage(expphasenegrenegotiation.qIMsgs, MsgType.GCOIL_REQUEST, MsgDecodedEnum.MSG_Get_Request,
                            3);

                        if (msgGreq != null)
                        {
                            // A request with no response is recorded as FAIL, with the request
                            // message mapped so its time is shown. A missing request is recorded
                            // as ValidationError instead.
                            QIMsg Gcoilresponse = ObjComm.obj_MPPhelper.GetQImessageResponse(expphasenegrenegotiation.qIMsgs, msgGreq, MsgDecodedEnum.MSG_G_Coil_Rx);
                            if (Gcoilresponse != null)
                            {
                                subtest4.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest4, Gcoilresponse, "gcoil_Rx data found at " + Gcoilresponse.dStartTime.FormatTime());
                                testobj.AddTest(subtest4);
                            }
                            else
                            {
                                subtest4.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest4, msgGreq, "Response message not found for Get_Request[PLAP] at " + msgGreq.dStartTime.FormatTime());
                                testobj.AddTest(subtest4);
                            }

                        }
                        else
                        {
                            subtest4.UpdateTestResult(TestResult.ValidationError);
                            subtest4.UpdateTestDesc("Get_Request[PLAP] was not found, Verify setup and rerun");
                            testobj.AddTest(subtest4);
                        }

                        // Passes the negotiation phase's index to find the 95 W 350 kHz
                        // power-transfer phase. A missing phase or missing load assertion is
                        // reported under subtest3, and the load-modulation outcomes under
                        // subtest5.
                        QIPhaseControl expsecondphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, expphasenegrenegotiation.index, 0, PowerTransfer_Phase.PTX_95W_350kHz_aa, 0);
                        // extract msgs regarding 360KHz
                        if (expsecondphase != null)
                        {
                            // This lookup only gates the next step. It needs an assertion whose
                            // EloadValue equals 1071.0 exactly as a double, but the timing below
                            // comes from a different lookup.
                            AssersionMsg msgLoadEnd = QIPktData.FWassersionMsgs.Find(x => x.EloadValue == 1071.0);
                            if (msgLoadEnd != null)
                            {
                                // Takes the first MSG_LOADEND assertion in the whole list, not one
                                // tied to the entry found above. Its start time anchors the next
                                // search.
                                AssersionMsg msgLodend15w = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MSG_LOADEND);
                                if (msgLodend15w != null)
                                {
                                    // Picks the first load-modulation message in the 95 W phase
                                    // that starts at least 60 dStartTime units after that load
                                    // end. For example, a load end at 100 accepts a message at 160
                                    // but not one at 159.9.
                                    QIMsg msgLoadmod = expsecondphase.qIMsgs.Find(x => x.msgType == MsgType.LOADMODULATION && x.dStartTime >= msgLodend15w.dStartTime + 60);
                                    if (msgLoadmod != null)
                                    {
                                        // The subtest passes only when the response's type is
                                        // MSG__End; any other type is FAIL. Either way the
                                        // response type is written into the mapping text.
                                        QIMsg msgLoadmodrsp = ObjComm.obj_MPPhelper.GetQImessageResponse(expsecondphase.qIMsgs, msgLoadmod, MsgDecodedEnum.MSG_ReferenceQualityValue);
                                        if (msgLoadmodrsp != null)
                                        {
                                            if (msgLoadmodrsp.msgType == MsgType.MSG__End)
                                                subtest5.UpdateTestResult(TestResult.PASS);
                                            else
                                                subtest5.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest5, msgLoadmodrsp, msgLoadmodrsp.msgType + " response found at " + msgLoadmodrsp.dStartTime.FormatTime());
                                            testobj.AddTest(subtest5);
                                        }
                                        else
                                        {
                                            subtest5.UpdateTestResult(TestResult.ValidationError);
                                            subtest5.UpdateTestDesc("Response for PLA packet at " + msgLoadmod.dStartTime.FormatTime() + " was not found, verify setup and rerun");
                                            testobj.AddTest(subtest5);
                                        }
                                    }
                                    else
                                    {
                                        subtest5.UpdateTestResult(TestResult.ValidationError);
                                        subtest5.UpdateTestDesc("PLAX packet was not found, verify setup and rerun");
                                        testobj.AddTest(subtest5);
                                    }
                                }
                                else
                                {
                                    subtest3.UpdateTestResult(TestResult.ValidationError);
                                    subtest3.UpdateTestDesc("Maximum load to reach 15W was not found, verify setup and rerun");
                                    testobj.AddTest(subtest3);
                                }
                            }
                            else
                            {
                                subtest3.UpdateTestResult(TestResult.ValidationError);
                                subtest3.UpdateTestDesc("Maximum load to reach 15W was not found, verify setup and rerun");
                                testobj.AddTest(subtest3);
                            }
                        }
                        else
                        {
                            subtest3.UpdateTestResult(TestResult.ValidationError);
                            subtest3.UpdateTestDesc("360KHz PT phase sequence was not found verify setup and rerun");
                            testobj.AddTest(subtest3);
                        }
                    }

                    else
                    {
                        subtest1.UpdateTestResult(TestResult.ValidationError);
                        subtest1.UpdateTestDesc("360KHz Neg phase was not found verify setup and rerun");
                        testobj.AddTest(subtest1);
                    }

                }
                else
                {
                    subtest1.UpdateTestResult(TestResult.ValidationError);
                    subtest1.UpdateTestDesc("128KHz Power transfer phase was not found verify setup and rerun");
                    testobj.AddTest(subtest1);
                }
            }
            catch(Exception ex) 
            {
                // An exception anywhere in the chain is logged with the test id and swallowed.
                // Sub-results added before it stay on testobj, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }
                    
            return result;
        }
        #endregion

    }
}
