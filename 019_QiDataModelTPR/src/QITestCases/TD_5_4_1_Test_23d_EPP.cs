/*
 * Runs one EPP power-transfer test on the TPR#7 coil and grades it from captured packets.
 * ExecuteTestcase drives the tester and the operator prompts, then stores the captured messages as
 * a QIvalidationhelper in the shared list. ValidateTest later takes the first stored helper and
 * passes it to ValidateSubtest4. ValidateSubtest4 checks communication and regulation, then looks
 * for a rectified-voltage reading inside 7.35–7.65 V taken after about two minutes of power
 * transfer. All results go into testCase.TestResultObject, so testCase must be set and
 * ExecuteTestcase must run before ValidateTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_1_Test_23d_EPP: iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
		/// <summary>
		/// Filled by ExecuteTestcase and read by ValidateTest; an empty list tells ValidateTest
		/// that nothing was captured.
		/// </summary>
		private List<QIvalidationhelper> _qivalidation = null;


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

        /// <summary>
        /// Gets the tester communication object and starts with an empty helper list, so
        /// ValidateTest can check Count without a null test.
        /// </summary>
        public TD_5_4_1_Test_23d_EPP()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool qRet = false;
            // Non-EPP devices skip all tester work and get an NA result; ValidateTest then leaves
            // that NA in place.
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                this.ObjComm.Start_Service(this.testObj.TestId, null, false, 223);
                CoilType coiltype = CoilType.TPR_7;
                // The service is started and stopped whether or not the case is selected; only the
                // hardware sequence and the message capture depend on m_IsSelected.
                if (this.testCase.TestResultObject.m_IsSelected == true)
                {
                    string strMsg = "Monitor Picoscope application and verify BSUT entered into Power Transfer Phase," + Environment.NewLine;
                    this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.UpdatepowerProfile(false, false);
                    this.ObjComm.objTester.ObjTesterAPI.StartTestCase(11, 4, CoilType.TPR_7, true, false, true, false);
                    this.ObjComm.Pol_UserInteractions(TestAction.Insert_RX_on_TPR7, CoilType.TPR1, true, true, false);
                    this.ObjComm.WaitFor(500, null, false, 0, null);
                    this.ObjComm.Pol_UserInteractions(TestAction.StartPowerTransferMode, CoilType.TPR_7, true, true, false);
                    // Waits for the expected messages for up to the two-minute delay plus 20,
                    // showing the texts from AddStatusMsgs_D while it waits.
                    this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._2_MinutesDelay + 20, this.ObjComm.iFWmsupdateCount, AddStatusMsgs_D());
                    // The captured messages are stored below even after a skip, so ValidateTest
                    // finds a helper and turns SKIPPED into NotTested.
                    if (CommonHelper.IsSkip_testCase == true)
                    {
                        this.testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        this.testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }
                    this.qIvalidationhelpers.Add(new QIvalidationhelper(
                         this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.EPP_TPR7_Table28, CoilType.TPR_7));
                }               
                this.ObjComm.Stop_Service(this.testObj.TestId, null, false);
            }
            else
            {
                this.testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                this.testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.", -1);
            }
            // qRet is never assigned after its declaration, so this returns false on every path;
            // the outcome lives in the test result object.
            return qRet;
        }

        public bool ValidateTest()
        {
            bool qRet = false;

            try
            {
                // Only the first helper is graded, and a skipped run becomes NotTested instead of
                // being graded.
                if (this.qIvalidationhelpers.Count > 0)
                {
                    QITestResult qIRslt = this.testCase.TestResultObject;
                    if (qIRslt.TestResult == TestResult.SKIPPED)
                        qIRslt.TestResult = TestResult.NotTested;
                    else
                        ValidateSubtest4(qIRslt, this.qIvalidationhelpers[0]);
                }
                else if (!(this.testCase.TestResultObject.TestResult == TestResult.NA))
                {
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.GreenInformative);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }
            }
            catch (Exception)
            {


            }
            return qRet;
        }

        /// <summary>
        /// Builds two sub-results and attaches them to testobj. qiTst1 covers communication and
        /// regulation, checked by ValidateBSUT_PTC against a 7.5 V target. qiTst2 covers the
        /// voltage measured after two minutes and is graded only if qiTst1 passes and a long enough
        /// power phase exists.
        /// </summary>
        public bool ValidateSubtest4(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool qRet = false;
            QITestResult qiTst1 = new QITestResult("TD 5_4_1_#23(d)_EPP : Establish_Communication_with_BSUT_and_Regulate_Vr(7.5V) ", 1);
            QITestResult qiTst2 = new QITestResult("TD 5_4_1_#23(d)_EPP : Measure rectified voltage Vr(7.5v) after 2 minutes of placing the coil ", 2);

            if (this.m_ObjComm.objhelper.ValidateBSUT_PTC(qiTst1, QiPktData.QIPhaseControl, 7.5, 2, false, false))
            {
                testobj.AddTest(qiTst1, true);
                QIPhaseControl qiPhaseCntrl_Selected = null;

                // Each match overwrites the previous one, so the last Power_transfer_Phase whose
                // messages span more than 119.5 s is kept. For example, phases spanning 40 s and
                // then 125 s select the 125 s one.
                List<QIPhaseControl> qIPhaseControl_Power = QiPktData.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase);
                foreach (QIPhaseControl qiPC in qIPhaseControl_Power)
                {
                    double ddelta = (double)qiPC.qIMsgs.Last().dStartTime - (double)qiPC.qIMsgs.First().dStartTime;
                    if(ddelta>119.5)
                        qiPhaseCntrl_Selected = qiPC;
                }
         
                if (qiPhaseCntrl_Selected != null)
                {
                    double _rectvolt = 0;
                    List<QIMsg> select_qimsg = qiPhaseCntrl_Selected.qIMsgs;
                    QIMsg selectqiMsg = null;
                    // Walks the messages in order and samples only those starting more than 119.5
                    // s after the first one. For example, if the first starts at 10.0 s, a message
                    // at 130.0 s (120.0 s later) is sampled. The first reading within 7.35–7.65 V
                    // is kept and ends the loop; otherwise _rectvolt holds the last out-of-range
                    // reading.
                    for (int i = 0; i < select_qimsg.Count; i++)
                    {
                        var datalogtiming = ((Double)select_qimsg[i].dStartTime - (Double)select_qimsg.First().dStartTime);
                        if (datalogtiming >119.5)
                        {
                          
                            // Asks the real-time data manager for an averaged value, passing a
                            // time 0.1 s past the message's stop time.
                            _rectvolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, select_qimsg[i].dStopTime + 0.1, 0.020, "");
                            if (_rectvolt >= 7.35 && _rectvolt <= 7.65)
                            {
                                selectqiMsg = select_qimsg[i];
                                break;
                            }

                        }

                    }


                    if (select_qimsg?.Count > 0)
                    {
                        // No reading was in range. A nonzero _rectvolt, such as 7.80 V, gives
                        // RedInformative. Zero means no message was sampled or the reading was 0,
                        // which gives GreenInformative.
                        if (selectqiMsg == null)
                        {
                            if (_rectvolt != 0)
                            {
                                qiTst2.UpdateTestResult(TestResult.RedInformative);
                                qiTst2.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 7.5V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(_rectvolt) + " Limits [7.35V ~7.65V]", -1);
                            }
                            else
                            {
                                qiTst2.UpdateTestResult(TestResult.GreenInformative);
                                qiTst2.UpdateTestDesc("Tester unable to measure rectified voltage after 2 minutes", -1);
                            }
                        }
                        else
                        {
                            // A passing measurement is recorded with result NA, and its time is
                            // reported as the stop time plus 0.01 s.
                            qiTst2.UpdateTestResult(TestResult.NA);
                            qiTst2.UpdateTestDesc("TPR regulated Rectified voltage Vr to 7.5V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(_rectvolt) +" Limits [7.35V ~ 7.65V] , Measured at : " + StaticHelpers.FormatTime(selectqiMsg.dStopTime+0.01), -1);


                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiTst2, selectqiMsg.GlobalPktIndex, selectqiMsg.dStopTime + 0.01, selectqiMsg.dStopTime + 0.01);

                        }
                        // The measurement is logged in both cases; its time field is empty when no
                        // message matched.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", (selectqiMsg == null) ? "" : (selectqiMsg.dStopTime + 0.01).ToString(), _rectvolt.ToString(), Measurement_Unit.Volt, ""));

                    }
                    else
                    {
                        
                        qiTst2.UpdateTestDesc("BSUT could not regulate voltage and control error value were not in limits", -1);
                        qiTst2.UpdateTestResult(TestResult.RedInformative);
                    }
                    testobj.AddTest(qiTst2, true);
                }
                else
                {
                    // No power phase lasted past 119.5 s. qiTst1, added above, gets an informative
                    // note and is added again, and qiTst2 is not added.
                    qiTst1.UpdateTestDesc("BSUT failed to stay in Power Transfer Phase for atleast 2mins, verify the setup and rerun.", -1);
                    qiTst1.UpdateTestResult(TestResult.GreenInformative);
                    testobj.AddTest(qiTst1, true);
                }
            }
            else
            {
                // When ValidateBSUT_PTC fails, qiTst1 is added with whatever result that call set,
                // and the voltage check is skipped.
                testobj.AddTest(qiTst1, true);
            }
            return qRet;
        }

        /// <summary>
        /// Builds the single status entry shown during the wait: one text once the expected message
        /// arrives, the other until then.
        /// </summary>
        public StatusMessage AddStatusMsgs_D()
        {
            List<StatusMessageElement> stsSampleMsg = new List<StatusMessageElement>();
            StatusMessageElement stsMsg = new StatusMessageElement(MsgType.SourceMsg, false, 1, MsgDecodedEnum.Minidata, null);
            stsMsg.strReceivedExpData = "Tester established Communication with BSUT, Monitor Power Signal For 120S.";
            stsMsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            stsSampleMsg.Add(stsMsg);
            StatusMessage stsMessage = new StatusMessage(stsSampleMsg, 1);
            return stsMessage;
        }
    }
}
