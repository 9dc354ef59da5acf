/*
 * Runs one Qi compliance test case that captures a message trace from the tester and then grades
 * it against a list of sub-test results. ExecuteTestcase drives the operator prompts, waits for a
 * configuration-message status built by AddStatusMsgs17a, and stores the captured messages in
 * qIvalidationhelpers. ValidateTest later reads only the first stored capture and passes it to
 * ValidateSubtest1. ValidateSubtest1 tries three message-type patterns in turn and branches on how
 * many messages come back for each. It adds each graded sub-test to the case's QITestResult. The
 * last check is the gap between the configuration header and the detach message, which must fall
 * within 0.700–1.828 s.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
   /// <summary>
   /// Implements iTestCase in two steps. ExecuteTestcase must run first because it fills
   /// qIvalidationhelpers, which ValidateTest reads.
   /// </summary>
   public  class TD_5_3_5_2_Test_17a: iTestCase
   {
       /// <summary>
       /// Shared comm object; every tester call and every helper call (objhelper) in both steps
       /// goes through it.
       /// </summary>
       private QI_TesterCommCfg m_ObjComm = null;
       private QiDataResultsModel.TestCaseDetails testObj = null;
       public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
       public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
       /// <summary>
       /// Receives one entry for each selected run of ExecuteTestcase; validation uses index 0
       /// only, so any later entries are ignored.
       /// </summary>
       private List<QIvalidationhelper> _qivalidation = null;
       public List<QIvalidationhelper> qIvalidationhelpers { get { return  _qivalidation; } set { _qivalidation = value; } }
       /// <summary>
       /// The list is created empty here so that ValidateTest's Count check works even when
       /// ExecuteTestcase added nothing. In that case ValidateTest reports NotValidated.
       /// </summary>
       public TD_5_3_5_2_Test_17a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// testCase must be assigned before this call, since TestId is read at once. Start_Service
        /// and Stop_Service bracket the run whether or not the case is selected. The returned value
        /// is the local false; outcomes live in TestResultObject.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            /* Prepare to Run Test Case */
            ObjComm.Start_Service(testObj.TestId);
            // An unselected case captures nothing and adds no helper, so a later ValidateTest
            // takes its "could not capture complete messages" path.
            if (testCase.TestResultObject.m_IsSelected)
            {
                /* Create Status Message */
                string StrSendStatusStr = "Monitor Picoscope application and measure first edge of the header byte of the Configuration Packet to detach," + Environment.NewLine +
                "Update Measured values.";


                ObjComm.StartTestCase(22, 1);
                /* Send initial UI message and wait for response */
                ObjComm.Pol_UserInteractions(TestAction.ContinueTest, CoilType.Normal, true,true);
                /* Send Certification Message Now */
                ObjComm.WaitFor(500, null, false, 0, null, false);

                /*Start the user interaction to tell CPT to perform required action*/
                ObjComm.Pol_UserInteractions(TestAction.CertificationMsg, CoilType.Normal, true, true);

                // Blocks on the tester using the status from AddStatusMsgs17a, which watches for
                // the configuration message header.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs17a());

                // A skip still records the captured messages below. ValidateTest then sees SKIPPED
                // and turns it into NotAvailable instead of grading.
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                // Snapshots the messages gathered so far, tagged with the subtest-17 enum and the
                // Normal coil, for ValidateSubtest1 to read later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_5_3_5_2_Test17, CoilType.Normal));
            }
            ObjComm.Stop_Service(testObj.TestId);
            return (result);
        }
        /// <summary>
        /// Grades the first stored capture. A skipped case becomes NotAvailable with no sub-tests
        /// added; an empty list becomes NotValidated. It returns the unchanged local false.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult Retestobj = testCase.TestResultObject;
                // A SKIPPED result is overwritten directly rather than through UpdateTestResult,
                // and no sub-test entries are added.
                if (Retestobj.TestResult == TestResult.SKIPPED )
                {
                    Retestobj.TestResult = TestResult.NotAvailable;
                }
                else
                    ValidateSubtest1(Retestobj, qIvalidationhelpers[0]);
            }
            else
            {
                // Reached when ExecuteTestcase never stored a capture, for example because the
                // case was unselected or execution was never called.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotValidated);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
                return (result);
        }
        /// <summary>
        /// First requests the six-type pattern. If fewer or more than 6 messages come back, it
        /// tries the five-type pattern without a control error, then the four-type pattern without
        /// a detach. Only the 6 and 5 branches grade all seven sub-tests; the other outcomes add
        /// only sub-test 1.a.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool result = false;
            /*1.a */
            QITestResult QI_Test_DigitalPingtoPreamble_1 = new QITestResult("5.3.5.2_#17(a)(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping", 1);
            /*1.b */
            QITestResult QI_Test_PreamblecheckTime_2 = new QITestResult("5.3.5.2_#17(a)(1.b): 11 bit Preamble checking", 2);
            /*1.c */
            QITestResult QI_Test_SigStrengthMsgasFirst_3 = new QITestResult("5.3.5.2_#17(a)(1.c): Signal strength packet as first packet", 3);
            /*1.d */
            QITestResult QI_Test_Identificationpkt_4 = new QITestResult("5.3.5.2_#17(a)(1.d) : Verify identification packet", 4);
            /*1.e */
            QITestResult QI_Test_Configurationpkt_5 = new QITestResult("5.3.5.2_#17(a)(1.e) : Verify configuration packet", 5);
            /*1.g */
            QITestResult QI_Test_IndentificationtoConfiguration_7 = new QITestResult("5.3.5.2_#17(a)(1.g) : Verify Time Tstart", 6);
            /*1.h */
            QITestResult QI_Test_Configtodetach_8 = new QITestResult("5.3.5.2_#17(a)(1.h) : Verify BSUT removes power signal within limits, after the Configuration packet ", 7);
            QIMsg SigMsg = null;
            QIMsg IdMsg = null;
            QIMsg ConfigMsg = null;
            QIMsg lastMsg = null;
           
            // Pattern order: ping, signal strength, identification, configuration, control error,
            // detach. The 6-message branch reads positions 1, 2, 3 and 5 as signal, ID, config and
            // detach, so this order must match those indices.
            List<MsgType> qIMsgs0 = new List<MsgType>
                {
                    MsgType.HostDigitalPingMsg, MsgType.SignalStrengthMessageHeader, MsgType.IdentificationHeader, MsgType.ConfigurationMessageHeader, MsgType.ControlErrorMessageHeader, MsgType.HostDetachMsg
                };
            List<QIMsg> listofmsgs = ObjComm.objhelper.GetDetachtoPreviousMsg(QipktData.qIMsgs, qIMsgs0);

            // In this branch the anchor is the second ping phase. If no such phase is found, the
            // else branch below records only sub-test 1.a, as NotValidated.
            if (listofmsgs.Count == 6)
            {
                // If the second ping phase is not found, the 6-message case is reported as
                // NotValidated against sub-test 1.a.
                QIPhaseControl qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type._2_PING, 0, 1, 0);
                if(qIPhaseControl !=null)
                { 
                // The selection phase before the second ping is what the ping check uses, with 40
                // and 0.25 passed through unchanged.
                QIPhaseControl  qiPhaseControlprevious = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Selection_Phase, qIPhaseControl.index);
                /* Validate the Digital ping to Preamble, preamble to preamble and last Ping to extended Preamble time*/
                SigMsg = listofmsgs[1];
                m_ObjComm.objhelper.ValidatepingPhase(QI_Test_DigitalPingtoPreamble_1, qiPhaseControlprevious, 40 , 0.25);
                testobj.AddTest(QI_Test_DigitalPingtoPreamble_1, true);


                // qIPhaseControl now becomes the bit-detection phase after that selection phase.
                // If it is null, the preamble check is skipped but its result object is still
                // added in its constructed state.
                qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.T_bit_Detection, qiPhaseControlprevious.index);
                if (qIPhaseControl != null) m_ObjComm.objhelper.ValidatePreamble(QI_Test_PreamblecheckTime_2, qIPhaseControl);
                testobj.AddTest(QI_Test_PreamblecheckTime_2, true);

                /* Verify Sigstrength message & if we get the message we have to consider it as  testpass , id message doent come due to caplibrity issue */
                if (SigMsg != null)
                    QI_Test_SigStrengthMsgasFirst_3.UpdateTestResult(TestResult.PASS);
                else
                {
                    QI_Test_SigStrengthMsgasFirst_3.UpdateTestResult(TestResult.NotValidated);
                    QI_Test_SigStrengthMsgasFirst_3.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.");
                }
                testobj.AddTest(QI_Test_SigStrengthMsgasFirst_3, true);

                ////Validate ID and Configuration messages in message Timing sections

                List<MsgType> qIMsgs = new List<MsgType>
                {
                    MsgType.IdentificationHeader, MsgType.ConfigurationMessageHeader
                };
 
                // The ID and config packets are taken and verified only when this phase check
                // returns true. Otherwise ConfigMsg stays null, and the power-removal check below
                // falls to FAIL.
                if (qIPhaseControl != null && m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(QI_Test_IndentificationtoConfiguration_7, qIPhaseControl, qIMsgs, 15, false, 0.25))
                {
                    /*Verify identification and Configuration packet*/
                    IdMsg = listofmsgs[2];
                    ConfigMsg = listofmsgs[3];
                    m_ObjComm.objhelper.VerifyIdentificationPacket(QI_Test_Identificationpkt_4, IdMsg);
                    m_ObjComm.objhelper.VerifyConfigurationPacket(QI_Test_Configurationpkt_5, ConfigMsg);
                    testobj.AddTest(QI_Test_Identificationpkt_4, true);
                    testobj.AddTest(QI_Test_Configurationpkt_5, true);
                }
                testobj.AddTest(QI_Test_IndentificationtoConfiguration_7, true);
                    /*Removing power signal after the configuration */
                    qIPhaseControl = qIPhaseControl == null ? null : m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.T_PowerTransfer, qIPhaseControl.index);
                    if (qIPhaseControl != null && ConfigMsg !=null)
                    {
                        QIMsg Msg = listofmsgs[5];
                        // Example: config header at 12.300 s and detach start at 13.250 s give
                        // 0.950 s. That is inside [0.700, 1.828], so the result is PASS.
                        double ValueinSec = Msg.dStartTime - ConfigMsg.dStartheaderTime;
                        // The bounds are inclusive. Exactly 0.700 or 1.828 s passes; 2.000 s fails
                        // with the "more time" text, and 0.500 s fails with the "less time" text.
                        if (ValueinSec < 0.700 || ValueinSec > 1.828)
                        {
                            QI_Test_Configtodetach_8.UpdateTestResult(TestResult.FAIL);
                            if (ValueinSec > 1.828)
                                QI_Test_Configtodetach_8.UpdateTestDesc("BSUT took more time to remove power signal, Measured BSUT time " + StaticHelpers.FormatTime(ValueinSec, Units.SECONDS)
                                    + ", Limit: [700ms ~ 1828ms]");
                            else if (ValueinSec < 0.700)
                                QI_Test_Configtodetach_8.UpdateTestDesc("BSUT took less time to remove power signal, Measured BSUT time " + StaticHelpers.FormatTime(ValueinSec, Units.SECONDS)
                                    + ", Limit: [700ms ~ 1828ms]");
                        }
                        else
                        {
                            QI_Test_Configtodetach_8.UpdateTestResult(TestResult.PASS);
                            QI_Test_Configtodetach_8.UpdateTestDesc("Measured time BSUT to remove power signal is: " + StaticHelpers.FormatTime(ValueinSec, Units.SECONDS)
                                + ", Limit: [700ms ~ 1828ms]");
                        }
                            
                        
                    }
                    else
                    {
                        // Reached when no power-transfer phase follows or the ID/config phase
                        // check did not confirm ConfigMsg.
                        QI_Test_Configtodetach_8.UpdateTestResult(TestResult.FAIL);
                        QI_Test_Configtodetach_8.UpdateTestDesc("BSUT could not able to detach.");
                    } 
                testobj.AddTest(QI_Test_Configtodetach_8, true);
                }
                else
                {
                    // No second ping phase was found in the 6-message capture, so only sub-test
                    // 1.a is recorded.
                    QI_Test_DigitalPingtoPreamble_1.UpdateTestResult(TestResult.NotValidated);
                    QI_Test_DigitalPingtoPreamble_1.UpdateTestDesc("BSUT could not enter into power transfer phase , Verify and re-run the setup");
                    testobj.AddTest(QI_Test_DigitalPingtoPreamble_1, true);
                }
                return result;
            }
            else
                {
                    // Second attempt without a control error: ping, signal, ID, config, detach.
                    // Detach sits at position 4 here.
                    qIMsgs0 = new List<MsgType>
                    {
                        MsgType.HostDigitalPingMsg, MsgType.SignalStrengthMessageHeader, MsgType.IdentificationHeader, MsgType.ConfigurationMessageHeader,MsgType.HostDetachMsg 
                    };
                    listofmsgs = ObjComm.objhelper.GetDetachtoPreviousMsg(QipktData.qIMsgs, qIMsgs0);
                    if (listofmsgs.Count == 5)
                    {
                        /*Validate Previous QIPhase part*/
                        QIPhaseControl qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.T_bit_Detection, 0, 2, 0);
                        if (qIPhaseControl != null)
                        {
                            QIPhaseControl qiPhaseControlprevious = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Selection_Phase, qIPhaseControl.index);
                            SigMsg = listofmsgs[1];
                            m_ObjComm.objhelper.ValidatepingPhase(QI_Test_DigitalPingtoPreamble_1, qiPhaseControlprevious, 40, 0.25);
                            testobj.AddTest(QI_Test_DigitalPingtoPreamble_1, true);

                            qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.T_bit_Detection, qiPhaseControlprevious.index);
                            // As before, a null bit-detection phase skips the preamble check while
                            // still adding its result object.
                            if (qIPhaseControl != null) m_ObjComm.objhelper.ValidatePreamble(QI_Test_PreamblecheckTime_2, qIPhaseControl);
                            //Verify Sigstrength message
                            testobj.AddTest(QI_Test_PreamblecheckTime_2, true);
                            if (SigMsg != null)
                                QI_Test_SigStrengthMsgasFirst_3.UpdateTestResult(TestResult.PASS);
                            else
                            {
                                QI_Test_SigStrengthMsgasFirst_3.UpdateTestResult(TestResult.NotValidated);
                                QI_Test_SigStrengthMsgasFirst_3.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.");
                            }
                            testobj.AddTest(QI_Test_SigStrengthMsgasFirst_3, true);

                        ////Validate ID and Configuration messages in message Timing sections

                        List<MsgType> msgTypeListtemp = new List<MsgType>
                        {
                        MsgType.IdentificationHeader, MsgType.ConfigurationMessageHeader
                        };

                        // Same gate as the 6-message branch: a false return leaves ConfigMsg null,
                        // and sub-test 1.h then fails.
                        if (qIPhaseControl != null && m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(QI_Test_IndentificationtoConfiguration_7, qIPhaseControl, msgTypeListtemp, 15, false, 0.25))
                        {
                            /*Verify identification and Configuration packet*/
                            IdMsg = listofmsgs[2];
                            ConfigMsg = listofmsgs[3];
                            m_ObjComm.objhelper.VerifyIdentificationPacket(QI_Test_Identificationpkt_4, IdMsg);
                            m_ObjComm.objhelper.VerifyConfigurationPacket(QI_Test_Configurationpkt_5, ConfigMsg);
                            testobj.AddTest(QI_Test_Identificationpkt_4, true);
                            testobj.AddTest(QI_Test_Configurationpkt_5, true);
                        }
                        testobj.AddTest(QI_Test_IndentificationtoConfiguration_7, true);
                            /*Removing power signal after the configuration */
                            qIPhaseControl = qIPhaseControl == null ? null : m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.T_PowerTransfer, qIPhaseControl.index);
                            if (qIPhaseControl != null && ConfigMsg != null)
                            {
                                // Position 4 is the detach message in this five-type pattern. The
                                // timing arithmetic and limits match the 6-message branch.
                                QIMsg Msg = listofmsgs[4];
                                double ValueinSec = Msg.dStartTime - ConfigMsg.dStartheaderTime;
                                if (ValueinSec < 0.700 || ValueinSec > 1.828)
                                {
                                    QI_Test_Configtodetach_8.UpdateTestResult(TestResult.FAIL);
                                    if (ValueinSec > 1.828)
                                        QI_Test_Configtodetach_8.UpdateTestDesc("BSUT took more time to remove power signal, Measured BSUT time " + StaticHelpers.FormatTime(ValueinSec, Units.SECONDS)
                                            + ", Limit: [700ms ~ 1828ms]");
                                    else if (ValueinSec < 0.700)
                                        QI_Test_Configtodetach_8.UpdateTestDesc("BSUT took less time to remove power signal, Measured BSUT time " + StaticHelpers.FormatTime(ValueinSec, Units.SECONDS)
                                            + ", Limit: [700ms ~ 1828ms]");
                                }
                                else
                                {
                                    QI_Test_Configtodetach_8.UpdateTestResult(TestResult.PASS);
                                    QI_Test_Configtodetach_8.UpdateTestDesc("Measured time BSUT to remove power signal is: " + StaticHelpers.FormatTime(ValueinSec, Units.SECONDS)
                                        + ", Limit: [700ms ~ 1828ms]");
                                }
                            }
                            else
                            {
                                QI_Test_Configtodetach_8.UpdateTestResult(TestResult.FAIL);
                                QI_Test_Configtodetach_8.UpdateTestDesc("BSUT could not able to detach.");
                            }
                        testobj.AddTest(QI_Test_Configtodetach_8, true);
                    }
                    else
                    {
                        // No bit-detection anchor phase was found, so only sub-test 1.a is
                        // recorded as NotValidated.
                        QI_Test_DigitalPingtoPreamble_1.UpdateTestResult(TestResult.NotValidated);
                        QI_Test_DigitalPingtoPreamble_1.UpdateTestDesc("BSUT could not enter into power transfer phase , Verify and re-run the setup");
                        testobj.AddTest(QI_Test_DigitalPingtoPreamble_1, true);
                    }
                        return result;

                    }
                    else
                    {
                        // Third attempt drops the detach. A four-message match means the sequence
                        // reached configuration but no detach was matched.
                        qIMsgs0 = new List<MsgType>
                    {
                        MsgType.HostDigitalPingMsg, MsgType.SignalStrengthMessageHeader, MsgType.IdentificationHeader, MsgType.ConfigurationMessageHeader
                    };
                        listofmsgs = ObjComm.objhelper.GetDetachtoPreviousMsg(QipktData.qIMsgs, qIMsgs0);
                        // Exactly 4 is reported as a FAIL of sub-test 1.a. Any other count means
                        // no pattern matched, which is reported as NotValidated.
                        if (listofmsgs.Count == 4)
                        {
                            QI_Test_DigitalPingtoPreamble_1.UpdateTestResult(TestResult.FAIL);
                            QI_Test_DigitalPingtoPreamble_1.UpdateTestDesc("BUST could not able to detach");
                            testobj.AddTest(QI_Test_DigitalPingtoPreamble_1, true);
                        }
                        else
                        {
                            QI_Test_DigitalPingtoPreamble_1.UpdateTestResult(TestResult.NotValidated);
                            QI_Test_DigitalPingtoPreamble_1.UpdateTestDesc("Failed to validate the sequence ");
                            testobj.AddTest(QI_Test_DigitalPingtoPreamble_1, true);
                        }

                        return result;

                    }
                }

        }

        /// <summary>
        /// Builds the status passed to waitforvalidMsgs in ExecuteTestcase. It has a single element
        /// keyed on the configuration message header, with operator texts for the received and
        /// not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs17a()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.ConfigurationMessageHeader, false, 1, MsgDecodedEnum._16_00_Start_Power_transferto_Detaction_Spec_v_125_Phase_Transition) {
                strReceivedExpData = "Tester sent Configuration message, Monitor power signal for 1800mS.",
                strNotreceivedExpData = "Tester yet to send Configuration message, please adjust the coil !"
            };
            statusMessageElements.Add(statusMessageElement1);
            return new StatusMessage(statusMessageElements, 2);
        }
    }
}
