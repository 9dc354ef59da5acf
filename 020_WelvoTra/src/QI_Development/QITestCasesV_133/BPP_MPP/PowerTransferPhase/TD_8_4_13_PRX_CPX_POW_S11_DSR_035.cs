/*
 * Runs TD_8_4_13 as a single fixed case and checks the receiver's Data_Stream_Response replies to
 * Power_Transmitter_Capability packets. The constructor gets the tester link and sets the static
 * ModuleHelperTPT phase flag. Unlike the TD_8_4_11 and TD_8_4_12 classes, it leaves
 * MPP_Helper.isMultipleCondition alone and uses the fixed sub id 1. ExecuteTestcase must run first
 * and adds the captured messages to qIvalidationhelpers. ValidateTest then checks the first entry,
 * or reports SetupIssue if nothing was captured.
 */
using AppFrameWork;
using WelvoTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_13_PRX_CPX_POW_S11_DSR_035 : iTestCase
    {
        //Initialize your communication object here
        private QI_TesterCommCfg m_ObjComm = null;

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
        /// ExecuteTestcase fills this list and ValidateTest reads it only at index 0.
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

        public TD_8_4_13_PRX_CPX_POW_S11_DSR_035()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }


        //Your test case steps should be implemented here      
        public bool ExecuteTestcase()
        {
            bool ret = false;

            //Start up triggers
            //mandatory
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Uses the fixed sub id 1 rather than MPP_Helper.subTestId.
                ObjComm.startTestCase_V201(SectionID_V201.PhaseII, 18, 1);

                // The wait limit is a single _10_MinutesDelay value, not scaled by the number of
                // selected test cases.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));
            }
            // Runs on both paths of the selection check, so the started service is always stopped.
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

                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.appLog, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return isExecutionSuccesful;
        }
        /// <summary>
        /// Has no try block of its own, so an exception from the helper goes to ValidateTest's
        /// catch and is logged there, and TDID1 is never added.
        /// </summary>
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper qiPktData)
        {
            QITestResult TDID1 = new QITestResult("TD_8_4_13 : verify DSR data packet For the first 10 Power Transmitter CAP data packets transmitted", 2);
            // The trailing numbers, PROP_9E and DSR_Response.appropriate_response are handed
            // unchanged to ModuleHelperTPT.VerifyPowerReceiverResponse, which decides how they
            // shape the check.
            ModuleHelperTPT.VerifyPowerReceiverResponse(qiPktData, TDID1, MsgType.Power_Transmitter_Capability, MsgDecodedEnum.Data_Stream_Response, 0,false, 50, 10, 0, MsgType.PROP_9E, DSR_Response.appropriate_response);           
            testObj.TestResultObject.AddTest(TDID1);

        }

        /// <summary>
        /// Adds the status messages.
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Each call builds a new StatusMessage around an empty element list for
            // waitforvalidMsgs.
            List<StatusMessageElement> stsMsgElmts = new List<StatusMessageElement>();
            StatusMessage sm = new StatusMessage(stsMsgElmts);
            return sm;
        }
    }
}
