/*
 * Measures the spacing of 8-bit received power packets from the BSUT. ExecuteTestcase runs test
 * case 15 on the primary coil, waits with the one-minute delay for a signal-strength packet and an
 * RP8 packet, and stores the capture. ValidateTest takes the first capture and finds the power
 * phase expected to hold RP8 messages. It requires at least two RP8 packets and checks each
 * interval between consecutive start times against an exclusive window of 7.957 s to 7.977 s.
 * Labels use TD_8_4_15, or TD_8_4_16 in MP_AFD_D1 and MP_dualF modes.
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
    /// TD_8_4_15 : The following test case verifies the RP8 packet sent by BSUT 
    /// </summary>
    class TD_8_4_15_TEST_PTX_CPX_POW_S11_RP8_002 : iTestCase
    {

        /// <summary>
        /// Tester communication object from GetTesterCommCfgObject; every service, capture and
        /// phase helper call here goes through it.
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
        /// One entry is added per selected ExecuteTestcase run; ValidateTest reads only the first.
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





        public TD_8_4_15_TEST_PTX_CPX_POW_S11_RP8_002()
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
            // Start_Service and Stop_Service are called even when the test case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Test case 15 runs on the primary coil in section 10, with a shorter one-minute
                // wait than TD_8_4_14.
                ObjComm.StartTestCase_V_1_3(15, CoilType.Primary, SectionID.Section_10);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Primary);
                ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.Primary);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay,
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is tagged with subtest s00_CR01_None and the primary coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.s00_CR01_None, CoilType.Primary));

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
            // With no capture the overall result becomes INCOMPLETE and the overload is skipped.
            if (qIvalidationhelpers.Count > 0)
            {
                IsValidationSuceeded = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
                QITestResult QI_powertransfer = new QITestResult("TD_8_4_15 : Verify Power Transfer Phase", 1);
                QITestResult verifyTrev_RP4_single_Cal = new QITestResult("TD_8_4_15 : Verify RP8 packet", 2);

                // Presence labels move to TD_8_4_16 in MP_AFD_D1 and MP_dualF modes.
                if (QIHelper.QIAppmode == QIAppMode.MP_AFD_D1 || QIHelper.QIAppmode== QIAppMode.MP_dualF)
                {
                    QI_powertransfer = new QITestResult("TD_8_4_16 : Verify Power Transfer Phase", 1);
                    verifyTrev_RP4_single_Cal = new QITestResult("TD_8_4_16 : Verify RP8 packet", 2);
                }

                // check if phase is power transfer
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power, 0, 0, MsgType._8_bit_Received_Power);
                // A null phase means no power phase with RP8 messages was found, and only an
                // INCOMPLETE power transfer result is recorded.
                if (qIPhaseControl != null)
                {
                    QI_powertransfer.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(QI_powertransfer);
                    // check if RP8 packet is present or not
                    List<QIMsg> list_RP8 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl.qIMsgs, MsgType._8_bit_Received_Power);
                    // The description wording depends on the count: none, exactly one, or several
                    // packets.
                    if (list_RP8?.Count == 0) verifyTrev_RP4_single_Cal.UpdateTestDesc("Tester unable to send atleast 2 RP8 packet", -1);
                    else if (list_RP8?.Count == 1) verifyTrev_RP4_single_Cal.UpdateTestDesc("Tester sent " + list_RP8.Count.ToString() + " RP8 packet", -1);
                    else verifyTrev_RP4_single_Cal.UpdateTestDesc("Tester sent " + list_RP8.Count.ToString() + " RP8 packets", -1);



                    // With two or more packets the presence check passes, is mapped to the first
                    // packet and is added before the pairwise interval results.
                    if (list_RP8.Count >= 2)
                    {
                        verifyTrev_RP4_single_Cal.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyTrev_RP4_single_Cal, list_RP8.First().GlobalPktIndex, list_RP8.First().dStartTime, list_RP8.First().dStopTime);
                        qITest.AddTest(verifyTrev_RP4_single_Cal);
                        double timeval = 0;
                        int TrevNo = 1;
                        QITestResult verifyTrevVal = null;
                        for (int i = 0; i < list_RP8.Count - 1; i++)
                        {
                            // The interval is the difference of start times. Starts at 100.000 s
                            // and 107.965 s give 7.965 s.
                            timeval = list_RP8[i + 1].dStartTime - list_RP8[i].dStartTime;
                            // Interval labels name TD_8_4_15 in SP_dualF mode and TD_8_4_16 in
                            // MP_AFD_D1 or MP_dualF. TrevNo += 1 runs as the second argument, so
                            // the pairs read 1 & 2, then 2 & 3.
                            if (QIHelper.QIAppmode == QIAppMode.SP_dualF) verifyTrevVal = new QITestResult(string.Format("TD_8_4_15 : Verify T received for RP8 packets {0} & {1}", TrevNo, TrevNo += 1), 3);
                            else if (QIHelper.QIAppmode == QIAppMode.MP_AFD_D1 || QIHelper.QIAppmode == QIAppMode.MP_dualF) verifyTrevVal = new QITestResult(string.Format("TD_8_4_16 : Verify T received for RP8 packets {0} & {1}", TrevNo, TrevNo += 1), 3);
                            // Both bounds are exclusive. 7.965 s passes and 7.980 s becomes
                            // INCOMPLETE, and the limits are written into the description either
                            // way.
                            if (timeval > 7.957 && timeval < 7.977)
                            {
                                verifyTrevVal.UpdateTestResult(TestResult.PASS);
                                verifyTrevVal.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(list_RP8[i].dStartTime, Units.SECONDS) + " is " + StaticHelpers.FormatTime(timeval, Units.SECONDS) + "Limits[7.957S ~ 7.977S]", -1);
                            }
                            else
                            {
                                verifyTrevVal.UpdateTestResult(TestResult.INCOMPLETE);
                                verifyTrevVal.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(list_RP8[i].dStartTime, Units.SECONDS) + " is " + StaticHelpers.FormatTime(timeval, Units.SECONDS) + "Limits[7.957S ~ 7.977S]", -1);

                            }
                            // The mapping here spans from the earlier packet's start to the next
                            // packet's stop, unlike the stop-to-start span in TD_8_4_13.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(verifyTrevVal, list_RP8[i].GlobalPktIndex, list_RP8[i].dStartTime, list_RP8[i + 1].dStopTime);
                            qITest.AddTest(verifyTrevVal);

                        }

                    }
                    else if (list_RP8.Count == 1)
                    {
                        // A single packet fails the presence check, and UpdateTestDesc is called
                        // again to note the missing second packet.
                        verifyTrev_RP4_single_Cal.UpdateTestResult(TestResult.FAIL);
                        verifyTrev_RP4_single_Cal.UpdateTestDesc("Tester failed to send second RP/8 packet.", -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyTrev_RP4_single_Cal, list_RP8.First().GlobalPktIndex, list_RP8.First().dStartTime, list_RP8.First().dStopTime);
                        qITest.AddTest(verifyTrev_RP4_single_Cal);
                    }
                    else
                    {
                        // With no RP8 packet the presence check is left INCOMPLETE, not FAIL.
                        verifyTrev_RP4_single_Cal.UpdateTestResult(TestResult.INCOMPLETE);
                        verifyTrev_RP4_single_Cal.UpdateTestDesc("Unable to measure Treceived between consecutive RP8 packets.", -1);
                        qITest.AddTest(verifyTrev_RP4_single_Cal);
                    }
                }
                else
                {
                    QI_powertransfer.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase with atleast two RP8 data packets..", -1);
                    QI_powertransfer.UpdateTestResult(TestResult.INCOMPLETE); qITest.AddTest(QI_powertransfer);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id, and results already added to qITest
                // remain.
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
            // Status list for waitforvalidMsgs. A signal-strength entry and an 8-bit received
            // power entry, numbered 1 and 2, are both decoded with MsgSigStrVal_12.
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();

            StatusMessageElement msgs = new StatusMessageElement(MsgType.MSG_SIG_STR, false,
                1, MsgDecodedEnum.MsgSigStrVal_12);
            msgs.strReceivedExpData = "Tester establishes Communication with BSUT.";
            msgs.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessages.Add(msgs);


            StatusMessageElement msgs2 = new StatusMessageElement(MsgType._8_bit_Received_Power, false, 2, MsgDecodedEnum.MsgSigStrVal_12);
            msgs2.strReceivedExpData = "Tester sent RP8 data packet.";
            msgs2.strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!";
            statusMessages.Add(msgs2);

            return new StatusMessage(statusMessages, statusMessages.Count);
        }


    }
}
