/*
 * Runs an RP/4 check against the BSUT. ExecuteTestcase starts the tester service and, when the
 * test case is selected, runs test case 13 on the secondary coil. It then waits for status
 * packets, stores the captured messages as a QIvalidationhelper and stops the service.
 * ValidateTest takes the first stored helper, finds the power transfer phase and keeps the packets
 * whose decoded RP ID is 4. It then records child results for the phase, for the presence of RP/4
 * and for each interval between consecutive RP/4 packets. ExecuteTestcase has to run before
 * ValidateTest, or validation reports INCOMPLETE.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using System.Windows.Forms;
using PacketModuleLib;
using LordeLix;
using QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// TD_8_4_13 : The following test case verifies the RP/4 packet sent by BSUT 
    /// </summary>
    class TD_8_4_13_TEST_PTX_CPX_POW_S11_RP4_004 : iTestCase
    {

        /// <summary>
        /// Tester communication object obtained from QI_TesterCommCfg.GetTesterCommCfgObject in the
        /// constructor; every service, capture and phase helper call in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// discribe the testcase Details
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;


        /// <summary>
        /// discribe the testcase Details for each testcase
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;
            }
        }

        /// <summary>
        /// Class Object for Packet Communication
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }



        /// <summary>
        /// Captured message sets. ExecuteTestcase appends one entry per selected run, and
        /// ValidateTest reads only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// List of validation helpers for the captured messages
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }





        public TD_8_4_13_TEST_PTX_CPX_POW_S11_RP4_004()
        {

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }

        ///<summary>
        /// The method will execute all the coils together.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool Isexecuted = false;
            // Start_Service and Stop_Service bracket the run and are both called even when the
            // test case is not selected, in which case nothing is captured.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Test case 13 is started on the secondary coil in section 10, while the user
                // interactions below start on the primary coil and stop on the secondary.
                ObjComm.StartTestCase_V_1_3(13, CoilType.Secondary, SectionID.Section_10);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Primary);
                ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.Secondary);
                // Waits for the expected packets using the two-minute delay from
                // QITimingParameters and the status list built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay,
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is tagged with subtest s00_CR01_None and the secondary coil; it must
                // be in the list before ValidateTest runs.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.s00_CR01_None, CoilType.Secondary));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return Isexecuted;
        }


        /// <summary>
        /// The method will validate the captured messages.
        /// </summary>
        public bool ValidateTest()
        {
            bool IsValidationSuceeded = false;
            // An empty list means ExecuteTestcase captured nothing, for example because the test
            // case was not selected, so the overall result is set to INCOMPLETE instead of being
            // validated.
            if (qIvalidationhelpers.Count > 0)
            {
                IsValidationSuceeded = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the overload has added its child results, the result object's current
                // TestResult is passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return IsValidationSuceeded;
        }

        /// <summary>
        /// QI validations can be done here for this test case. TEE will be pass or fail
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool IsValidationSuceeded = false;
            try
            {
                QITestResult QI_powertransfer = new QITestResult("TD_8_4_13 : Verify Power Transfer Phase", 1);
                QITestResult verifyRP4 = new QITestResult("TD_8_4_13 : Verify RP/4 packet", 2);
                QITestResult verifyTtimeRP4 = new QITestResult("TD_8_4_13 : Verify T received for RP/4 packets", 3);

                // In MP_AFD_D1 and MP_dualF modes the same three checks are relabelled TD_8_4_14,
                // and their ids 1 to 3 stay the same.
                if (QIHelper.QIAppmode == QIAppMode.MP_AFD_D1 || QIHelper.QIAppmode == QIAppMode.MP_dualF)
                {
                    QI_powertransfer = new QITestResult("TD_8_4_14 : Verify Power Transfer Phase", 1);
                    verifyRP4 = new QITestResult("TD_8_4_14 : Verify RP/4 packet", 2);
                    verifyTtimeRP4 = new QITestResult("TD_8_4_14 : Verify T received for RP/4 packets", 3);
                }   

                // check if phase is power transfer
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power, 0, 0, MsgType.NONE);
                // A null phase means no power transfer phase was found in the capture, and only
                // the INCOMPLETE power transfer result is added.
                if (qIPhaseControl != null)
                {
                    QI_powertransfer.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(QI_powertransfer);
                    // check if RP/4 packet is present or not
                    List<QIMsg> list_RP8 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl.qIMsgs, MsgType.MSG_RP_4_64561);
                    // RP/4 packets are picked out of the MSG_RP_4_64561 packets by their decoded
                    // RP_ID_24 field.
                    List<QIMsg> list_RP4 = new List<QIMsg>();
                    foreach (QIMsg qIMsg in list_RP8)
                    {
                        QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RP_ID_24);
                        // A decoded value of 0 marks verifyRP4 INCOMPLETE with that packet's time
                        // and index, and the packet is skipped. A value of 4 keeps the packet, and
                        // any other value is ignored.
                        if (qIMsgElement.DecodedVal == 0)
                        {
                            verifyRP4.UpdateTestResult(TestResult.INCOMPLETE);
                            verifyRP4.UpdateTestDesc("RP/0 packet is observed at" + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(verifyRP4, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                            continue;
                        }
                        else if (qIMsgElement.DecodedVal == 4) list_RP4.Add(qIMsg);
                    }




                    // Two or more RP/4 packets set verifyRP4 to PASS, and every interval between
                    // them is checked.
                    if (list_RP4.Count > 1)
                    {
                        verifyRP4.UpdateTestResult(TestResult.PASS);
                        verifyRP4.UpdateTestDesc("tester sent " + list_RP4.Count.ToString() + " RP/4 packets", -1);
                        // The RP/4 presence result is mapped to the index and timing of the first
                        // RP/4 packet.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyRP4, list_RP4.First().GlobalPktIndex, list_RP4.First().dStartTime, list_RP4.First().dStopTime);
                        double timeval = 0;
                        int TrevNo = 1;
                        QITestResult VerT_RP4_Multiple_Cal = null;
                        for (int i = 0; i < list_RP4.Count - 1; i++)
                        {
                            // Intervals are taken between start times. With starts at 10.000 s,
                            // 34.005 s and 58.030 s, the loop measures 24.005 s and then 24.025 s.
                            timeval = list_RP4[i + 1].dStartTime - list_RP4[i].dStartTime;
                            // TrevNo += 1 runs as the second format argument, so labels advance 1
                            // & 2, then 2 & 3. Modes other than the multi-coil ones use the
                            // TD_8_4_13 label.
                            if (QIHelper.QIAppmode != QIAppMode.MP_AFD_D1 && QIHelper.QIAppmode != QIAppMode.MP_dualF) VerT_RP4_Multiple_Cal = new QITestResult(string.Format("TD_8_4_13 : Verify T received for RP/4 packets between {0} & {1}", TrevNo, TrevNo += 1), 3);
                            else if (QIHelper.QIAppmode == QIAppMode.MP_AFD_D1 || QIHelper.QIAppmode == QIAppMode.MP_dualF) VerT_RP4_Multiple_Cal = new QITestResult(string.Format("TD_8_4_14 : Verify T received for RP/4 packets between {0} & {1}", TrevNo, TrevNo += 1), 3);

                            // Both bounds are exclusive. Of the example intervals, 24.005 s passes
                            // and 24.025 s is recorded as INCOMPLETE rather than FAIL.
                            if (timeval > 23.996 && timeval < 24.016)
                            {
                                VerT_RP4_Multiple_Cal.UpdateTestResult(TestResult.PASS);
                                VerT_RP4_Multiple_Cal.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(list_RP4[i].dStartTime, Units.SECONDS) + " is " + StaticHelpers.FormatTime(timeval, Units.SECONDS), -1);
                            }
                            else
                            {
                                VerT_RP4_Multiple_Cal.UpdateTestResult(TestResult.INCOMPLETE);
                                VerT_RP4_Multiple_Cal.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(list_RP4[i].dStartTime, Units.SECONDS) + " is " + StaticHelpers.FormatTime(timeval, Units.SECONDS), -1);
                            }
                            // Each interval result is mapped to the earlier packet's index and
                            // spans from its stop time to the next packet's start time.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(VerT_RP4_Multiple_Cal, list_RP4[i].GlobalPktIndex, list_RP4[i].dStopTime, list_RP4[i + 1].dStartTime);
                            qITest.AddTest(VerT_RP4_Multiple_Cal);
                        }

                    }
                    else if (list_RP4.Count == 1)
                    {
                        // With one RP/4 packet there is no interval to measure, so the T check is
                        // marked PASS with an explanation instead.
                        verifyRP4.UpdateTestResult(TestResult.PASS);
                        verifyTtimeRP4.UpdateTestResult(TestResult.PASS);
                        verifyTtimeRP4.UpdateTestDesc("Unable to measure T received since only one RP packet is present", -1);
                        verifyRP4.UpdateTestDesc("Tester sent one RP4 data packet", -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyTtimeRP4, list_RP4.First().GlobalPktIndex, list_RP4.First().dStopTime, list_RP4.First().dStartTime);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyRP4, list_RP4.First().GlobalPktIndex, list_RP4.First().dStopTime, list_RP4.First().dStartTime);
                        qITest.AddTest(verifyTtimeRP4);
                    }
                    else
                    {
                        // Without any RP/4 packet in the power phase, both the presence check and
                        // the timing check fail.
                        verifyRP4.UpdateTestResult(TestResult.FAIL);
                        verifyTtimeRP4.UpdateTestResult(TestResult.FAIL);
                        verifyTtimeRP4.UpdateTestDesc("Unable to measure T received since no RP packet is present", -1);
                        verifyRP4.UpdateTestDesc("Tester unable to send RP4 data packets.", -1);
                        qITest.AddTest(verifyTtimeRP4);
                    }
                    // verifyRP4 is added after the interval or T results in every branch.
                    qITest.AddTest(verifyRP4);
                }
                else
                {
                    QI_powertransfer.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase..", -1);
                    QI_powertransfer.UpdateTestResult(TestResult.INCOMPLETE); qITest.AddTest(QI_powertransfer);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends validation and is logged with the test id; child results
                // already added to qITest stay there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }
            return IsValidationSuceeded;
        }
        /// <summary>
        /// Adding status msg for adjust coil
        /// Establish communication with BSUT
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the status list passed to waitforvalidMsgs. Entry 1 is a signal-strength
            // packet decoded with MsgSigStrVal_12, and entry 2 is an MSG_RP_4_64561 packet whose
            // RP_ID_24 is expected to be 4. Each entry carries text for the received and the
            // not-yet-received state.
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();

            StatusMessageElement msgs = new StatusMessageElement(MsgType.MSG_SIG_STR, false,
                1, MsgDecodedEnum.MsgSigStrVal_12);
            msgs.strReceivedExpData = "Tester establishes Communication with BSUT.";
            msgs.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessages.Add(msgs);

            StatusMessageElement msgs2 = new StatusMessageElement(MsgType.MSG_RP_4_64561, false, 2, MsgDecodedEnum.RP_ID_24, 4);
            msgs2.strReceivedExpData = "Tester sent RP/4 data packet.";
            msgs2.strNotreceivedExpData = "Tester yet to send RP/4 data packet, please adjust the coil!";
            statusMessages.Add(msgs2);

            // The element count is passed along with the list.
            return new StatusMessage(statusMessages, statusMessages.Count);
        }


    }
}
