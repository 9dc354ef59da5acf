/*
 * Captures one Qi message log with the reference P1 coil and then grades that log for the
 * over-voltage check after a load change. ExecuteTestcase must run first: it prompts for coil
 * removal and placement, waits for messages and appends the capture to qIvalidationhelpers, which
 * ValidateTest reads. ValidateSubtest locates the negotiation phase and then the MPP power
 * transfer phase, anchored on the first XPC or, failing that, the first XDC assertion after
 * negotiation starts. Inside that phase it looks for a NAK response, then an 80 mA load assertion,
 * then the peak voltage of fixed-length packets near that assertion. Each check becomes a subtest
 * added to testCase.TestResultObject, and a missing step stops the checks that follow it.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using global::QiDataResultsModel;
using PelvoTec;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Power_Delivery_Requirements
{
    /// <summary>
    ///  1.7.4	Over Voltage Protection due to Load Dump on Receiver (P2, P3)       
    /// </summary>
    public class TD_1_7_4_MPP_PTX_POW_OVP_DUE_TO_LOADDUMP_ON_RECEIVER_P2_P3 : iTestCase
    {
        #region Private Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase, one entry per capture; ValidateTest grades only index 0, and
        /// an empty list yields a MANUAL verdict.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        public TD_1_7_4_MPP_PTX_POW_OVP_DUE_TO_LOADDUMP_ON_RECEIVER_P2_P3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starting empty means a run where the test is not selected leaves nothing to
            // validate, which ValidateTest reports as MANUAL.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool retValue = false;
            // Start_Service and Stop_Service bracket the run, and the stop call is reached whether
            // or not the test was selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType eCoilsel = CoilType.REFERENCE_MID_POWER_P1;

                m_ObjComm.startTestCase_MPP(12, eCoilsel, MPP_TestCase_Phase.PTX_Only);
                // The user is first prompted to remove any coil and then to place the selected
                // one, so the capture below begins after a fresh placement.
                m_ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.NO_COIL, true);
                m_ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, eCoilsel, true);
                m_ObjComm.waitforvalidMsgs(10, 600, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The messages collected so far are stored together with the coil used, and this
                // entry is what ValidateTest later reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.GENERIC, eCoilsel));
            }
            
            ObjComm.Stop_Service(testCase.TestId);
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubtest adds its subtests to the same TestResultObject; its current
                // TestResult is then passed back through UpdateTestResult.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.MANUAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return retValue;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bretVal = false;
            try
            {
                QITestResult ClassIPtest = new QITestResult("TD_1_7_4 : Verify power transfer phase", 1);
                QITestResult NAK_test = new QITestResult("TD_1_7_4 : Verify NAK response before load current to 80mA", 2);
                QITestResult Irect1checktest = new QITestResult("TD_1_7_4 : Verify load current switching to 80mA", 4);
                QITestResult Vrectmaxcheck = new QITestResult("TD_1_7_4 : Verify and measure Vrect_max after change in load current", 4);
                string textformat = "##.##0";
                // Fetches the negotiation phase. If it is absent, only the phase subtest is
                // reported, as MANUAL, at the outer else.
                QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.BPP_GRL_INTERNAL_OPERATING_POINT); // fetching negotiation phase
                if (qIPhase_Neg != null)
                {
                    // Both searches start after the first message of the negotiation phase and
                    // take the earliest match of each assertion type.
                    AssersionMsg ClassLotxce = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && x.msgType == MsgType.XPC); //checking power transfer phase was started
                    AssersionMsg ClassHItxce = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && x.msgType == MsgType.XDC);//checking power transfer phase was started

                    QIPhaseControl qIpowertransfer = null;
                    // XPC is tried first; XDC is used only when there is no XPC assertion or when
                    // the XPC one does not yield a phase.
                    if (ClassLotxce != null) //order of below if conditions  
                        qIpowertransfer = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, ClassLotxce, Phase_Type.MPP_Power_transfer_phase);
                    if (qIpowertransfer == null && ClassHItxce != null)
                        qIpowertransfer = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, ClassHItxce, Phase_Type.MPP_Power_transfer_phase); //  fetching power transfer phase
                    if (qIpowertransfer != null)
                    {
                        // These packets are the candidates whose PTx response is checked for a
                        // NAK.
                        List<QIMsg> plQimsgs = qIpowertransfer.qIMsgs.FindAll(x => x.msgType == MsgType.HEADERIP || x.msgType == MsgType.PP_FIRST_BYTE_IN_FIXED_LENGTH_PACKETS);
                        if (plQimsgs.Count > 0)
                        {
                            QIMsg Ciptest_Entry = null;
                            bool IsNAKfound = false;
                            foreach (QIMsg msg in plQimsgs)
                            {
                                // The first candidate packet that has a NAK response pattern wins,
                                // and the loop breaks so later packets are not examined.
                                Ciptest_Entry = ObjComm.obj_MPPhelper.getPTXResponsePattern(qIpowertransfer.qIMsgs, msg, MsgType.NAK);
                                if (Ciptest_Entry != null)
                                {
                                    IsNAKfound = true;
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(NAK_test, Ciptest_Entry, "NAK response was observed at " + Ciptest_Entry.dStartTime.FormatTime(Units.MILLI));
                                    NAK_test.UpdateTestResult(TestResult.PASS);
                                    break;
                                }
                            }
                            if (!IsNAKfound)
                            {
                                NAK_test.UpdateTestDesc("NAK response was not observed, verify setup and rerun");
                                NAK_test.UpdateTestResult(TestResult.MANUAL);
                            }
                            testobj.AddTest(NAK_test);
                            // The 80 mA search covers all assertions in the capture, not just
                            // those inside the power transfer phase; if none matches, the
                            // Vrect_max subtest is not added.
                            AssersionMsg Irect_1_assertion = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 80d); //fetching load assertion after reaching OP phase
                            if (Irect_1_assertion != null)
                            {
                                Irect1checktest.UpdateTestResult(TestResult.PASS); //updating clause pass result
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Irect1checktest, Irect_1_assertion, "Target load current switched at " + Irect_1_assertion.dStartTime.FormatTime(Units.MILLI));
                                testobj.AddTest(Irect1checktest);
                                /* Vrectmax subtest*/
                                List<QIMsg> deciPcktlist = QiPktData.qIMsgs.FindAll(x => x.dStartTime > Irect_1_assertion.dStartTime - 1 && x.msgType == MsgType.PP_FIRST_BYTE_IN_FIXED_LENGTH_PACKETS && x.dStartTime < Irect_1_assertion.dStartTime + 1);
                                if (deciPcktlist.Count > 0)
                                {
                                    double dmin, dmax;
                                    QIMsg maxMsg = null, minMsg = null;
                                    ObjComm.obj_MPPhelper.measureMinAndMaxVoltageLimit(deciPcktlist, out dmin, out dmax, out minMsg, out maxMsg);
                                    // The limit is strict, so a peak of exactly 20.4 gives FAIL.
                                    if (dmax < 20.4)
                                        Vrectmaxcheck.UpdateTestResult(TestResult.PASS);
                                    else
                                        Vrectmaxcheck.UpdateTestResult(TestResult.FAIL);
                                    dmax = Math.Round(dmax, 3);
                                    // The mapped window opens 0.008 before the peak packet's start
                                    // and lasts 0.003; a peak at 2.500 maps to 2.492–2.495.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Vrectmaxcheck, maxMsg.GlobalPktIndex,
                                     maxMsg.dStartTime - 0.008, maxMsg.dStartTime - 0.008 + 0.003, "Measured Vrect_Max voltage is: " + dmax.ToString(textformat) + "V, limit [<20.4V].");
                                }
                                else
                                {
                                    Vrectmaxcheck.UpdateTestDesc("unable to measure Vrect max after 80mA load current");
                                    Vrectmaxcheck.UpdateTestResult(TestResult.MANUAL);
                                }
                                testobj.AddTest(Vrectmaxcheck);
                            }
                            else
                            {
                                Irect1checktest.UpdateTestResult(TestResult.MANUAL);
                                Irect1checktest.UpdateTestDesc("80mA load current configuration was not found. Verify setup and rerun.");
                                testobj.AddTest(Irect1checktest);
                            }
                        }
                        else
                        {
                            // No candidate packets in the phase means only the NAK subtest is
                            // reported, and the load and voltage checks are skipped.
                            NAK_test.UpdateTestDesc("PLA packet was not found in PT phase, verify setup and rerun");
                            NAK_test.UpdateTestResult(TestResult.MANUAL);
                            testobj.AddTest(NAK_test); //add test to clause result
                        }
                    }
                    else
                    {
                        // The power transfer subtest is only ever added when one of the two phases
                        // is missing.
                        ClassIPtest.UpdateTestResult(TestResult.MANUAL);
                        ClassIPtest.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                        testobj.AddTest(ClassIPtest); //add test to clause result
                    }
                }
                else
                {
                    ClassIPtest.UpdateTestResult(TestResult.MANUAL);
                    ClassIPtest.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun");
                    testobj.AddTest(ClassIPtest); //add test to clause result
                }

            }

            catch (Exception exception)
            {
                // Exceptions are logged, and any subtests added before the failure stay in the
                // result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + exception);
            }
            return bretVal;
        }
    }
}
