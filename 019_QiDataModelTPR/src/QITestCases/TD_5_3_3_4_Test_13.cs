using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using TelroTra;
using LordeLix;

namespace QiDataModelTPR.QITestCases
{
     public class TD_5_3_3_4_Test_13 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase only when the case is selected. An empty list makes
        /// ValidateTest report FAIL.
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
        public TD_5_3_3_4_Test_13()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        /// <summary>
        /// The service opens and closes even for an unselected case. The run uses CoilType.Official
        /// throughout and waits 500 between starting and stopping the user interaction.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRtn = false;

            ObjComm.Start_Service(testObj.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                string testprocedure = "Monitor Picoscope application and measure Toutofrange to 50% stable value of BSUT .," + Environment.NewLine + "Update Measured values.";
                string testResult = "Updated Measured Toutofrange Time";
                double Toutofrange = 0;
                ObjComm.StartTestCase(13, 1, CoilType.Official, false, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Official, true, true);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.Official, true, true);

                // Waits on the Power_Control_Hold_off status, with the three-minute delay as the
                // limit. A skip flag raised by then makes the result NotTested, but the capture is
                // still stored.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs13());
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.Official));

            }
            ObjComm.Stop_Service(testObj.TestId, null, false);

            return bRtn;
        }

        public bool ValidateTest()
        {
            bool bRtn = false;
            // An empty list, as an unselected run leaves it, fails the case here even if it
            // already holds a PASS.
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult testobj = testCase.TestResultObject;
                if (testobj.TestResult == TestResult.NotTested)
                    testobj.TestResult = TestResult.TEST_RESULT_NOT_TESTED_NOT_EXECUTED;//test is not blocking
                else
                    ValidateSubtest1(testobj, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", DEFAULT_PARAMETERS.NONE);
            }
            return bRtn;
        }
        /// <summary>
        /// The identification and configuration phase with the most messages is the anchor. Later
        /// lookups pass the current phase's index, so each one depends on the phase found before
        /// it.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj, QIvalidationhelper QipktData, double Toutofrange = -1)
        {
            bool bRtn = false;
            QITestResult Test1 = new QITestResult("5.3.3.4_#13(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping", 1);
            QITestResult Test2 = new QITestResult("5.3.3.4_#13(1.b) : 11 bit Preamble checking", 2);
            QITestResult Test3 = new QITestResult("5.3.3.4_#13(1.c) : Signal strength packet as first packet", 3);
            QITestResult Test4 = new QITestResult("5.3.3.4_#13(1.d) : Verifying Identification Packet", 4);
            QITestResult Test5 = new QITestResult("5.3.3.4_#13(1.e) : Verifying PowerControl Holdoff time Packet", 5);
            QITestResult Test6 = new QITestResult("5.3.3.4_#13(1.f) : Verifying Configuration Packet", 6);
            QITestResult Test7 = new QITestResult("5.3.3.4_#13(1.g) : Verify Time Tstart", 7);
            QITestResult Test8 = new QITestResult("5.3.3.4_#13(3) : Verify time T_Packettiming", 8);
            QIMsg Digitpinginitmsg = null;
            QIMsg Signalmsg = null;
            QIMsg Idpkt = null;
            QIMsg chrgholdpkt = null;

            QIPhaseControl Initiationphase = m_ObjComm.objhelper.GetMaxPhaseMsgs(QipktData, Phase_Type.Identification_And_Configuration_Phase);
            if (Initiationphase != null)
            {
                // Initiationphase now holds the digital ping phase before the anchor. Test1 checks
                // it with 40, which matches the 40 ms in the test's title.
                Initiationphase = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.DIGITAL_PING_PHASE, Initiationphase.index);
                m_ObjComm.objhelper.ValidatepingPhase(Test1, Initiationphase, 40, 0.25);
                testobj.AddTest(Test1);
                Digitpinginitmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(Initiationphase, MsgType.CROSSED_THE_LINE_PING);
                Signalmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(Initiationphase, MsgType.SIGNAL_STRENGH);
                // Test3 is decided now, while the variable still holds the ping phase, but it is
                // added after Test2 so the report keeps numbered order.
                if (Signalmsg != null)
                {
                    Test3.UpdateTestResult(TestResult.PASS);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test3, Signalmsg.GlobalPktIndex, Signalmsg.dStartTime, Signalmsg.dStopTime);
                }
                else
                {
                    Test3.UpdateTestResult(TestResult.FAIL);
                    Test3.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", DEFAULT_PARAMETERS.NONE);
                }                
                // Searches for the identification and configuration phase from the ping phase's
                // index. Test2 then checks for the 11-bit preamble named in its title.
                Initiationphase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Initiationphase.index);
                m_ObjComm.objhelper.ValidatePreamble(Test2, Initiationphase, 11);
                testobj.AddTest(Test2);
                testobj.AddTest(Test3);

                Idpkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(Initiationphase, MsgType.Identification);
                QIMsg configPktforcheckbits = m_ObjComm.objhelper.GetExpectedPacketfromPhase(Initiationphase, MsgType.Configuration);
                m_ObjComm.objhelper.VerifyIdentificationPacket(Test4, Idpkt, 0, -1, -1);
                // 210 matches the hold-off value that AddStatusMsgs13 tells the operator the
                // tester sends.
                m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(Test5, m_ObjComm.objhelper.GetExpectedPacketfromPhase(Initiationphase, MsgType.Power_Control_Hold_off), 210);
                m_ObjComm.objhelper.VerifyConfigurationPacket(Test6, m_ObjComm.objhelper.GetExpectedPacketfromPhase(Initiationphase, MsgType.Configuration), 1, -1, -1, -1, -1, -1, -1, -1);
                testobj.AddTest(Test4);
                testobj.AddTest(Test5);
                testobj.AddTest(Test6);
                // Tstart is measured from the Signal Strength message to the Identification
                // packet.
                m_ObjComm.objhelper.validateTimingbetweenMsgs(Test7, Signalmsg, Idpkt, 0.015, true,0.00025,false);
                testobj.AddTest(Test7);

                // If no initiation phase follows the configuration phase, Test8 gets a Warning
                // rather than a FAIL.
                Initiationphase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.INITIATION_PHASE, Initiationphase.index);
                if (Initiationphase != null)
                {
                    double perStable = 0;
                    chrgholdpkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(Initiationphase, MsgType.CHARGE_HOLD);
                    // Both packets bound the interval, so a missing one fails Test8 and ends
                    // grading after all earlier subtests are added.
                    if (Digitpinginitmsg == null || chrgholdpkt == null)
                    {
                        Test8.UpdateTestResult(TestResult.FAIL);
                        Test8.UpdateTestDesc("Ping or charge hold packet not found, Toutofrange could not be measured.", DEFAULT_PARAMETERS.NONE);
                        testobj.AddTest(Test8);
                        return bRtn;
                    }
                    perStable = m_ObjComm.objhelper.Get50perStabletime(Digitpinginitmsg, chrgholdpkt, false);
                    // The window runs from 0.149 s inclusive to 0.239 s exclusive. For example,
                    // 0.200 passes, while exactly 0.239 or 0.120 gives a Warning.
                    if (perStable >= 0.149 && perStable < 0.239)
                        Test8.UpdateTestResult(TestResult.PASS);
                    else
                        Test8.UpdateTestResult(TestResult.Warning);
                    Test8.UpdateTestDesc(" Time interval (Toutofrange) of AC signal is " + StaticHelpers.FormatTime(perStable, AppFrameWork.Units.MILLI) + "Limit [149ms ~ 239ms]", DEFAULT_PARAMETERS.NONE);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test8, Digitpinginitmsg.GlobalPktIndex, Digitpinginitmsg.dStartTime, chrgholdpkt.dStopTime);
                    testobj.AddTest(Test8);
                }
                else
                {
                    Test8.UpdateTestResult(TestResult.Warning);
                    Test8.UpdateTestDesc("BSUT could not terminate power.", DEFAULT_PARAMETERS.NONE);
                    testobj.AddTest(Test8);
                }                
            }
            else
            {
                // Without an anchor phase no subtests are added; only the overall result becomes
                // FAIL.
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc("Tester failed to enter Identification and Configuration phase with expected packets, Verify the setup and rerun");
            }
            return bRtn;
        }

        /// <summary>
        /// Builds the single-element status list for waitforvalidMsgs. It pairs
        /// Power_Control_Hold_off with the text shown once the message is sent and the text shown
        /// while the operator still needs to adjust the coil.
        /// </summary>
        public StatusMessage AddStatusMsgs13()
        {
            List<StatusMessageElement> MsgsStatus = new List<StatusMessageElement>();
            //0
            StatusMessageElement msg = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 1);
            msg.strReceivedExpData = "Tester sent Power_Control_Hold_off message with value 210ms.";
            msg.strNotreceivedExpData = "Tester yet to send Power_Control_Hold_off message, please adjust the coil !";
            MsgsStatus.Add(msg);
            return new StatusMessage(MsgsStatus, 3);
        }
    }
}
