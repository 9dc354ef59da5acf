/*
 * Runs a load modulation test and counts how many times the transmitter holds power transfer for
 * about 30 seconds. ExecuteTestcase makes one run through ExecuteLoadModualtiontest, which starts
 * the test, prompts for coil placement and waits for messages while showing a status prompt. After
 * the run, the case is marked skipped if the shared skip flag is set; otherwise the captured
 * messages are stored as a validation helper. ValidateTest reaches GetPTphaseSequences through
 * ValidateSubTest. That method adds a PASS entry for each qualifying message group, up to three,
 * and a FAIL entry when fewer than three qualify. The overall result is then copied from the first
 * entry.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Load_Modulation_Tests
{
    public class Load_Modulation : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool bReturn = false;
            
            // Incremented once to 1 before the single run and passed on as the run number.
            int iMaxRetry = 0;

            Dictionary<MeasurementChannels, int> dictAmbRange = new Dictionary<MeasurementChannels, int>();
            dictAmbRange.Add(MeasurementChannels.BuckVinMeasurement, 1000);
            dictAmbRange.Add(MeasurementChannels.DCinput, 1000);
            dictAmbRange.Add(MeasurementChannels.Iin, 4378);
            dictAmbRange.Add(MeasurementChannels.VOUT, 4378);
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    string userMsg = "Monitor Picoscope application and verify BSUT entered into Power Transfer Phase ot not," + Environment.NewLine + "Update PASS if enters. else FAIL";
                    string msg = "Pass if enteres into Power Transfer Phase as FAIL ";
                    iMaxRetry++;
                    ExecuteLoadModualtiontest(iMaxRetry);
                    // The shared skip flag is read after the run. When it is set, no helper is
                    // stored, so ValidateTest returns early and the SKIPPED result remains.
                    if(CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped at 1st run",1);
                    }
                    else
                    {
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.MP1_Secunday));
                    }
                }
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bReturn;
        }

        private void ExecuteLoadModualtiontest(int currentreun)
        {
            try
            {
                // Two-second ping speed with the MP1 secondary coil, in the load modulation test
                // section.
                ObjComm.StartTestCase_V_1_3((int)PingSpeed.sec_2, CoilType.MP1_Secunday, SectionID.Section_Load_Modulation_Tests, false, true);
                // Prompts for placement of the MP1 primary coil, followed by a no-action step for
                // the secondary coil.
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.MP1_Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.No_Action, CoilType.MP1_Secunday, true, true, false);
                // Waits up to the ten-minute timing parameter, passing the run number, the
                // firmware message update count and the status prompt built by AddStatusMsgs.
                ObjComm.waitforvalidMsgsforLoadModualtion(150, ObjComm.QITimingParameters._10_MinutesDelay, currentreun, (int)ObjComm.iFWmsupdateCount,AddStatusMsgs());
            }
            catch (Exception ex)
            {
                // Errors are logged with the method name and run number and not rethrown, so
                // ExecuteTestcase goes on to check the skip flag and store whatever messages were
                // captured.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + string.Format("Error at {0} run", currentreun) + ex);

            }
        }
        public override bool ValidateTest()
        {
            bool bReturn = false;
           
            // With no stored helper (unselected or skipped run) the result set during execution
            // is kept.
            if (qIvalidationhelpers.Count == 0)
            {
                return bReturn;
            }
            bReturn = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

            // TestList[0] is the first group's PASS entry when any group qualified; otherwise it
            // is the FAIL entry.
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestList[0].TestResult);
            return bReturn;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper QiPktData)
        {
            bool bReturn = false;
            try
            {
                // Checks the class's helper list rather than the QiPktData parameter; element 0 is
                // what gets graded.
                if( qIvalidationhelpers.Count > 0)
                {
                    GetPTphaseSequences(qITest,qIvalidationhelpers[0]);
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.Error);
                    qITest.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "-> ValidateTest()" + ex);
            }

            return bReturn;

        }

        public void GetPTphaseSequences(QITestResult qITest,QIvalidationhelper allmsgs)
        {
            try
            {
                // i is the number the next sub-result will carry, starting at 1.
                int i = 1;
                QITestResult itest = new QITestResult(string.Format("TD_7_1_1({0}): Establish_Communication_with_PTx_and_Regulate_Vr(8.5V)", i), 1);
                  
                // Splits all captured messages into separate attach-to-shutdown groups, and each
                // group is judged on its own.
                List < List <QIMsg>> GrpMsgs= ObjComm.objhelper.GetAttachToShutdownGroups(allmsgs.qIMsgs);
                for (int n = 0; n < GrpMsgs.Count; n++)
                {
                    // Takes the control error packet in the group that matches the code value -1
                    // and uses it as the start of power transfer.
                    QIMsg ptphaseExpectedMsg = ObjComm.objhelper.GetExpectedQIMessage(GrpMsgs[n], MsgType.CtlError, MsgDecodedEnum.CONTROL_ERR_CODE, -1d);
                    if (ptphaseExpectedMsg != null)
                    {
                        double totaldiff = 0;
                        // Measured from that packet's start to the group's last stop time. For
                        // example, 10.0 to 45.2 gives 35.2, which passes; a result of 25.0 is
                        // skipped without adding any entry.
                        totaldiff = GrpMsgs[n].Last().dStopTime - ptphaseExpectedMsg.dStartTime;
                        if (totaldiff > 29.5)
                        {
                            itest = new QITestResult(string.Format("TD_7_1_1({0}): Establish_Communication_with_PTx_and_Regulate_Vr(8.5V)", i), 1);
                            itest.UpdateTestResult(TestResult.PASS);
                            itest.UpdateTestDesc("PTx maintained Power Transfer Phase for 30sec");
                            qITest.AddTest(itest);
                            i++;
                            // After the third qualifying group, i becomes 4, the loop stops and no
                            // FAIL entry is added.
                            if(i>3)
                            {
                                break;
                            }
                        }
                    }

                }
                // With fewer than three qualifying groups, one FAIL entry carries the next number;
                // for example, two passes give an entry "(3)".
                if(i < 4)
                {
                    itest = new QITestResult(string.Format("TD_7_1_1({0}): Establish_Communication_with_PTx_and_Regulate_Vr(8.5V)", i), 1);
                    itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("PTx failed to maintain Power Transfer Phase for atleast 30sec for 3 times");
                    qITest.AddTest(itest);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "-> GetPTphaseSequences()" + ex);
            }
        }

        /// <summary>
        /// Finds the power transfer phase and times it from its first message's start to its last
        /// message's stop. Above 29.5 sets PASS and anything else sets FAIL on the itest passed in;
        /// a missing phase sets Error.
        /// </summary>
        public bool ptPhaseCheckFor30sec(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool bReturn = false;

            QIPhaseControl ptphaseExpected = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);

            if (ptphaseExpected != null)
            {
                double totaldiff = 0;
                totaldiff = ptphaseExpected.qIMsgs.Last().dStopTime-ptphaseExpected.qIMsgs.First().dStartTime;
                if(totaldiff >29.5)
                {
                     itest.UpdateTestResult(TestResult.PASS);
                     itest.UpdateTestDesc("BSUT maintained Power Transfer Phase for 30sec");
                    
                }
                else
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("BSUT failed to maintain Power Transfer Phase for atleast 30sec");

                }
               
            }
            else
            {
                itest.UpdateTestResult(TestResult.Error);
                itest.UpdateTestDesc("BSUT failed to enter into Power Transfer Phase");
            }


            return bReturn;
        }


        /// <summary>
        /// Builds the prompt shown during the wait: one element tracking CtlError messages, with
        /// texts for the received and not-received cases, tied to the PowerTransfer state.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messages = new List<StatusMessageElement>();

            StatusMessageElement msg1 = new StatusMessageElement(MsgType.CtlError, false, 1);
            msg1.strReceivedExpData = "Tester establishes Communication with BSUT, keep coil atleast 30 Secs";
            msg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil";
            messages.Add(msg1);

            StatusMessage statusmsgs = new StatusMessage(messages, (int)QIState_New.PowerTransfer);
            return statusmsgs;
        }

    }
}
