/*
 * Runs one HPC-coil scenario in which the tester is started with a custom message built from a
 * max-power reason value and the code waits for a specific request packet. ExecuteTestcase, when
 * the test is selected, captures the messages into a QIvalidationhelper. ValidateTest runs
 * afterwards and checks the first helper with Validate812, or marks FAIL with a setup hint when
 * nothing was captured.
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
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_012 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get => testObj; set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set { m_ObjComm = value; } }

        private TestCaseDetails testObj = null;

        /// <summary>
        /// Each selected ExecuteTestcase run appends one element here, and only index 0 is
        /// validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
      
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get => _qivalidation;
            set { _qivalidation = value; }
        }
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_012()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starting with an empty list sends a never-run test to the FAIL branch in
            // ValidateTest.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnFuncStatus = false;
            // The service is opened and later closed under the test id regardless of selection.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> custommsg = new List<byte>();
                
                // Replaces the empty list with the bytes EnumDecodeV_1_3 returns for the max-power
                // reason value.
                custommsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FODrp19cpx_Reason_MaxPowerPacketReceived, -1);
                ObjComm.StartTestCase_V_1_3((int)AppFrameWork.TestAction.START_TEST, AppFrameWork.CoilType.HPC, SectionID.Section7, false, true, custommsg, false, -1, true, 0, false, false);
                // START_TEST and then START_POWERTX are sent, in that order, on the HPC coil.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.START_TEST, AppFrameWork.CoilType.HPC,true,true,false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.START_POWERTX, AppFrameWork.CoilType.HPC,true,true,false);
                // Blocks until the SRQ wait set up by AddStatusMsgs ends, after which the received
                // messages are collected.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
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
                // Re-applies whatever TestResult the result object holds after the shared check.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                // The hint tells the operator the capture was incomplete.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return blnFuncStatus;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnFuncStatus = false;
            try
            {
                QITestResult testResult = new QITestResult("TD_8_1_2 : Verify Specific Request packet");
                QITestResult testResult1 = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double actualTime = 0;
                // Checks the RP45_CPX message with 1 and the SpecificRequest field, giving the
                // helper testCase.TestResultObject and ObjComm.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.RP45_CPX, 1, MsgDecodedEnum.SpecificRequest, ObjComm);
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed after being logged with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NONE, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnFuncStatus;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstReceive = new List<StatusMessageElement>();
            // Watches one RP45_CPX element under CheckAllMsgs, whose texts describe the SRQ
            // received and pending states.
            StatusMessageElement strReceive = new StatusMessageElement(MsgType.RP45_CPX, false, 1, MsgDecodedEnum.CheckAllMsgs);
            strReceive.strReceivedExpData = "Tester sent SRQ packet.";
            strReceive.strNotreceivedExpData = "Tester yet to send SRQ packet!";
            lstReceive.Add(strReceive);
            return new StatusMessage(lstReceive, 1);
        }
    }
}
