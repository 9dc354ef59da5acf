/*
 * Runs one compliance case against the base station under test (BSUT) and grades the decoded
 * packets it captures. ExecuteTestcase starts the tester service and starts a ferrite-based
 * resonance coil. It waits on the message stream with the status set from AddStatusMsgs8b, then
 * stores the capture as one QIvalidationhelper. ValidateTest must run after that. It reads the
 * first stored helper and passes it to ValidateSubtest2, which finds the ping,
 * identification-and-configuration and power-transfer phases in turn. ValidateSubtest2 adds each
 * numbered check to the case result. All tester access goes through the QI_TesterCommCfg object
 * that the constructor fetches.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ConstrainedExecution;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_3_1_Test8b : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// ExecuteTestcase fills this list and ValidateTest reads it. If the list is still empty at
        /// validation time, no capture was stored and the whole case fails.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// The helper list is created here, so ValidateTest can test Count even when
        /// ExecuteTestcase never added a capture.
        /// </summary>
        public TD_5_3_3_1_Test8b()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Exceptions inside the try block are logged with the test id and not rethrown. Control
        /// then always reaches Stop_Service, so the service started here is stopped on both the
        /// normal path and the error path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool isSuccess = false;
            try
            {
                ObjComm.Start_Service(testObj.TestId, null, false,223);
                string result = "Monitor Picoscope application and measure Rectified Voltages Vr1 and Vr2 after transmitting of stop bit of Signal strength and Configuration Packet respectively" + Environment.NewLine + "Updated Measured Values" + Environment.NewLine;
                string result1 = "Updated measured Rectified Voltages Vr1 " + Environment.NewLine;
                string result2 = "Updated measured Rectified Voltages Vr2 " + Environment.NewLine;
                double RectifiedVoltage1 = 0; double RectifiedVoltage2 = 0;
                // When the case is not selected, nothing is captured and qIvalidationhelpers stays
                // empty. ValidateTest then records FAIL with the "could not capture" message.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    result = "Monitor Picoscope application and measure Timpropersequence to 50% stable value of BSUT .," + Environment.NewLine + "Update Measured values.";
                    result1 = "Updated Measured Timpropersequence Time";
                    double ImpVoltage1 = 0;
                    ObjComm.WaitFor(500);
                    // Starts the ferrite-based resonance coil test, sends a start action, and
                    // after half a second polls the user interactions once more before waiting for
                    // messages.
                    ObjComm.StartTestCase(10, 2, CoilType.FERRITE_BASED_RESONANCE);
                    ObjComm.Pol_UserInteractions(TestAction.StartAction, CoilType.FERRITE_BASED_RESONANCE, true);
                    ObjComm.WaitFor(500); ObjComm.Pol_UserInteractions();
                    // Waits on the incoming messages using the two-minute delay from the timing
                    // parameters and the status set built by AddStatusMsgs8b.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs8b());
                    // A skip flagged during the wait marks the result SKIPPED, but the capture
                    // below is still stored. ValidateTest turns SKIPPED into Ignore instead of
                    // running the checks.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }
                    // Only one helper is added per run, and ValidateTest reads index 0 of this
                    // list.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, CoilType.FERRITE_BASED_RESONANCE));

                }
            }
            catch (Exception Ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ExecutetestCase" + Ex?.ToString()); }
            ObjComm.Stop_Service(testObj.TestId, null);
            return isSuccess;
        }

        /// <summary>
        /// A SKIPPED result becomes Ignore and no sub-results are added. Any other result gets the
        /// first capture graded by ValidateSubtest2. With no capture at all, the case itself is set
        /// to FAIL.
        /// </summary>
        public bool ValidateTest()
        {
            bool isSuccess = false;//5.3.3.1_#8b(1)
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult TestCaseResult = testCase.TestResultObject;
                if (TestCaseResult.TestResult == TestResult.SKIPPED)
                    TestCaseResult.TestResult = TestResult.Ignore;
                else
                    ValidateSubtest2(TestCaseResult, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return isSuccess;
        }
        /// <summary>
        /// The flag starts true and any non-zero ParamValue clears it. A message whose elements are
        /// all 0 passes, and so does a message with no elements.
        /// </summary>
        public void ValidateProprietaryPacket(QIMsg qIMsg, QITestResult qITest)
        {
            bool b1 = true;
            for (int i = 0; i < qIMsg.iMsgElements.Count; i++)
            {
                if (qIMsg.iMsgElements[i].ParamValue != 0) b1 = false;
            }
            if (b1)
            {
                qITest.UpdateTestResult(TestResult.PASS);
            }
            else { qITest.UpdateTestResult(TestResult.FAIL); qITest.UpdateTestDesc("Tester failed to set Proprietary Packets message bytes to 0x00."); }
        }
        /// <summary>
        /// Creates six numbered sub-results and attaches each to testobj as its phase is examined.
        /// The search anchors on the first identification-and-configuration phase, then steps back
        /// to the ping phase before it. From that ping phase's index it searches forward again for
        /// the configuration phase, and from there for the power-transfer phase. Each search starts
        /// at the index of the phase found before it, so phase order is enforced. If the first
        /// phase is missing, only sub-result 1 is reported.
        /// </summary>
        public bool ValidateSubtest2(QITestResult testobj, QIvalidationhelper qiPktdata, double Timpropersequence = -1)
        {
            bool isSuccess = false;
            QITestResult qITestResult1 = new QITestResult("5.3.3.1_#8b(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping", 1);
            QITestResult qITestResult2 = new QITestResult("5.3.3.1_#8b(1.b): 11 bit Preamble checking", 2);
            QITestResult qITestResult3 = new QITestResult("5.3.3.1_#8b(1.c): Signal strength packet as first packet", 3);
            QITestResult qITestResult4 = new QITestResult("5.3.3.1_#8b(1.d) : Verifying Configuration Packet", 4);
            QITestResult qITestResult5 = new QITestResult("5.3.3.1_#8b(1.e) : Verify Time Tstart", 5);
            QITestResult qITestResult6 = new QITestResult("5.3.3.1_#8b(1.f) : Verify time T_impropersequence", 6);
            QIMsg preamblepkt = null, sspkt = null, configpkt = null, chargestatus = null;
            // Searches from index 0. A null result sends control to the else branch, which fails
            // sub-result 1 and returns.
            QIPhaseControl qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1);
            if (qIPhase != null)
            {
                qIPhase = m_ObjComm.objhelper.GetPreviousQIPhase(qiPktdata.QIPhaseControl, Phase_Type.Ping_Phase, qIPhase.index);
                // Checks the ping phase timing against the 40 ms target named in sub-result 1's
                // title.
                m_ObjComm.objhelper.ValidatepingPhase(qITestResult1, qIPhase, 40, 0.25); testobj.AddTest(qITestResult1);
                sspkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType._11Bit_Preamble);
                preamblepkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.Signal_Strength);
                // Sub-result 3 passes when the ping phase holds a Signal_Strength packet. That
                // packet's index and start/stop times are then linked to the sub-result.
                if (preamblepkt != null)
                {
                    qITestResult3.UpdateTestResult(TestResult.PASS);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, Decimal.ToInt32(preamblepkt.GlobalPktIndex), preamblepkt.dStartTime, preamblepkt.dStopTime);
                }
                else { qITestResult3.UpdateTestResult(TestResult.FAIL); qITestResult3.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run."); }

                qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qIPhase.index);
                m_ObjComm.objhelper.ValidatePreamble(qITestResult2, qIPhase); testobj.AddTest(qITestResult2);
                // Sub-result 3 is added after sub-result 2, so the report lists the checks in
                // numbered order.
                testobj.AddTest(qITestResult3);
                configpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.Configuration);
                // Sub-result 4 is added whatever the lookup returned, including when no
                // Configuration packet was found.
                m_ObjComm.objhelper.VerifyConfigurationPacket(qITestResult4, configpkt);
                testobj.AddTest(qITestResult4);
                // Tstart is measured only when both packets exist. Otherwise sub-result 5 is left
                // out of the report entirely.
                if (configpkt != null && preamblepkt != null)
                {
                    // Tstart runs from the stop of the Signal_Strength packet to the header start
                    // of the Configuration packet, in seconds. Example: a stop at 1.0000 s and a
                    // header at 1.0190 s give 0.0190 s, which lies inside 0.01875–0.01925 and
                    // passes. A gap of 0.0195 s fails.
                    double Tdiff = configpkt.dStartheaderTime - preamblepkt.dStopTime;
                    if (Tdiff < 0.01875 || Tdiff > 0.01925)
                        qITestResult5.UpdateTestResult(TestResult.FAIL);
                    else
                        qITestResult5.UpdateTestResult(TestResult.PASS);
                    qITestResult5.UpdateTestDesc("Measured T_start between Signal Strength to Configuration packet is :" + Tdiff.FormatTime(Units.U_mS) + " Limit [18.75ms ~ 19.25ms]");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult5, Decimal.ToInt32(preamblepkt.GlobalPktIndex), preamblepkt.dStopTime, configpkt.dStartheaderTime);
                    testobj.AddTest(qITestResult5);
                }
                // Searches for a power-transfer phase after the configuration phase. If none is
                // found, sub-result 6 fails with the power-termination message.
                qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhase.index);

                if (qIPhase != null)
                {
                    chargestatus = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.ChargeStatusScopeSensitiveData);
                    double Timpropersequenceparam = 0;
                    // Get50perStabletime measures from the packet held in sspkt to the
                    // ChargeStatusScopeSensitiveData packet. The range is half-open and in
                    // seconds: 0.080 s passes, while 0.145 s fails.
                    Timpropersequenceparam = ObjComm.objhelper.Get50perStabletime(sspkt, chargestatus, false);
                    if (Timpropersequenceparam >= (double)0.080 && Timpropersequenceparam < (double)0.145)
                        qITestResult6.UpdateTestResult(TestResult.PASS);
                    else
                        qITestResult6.UpdateTestResult(TestResult.FAIL);
                    qITestResult6.UpdateTestDesc(" Time interval (Timpropersequence) of AC signal is " + Timpropersequenceparam.FormatTime(Units.U_mS) + "Limit [80ms ~ 145ms]");
                    // The measured interval is recorded as a case measurement in seconds whether
                    // sub-result 6 passed or failed.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Timpropersequence", "", Timpropersequenceparam.ToString(), Measurement_Unit.Second));
                    // Timing is linked only when both packets were found, but sub-result 6 is
                    // added either way.
                    if (sspkt != null && chargestatus != null)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult6, Decimal.ToInt32(sspkt.GlobalPktIndex), sspkt.dStartTime, chargestatus.dStopTime);
                    testobj.AddTest(qITestResult6);
                }
                else
                {
                    qITestResult6.UpdateTestResult(TestResult.FAIL);
                    qITestResult6.UpdateTestDesc("BSUT could not terminate power.");
                    testobj.AddTest(qITestResult6);
                }
            }
            else
            {
                qITestResult1.UpdateTestResult(TestResult.FAIL);
                qITestResult1.UpdateTestDesc("BSUT Could not enter into Identificaiton and Configuration Phase, verify setup and re-run");
                testobj.AddTest(qITestResult1);
                return isSuccess;
            }
            return isSuccess;
        }
        /// <summary>
        /// Builds the status set that ExecuteTestcase waits on. It has one element watching for
        /// Signal_Strength, with the texts shown when that message is received or still missing,
        /// and it is passed to StatusMessage with 3.
        /// </summary>
        public StatusMessage AddStatusMsgs8b()
        {
            List<StatusMessageElement> messageElements = new List<StatusMessageElement>();
            StatusMessageElement Configpkt = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.NONE);
            Configpkt.strReceivedExpData = "Tester sent Configuration Message.";
            Configpkt.strNotreceivedExpData = "Tester yet to send Configuration message, please adjust the coil !";
            messageElements.Add(Configpkt);
            return new StatusMessage(messageElements, 3);
        }
    }
}
