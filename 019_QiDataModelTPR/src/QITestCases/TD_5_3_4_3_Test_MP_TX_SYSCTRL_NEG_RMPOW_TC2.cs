using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using LordeLix;
using System.Windows.Forms;
using AppFrameWork;
using PacketModuleLib;
namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// The class is used to hold all the procedures related to test case 5.3.4.3 - 3 - 4
    /// </summary>
    public class TD_5_3_4_3_Test_MP_TX_SYSCTRL_NEG_RMPOW_TC2 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Return teh testcase object
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// Return teh tester comm object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Takes the shared tester communication object and starts with no captures.
        /// </summary>
        public TD_5_3_4_3_Test_MP_TX_SYSCTRL_NEG_RMPOW_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        ///  Execute test case method will have a code flow as following:
        ///         Remove the KIT Coil
        ///         Place the TX coil on the DUT 
        ///         Wait up to 5 mins for the expected messages
        ///         Stop the Test
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool blnRes = false;
            // Runs only for the pb profile; the TX1 coil is used at a potential power of 6 or
            // less, otherwise TX3.
            if (QIHelper._dutProfile == DutProfile.pb)
            {
                CoilType coilType = CoilType.TX3Coil;
                if ((int)CommonHelper.potentialPower <= 6)
                    coilType = CoilType.TX1Coil;

                ObjComm.Start_Service(testObj.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase(18, 1, coilType, true, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.KITCoil);
                    ObjComm.Pol_UserInteractions(TestAction.Place, coilType);
                    // Waits up to five minutes for the End Power Transfer packet listed in
                    // AddStatusMsgs.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped");
                    }
                    // The capture is stored even when skipped, so that validation can report
                    // SkipByTester rather than Fail.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, coilType));
                }
                ObjComm.Stop_Service(testObj.TestId);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }
            return blnRes;

        }

        /// <summary>
        /// Validate test method is used to validate the subtests
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            // Returns false in every path; failures are recorded on the result object, and
            // exceptions are only logged.
            bool blnRes = false;
            try
            {
                blnRes = false;
                if (qIvalidationhelpers.Count > 0)
                {
                    QiDataResultsModel.QITestResult testobj = testCase.TestResultObject;
                    if (testobj.TestResult != TestResult.SKIPPED)
                        ValidateSubtest1(testobj, qIvalidationhelpers[0]);
                    else
                        testobj.TestResult = TestResult.SkipByTester;
                }
                else if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
                return blnRes;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Fatal, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return blnRes;
        }

        /// <summary>
        /// Validates the subtest 1 
        /// Test requirement 
        ///  1.	Subtest 1
        ///         1.	Verify that the BSUT is in the Power Transfer phase.
        ///         2.	Verify the End Power Transfer packet code field.
        ///         3.	Verify the timing between the end of the previous phase and the End Power Transfer packet.
        ///         4.	Verify that the DUT stops applying the power signal in less than 28 msec following the end of the End Power Transfer packet (Tterminate).
        /// Coil required to execute the test TX3 or TX1.
        /// </summary>
        /// <param name="testobj">Test result object for the individual test case</param>
        /// <param name="qiPktdata">QIvalidation</param>
        /// <returns>return teh pass fail results</returns>
        public bool ValidateSubtest1(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qiPktdata)
        {
            bool blnRes = false;
            QiDataResultsModel.QITestResult miniSubTest1 = new QiDataResultsModel.QITestResult("5.3.4.3: Verify BSUT entered into Power transfer phase", 1);
            QiDataResultsModel.QITestResult miniSubTest2 = new QiDataResultsModel.QITestResult("5.3.4.3: Verify End power transfer code field", 2);
            QiDataResultsModel.QITestResult miniSubTest3 = new QiDataResultsModel.QITestResult("5.3.4.3: Verify Timing between response to EPT", 3);
            QiDataResultsModel.QITestResult miniSubTest4 = new QiDataResultsModel.QITestResult("5.3.4.3: Verify Tterminate", 4);           
            // Takes the first power transfer phase (start index 0). Without it, none of the End
            // Power Transfer checks can run.
            QIPhaseControl qIPTPhase =
                m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0);
            if (qIPTPhase != null)
            {
                miniSubTest1.UpdateTestResult(TestResult.PASS);
                testobj.AddTest(miniSubTest1);

                //miniSubTest2 subtest observation : End power transfer code 
                QIMsg qiEPT = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPTPhase, MsgType.End_Power_Transfer);
                if (qiEPT != null)
                {
                    // The termination phase that comes before the power transfer phase provides
                    // the reference time for the timing check.
                    QIPhaseControl qITerminationPhase = ObjComm.objhelper.GetPreviousQIPhase(qiPktdata.QIPhaseControl, Phase_Type.TE, qIPTPhase.index);
                    if (qITerminationPhase != null)
                    {
                        // The last message of that phase is timed against the EPT packet with a
                        // 0.015 s limit. If there is no such phase, miniSubTest3 is added without
                        // being evaluated.
                        ObjComm.objhelper.validateTimingbetweenMsgs(miniSubTest3, qITerminationPhase.qIMsgs[qITerminationPhase.qIMsgs.Count - 1], qiEPT, 0.015, tol: 0);
                    }
                    ObjComm.objhelper.VerifyEndPowerTransferPacket(miniSubTest2, qiEPT);
                    testobj.AddTest(miniSubTest2);
                    testobj.AddTest(miniSubTest3);
                    //Verify that the DUT immediately ceased powering the PING signal within 28 msec of TEPT packet
                    double dTterminate = 0;
                    // The PCT phase searched for after the power transfer phase marks the point
                    // where the power signal stopped.
                    QIPhaseControl qIPCTPhase =
                        m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.PCT, qIPTPhase.index);
                    if (qIPCTPhase != null)
                    {
                        // If that phase holds no PCTMessage, the lookup gives null and the next
                        // line throws; ValidateTest then logs the exception and stops.
                        QIMsg qiPCT = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPCTPhase, MsgType.PCTMessage);
                        // Tterminate is the time from the end of the EPT packet to the start of
                        // the PCT message, in seconds. For example, a stop at 1.200 s and a start
                        // at 1.220 s give 0.020 s, which passes.
                        dTterminate = (qiPCT.dStartTime - qiEPT.dStopTime);
                        // The limit is strict: exactly 28 ms fails.
                        if (dTterminate < 0.0280)
                            miniSubTest4.UpdateTestResult(TestResult.PASS);
                        else
                            miniSubTest4.UpdateTestResult(TestResult.FAIL);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(miniSubTest4, qiEPT.GlobalPktIndex, qiEPT.dStopTime, qiPCT.dStartTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tterminate", qiEPT.dStopTime.ToString(), dTterminate.ToString(), Measurement_Unit.Second, "None"));
                        miniSubTest4.UpdateTestDesc("Measured BSUT Tterminate time interval is " + StaticHelpers.FormatTime(dTterminate, Units.Mili_Seconds) + ", Limits : < 28ms .");
                    }
                    else
                    {
                        miniSubTest4.UpdateTestDesc("BSUT could not remove power signal after End power transfer packet");
                        miniSubTest4.UpdateTestResult(TestResult.FAIL);
                    }
                    testobj.AddTest(miniSubTest4);
                }
                else
                {
                    //Update the Test results
                    miniSubTest2.UpdateTestDesc("Tester could not sent End power Transfer packet, Verify the setup and rerun.");
                    miniSubTest2.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(miniSubTest2);
                }
            }
            else
            {
                // The text blames the End Power Transfer packet, but this branch is reached
                // whenever no power transfer phase was found.
                miniSubTest1.UpdateTestDesc("Tester unable to send End Power Transfer packet, Verify the setup and rerun.");
                miniSubTest1.UpdateTestResult(TestResult.FAIL);
                testobj.AddTest(miniSubTest1);
                return blnRes;
            }
            return blnRes;
        }

        /// <summary>
        /// A single prompt, for the End Power Transfer packet; the count 1 passed to StatusMessage
        /// matches the list length.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstElements = new List<StatusMessageElement>();
            StatusMessageElement objElement = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1);
            objElement.strReceivedExpData = "Tester sent End Power Transfer data packet.";
            objElement.strNotreceivedExpData = "Tester yet to sent End Power Transfer data packet, please adjust the coil!";
            lstElements.Add(objElement);
            StatusMessage sMesg = new StatusMessage(lstElements, 1);
            return sMesg;
        }
    }
}
