/*
 * Runs the control-error variant of the Qi compliance test case in the file above. It uses the
 * same capture flow: ExecuteTestcase prompts the operator, waits on a status keyed to the control
 * error header, and stores the captured messages. ValidateTest grades the first stored capture
 * through ValidateSubtest2. That method first requests a pattern with two control errors before
 * the detach, then falls back to one. Messages are located with List.Find, not by position. The
 * power-removal gap runs from the first control error's header to the detach message and must fall
 * within 0.700–1.828 s.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Same two-step iTestCase contract as the 17a class. ExecuteTestcase must run before
    /// ValidateTest, and only qIvalidationhelpers[0] is graded.
    /// </summary>
    public class TD_5_3_5_2_Test_17b : iTestCase
    {

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Starts with an empty helper list, so ValidateTest reports NotValidated when nothing was
        /// captured.
        /// </summary>
        public TD_5_3_5_2_Test_17b()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// testCase must be set beforehand because TestId is read first. The service is stopped
        /// even when the case is unselected, and the return value is the local false.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            /* Prepare to Run Test Case */
            ObjComm.Start_Service(testObj.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                /* Create Status Message */
                string StrSendStatusStr ="Monitor Picoscope application and measure first edge of the header byte of the Control Error Packet to detach," + Environment.NewLine +
                "Update Measured values.";

                // Same call as the 17a case except for the second argument, which is 2 here
                // instead of 1.
                ObjComm.StartTestCase(22, 2);
                /* Send initial UI message and wait for response */
                ObjComm.Pol_UserInteractions(TestAction.ContinueTest, CoilType.Normal, true, true);
                /* Send Certification Message Now */
                ObjComm.WaitFor(500, null, false, 0, null, false);

                /*Start the user interaction to tell CPT to perform required action*/
                ObjComm.Pol_UserInteractions(TestAction.CertificationMsg, CoilType.Normal, true, true);

                // The wait uses the status from AddStatusMsgs17b, keyed on the control error
                // header instead of the configuration header.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs17b());

                // When skipped, the result is marked SKIPPED but the capture is still stored.
                // ValidateTest converts SKIPPED into NotAvailable without grading.
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                // Tagged with the same subtest-17 enum and Normal coil as the 17a case.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_5_3_5_2_Test17, CoilType.Normal));
            }
            ObjComm.Stop_Service(testObj.TestId);
            return (result);
        }
        /// <summary>
        /// Grades the first stored capture. SKIPPED becomes NotAvailable, an empty list becomes
        /// NotValidated, and the method returns the unchanged local false.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult Retestobj = testCase.TestResultObject;
                if (Retestobj.TestResult == TestResult.SKIPPED)
                {
                    Retestobj.TestResult = TestResult.NotAvailable;
                }
                else
                ValidateSubtest2(Retestobj, qIvalidationhelpers[0]);
            }
            else
            {
                // Reached when no capture was stored, for example because the case was unselected.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotValidated);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return (result);
        }

        /*17 b */
        public bool ValidateSubtest2(QITestResult testobj, QIvalidationhelper QipktData)
        {
            // Grades eight sub-tests. The seven-type pattern with two control errors is tried
            // first, then a six-type pattern with one. If neither count matches, only sub-test 1.a
            // is recorded, as FAIL. Outcomes are added to testobj, and the local false is
            // returned.
            bool result = false;
            /*1.a */
            QITestResult QI_Test_DigitalPingtoPreamble_b = new QITestResult("TD 5_3_5_2_#17(b)(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping", 1);
            /*1.b */
            QITestResult QI_Test_PreamblecheckTime_b = new QITestResult("TD 5_3_5_2_#17(b)(1.b): 11 bit Preamble checking", 2);
            /*1.c */
            QITestResult QI_Test_SigStrengthMsgasFirst_b = new QITestResult("TD 5_3_5_2_#17(b)(1.c): Signal strength packet as first packet", 3);
            /*1.d */
            QITestResult QI_Test_Identificationpkt_b = new QITestResult("TD 5_3_5_2_#17(b)(1.d) : Verify identification packet", 4);
            /*1.e */
            QITestResult QI_Test_Configurationpkt_b = new QITestResult("TD 5_3_5_2_#17(b)(1.e) : Verify configuration packet", 5);
            /* 1.g*/
            QITestResult QI_Test_IndentificationtoConfiguration_b = new QITestResult("TD 5_3_5_2_#17(b)(1.g) : Verify Time Tstart", 6);
            /* 1.h*/
            QITestResult QI_Test_ControlError1 = new QITestResult("TD 5_3_5_2_#17(b)(1.h) : Verify first control error packet", 7);
            /* 1.i */
            QITestResult QI_Test_Configtodetach_8 = new QITestResult("TD 5_3_5_2_#17(b)(1.i) : Verify BSUT removes power signal within limits, after the Control error packet  ", 8);
            // Pattern: ping, signal, ID, config, control error twice, detach. A count of exactly 7
            // selects the first branch.
            List<MsgType> qIMsgs0 = new List<MsgType>
                {
                   MsgType.HostDigitalPingMsg, MsgType.SignalStrengthMessageHeader, MsgType.IdentificationHeader, MsgType.ConfigurationMessageHeader, MsgType.ControlErrorMessageHeader, MsgType.ControlErrorMessageHeader, MsgType.HostDetachMsg
                };
            List<QIMsg> listofmsgs = ObjComm.objhelper.GetDetachtoPreviousMsg(QipktData.qIMsgs, qIMsgs0);
            
            if (listofmsgs.Count == 7)
            {
                // List.Find returns the first match or null. With two control error entries,
                // SControlEMsg is therefore the earlier one, and the detach timing is measured
                // from it.
                QIMsg SigMsg = listofmsgs.Find(x => x.msgType == MsgType.SignalStrengthMessageHeader);
                QIMsg IdMsg = listofmsgs.Find(x => x.msgType == MsgType.IdentificationHeader);
                QIMsg ConfigMsg = listofmsgs.Find(x => x.msgType == MsgType.ConfigurationMessageHeader);
                QIMsg lastMsg = listofmsgs[5];
                QIMsg SControlEMsg = listofmsgs.Find(x => x.msgType == MsgType.ControlErrorMessageHeader);
                QIMsg DetachMsg = listofmsgs.Find(x => x.msgType == MsgType.HostDetachMsg);

                // If the second ping phase is missing, the 7-message case is reported as
                // NotValidated against sub-test 1.a.
                QIPhaseControl qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type._2_PING, 0);
                if (qIPhaseControl != null)
                {
                    QIPhaseControl qiPhaseControlprevious = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Selection_Phase, qIPhaseControl.index);
                    /* Validate the Digital ping to Preamble, preamble to preamble and last Ping to extended Preamble time*/
                    m_ObjComm.objhelper.ValidatepingPhase(QI_Test_DigitalPingtoPreamble_b, qiPhaseControlprevious, 40, 0.25);
                    testobj.AddTest(QI_Test_DigitalPingtoPreamble_b, true);

                    // Bit-detection phase searched from the selection phase that precedes the
                    // second ping; it is used for the preamble check.
                    qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.T_bit_Detection, qiPhaseControlprevious.index);
                    m_ObjComm.objhelper.ValidatePreamble(QI_Test_PreamblecheckTime_b, qIPhaseControl);
                    testobj.AddTest(QI_Test_PreamblecheckTime_b, true);

                /* Verify Sigstrength message & if we get the message we have to consider it as  testpass , id message doent come due to caplibrity issue */
                    if (SigMsg != null)
                    QI_Test_SigStrengthMsgasFirst_b.UpdateTestResult(TestResult.PASS);
                else
                {
                    QI_Test_SigStrengthMsgasFirst_b.UpdateTestResult(TestResult.NotValidated);
                    QI_Test_SigStrengthMsgasFirst_b.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.");
                }
                testobj.AddTest(QI_Test_SigStrengthMsgasFirst_b, true);

                /*Verify identification and Configuration packet*/
                m_ObjComm.objhelper.VerifyIdentificationPacket(QI_Test_Identificationpkt_b, IdMsg);
                   m_ObjComm.objhelper.VerifyConfigurationPacket(QI_Test_Configurationpkt_b, ConfigMsg);
                    testobj.AddTest(QI_Test_Identificationpkt_b, true);
                    testobj.AddTest(QI_Test_Configurationpkt_b, true);

                ////Validate ID and Configuration messages in message Timing sections
                ObjComm.objhelper.validateTimingbetweenMsgs(QI_Test_IndentificationtoConfiguration_b, IdMsg, ConfigMsg, 0.015, true, 0.00025, false);
                testobj.AddTest(QI_Test_IndentificationtoConfiguration_b, true);

                ObjComm.objhelper.validateTimingbetweenMsgs(QI_Test_ControlError1, ConfigMsg, SControlEMsg, 0.015, true, 0.00025, false);
                testobj.AddTest(QI_Test_ControlError1, true);
                    /*Removing power signal after the control error */
                    double ValueinSec = DetachMsg.dStartTime - SControlEMsg.dStartheaderTime;
                    // Example: first control error header at 8.400 s and detach start at 9.300 s
                    // give 0.900 s, which passes. A detach at 10.300 s gives 1.900 s, which fails
                    // with the "more time" text. The description also reports the control error's
                    // start time.
                    if (ValueinSec < 0.700 || ValueinSec > 1.828)
                    {
                        QI_Test_Configtodetach_8.UpdateTestResult(TestResult.FAIL);
                        if (ValueinSec > 1.828)
                            QI_Test_Configtodetach_8.UpdateTestDesc("BSUT took more time to remove power signal, Measured BSUT time " + StaticHelpers.FormatTime(ValueinSec, Units.SECONDS)
                                + ", Limit: [700ms ~ 1828ms] , measured at "  + StaticHelpers.FormatTime(SControlEMsg.dStartTime, Units.SECONDS));
                        else if (ValueinSec < 0.700)
                            QI_Test_Configtodetach_8.UpdateTestDesc("BSUT took less time to remove power signal, Measured BSUT time " + StaticHelpers.FormatTime(ValueinSec, Units.SECONDS)
                                + ", Limit: [700ms ~ 1828ms], measured at "  + StaticHelpers.FormatTime(SControlEMsg.dStartTime, Units.SECONDS));
                    }
                    else
                    {
                        QI_Test_Configtodetach_8.UpdateTestResult(TestResult.PASS);
                        QI_Test_Configtodetach_8.UpdateTestDesc("Measured time BSUT to remove power signal is: " + StaticHelpers.FormatTime(ValueinSec, Units.SECONDS)
                            + ", Limit: [700ms ~ 1828ms], measured at "  + StaticHelpers.FormatTime(SControlEMsg.dStartTime, Units.SECONDS));
                    }
                    testobj.AddTest(QI_Test_Configtodetach_8, true);
                }
                else
                {
                    // No second ping phase in the 7-message capture, so only sub-test 1.a is
                    // recorded.
                    QI_Test_DigitalPingtoPreamble_b.UpdateTestResult(TestResult.NotValidated);
                    QI_Test_DigitalPingtoPreamble_b.UpdateTestDesc("BSUT could not enter into power transfer phase , Verify and re-run the setup");
                    testobj.AddTest(QI_Test_DigitalPingtoPreamble_b, true);
                }
                return result;
            }
            else
                {
                // Fallback with a single control error: ping, signal, ID, config, control error,
                // detach.
                qIMsgs0 = new List<MsgType>
                {
                    MsgType.HostDigitalPingMsg, MsgType.SignalStrengthMessageHeader, MsgType.IdentificationHeader, MsgType.ConfigurationMessageHeader, MsgType.ControlErrorMessageHeader, MsgType.HostDetachMsg
                };
                listofmsgs = ObjComm.objhelper.GetDetachtoPreviousMsg(QipktData.qIMsgs, qIMsgs0);
                    // The null-conditional makes a null list compare unequal to 6, so it falls
                    // through to the FAIL branch.
                    if (listofmsgs?.Count == 6)
                    {
                        QIMsg SigMsg = listofmsgs.Find(x => x.msgType == MsgType.SignalStrengthMessageHeader);
                        QIMsg IdMsg = listofmsgs.Find(x => x.msgType == MsgType.IdentificationHeader);
                        QIMsg ConfigMsg = listofmsgs.Find(x => x.msgType == MsgType.ConfigurationMessageHeader);
                        // Here lastMsg is the detach message located by type; the gap below is
                        // measured from the sole control error to it.
                        QIMsg lastMsg = listofmsgs.Find(x => x.msgType == MsgType.HostDetachMsg);
                        QIMsg SControlEMsg = listofmsgs.Find(x => x.msgType == MsgType.ControlErrorMessageHeader);

                        QIPhaseControl qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type._2_PING, 0);
                        if (qIPhaseControl != null)
                        {
                            QIPhaseControl qiPhaseControlprevious = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Selection_Phase, qIPhaseControl.index);
                            /* Validate the Digital ping to Preamble, preamble to preamble and last Ping to extended Preamble time*/
                            m_ObjComm.objhelper.ValidatepingPhase(QI_Test_DigitalPingtoPreamble_b, qiPhaseControlprevious, 40, 0.25);
                            testobj.AddTest(QI_Test_DigitalPingtoPreamble_b, true);

                            // A separate variable is used so that qIPhaseControl keeps the second
                            // ping phase, which the later power-transfer lookup reads.
                            QIPhaseControl qIPhaseControlPreamble = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.T_bit_Detection, qiPhaseControlprevious.index);
                            m_ObjComm.objhelper.ValidatePreamble(QI_Test_PreamblecheckTime_b, qIPhaseControlPreamble);
                            testobj.AddTest(QI_Test_PreamblecheckTime_b, true);

                            /* Verify Sigstrength message & if we get the message we have to consider it as  testpass , id message doent come due to caplibrity issue */
                            if (SigMsg != null)
                                QI_Test_SigStrengthMsgasFirst_b.UpdateTestResult(TestResult.PASS);
                            else
                            {
                                QI_Test_SigStrengthMsgasFirst_b.UpdateTestResult(TestResult.NotValidated);
                                QI_Test_SigStrengthMsgasFirst_b.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.");
                            }
                            testobj.AddTest(QI_Test_SigStrengthMsgasFirst_b, true);

                            /*Verify identification and Configuration packet*/
                            m_ObjComm.objhelper.VerifyIdentificationPacket(QI_Test_Identificationpkt_b, IdMsg);
                            m_ObjComm.objhelper.VerifyConfigurationPacket(QI_Test_Configurationpkt_b, ConfigMsg);
                            testobj.AddTest(QI_Test_Identificationpkt_b, true);
                            testobj.AddTest(QI_Test_Configurationpkt_b, true);

                            ////Validate ID and Configuration messages in message Timing sections
                            ObjComm.objhelper.validateTimingbetweenMsgs(QI_Test_IndentificationtoConfiguration_b, IdMsg, ConfigMsg, 0.015, true, 0.00025, false);
                            testobj.AddTest(QI_Test_IndentificationtoConfiguration_b, true);
                            QIPhaseControl qIPhaseControl2 = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.T_PowerTransfer, qIPhaseControl.index);
                            /*Validation Control error messages*/
                            ObjComm.objhelper.validateTimingbetweenMsgs(QI_Test_ControlError1, ConfigMsg, SControlEMsg, 0.015, true, 0.00025, false);
                            testobj.AddTest(QI_Test_ControlError1, true);
                      
                            /*Removing power signal after the control error */
                            double ValueinSec = lastMsg.dStartTime - SControlEMsg.dStartheaderTime;
                            // Same inclusive 0.700–1.828 s window and description texts as the
                            // 7-message branch.
                            if (ValueinSec < 0.700 || ValueinSec > 1.828)
                            {
                                QI_Test_Configtodetach_8.UpdateTestResult(TestResult.FAIL);
                                if (ValueinSec > 1.828)
                                    QI_Test_Configtodetach_8.UpdateTestDesc("BSUT took more time to remove power signal, Measured BSUT time " + StaticHelpers.FormatTime(ValueinSec, Units.SECONDS)
                                        + ", Limit: [700ms ~ 1828ms] , measured at "  + StaticHelpers.FormatTime(SControlEMsg.dStartTime, Units.SECONDS));
                                else if (ValueinSec < 0.700)
                                    QI_Test_Configtodetach_8.UpdateTestDesc("BSUT took less time to remove power signal, Measured BSUT time " + StaticHelpers.FormatTime(ValueinSec, Units.SECONDS)
                                        + ", Limit: [700ms ~ 1828ms], measured at "  + StaticHelpers.FormatTime(SControlEMsg.dStartTime, Units.SECONDS));
                            }
                            else
                            {
                                QI_Test_Configtodetach_8.UpdateTestResult(TestResult.PASS);
                                QI_Test_Configtodetach_8.UpdateTestDesc("Measured time BSUT to remove power signal is: " + StaticHelpers.FormatTime(ValueinSec, Units.SECONDS)
                                    + ", Limit: [700ms ~ 1828ms], measured at "  + StaticHelpers.FormatTime(SControlEMsg.dStartTime, Units.SECONDS));
                            }
                            testobj.AddTest(QI_Test_Configtodetach_8, true);
                        }
                        else
                        {
                            QI_Test_DigitalPingtoPreamble_b.UpdateTestResult(TestResult.NotValidated);
                            QI_Test_DigitalPingtoPreamble_b.UpdateTestDesc("BSUT could not enter into power transfer phase , Verify and re-run the setup");
                            testobj.AddTest(QI_Test_DigitalPingtoPreamble_b, true);
                        }
                    }
                    else
                    {
                        // Neither the two-control-error nor the one-control-error pattern matched,
                        // and this is reported as a FAIL of sub-test 1.a.
                        QI_Test_DigitalPingtoPreamble_b.UpdateTestResult(TestResult.FAIL);
                        QI_Test_DigitalPingtoPreamble_b.UpdateTestDesc("BUST could not able to detach , Verify and re-run the setup");
                        testobj.AddTest(QI_Test_DigitalPingtoPreamble_b, true);
                    }
                return result;

            }
        }

        /// <summary>
        /// Builds the status for the wait in ExecuteTestcase. Its single element is keyed on the
        /// control error header, with operator texts for the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs17b()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.ControlErrorMessageHeader, false, 1, MsgDecodedEnum._16_00_Start_Power_transferto_Detaction_Spec_v_125_Phase_Transition) {
                strReceivedExpData = "Tester sent First Control Error message, Monitor power signal for 1800mS.",
                strNotreceivedExpData = "Tester yet to send Control Error message, please adjust the coil !"
            };
            statusMessageElements.Add(statusMessageElement1);
            return new StatusMessage(statusMessageElements, 2);
        }
    }
}
