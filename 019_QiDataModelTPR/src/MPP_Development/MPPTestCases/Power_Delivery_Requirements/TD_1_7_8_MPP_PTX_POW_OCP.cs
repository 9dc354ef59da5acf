/*
 * Runs an MPP transmitter over-current protection test case. ExecuteTestcase drives the hardware
 * sequence: it checks the short fixture, starts the tester service, sets a Vrect compensation flag
 * and configures the rectifier load. It then removes and re-places the test coil, waits for
 * messages and stores one validation helper. ValidateTest must run after ExecuteTestcase, because
 * it reads that list and passes its first entry to ValidateSubtest. ValidateSubtest walks the
 * captured packets as a decision tree and adds up to five numbered sub-results. Pass or fail is
 * reported only through the test result objects; every shown method returns a local flag that is
 * never set, so each returns false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;
using Newtonsoft.Json;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Power_Delivery_Requirements
{
    /// <summary>
    /// Implements iTestCase; the three public properties expose the comm configuration, the test
    /// details and the captured validation data to the calling framework.
    /// </summary>
    public class TD_1_7_8_MPP_PTX_POW_OCP : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Contains Validation info
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


        /// <summary>
        /// Returns a TestCaseDetails
        /// </summary>
        public TestCaseDetails testCase 
        { 
            get { return testObj; } 
            set { testObj = value; } 
        }

        /// <summary>
        /// Returns a QI Comm Configuration
        /// </summary>
        public QI_TesterCommCfg ObjComm 
        { 
            get { return m_ObjComm; } 
            set { m_ObjComm = value; } 
        }

        /// <summary>
        /// Validation flow
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers 
        { 
            get { return _qivalidation; } 
            set { _qivalidation = value; } 
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public TD_1_7_8_MPP_PTX_POW_OCP()
        {
            // The comm configuration comes from a static accessor rather than a new instance. The
            // empty list means ValidateTest records a Warning if ExecuteTestcase never adds a
            // capture.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Executes TD_1_7_8 test case 
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool blnPass = false;
            // Without the short fixture nothing runs and the user is only shown a message. The
            // validation list stays empty, so ValidateTest later records a Warning.
            if(FWAppObj.FWHost.IsShortFixtureConnected)
            {
                //Start tester service
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                // This flag is set before the test and cleared after Stop_Service on the same
                // branch, so it is only raised while the service runs.
                FWAppObj.FWHost.RTDataManager.enable_Vrect_comp_OCP_Test = true;
                // When the case is not selected, the service is still started and stopped, but
                // nothing is captured.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    
                    CoilType tprCoilType = CoilType.TPP;
                    // The configured OCP load value is cast to int and sent to the rectifier load
                    // board before the MPP test case starts.
                    int configRectLoadResistorValue = (int)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.MPP_TPR_OCP_Load);
                    ObjComm.objTester.ObjTesterAPI.configureRPCB(configRectLoadResistorValue);
                    ObjComm.startTestCase_MPP(9, tprCoilType, MPP_TestCase_Phase.Connection, true, true, null, 0, 0, false, true, -1);

                    //Remove TPR
                    ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.PTx, true, true, false);
                    //Place TPR again
                    ObjComm.Pol_UserInteractions(TestAction.Place, tprCoilType, true, true, false);
                                            
                    // Blocks until the tester reports valid messages; the numeric arguments are
                    // passed through unchanged.
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                    // Snapshots the messages captured during this run. ValidateTest reads only
                    // index 0, so a second run in the same instance appends an entry that is never
                    // validated.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, tprCoilType));
                    

                }
                //Stop QI Communication
                ObjComm.Stop_Service(testCase.TestId);
                FWAppObj.FWHost.RTDataManager.enable_Vrect_comp_OCP_Test = false;
            }
            else
            {

                FWAppObj.FWHost.ShowMessage("The short circuit board was not connected and trying to run OCP test cases, Please connect the short circuit board as per the user guide provided in the Help folder and re-run the OCP test cases." );
            }

            return blnPass;
        }

        public bool ValidateTest()
        {
            bool blnPass = false;
            // An empty list means ExecuteTestcase captured nothing (no fixture, case not selected,
            // or not run), so a setup Warning is recorded instead.
            if (qIvalidationhelpers.Count>0)
            {     
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);                
                // Runs after ValidateSubtest has added its sub-results, and passes the object's
                // current result back into UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return blnPass;
        }
        /// <summary>
        /// Validate the test case result for MPPReceiver
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool blnPass = false;
          
            try
            {
                // These are sub-results 1 to 5. Each one is added to testobj only if the decision
                // tree below reaches it. Sub-result 1 is added only when the negotiation or power
                // transfer phase is missing.
                QITestResult TD_1_07_08_TestCase = new QITestResult("TD_1_7_8 : Verify power transfer phase", 1);
                QITestResult TD_1_07_08_TestVrect_Ramping = new QITestResult("TD_1_7_8 : Verify initial load current and voltage level", 2);
                QITestResult TD_1_07_08_TestVrect_Stable = new QITestResult("TD_1_7_8 : Verify control stability", 3);
                QITestResult TD_1_07_08_TestVout_Shrtcntrl = new QITestResult("TD_1_7_8 : Verify TPR rectified load is shorted", 4);
                QITestResult TD_1_07_08_TestVout_PeakCurr = new QITestResult("TD_1_7_8 : Measure TPR peak coil AC current", 5);
                // Format string for Vrect in the ramping description; for example, 14.0234 is
                // shown as "14.023".
                string TD_1_07_08vFormat = "##.##0";
                // Get the messages
                QIPhaseControl qiphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase);
                if (qiphase != null)
                {
                    //Get the first XCE packet after negotiation
                    AssersionMsg msg_xce_idealLast = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qiphase.qIMsgs.First().iMsgInd && x.msgType == MsgType.Extended_Identification);
                    AssersionMsg msgctrlerror = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qiphase.qIMsgs.First().iMsgInd && x.msgType == MsgType.CRT);
                    QIPhaseControl qiphase_pt = null;
                    if (msg_xce_idealLast != null)
                        qiphase_pt = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, msg_xce_idealLast, Phase_Type.Power_transfer_Phase);

                    if (qiphase_pt == null && msgctrlerror!=null)
                        qiphase_pt = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, msgctrlerror, Phase_Type.Power_transfer_Phase);
                    if (qiphase_pt != null)
                    {
                        //Get the coil current peak value at the minimum or max power target  which ever is least sampls counts
                        //and ensure that it is less than the expected peak coil current 6.7A
                        AssersionMsg msgLoadRampEnd = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.CRT && x.iMsgInd > qiphase_pt.qIMsgs.First().iMsgInd);
                        if (msgLoadRampEnd != null)
                        {
                            msg_xce_idealLast = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Extended_Identification && x.iMsgInd > msgLoadRampEnd.iMsgInd);
                            if (msg_xce_idealLast != null)
                            {
                                // FindLast picks the latest XIDStable message in the power
                                // transfer phase that comes before that Extended_Identification,
                                // which is the stable point just before it.
                                QIMsg msgXCE_stable = qiphase_pt.qIMsgs.FindLast(x => x.msgType == MsgType.XIDStable && x.iMsgInd < msg_xce_idealLast.iMsgInd);
                                if (msgXCE_stable != null)
                                {
                                    double Vrect, Iout, Vout, dStableStart, dStableDuration, Vrect_min, Vrect_max;
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(msgXCE_stable.dStartTime, out Vrect, out Iout, out Vout, out dStableStart, out dStableDuration, "");
                                    double targetVoltage = 14;
                                    // The Vrect acceptance window is derived from a fixed 14 V
                                    // target by the helper.
                                    ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(targetVoltage, out Vrect_min, out Vrect_max);
                                    // Two checks are applied in turn: the Vrect window, then an
                                    // Iout threshold of 1.05. For example, Vrect inside the window
                                    // with Iout 0.9 gives PASS and then Warning; the outcome
                                    // depends on how UpdateTestResult combines the two calls.
                                    TD_1_07_08_TestVrect_Ramping.UpdateTestResult((Vrect >= Vrect_min && Vrect <= Vrect_max) ? TestResult.PASS : TestResult.Warning);
                                    TD_1_07_08_TestVrect_Ramping.UpdateTestResult((Iout < 1.05) ? TestResult.Warning : TestResult.PASS);
                                    string strRampingDesc = "";
                                    // The same 1.05 threshold selects the description. Below it,
                                    // the 15W message is used; otherwise the description carries
                                    // the Vrect value and the stable start time.
                                    if (Iout < 1.05)
                                        strRampingDesc = "Target power 15W not reached";
                                    else
                                        strRampingDesc = "Vrect_Target " + Vrect.ToString(TD_1_07_08vFormat) + "V found at: " + StaticHelpers.FormatTime(dStableStart, Units.mS) + ".";
                                    Vrect = Math.Round(Vrect, 3);
                                    // Links sub-result 2 to the stable packet's global index and
                                    // to the window from dStableStart to dStableStart +
                                    // dStableDuration.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TD_1_07_08_TestVrect_Ramping, msgXCE_stable.GlobalPktIndex, dStableStart, dStableStart + dStableDuration, strRampingDesc);
                                    testobj.AddTest(TD_1_07_08_TestVrect_Ramping, true);

                                    // Sub-result 3 is added only when Iout reaches 1.05. For
                                    // example, Iout 1.2 adds a PASS, while Iout 0.9 leaves
                                    // sub-result 3 out entirely.
                                    if (Iout >= 1.05)
                                    {
                                        TD_1_07_08_TestVrect_Stable.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TD_1_07_08_TestVrect_Stable, msgXCE_stable, "Stable XCE packet found at: " + StaticHelpers.FormatTime(msgXCE_stable.dStartTime, Units.mS) + ".");
                                        testobj.AddTest(TD_1_07_08_TestVrect_Stable, true);
                                    }

                                    // The first Short_Fixture peripheral assertion after the
                                    // stable packet is taken as the moment the fixture acted on
                                    // the rectified load.
                                    AssersionMsg msgShrtCntrl = QiPktData.FWassersionMsgs.Find(x => x.pheripheralSet == HW_PheripheralSet.Short_Fixture && x.iMsgInd > msgXCE_stable.iMsgInd);
                                    if (msgShrtCntrl != null)
                                    {
                                        AssertionMsgElement msgShrtCntlRectShorted = msgShrtCntrl.assertionMsgElements.Find(x => x.msgDecoded == AssertionmsgDecoded.Msg_ActiveRectLoadSw1_RectLoad1Ctrl);
                                        // Only a rectifier-load control element with ParamValue
                                        // exactly 2 passes. A missing element or any other value
                                        // gives the Warning below.
                                        if (msgShrtCntlRectShorted != null && msgShrtCntlRectShorted.ParamValue == 2)
                                        {
                                            TD_1_07_08_TestVout_Shrtcntrl.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TD_1_07_08_TestVout_Shrtcntrl, msgShrtCntrl, "TPR Rectifier load shorted at " + StaticHelpers.FormatTime(msgShrtCntrl.dStartTime, Units.mS) + ".");
                                            testobj.AddTest(TD_1_07_08_TestVout_Shrtcntrl, true);
                                        }
                                        else
                                        {
                                            TD_1_07_08_TestVout_Shrtcntrl.UpdateTestResult(TestResult.Warning);
                                            TD_1_07_08_TestVout_Shrtcntrl.UpdateTestDesc("TPR rectified load current was not shorted");
                                            testobj.AddTest(TD_1_07_08_TestVout_Shrtcntrl, true);
                                        }

                                        // Peak coil current is read from the first FOD_Status
                                        // assertion after the short-control message. The search is
                                        // not limited to the power transfer phase.
                                        AssersionMsg msgShrtCntlData = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.FOD_Status && x.iMsgInd > msgShrtCntrl.iMsgInd);
                                        if (msgShrtCntlData != null)
                                        {
                                            AssertionMsgElement msgShrtCntlpeakiElement = msgShrtCntlData.assertionMsgElements.Find(x => x.msgDecoded == AssertionmsgDecoded.Msg_TPRbdCoilCurrentPeak);
                                            if (msgShrtCntlpeakiElement != null)
                                            {
                                                double peakicoilData = msgShrtCntlpeakiElement.DecodedVal;
                                                // This is a strict less-than: 6.69 passes, while 6.7
                                                // or above is the only FAIL this method records.
                                                if (peakicoilData < 6.7)
                                                    TD_1_07_08_TestVout_PeakCurr.UpdateTestResult(TestResult.PASS);
                                                else TD_1_07_08_TestVout_PeakCurr.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TD_1_07_08_TestVout_PeakCurr, msgShrtCntlData, string.Format("Measured TPR coil current peak value is: {0}A at {1}, Limit [< 6.7]A", peakicoilData, StaticHelpers.FormatTime(msgShrtCntlData.dStartTime, Units.mS)));
                                                testobj.AddTest(TD_1_07_08_TestVout_PeakCurr, true);
                                            }
                                            else
                                            {
                                                // The FOD_Status message was found but had no
                                                // peak-current element, so sub-result 5 gets a setup
                                                // Warning.
                                                TD_1_07_08_TestVout_PeakCurr.UpdateTestResult(TestResult.Warning);
                                                TD_1_07_08_TestVout_PeakCurr.UpdateTestDesc("Unable to measure TPR Coil AC current, Verify setup and rerun");
                                                testobj.AddTest(TD_1_07_08_TestVout_PeakCurr, true);
                                            }
                                        }
                                        else
                                        {
                                            TD_1_07_08_TestVout_PeakCurr.UpdateTestResult(TestResult.Warning);
                                            TD_1_07_08_TestVout_PeakCurr.UpdateTestDesc("Unable to measure TPR Coil AC current, Verify setup and rerun");
                                            testobj.AddTest(TD_1_07_08_TestVout_PeakCurr, true);
                                        }
                                    }
                                    else
                                    {
                                        // There was no short-fixture assertion, so sub-result 4
                                        // gets a Warning and sub-result 5 is never added.
                                        TD_1_07_08_TestVout_Shrtcntrl.UpdateTestResult(TestResult.Warning);
                                        TD_1_07_08_TestVout_Shrtcntrl.UpdateTestDesc("TPR rectified load current was not shorted");
                                        testobj.AddTest(TD_1_07_08_TestVout_Shrtcntrl, true);
                                    }
                                }
                                else
                                {
                                    // There was no XIDStable before the post-ramp
                                    // Extended_Identification, so sub-results 2, 4 and 5 are never
                                    // added.
                                    TD_1_07_08_TestVrect_Stable.UpdateTestResult(TestResult.Warning);
                                    TD_1_07_08_TestVrect_Stable.UpdateTestDesc("Stable XCE packet was not found. Verify setup and rerun.");
                                    testobj.AddTest(TD_1_07_08_TestVrect_Stable, true);
                                }
                            }
                            else
                            {
                                TD_1_07_08_TestVrect_Stable.UpdateTestResult(TestResult.Warning);
                                TD_1_07_08_TestVrect_Stable.UpdateTestDesc("Stable XCE packet was not found. Verify setup and rerun.");
                                testobj.AddTest(TD_1_07_08_TestVrect_Stable, true);
                            }
                        }
                        else
                        {
                            // There was no CRT after the power transfer phase started, so only
                            // sub-result 2 is recorded, as a Warning.
                            TD_1_07_08_TestVrect_Ramping.UpdateTestResult(TestResult.Warning);
                            TD_1_07_08_TestVrect_Ramping.UpdateTestDesc("Load ramp was not completed. Verify setup and rerun.");
                            testobj.AddTest(TD_1_07_08_TestVrect_Ramping, true);
                        }
                    }
                    else
                    {
                        // Neither anchor led to a power transfer phase, so only sub-result 1 is
                        // recorded.
                        TD_1_07_08_TestCase.UpdateTestResult(TestResult.Warning);
                        TD_1_07_08_TestCase.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                        testobj.AddTest(TD_1_07_08_TestCase, true);
                    }
                }
                else
                {
                    // No negotiation phase was found, so no anchors can be searched and only
                    // sub-result 1 is recorded.
                    TD_1_07_08_TestCase.UpdateTestResult(TestResult.Warning);
                    TD_1_07_08_TestCase.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun");
                    testobj.AddTest(TD_1_07_08_TestCase, true);
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, (testCase.TestId) + " --> ValidateTest()" + e);
            }

            // Always false here; the outcome is carried by the sub-results added to testobj.
            return blnPass;
        }




    }
}
