/*
 * Drives one detachment test run and then grades the capture it produced. ExecuteTestcase opens
 * the tester service and, only for a selected test, walks the operator through start and end
 * prompts. It then waits against the status built by AddStatusMsgs16 and stores the captured
 * messages as a QIvalidationhelper. ValidateTest later takes the first stored helper and hands it
 * to ValidateSubtest1. That method finds the PTtr phase, the ping phase before it and the TF phase
 * after it, and adds up to eight sub-results to the test's result object. ExecuteTestcase
 * therefore has to run before ValidateTest.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// 5.3.5.1 detachment: FOD detection threshold
    /// </summary>
    public class TD_5_3_5_1_Test_16 : iTestCase
    {
        #region PITest properties
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest runs, because both read TestId,
        /// the selection flag and the result object through it.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// ExecuteTestcase appends one helper per selected run, but ValidateTest grades only the
        /// entry at index 0, so a second run without clearing the list still grades the first
        /// capture.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Constructor
        public TD_5_3_5_1_Test_16()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The list starts empty, so ValidateTest can tell a run that stored nothing (count
            // zero, reported as FAIL) from one that did.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region PITest Methods
        /// <summary>
        /// Excute the current test case and save messages in to QI phases
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // Start_Service is called before the selection check and Stop_Service after it, so the
            // service is opened and closed even when the test is not selected.
            ObjComm.Start_Service(testObj.TestId, null,false,223);
            if (testCase.TestResultObject.m_IsSelected)
            {
            string strStepName = "Monitor Picoscope application and measure Tpowerpacket to 50% stable value of BSUT .," + Environment.NewLine +
                "Update Measured values.";
            string Readstrmsg = "Updated Measured Tpowerpacket Time";
            double measuredvalue = 0;
                // Order matters: StartTestCase, the TestStart prompt, a WaitFor pause, the TestEnd
                // prompt, then waitforvalidMsgs with the five-minute timing parameter and the
                // status from AddStatusMsgs16.
                ObjComm.StartTestCase(21, 1);
                ObjComm.Pol_UserInteractions(TestAction.TestStart, true, isAlwaysPrompted: true, referenceMsgs: false);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.TestEnd, true, isAlwaysPrompted: true, referenceMsgs: false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay,ObjComm.iFWmsupdateCount, AddStatusMsgs16());
                // When the skip flag is set, the result becomes SKIPPED but the messages are still
                // stored below. ValidateTest then finds a helper and keeps the SKIPPED state
                // instead of reporting a capture failure.
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testObj.TestId, null);
            return retVal;
        }
        /// <summary>
        /// Validates the current test case and reports the result
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // An empty list means ExecuteTestcase stored nothing, either because it was never run
            // or because the test was not selected, and that case is reported as FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult test = testCase.TestResultObject;
                // A skipped result is left as it is, and no subtest is graded.
                if (test.TestResult == TestResult.SKIPPED)
                {
                    test.TestResult = TestResult.SKIPPED;
                }
                else
                {
                    ValidateSubtest1(test, qIvalidationhelpers[0]);
                }

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retval;
        }
        #endregion
        #region QITestCase16
        /// <summary>
        /// 5.3.5.1_#16 detachment: FOD detection threshold
        /// Subtest 1
        /// </summary>
        /// <param name="testobj"></param>
        /// <returns></returns>
        public bool ValidateSubtest1(QITestResult testobj, QIvalidationhelper QipktData, double Tpowerpacket=-1)
        {
            bool ret = false;
            QITestResult qiTest1 = new QITestResult("5.3.5.1_#16(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping", 1);
            QITestResult qiTest2 = new QITestResult("5.3.5.1_#16(1.b): 11 bit Preamble checking", 2);
            QITestResult qiTest3 = new QITestResult("5.3.5.1_#16(1.c): Signal strength packet as first packet", 3);
            QITestResult qiTest4 = new QITestResult("5.3.5.1_#16(1.d) : Verify identification packet", 4);
            QITestResult qiTest5 = new QITestResult("5.3.5.1_#16(1.e) : Verify configuration packet", 5);
            QITestResult qiTest6 = new QITestResult("5.3.5.1_#16(1.f) : Verify Power control hold off", 6);
            QITestResult qiTest7 = new QITestResult("5.3.5.1_#16(1.g) : Verify Time Tstart", 7);
            QITestResult qiTest8 = new QITestResult("5.3.5.1_#16(3) : Measure Time interval Tpowerpacket  ", 8);
            //values to be validated
            QIMsg receivesth = null, identmsg = null, configmsg = null, powercontrolholdoff = null, stateTF = null;
            QIMsg receivedpower6 = null;
            // The PTtr phase anchors every later lookup: the ping phase is searched before its
            // index and the TF phase after it. If no PTtr phase is found, only a failed qiTest1 is
            // reported.
            AppFrameWork.QIPhaseControl qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, AppFrameWork.Phase_Type.PTtr, 0, 3);
            if (qIPhase != null)
            {
                AppFrameWork.QIPhaseControl pingphase = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, AppFrameWork.Phase_Type.Ping_Phase, qIPhase.index);
                receivesth = m_ObjComm.objhelper.GetExpectedPacketfromPhase(pingphase, MsgType.Signal_Strength);
                // This BstPowerSignal message from the ping phase is the start point later given
                // to Get50perStabletime.
                receivedpower6 = m_ObjComm.objhelper.GetExpectedPacketfromPhase(pingphase, MsgType.BstPowerSignal);
                // qiTest1 is graded by ValidatepingPhase with 40, the 40 mS named in its title.
                m_ObjComm.objhelper.ValidatepingPhase(qiTest1, pingphase, 40);
                testobj.AddTest(qiTest1);
                if (receivesth != null)
                { qiTest3.UpdateTestResult(TestResult.PASS); }
                else
                {
                    qiTest3.UpdateTestResult(TestResult.FAIL);
                    qiTest3.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", -1);
                }
                // qiTest3 is decided above but added after qiTest2, so the sub-results appear in
                // numbered order.
                m_ObjComm.objhelper.ValidatePreamble(qiTest2, qIPhase, 11);
                testobj.AddTest(qiTest2);
                testobj.AddTest(qiTest3);
                List<AppFrameWork.MsgType> compMsgs = new List<MsgType>() { AppFrameWork.MsgType.RPHeader, AppFrameWork.MsgType.ConfigHeader, AppFrameWork.MsgType.Power_Control_Hold_off };
                // The identification, configuration and hold-off packets are read and verified
                // only when this returns true. Otherwise qiTest4 to qiTest6 are never added and
                // only qiTest7 carries the outcome.
                if (m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(qiTest7, qIPhase, compMsgs, 15))
                {
                    identmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, AppFrameWork.MsgType.RPHeader);
                    configmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, AppFrameWork.MsgType.ConfigHeader);
                    powercontrolholdoff = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, AppFrameWork.MsgType.Power_Control_Hold_off);
                    m_ObjComm.objhelper.VerifyIdentificationPacket(qiTest4, identmsg, 0, -1, -1, 0);
                    m_ObjComm.objhelper.VerifyConfigurationPacket(qiTest5, configmsg, 0, 0, -1, -1, -1, -1, -1, -1);
                    m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(qiTest6, powercontrolholdoff, -1);
                    testobj.AddTest(qiTest4);
                    testobj.AddTest(qiTest5);
                    testobj.AddTest(qiTest6);
                }
                testobj.AddTest(qiTest7);
                QIPhaseControl TF = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, AppFrameWork.Phase_Type.TF, qIPhase.index);
                if(TF !=null)
                {
                    stateTF = ObjComm.objhelper.GetExpectedPacketfromPhase(TF, MsgType.BstStatus);
                    // The interval runs from the ping-phase power signal to the BstStatus message
                    // of the TF phase that follows PTtr.
                    double dtimeinterval=ObjComm.objhelper.Get50perStabletime(receivedpower6, stateTF);
                    // Both bounds are exclusive and in seconds, matching the 201ms to 239ms limit
                    // text: 0.220 passes, while exactly 0.201, exactly 0.239, or 0.250 fail.
                    if (dtimeinterval > 0.201 && dtimeinterval< 0.239)
                        qiTest8.UpdateTestResult(TestResult.PASS);
                    else
                        qiTest8.UpdateTestResult(TestResult.FAIL);
                    qiTest8.UpdateTestDesc(" Time interval (Tpowerpacket) of AC signal is "+ StaticHelpers.FormatTime(dtimeinterval, Units.SECONDS) + "Limit [201ms ~ 239ms]", -1);
                    testobj.AddTest(qiTest8);
                }
                else
                {
                    // With no TF phase after PTtr there is no end point to measure, so this is
                    // reported as a failed detachment.
                    qiTest8.UpdateTestResult(TestResult.FAIL);
                    qiTest8.UpdateTestDesc("BSUT failed to detach, Verify capture and confirm failure.", -1);
                    testobj.AddTest(qiTest8);
                }

            }
            else
            {
                // Without the PTtr phase none of the other sub-results can be computed, so qiTest1
                // alone records the failure.
                qiTest1.UpdateTestResult(TestResult.FAIL);
                qiTest1.UpdateTestDesc("Tester failed to send PCH data packet, Verify the setup and rerun", -1);
                testobj.AddTest(qiTest1);
                
            }


            return ret;
        }
        /// <summary>
        /// Status messages for the application
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs16()
        {
            List<StatusMessageElement> statusElements = new List<StatusMessageElement>();
            // A single status element keyed on a CRC-decoded Power_Control_Hold_off message; its
            // two texts are the operator messages for when that message has or has not arrived.
            StatusMessageElement stateelement = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 1, MsgDecodedEnum.CRC);
            stateelement.strReceivedExpData = "Tester sent Power_Control_Hold_off message.";
            stateelement.strNotreceivedExpData = "Tester yet to send Power_Control_Hold_off message, please adjust the coil !";
            statusElements.Add(stateelement);
            return new StatusMessage(statusElements, 1);
        }
        #endregion
    }
}
