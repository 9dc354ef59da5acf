/*
 * Runs one HPC-coil scenario in which the tester is started with a custom message built from a
 * contract-limit reason value and the code waits for an FOD packet. ExecuteTestcase captures the
 * resulting messages into a QIvalidationhelper when the test is selected. ValidateTest must be
 * called after it; it checks the first helper with Validate812, or records FAIL when the list is
 * empty.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Contexts;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_013 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get => testObj; set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set { m_ObjComm = value; } }

        private TestCaseDetails testObj = null;

        /// <summary>
        /// The captured runs are stored here, and only the first one is judged.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
      
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get => _qivalidation;
            set { _qivalidation = value; }
        }
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_013()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The list is created empty so ValidateTest can rely on Count; testCase is expected to
            // be assigned by the caller before either test method.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnFuncStatus = false;
            // Paired with Stop_Service at the end of the method, and both run even for an
            // unselected test.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> custommsg = new List<byte>();
                
                // The custom message is taken from EnumDecodeV_1_3 for the contract-specific-limit
                // reason value.
                custommsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FODrp19cpx_Reason_PowerTransferContractSpecificLimitReached, -1);
                ObjComm.StartTestCase_V_1_3((int)AppFrameWork.TestAction.START_TEST, AppFrameWork.CoilType.HPC, SectionID.Section7, false, true, custommsg, false, -1, true, 0, false, false);
                // The user interactions follow in order, START_TEST before START_POWERTX.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.START_TEST, AppFrameWork.CoilType.HPC,true,true,false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.START_POWERTX, AppFrameWork.CoilType.HPC,true,true,false);
                // Waits for the FOD packet from AddStatusMsgs, and the captured messages are read
                // afterwards on the next line.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the messages with CheckAllMsgs and HPC so ValidateTest can use them later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CheckAllMsgs, AppFrameWork.CoilType.HPC));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return blnFuncStatus;
        }
        
        public bool ValidateTest()
        {
            bool blnFuncStatus = false;
            if(this.qIvalidationhelpers.Count >0)
            {
                blnFuncStatus = ValidateTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                // Used when nothing was captured, alongside the FAIL result.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return blnFuncStatus;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnFuncStatus = false;
            try
            {
                QITestResult testResult = new QITestResult("TD_8_1_2 : Verify FOD packet");
                QITestResult testResult1 = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double actualTime = 0;
                // Checks the RP19_CPX message with 57 and the
                // Reason_PowerTransferContractSpecificLimitReached field, passing
                // testCase.TestResultObject and ObjComm.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.RP19_CPX, 57, MsgDecodedEnum.Reason_PowerTransferContractSpecificLimitReached, ObjComm);
            }
            catch (Exception ex)
            {
                // The exception is logged with the test id and not rethrown, so ValidateTest
                // proceeds to re-apply the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NONE, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnFuncStatus;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstReceive = new List<StatusMessageElement>();
            // Watches a single RP19_CPX element under CheckAllMsgs, whose texts describe the FOD
            // received and pending states.
            StatusMessageElement strReceive = new StatusMessageElement(MsgType.RP19_CPX, false, 1, MsgDecodedEnum.CheckAllMsgs);
            strReceive.strReceivedExpData = "Tester sent FOD packet.";
            strReceive.strNotreceivedExpData = "Tester yet to send FOD packet!";
            lstReceive.Add(strReceive);
            return new StatusMessage(lstReceive, 1);
        }
    }
}
