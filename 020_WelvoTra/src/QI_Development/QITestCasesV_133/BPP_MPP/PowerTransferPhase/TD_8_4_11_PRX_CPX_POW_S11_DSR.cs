/*
 * Runs one TD_8_4_11 sub-case against a power receiver and grades its Data_Stream_Response reply
 * to an Auxiliary_Data_Transport packet. The constructor gets the tester link and sets static
 * flags in ModuleHelperTPT and MPP_Helper, so creating an instance changes state that other test
 * cases share. ExecuteTestcase must run before ValidateTest. Between Start_Service and
 * Stop_Service it starts the phase II test, waits for messages and adds the captured set to
 * qIvalidationhelpers. ValidateTest then takes the first entry, picks the request message type for
 * testCase.TestCaseEnum through GetRespectiveRequestField and attaches the resulting check to the
 * test's result object.
 */
using AppFrameWork;
using WelvoTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_11_PRX_CPX_POW_S11_DSR : iTestCase
    {
        //Initialize your communication object here
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Backs testCase; ValidateSubtest reads the result object through this field directly
        /// instead of through the property.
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
        /// ExecuteTestcase fills this list and ValidateTest reads it. It stays empty when the test
        /// case is not selected, and ValidateTest reports an empty list as a setup issue.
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
        /// Both flags set here are static, so they stay true after this instance is finished and
        /// are seen by any code that reads them later.
        /// </summary>
        public TD_8_4_11_PRX_CPX_POW_S11_DSR()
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
            // When the test case is not selected, the service is still started and stopped but
            // nothing is captured, so qIvalidationhelpers stays empty.
            if (testCase.TestResultObject.m_IsSelected)
            {         
                // The sub id is whatever MPP_Helper.subTestId holds at this moment, not a value
                // derived from TestCaseEnum.
                ObjComm.startTestCase_V201(SectionID_V201.PhaseII, 16, MPP_Helper.subTestId);

                // The wait limit grows with the number of selected test cases: with
                // MPP_Helper.noOfTestCaseSel at 3 it is three times the _10_MinutesDelay value.
                // The last argument is the element-less status message from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay * MPP_Helper.noOfTestCaseSel, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                
                // Wraps the messages gathered during the wait together with this result's coil
                // type; ValidateTest later reads this entry as index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));
            }
            // Reached whether or not the test case was selected, so the service started above is
            // stopped on both paths.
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

                    // Only the first captured set is checked, however many entries the list holds.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Runs after ValidateSubtest, so the check it attached is already in place
                    // when the object's current TestResult is passed back to UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    // Add test outcome to test case result                
                }

                else
                {
                    // An empty list means nothing was captured, which includes a test case that
                    // was not selected, so the outcome is marked SetupIssue with a rerun hint.
                    testCase.TestResultObject.UpdateTestResult(TestResult.SetupIssue);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                // An exception from any step above is only logged with the method name; the result
                // object keeps whatever the steps before the failure wrote to it.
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
            // A new empty element list is made on each call, so the returned StatusMessage shares
            // no list with earlier calls.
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
                QITestResult tdID1 = new QITestResult("TD_8_4_11 : Verify Power Receiver responds with a DSR/nd", 1);

                (string, MsgType) ret = GetRespectiveRequestField(testCase.TestCaseEnum);
                string sCheckField = ret.Item1; MsgType eMessageid = ret.Item2;

                // Checks the captured messages for a Data_Stream_Response to the chosen
                // Auxiliary_Data_Transport type and writes the outcome into tdID1. An enum value
                // the mapping does not know passes default(MsgType).
                ModuleHelperTPT.VerifyPowerReceiverResponse(QiPktData, tdID1, eMessageid, MsgDecodedEnum.Data_Stream_Response, 0);
                // Attaches the check to testObj's result object, the same object that ValidateTest
                // passes to UpdateTestResult right after this method returns.
                testObj.TestResultObject.AddTest(tdID1);
            }
            catch (Exception ex)
            {
                // An exception before the AddTest call means no entry for this check is added; the
                // error is only logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.appLog, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Maps sub-case suffixes to auxiliary transport pairs numbered (suffix + 1) / 2: odd
        /// suffixes give the Even variant and even suffixes the Odd one. So TD_8_4_11_05 yields
        /// ("ADT/3e", Auxiliary_Data_Transport_3_Even) and TD_8_4_11_06 yields ("ADT/3o",
        /// Auxiliary_Data_Transport_3_Odd). Any other enum value returns string.Empty and
        /// default(MsgType).
        /// </summary>
        private (string, MsgType) GetRespectiveRequestField(ComplianceTestEnum testEnum)
        {
            string flag = string.Empty; MsgType requestMessage = default(MsgType);
            switch (testEnum)
            {
                case ComplianceTestEnum.TD_8_4_11_01:
                    flag = "ADT/1e"; requestMessage = MsgType.Auxiliary_Data_Transport_1_Even;
                    break;
                case ComplianceTestEnum.TD_8_4_11_02:
                    flag = "ADT/1o"; requestMessage = MsgType.Auxiliary_Data_Transport_1_Odd;
                    break;
                case ComplianceTestEnum.TD_8_4_11_03:
                    flag = "ADT/2e"; requestMessage = MsgType.Auxiliary_Data_Transport_2_Even;
                    break;
                case ComplianceTestEnum.TD_8_4_11_04:
                    flag = "ADT/2o"; requestMessage = MsgType.Auxiliary_Data_Transport_2_Odd;
                    break;
                case ComplianceTestEnum.TD_8_4_11_05:
                    flag = "ADT/3e"; requestMessage = MsgType.Auxiliary_Data_Transport_3_Even;
                    break;
                case ComplianceTestEnum.TD_8_4_11_06:
                    flag = "ADT/3o"; requestMessage = MsgType.Auxiliary_Data_Transport_3_Odd;
                    break;
                case ComplianceTestEnum.TD_8_4_11_07:
                    flag = "ADT/4e"; requestMessage = MsgType.Auxiliary_Data_Transport_4_Even;
                    break;
                case ComplianceTestEnum.TD_8_4_11_08:
                    flag = "ADT/4o"; requestMessage = MsgType.Auxiliary_Data_Transport_4_Odd;
                    break;
                case ComplianceTestEnum.TD_8_4_11_09:
                    flag = "ADT/5e"; requestMessage = MsgType.Auxiliary_Data_Transport_5_Even;
                    break;
                case ComplianceTestEnum.TD_8_4_11_10:
                    flag = "ADT/5o"; requestMessage = MsgType.Auxiliary_Data_Transport_5_Odd;
                    break;
                case ComplianceTestEnum.TD_8_4_11_11:
                    flag = "ADT/6e"; requestMessage = MsgType.Auxiliary_Data_Transport_6_Even;
                    break;
                case ComplianceTestEnum.TD_8_4_11_12:
                    flag = "ADT/6o"; requestMessage = MsgType.Auxiliary_Data_Transport_6_Odd;
                    break;
                case ComplianceTestEnum.TD_8_4_11_13:
                    flag = "ADT/7e"; requestMessage = MsgType.Auxiliary_Data_Transport_7_Even;
                    break;
                case ComplianceTestEnum.TD_8_4_11_14:
                    flag = "ADT/7o"; requestMessage = MsgType.Auxiliary_Data_Transport_7_Odd;
                    break;
                default:
                    break;
            }
            return (flag, requestMessage);
        }
    }
}
