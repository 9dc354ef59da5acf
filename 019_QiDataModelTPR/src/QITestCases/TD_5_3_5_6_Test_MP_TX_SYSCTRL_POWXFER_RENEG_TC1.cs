/*
 * Checks that a BSUT, which must not have the Base Power Profile, enters renegotiation and sends a
 * correct Specific Request. ExecuteTestcase picks a coil from CommonHelper.potentialPower. It runs
 * a capture that waits for power transfer data and then a renegotiation packet, and stores the
 * messages. ValidateTest must run afterwards; it grades qIvalidationhelpers[0] through the
 * overload, which adds up to four subtests.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_5_6_Test_MP_TX_SYSCTRL_POWXFER_RENEG_TC1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }

        }

        public TD_5_3_5_6_Test_MP_TX_SYSCTRL_POWXFER_RENEG_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Returns false on every path. The outcome is written to testObj.TestResultObject. Base
        /// Power Profile DUTs skip the capture entirely, and so do unselected non-BPP cases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;

            // The capture runs only for non Base Power Profile DUTs; Base Power Profile DUTs
            // are marked Pass with a not-applicable description.
            if (QIHelper._dutProfile != DutProfile.Base_Power_Profile_BPP)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.Start_Service(testObj.TestId, null, false);
                    CoilType usedcoil = CoilType.Demo_BPA_Coil;
                    // Chooses the coil by power. For example, 5 or 6 gives the BLDC coil and 7
                    // keeps the Demo BPA coil. The chosen coil is used for the detach prompt and
                    // is stored with the capture.
                    if ((int)CommonHelper.potentialPower <= 6)
                        usedcoil = CoilType.BLDC_Coil;

                    //updated to run 5mins duration
                    ObjComm.StartTestCase(26, 1, usedcoil, true, true, true);
                    // The placement prompt always names the flat coil, whichever coil was chosen
                    // above.
                    ObjComm.Pol_UserInteractions(TestAction.CoilPlaced, CoilType.Flat_Coil);
                    ObjComm.Pol_UserInteractions(TestAction.CoilForDetach, usedcoil);
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgsTC());
                    // The messages are still stored after a skip. ValidateTest then sees SKIPPED
                    // and changes it to INCOMPLETE.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FullComplianceTest_0, usedcoil));
                    ObjComm.Stop_Service(testObj.TestId, null);
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }

            return retVal;
        }

        /// <summary>
        /// Any exception from grading is only written to the debug log and never rethrown. It
        /// returns false on every path.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                QITestResult testResult;
                testResult = testCase.TestResultObject;
                if (testResult.TestResult == TestResult.SKIPPED)
                    testResult.TestResult = TestResult.INCOMPLETE;
                else
                {
                    // This throws when nothing was captured, for example for a BPP DUT; the
                    // catch only logs it and leaves the earlier result in place.
                    ValidateTest(testResult, qIvalidationhelpers[0]);
                    // testResult is the same object as testCase.TestResultObject, so this
                    // re-applies its own result through UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testResult.TestResult);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + $" -> ValidateTest()" + ex.ToString());
            }
            return retVal;
        }

        #region Implementations
        /// <summary>
        /// Looks for a renegotiation phase that contains a RENEG_9 packet. If none exists, a single
        /// failed entry is recorded.
        /// </summary>
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            QITestResult pwrtransfer = new QITestResult("5.3.5.6: Verify Power Transfer Phase", 1);
            QITestResult Subtest1 = new QITestResult("5.3.5.6: Verify Renegotiation packet", 2);
            QITestResult Subtest2 = new QITestResult("5.3.5.6: Verify Specific request_maximumPower(14w)", 3);
            QITestResult Subtest3 = new QITestResult("5.3.5.6: Verify Specific request_Change Count(1)", 4);

            QIPhaseControl qIPhase_PWR_TRX = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.RenegotiationPhase_7, AppFrameWork.MsgType.RENEG_9, -1, MsgDecodedEnum.Reserved);
            if (qIPhase_PWR_TRX != null)
            {
                pwrtransfer.UpdateTestResult(TestResult.PASS);
                pwrtransfer.UpdateTestDesc("BSUT entered into Renegotiation phase", -1);
                testobj.AddTest(pwrtransfer, true);
                // Subtest1 checks that the renegotiation phase carries a Specific Request packet.
                m_ObjComm.objhelper.ValidateRenegotiationPhase(qIPhase_PWR_TRX, Subtest1, new List<MsgType>() { MsgType.Specific_Request_10705 });
                testobj.AddTest(Subtest1, true);
                // The power and change-count checks run only when the renegotiation packet check
                // passed. Otherwise the report lists just the first two entries.
                if (Subtest1.TestResult == TestResult.PASS)
                {
                    m_ObjComm.objhelper.ValidateSpecificRequest(qIPhase_PWR_TRX, Subtest2, new List<MsgType>() { MsgType.Specific_Request_10705 }, MsgDecodedEnum.RequestedMaxPower_W, 28, false);
                    testobj.AddTest(Subtest2, true);
                    // Requires the decoded change count in the Specific Request to equal 1.
                    m_ObjComm.objhelper.ValidateSpecificRequest(qIPhase_PWR_TRX, Subtest3, new List<MsgType>() { MsgType.Specific_Request_10705 }, MsgDecodedEnum.ChangeCountNumber, 1, false);
                    testobj.AddTest(Subtest3, true);
                }
            }
            else
            {
                // The description is set before the FAIL result, and the entry is then added, the
                // same way as in the pass path.
                pwrtransfer.UpdateTestDesc("BSUT couldnot enter into Renegotiation phase,Verify the setup and re-run it again.", -1);
                pwrtransfer.UpdateTestResult(TestResult.FAIL);
                testobj.AddTest(pwrtransfer, true);
            }

            return retVal;
        }
        /// <summary>
        /// Wait condition for the five-minute capture: first a DATA_3 packet, which signals power
        /// transfer, then a RENEG_9 packet. Each has texts for the pending state and the met state.
        /// </summary>
        public StatusMessage AddStatusMsgsTC()
        {
            var status = new List<StatusMessageElement>();
            status.Add(new StatusMessageElement(MsgType.DATA_3, false, 1, MsgDecodedEnum.Reserved, null)
            {
                strReceivedExpData = "Tester entered Power Transfer Phase",
                strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !"
            });
            status.Add(new StatusMessageElement(MsgType.RENEG_9, false, 2, MsgDecodedEnum.Reserved, null)
            {
                strReceivedExpData = "Tester Received ReNegotiation packet.",
                strNotreceivedExpData = "Tester Yet to receive Renotiation packet."
            });
            return new StatusMessage(status, 4);
        }
        #endregion
    }
}
