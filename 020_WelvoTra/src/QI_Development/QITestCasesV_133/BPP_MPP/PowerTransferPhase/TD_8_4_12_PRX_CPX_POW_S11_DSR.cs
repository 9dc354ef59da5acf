/*
 * Runs one TD_8_4_12 sub-case against a power receiver and grades its Authentication_Response to a
 * Request_Authentication_Response_AC request. Only a depth value and a PIO flag vary between
 * sub-cases. The constructor gets the tester link and sets static flags in ModuleHelperTPT and
 * MPP_Helper that outlive the instance. ExecuteTestcase must come first: between Start_Service and
 * Stop_Service it starts the phase II test, waits for messages and adds the captured set to
 * qIvalidationhelpers. ValidateTest checks the first entry, using GetRespectiveRequestField to
 * turn testCase.TestCaseEnum into the depth and flag passed to ModuleHelperTPT.
 */
using AppFrameWork;
using WelvoTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_12_PRX_CPX_POW_S11_DSR : iTestCase
    {
        //Initialize your communication object here
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Backs testCase; ValidateSubtest reads the result object through this field directly.
        /// </summary>
        private TestCaseDetails testObj = null;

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

        /// <summary>
        /// ExecuteTestcase fills this list and ValidateTest reads it only at index 0. ValidateTest
        /// reports an empty list as a setup issue.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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

        /// <summary>
        /// The two static flags set here remain true after this instance is gone, for any code that
        /// reads them later.
        /// </summary>
        public TD_8_4_12_PRX_CPX_POW_S11_DSR()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            //if we need multiple conditions in single test case , then these parameters needs to be set to true
            MPP_Helper.isMultipleCondition = true;
        }


        //Your test case steps should be implemented here      
        public bool ExecuteTestcase()
        {
            bool ret = false;

            //Start up triggers
            //mandatory
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // If the test case is not selected, nothing is captured and the later validation
            // reports SetupIssue.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The sub id is whatever MPP_Helper.subTestId holds when this runs, not something
                // taken from TestCaseEnum.
                ObjComm.startTestCase_V201(SectionID_V201.PhaseII, 17, MPP_Helper.subTestId);

                // The wait limit scales with the selected-case count: with
                // MPP_Helper.noOfTestCaseSel at 2 it is twice the _10_MinutesDelay value.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay * MPP_Helper.noOfTestCaseSel, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Stores the messages gathered during the wait with this result's coil type for
                // ValidateTest to read as index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));
            }
            // Reached whether or not the test case was selected, so the service is stopped on both
            // paths.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return ret;
        }

        //validation of testcases added for BC 1.3.3
        public bool ValidateTest()
        {
            bool isExecutionSuccesful = false;
            try
            {
                // Check if we have captured any data stream frames

                if (qIvalidationhelpers.Count > 0)
                {

                    // Only the first captured set is checked.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Comes after ValidateSubtest so that the newly attached check is in place
                    // when the current TestResult is passed back.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    // Add test outcome to test case result                
                }

                else
                {
                    // Also reached when the test case was not selected, since nothing was captured
                    // then.
                    testCase.TestResultObject.UpdateTestResult(TestResult.SetupIssue);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the result object keeps whatever was written before
                // the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.appLog, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return isExecutionSuccesful;
        }

        /// <summary>
        /// Adds the status messages.
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsMsgElmts = new List<StatusMessageElement>();
            StatusMessage sm = new StatusMessage(stsMsgElmts);
            return sm;
        }

        /// <summary>
        /// Validates the subtest.
        /// </summary>
        /// <param name="testobj">The testobj.</param>
        /// <param name="QiPktData">The qi pkt data.</param>
        private void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            try
            {
                QITestResult tdID1 = new QITestResult("TD_8_4_12 : Verify Power Receiver responds with a DSR/nd", 1);
                (int, bool) ret = GetRespectiveRequestField(testCase.TestCaseEnum);
                // For sub-cases 14 to 17 the depth stays 0 and only isPio is true.
                int depth = ret.Item1; bool isPio = ret.Item2;
                // Writes the outcome of the Authentication_Response check into tdID1. Depth and
                // isPio are the only inputs that change between sub-cases.
                ModuleHelperTPT.VerifyPowerReceiverResponse(QiPktData, tdID1, MsgType.Request_Authentication_Response_AC, MsgDecodedEnum.Authentication_Response, depth, isPio);
                testObj.TestResultObject.AddTest(tdID1);
            }
            catch (Exception ex)
            {
                // An exception before AddTest leaves this check unrecorded and is only logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.appLog, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Suffix 01 gives depth 1, 02 gives 3, 03 gives 4 and 04 gives 6. Suffixes 05 to 13 give
        /// the suffix plus 2, so TD_8_4_12_09 gives depth 11 and TD_8_4_12_13 gives 15. Suffixes 14
        /// to 17 return (0, true), and any other enum value returns (0, false).
        /// </summary>
        private (int, bool) GetRespectiveRequestField(ComplianceTestEnum testEnum)
        {
            int ePRxDepth = 0;
            bool isPIO = false;
            switch (testEnum)
            {
                case ComplianceTestEnum.TD_8_4_12_01:
                    ePRxDepth = 1;
                    break;
                case ComplianceTestEnum.TD_8_4_12_02:
                    ePRxDepth = 3;
                    break;
                case ComplianceTestEnum.TD_8_4_12_03:
                    ePRxDepth = 4;
                    break;
                case ComplianceTestEnum.TD_8_4_12_04:
                    ePRxDepth = 6;
                    break;
                case ComplianceTestEnum.TD_8_4_12_05:
                    ePRxDepth = 7;
                    break;
                case ComplianceTestEnum.TD_8_4_12_06:
                    ePRxDepth = 8;
                    break;
                case ComplianceTestEnum.TD_8_4_12_07:
                    ePRxDepth = 9;
                    break;
                case ComplianceTestEnum.TD_8_4_12_08:
                    ePRxDepth = 10;
                    break;
                case ComplianceTestEnum.TD_8_4_12_09:
                    ePRxDepth = 11;
                    break;
                case ComplianceTestEnum.TD_8_4_12_10:
                    ePRxDepth = 12;
                    break;
                case ComplianceTestEnum.TD_8_4_12_11:
                    ePRxDepth = 13;
                    break;
                case ComplianceTestEnum.TD_8_4_12_12:
                    ePRxDepth = 14;
                    break;
                case ComplianceTestEnum.TD_8_4_12_13:
                    ePRxDepth = 15;
                    break;
                case ComplianceTestEnum.TD_8_4_12_14:
                    isPIO = true;
                    break;
                case ComplianceTestEnum.TD_8_4_12_15:
                    isPIO = true;
                    break;
                case ComplianceTestEnum.TD_8_4_12_16:
                    isPIO = true;
                    break;
                case ComplianceTestEnum.TD_8_4_12_17:
                    isPIO = true;
                    break;
                default:
                    break;
            }
            return (ePRxDepth, isPIO);
        }

    }
}
