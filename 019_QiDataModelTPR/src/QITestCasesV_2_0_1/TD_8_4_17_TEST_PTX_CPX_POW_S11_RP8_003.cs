/*
 * Drives the tester through the compliance test on the primary coil, captures the message traffic,
 * and checks the spacing between consecutive RPP_4_7_4 (RP8) packets in the PTX_CPX_POW phase.
 * ExecuteTestcase starts the service and, only if the test is selected, runs the section and
 * prompts the user to swap the coil and place the phone. It then waits for the two status messages
 * from AddStatusMsgs and stores the captured messages as one QIvalidationhelper. ValidateTest
 * reads that helper from the shared qIvalidationhelpers list and adds each check as a sub-result
 * of testCase.TestResultObject. So it must follow ExecuteTestcase.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_8_4_17_TEST_PTX_CPX_POW_S11_RP8_003 : iTestCase
    {

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_8_4_17_TEST_PTX_CPX_POW_S11_RP8_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
          // The service is started before the selection check and stopped after it. An unselected
          // test therefore still starts and stops the service but adds no helper.
          m_ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                m_ObjComm.StartTestCase_V_1_3(16, CoilType.Primary_Coil,
                    SectionID.SID_TEST_COMPLIANCE_TEST, false, true, null,false,-1,true,0);

                m_ObjComm.Pol_UserInteractions(TestAction.Swap_Coil_For_Correct_Documents, CoilType.Primary_Coil, true, true, false);
                m_ObjComm.Pol_UserInteractions(TestAction.Place_Phone, CoilType.Primary_Coil, true, true, false);


                // The wait uses the 2-minute timing parameter and the status messages built by
                // AddStatusMsgs. Each run appends one helper, but ValidateTest reads only index 0,
                // so on a reused instance the first capture is the one validated.
                m_ObjComm.waitforvalidMsgs(10,m_ObjComm.QITimingParameters._2_MinutesDelay,m_ObjComm.iFWmsupdateCount,AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs()));
            }
          m_ObjComm.Stop_Service(testCase.TestId, null, false);
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // The list is empty when the test was not selected. That case is recorded as
            // Fail_No_or_Incomplete_Data_Capture instead of running the checks.
            if (qIvalidationhelpers.Count > 0)
            {
                 status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Fail_No_or_Incomplete_Data_Capture);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run",-1);
            }
            return status;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                QITestResult qITestPhasecheck = new QITestResult("TD_8_4_17 : Verify Power Transfer Phase", 1);
                QITestResult qITestRP8 = new QITestResult("TD_8_4_17 : Verify RP8 packet", 2);
                // If no PTX_CPX_POW phase is found in the captured data, this is null. The else
                // branch below then records the phase check as a failure and runs no packet
                // checks.
                QIPhaseControl PowerTransferPhase = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTX_CPX_POW, 0, 0);

                if (PowerTransferPhase != null)
                {

                    qITestPhasecheck.UpdateTestResult(TestResult.Info);
                    qITest.AddTest(qITestPhasecheck, true);

                    var RP8packets = m_ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PowerTransferPhase.qIMsgs,MsgType.RPP_4_7_4);
                    // The description follows the count. For example, 0 gives "unable", 1 gives
                    // "sent 1 RP8 packet" and 3 gives "sent 3 RP8 packets".
                    if (RP8packets?.Count == 0)
                        qITestRP8.UpdateTestDesc("Tester unable to send atleast 2 RP8 packet", -1);
                    else if (RP8packets?.Count == 1)
                        qITestRP8.UpdateTestDesc($"Tester sent {RP8packets.Count} RP8 packet", -1);
                    else
                        qITestRP8.UpdateTestDesc($"Tester sent {RP8packets.Count} RP8 packets", -1);

                    // At least two packets are needed to measure one interval. The overall RP8
                    // result is then PASS, tied to the first packet's index and times.
                    if(RP8packets.Count >= 2)
                    {
                        qITestRP8.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestRP8, RP8packets.First().GlobalPktIndex, RP8packets.First().dStartTime, RP8packets.First().dStopTime);
                        qITest.AddTest(qITestRP8, true);

                        double T_rec = 0;
                        int index = 1;
                        // n packets give n-1 intervals between neighbouring start times. For
                        // example, starts of 0, 24.038 and 48.090 give 24.038, which is inside the
                        // window, and 24.052, which is outside.
                        for (int i = 0; i < RP8packets.Count - 1; i++)
                        {
                            T_rec = RP8packets[i + 1].dStartTime - RP8packets[i].dStartTime;
                           // Interpolation is evaluated left to right, so the label shows index
                           // and then the incremented index. The labels run "1 & 2", "2 & 3" and
                           // so on.
                           QITestResult qITestResult = new QITestResult($"TD_8_4_17 : Verify T received for RP8 packets {index} & {index += 1}", 3);

                            // Both bounds are exclusive, so the window is 24.038 ± 0.010. An
                            // interval of exactly 24.028 or 24.048 is recorded as a failure.
                            if (T_rec > 24.028 && T_rec < 24.048)
                            {
                                qITestResult.UpdateTestResult(TestResult.Info);
                                qITestResult.UpdateTestDesc($"Measured T_received at {StaticHelpers.FormatTime(RP8packets[i].dStartTime, Units.MILLI)} is {StaticHelpers.FormatTime(T_rec, Units.MILLI)}" , -1);
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.Fail_No_or_Incomplete_Data_Capture);
                                qITestResult.UpdateTestDesc($"Measured T_received at {StaticHelpers.FormatTime(RP8packets[i].dStartTime, Units.MILLI)} is {StaticHelpers.FormatTime(T_rec, Units.MILLI)}", -1);
                            }
                            // Each interval result spans from the earlier packet's start to the
                            // later packet's stop, keyed by the earlier packet's index.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult, RP8packets[i].GlobalPktIndex, RP8packets[i].dStartTime, RP8packets[i + 1].dStopTime);
                            qITest.AddTest(qITestResult, true);
                        }
                    }
                    else
                    {
                        // With fewer than two packets the RP8 result is Info, not a failure.
                        // UpdateTestDesc is called a second time after the count description set
                        // above.
                        qITestRP8.UpdateTestResult(TestResult.Info);
                        qITestRP8.UpdateTestDesc($"Unable to measure Treceived between consecutive RP8 packets.", -1);
                        qITest.AddTest(qITestRP8, true);
                    }


                }
                else
                {
                    qITestPhasecheck.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase..",-1);
                    qITestPhasecheck.UpdateTestResult(TestResult.Fail_No_or_Incomplete_Data_Capture);
                    qITest.AddTest(qITestPhasecheck,true);
                }

            }
            catch (Exception e)
            {
                // Exceptions are logged with the TestId and not rethrown. Any sub-results added
                // before the throw stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, testCase.TestId + "-->" + " ValidateTest()" + e);
            }
            return status;
        }

        /// <summary>
        /// Builds a new list on each call with two expected messages, one for communication with
        /// the BSUT and one for an RP8 packet. Each has the text shown when it is received or still
        /// missing. ExecuteTestcase hands the list to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> objSMList = new List<StatusMessageElement>();
            StatusMessageElement objStatus1 = new StatusMessageElement(MsgType.CurrentMsgType, false, 1, (MsgDecodedEnum)MsgDecodedNameIndex.QMsgDecoded_Customer_Info_Does_Not_Exist)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            objSMList.Add(objStatus1);

            StatusMessageElement objStatus2 = new StatusMessageElement(MsgType.RPP_4_7_4, false, 2, (MsgDecodedEnum)MsgDecodedNameIndex.QMsgDecoded_Customer_Info_Does_Not_Exist)
            {
                strReceivedExpData = "Tester sent RP8 data packet.",
                strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!"
            };
            objSMList.Add(objStatus2);

            return new StatusMessage(objSMList, 2);
        }

    }
}
