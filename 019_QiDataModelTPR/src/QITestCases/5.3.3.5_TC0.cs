/*
 * Runs and judges one compliance test case for the identification and configuration phase, using a
 * tester object that exchanges Qi messages with the base station under test. For Extended-profile
 * units, ExecuteTestcase starts the tester service and the module on coil 1, asks the operator to
 * position and adjust the unit, waits for the packets listed by AddStatusMsgs and stores the
 * captured messages as one QIvalidationhelper. ValidateTest must run afterwards: it reads that
 * first stored capture and passes it to ValidateSubtest1. ValidateSubtest1 turns the
 * identification packet, the configuration packet and the unit's reply into subtests. Each bool
 * method returns false, and results travel only through the TestResultObject.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest runs, because both
    /// dereference testObj and its TestResultObject.
    /// </summary>
    public class TD_5_3_3_5_Test_MP_TX_SYSCTRL_IDCONFIG_ACK_1_TC0 : iTestCase
    {

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm //Object for Tester Communication Configuration
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Holds captured message sets; ExecuteTestcase adds one only for a selected
        /// Extended-profile case, and ValidateTest reads only index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null; //Tester Configuration Object to handle Tester Inteface
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_5_3_3_5_Test_MP_TX_SYSCTRL_IDCONFIG_ACK_1_TC0()
        {
            // The tester object comes from the shared factory call, and the list starts empty so
            // ValidateTest can detect a run that stored no capture.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// To execute test part of individual test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            // Any other profile is marked NA without touching the tester, and that NA later keeps
            // ValidateTest from reporting the case as Aborted.
            if (QIHelper._dutProfile == DutProfile.Extended)
            {
                ObjComm.Start_Service(testObj.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    string notificationmsg = "Monitor AC signal in Picoscope application and Verify BSUT entered into Identification and configuration phase" + Environment.NewLine +
                             "Update Pass if BSUT is not responded else FAIL";
                    string popUpmsg = "PASS if enters into Identification and configuration phase else FAIL";
                    ObjComm.StartTestCase(ModuleNumber.PT_Id_Config_3, 1, CoilType.coil1, false);
                   ObjComm.Pol_UserInteractions(TestAction.PositionDUT); // to request user to adjust BSUT to set BSUT @ coil 1
                    
                    ObjComm.WaitFor(500);
                    // Only a confirmed adjustment leads to waiting for messages, but the capture
                    // is stored below in either case, so ValidateTest still has data after a
                    // declined prompt.
                    bool blnReceived = ObjComm.Pol_UserInteractions(TestAction.AdjustBSUT); // to request user to adjust BSUT to set BSUT @ coil 1

                    if (blnReceived)
                    {
                        ObjComm.waitforvalidMsgs(10, 30, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // The wait can set the global skip flag; ValidateTest later turns the
                        // resulting SKIPPED into TestRerunManually.
                        if (CommonHelper.IsSkip_testCase)
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                            testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", (int)TestSeqNumber.First);
                        }
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.BaseProfile, CoilType.coil1));

                    ObjComm.Stop_Service(testObj.TestId);
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Extended Power Profile BSUT's.", (int)TestSeqNumber.Last);
            }
            return blnRetVal;
        }
        /// <summary>
        /// To Validate sub test and update test results
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool blnRetVal = false;

            // An empty list means nothing was captured, which becomes Aborted unless the case was
            // already marked NA for the wrong profile.
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult testobj = testCase.TestResultObject; ;
                // Only Extended-profile units are validated, so a capture from any other profile
                // leaves the result unchanged here.
                if (LordeLix.QIHelper._dutProfile == DutProfile.Extended)
                {
                    if (testobj.TestResult == TestResult.SKIPPED)
                        testobj.TestResult = TestResult.TestRerunManually;
                    else
                    {
                        ValidateSubtest1(testobj, qIvalidationhelpers[0]);
                        testCase.TestResultObject.UpdateTestResult(testobj.TestResult);
                    }
                }
            }

            else if (testCase.TestResultObject.TestResult != TestResult.NA)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", (int)TestSeqNumber.Last);
            }
            return blnRetVal;
        }



        public bool ValidateSubtest1(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool blnRetVal = false;
            // Check received packets
            QITestResult subtest1 = new QITestResult("5.3.3.5.4(1):  Verify Configuration packet", 1);
            QITestResult subtest2 = new QITestResult("5.3.3.5.4(2): Verify Minor version field in identification packet", 2);
            QITestResult subtest3 = new QITestResult("5.3.3.5.4(3):  Monitor AC signal for 60mS", 3);
            QITestResult subtest4 = new QITestResult("5.3.3.5.4(4):  Verify response from BSUT", 4);
            QIMsg recvdpkt = null;
            QIMsg recvdpkt1 = null;
            // Finds the identification and configuration phase in the capture; a null phase aborts
            // the whole test case rather than failing single subtests.
            QIPhaseControl currentphase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, modulestatussubphaseType: Phase_Type.Identification_And_Configuration_Phase);

            if (currentphase != null)
            {
                 recvdpkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(currentphase, MsgType.Identification, 1);
                 recvdpkt1 = m_ObjComm.objhelper.GetExpectedPacketfromPhase(currentphase, MsgType.ConfigurationPacket1, 1);
                // The identification packet is checked with an expected minor version of 2.
                // Subtest1 and subtest2 are added whatever their outcome.
                m_ObjComm.objhelper.VerifyIdentificationPacket(testobj: subtest2, recvdpkt: recvdpkt, ValMajorVer: -1, ValMinorVer: 2, ValXID: -1, ValMfmtID: 0);
                m_ObjComm.objhelper.VerifyConfigurationPacket(subtest1, recvdpkt1, -1, -1, 1, 1, 3, 0, -1, -1);
                testobj.AddTest(subtest1);
                testobj.AddTest(subtest2);

                // Searches the capture for the unit's reply to the configuration packet.
                // Timestamps are in seconds, as the 0.06 threshold for 60 ms shows.
                QIMsg retPktTime = ObjComm.objhelper.GetQImessageResponse(QipktData.qIMsgs, recvdpkt1, MsgDecodedEnum.DataCompositeActions);
                if (retPktTime != null)
                {
                    subtest4.UpdateTestResult(TestResult.PASS);
                    // The gap runs from the end of the configuration packet to the start of the
                    // reply. For example, a stop at 1.200 and a start at 1.275 give 0.075, which
                    // is above 0.06, so subtest3 passes, while a gap of 0.040 gives NA. Subtest3
                    // is added only when a reply exists.
                    double iTotalTime1 = (retPktTime.dStartTime - recvdpkt1.dStopTime);
                    if (iTotalTime1 > 0.06)  // is it >60 msecs
                        subtest3.UpdateTestResult(TestResult.PASS);
                    else
                        subtest3.UpdateTestResult(TestResult.NA);

                    testobj.AddTest(subtest3);

                    // Passes subtest4, the reply's global packet index and both timestamps to
                    // ModuleHelperTPR.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(subtest4, retPktTime.GlobalPktIndex, retPktTime.dStartTime, recvdpkt1.dStopTime);
                    subtest4.UpdateTestDesc("BSUT responded for Configuration message in " + iTotalTime1.FormatTime(AppFrameWork.Units.MILLI));
                }
                else
                {
                    // A missing reply is reported as NA, not FAIL, and subtest3 is then left out
                    // of the results.
                    subtest4.UpdateTestResult(TestResult.NA);
                    subtest4.UpdateTestDesc("BSUT not responded for Configuration message");
                }

                testobj.AddTest(subtest4);

            }
            else
            {
                testobj.UpdateTestResult(TestResult.Aborted);
                testobj.UpdateTestDesc("BSUT could not enter Identification and configuration phase, verify setup and re-run", (int)TestSeqNumber.Last);
            }



            return blnRetVal;

        }


        /// <summary>
        /// To verify and confirm if all status messages are received as part of current test
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Gives the wait in ExecuteTestcase a single expected element: the configuration
            // packet with sequence 1. The two strings describe the received and not-yet-received
            // states.
            List<StatusMessageElement> StatusMessageElementList = new List<StatusMessageElement>();

            StatusMessageElement statusMessageelement = new StatusMessageElement(MsgType.ConfigurationPacket1, false, 1);
            statusMessageelement.strReceivedExpData = "Tester sent Configuration message.";
            statusMessageelement.strNotreceivedExpData = "Tester yet to send Configuration message, please adjust the coil !"; ;
            StatusMessageElementList.Add(statusMessageelement);

            StatusMessage statusMessage = new StatusMessage(StatusMessageElementList, 4); // here 4 is expected count
            return statusMessage;
        }
    }
}
