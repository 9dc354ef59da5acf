/*
 * Runs one TD_8_4_14 sub-case only when the ESDF configuration does not list PROP1e among the
 * receiver's supported PROP data packets; otherwise it records a SKIPPED entry. When the case
 * runs, ExecuteTestcase starts the phase II test with sub id 1 between Start_Service and
 * Stop_Service, waits for messages and adds the captured set to qIvalidationhelpers. ValidateTest
 * repeats the same ESDF check before looking at the first entry. It grades that entry for a
 * Data_Stream_Response to Proprietary_0x18 packets, or reports SetupIssue when nothing was
 * captured.
 */
using AppFrameWork;
using WelvoTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    internal class TD_8_4_14_PRX_CPX_POW_S11_DSR_036 : iTestCase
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
        /// Stays empty when the case is skipped or not selected; ValidateTest reads index 0 only
        /// when the list is not empty.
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

        public TD_8_4_14_PRX_CPX_POW_S11_DSR_036()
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
            if (!AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PRx_Supports_PROP_Data_Packets, SupportedPROPDataPackets.PROP1e))
            {
                // Reached only when the PROP1e lookup yields false; the service is then started
                // and stopped around the capture.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Passes sub id 1, where the PROP1o and PROP2e classes pass 2 and 4.
                    ObjComm.startTestCase_V201(SectionID_V201.PhaseII, 19, 1);

                    // Waits up to one _10_MinutesDelay value, not scaled by the number of selected
                    // test cases.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                // A receiver configured as supporting PROP1e takes this branch: no service is
                // started, and a single SKIPPED result is added instead.
                QITestResult NA = new QITestResult("Testcase is applicable to PRx's not supporting PROP/1e Power Transmitter data packets");
                NA.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.AddTest(NA);
            }
            return ret;
        }

        //validation of testcases added for BC 1.3.3
        public bool ValidateTest()
        {
            bool isExecutionSuccesful = false;
            // The ESDF check inside repeats the one in ExecuteTestcase, so a skipped case never
            // reaches the empty-list branch and keeps its SKIPPED entry instead of being marked
            // SetupIssue. Both checks must stay in step.
            try
            {
                // Check if we have captured any data stream frames
                if (!AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PRx_Supports_PROP_Data_Packets, SupportedPROPDataPackets.PROP1e))
                {
                    if (qIvalidationhelpers.Count > 0)
                    {

                        // Only the first captured set is checked; UpdateTestResult below then runs
                        // with the new check already attached.
                        ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                        testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

                        // Add test outcome to test case result                
                    }

                    else
                    {
                        // Reached when the case should have run but nothing was captured,
                        // including when it was not selected.
                        testCase.TestResultObject.UpdateTestResult(TestResult.SetupIssue);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.appLog, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return isExecutionSuccesful;
        }
        /// <summary>
        /// Checks for a Data_Stream_Response to Proprietary_0x18 packets. Its own catch logs any
        /// exception, and in that case tdID1 is not added.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        { 
        bool ret = false;
            try
            {
                QITestResult tdID1 = new QITestResult("TD_8_4_14 : Verify Power Receiver responds with a DSR/nd", 1);
                ModuleHelperTPT.VerifyPowerReceiverResponse(QiPktData, tdID1, MsgType.Proprietary_0x18, MsgDecodedEnum.Data_Stream_Response, 0);
                testObj.TestResultObject.AddTest(tdID1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.appLog, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return ret;
        }

        /// <summary>
        /// Adds the status messages.
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // A fresh empty element list is made on each call.
            List<StatusMessageElement> stsMsgElmts = new List<StatusMessageElement>();
            StatusMessage sm = new StatusMessage(stsMsgElmts);
            return sm;
        }
    }
}
