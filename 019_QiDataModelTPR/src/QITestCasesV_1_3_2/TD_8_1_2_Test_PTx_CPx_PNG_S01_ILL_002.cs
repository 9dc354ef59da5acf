/*
 * Runs one HPC-coil scenario: the tester is started with a custom message, the code waits for a
 * received-power packet, and the captured traffic is judged afterwards. ExecuteTestcase must run
 * first, and when the test is selected it appends a QIvalidationhelper holding the collected
 * messages. ValidateTest passes the first stored helper to the shared Validate812 check, or
 * records FAIL when none was stored.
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
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_002 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get => testObj; set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set { m_ObjComm = value; } }

        private TestCaseDetails testObj = null;

        /// <summary>
        /// One entry is added per selected ExecuteTestcase run, and ValidateTest reads index 0
        /// only.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
      
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get => _qivalidation;
            set { _qivalidation = value; }
        }
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_002()
        {
            // Creating the list here lets ValidateTest check Count without a null test; testCase
            // must still be assigned before either test method runs.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnFuncStatus = false;
            // The service is started before the selection check and stopped at the end, so it is
            // cycled even for an unselected test.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // For an unselected test nothing is captured, the list stays empty and ValidateTest
            // reports FAIL.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> custommsg = new List<byte>();
                
                // Replaces the empty list above with the bytes EnumDecodeV_1_3 returns for this
                // scenario.
                custommsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FODrp19cpx_ReceivedPowerPacket, -1);
                ObjComm.StartTestCase_V_1_3((int)AppFrameWork.TestAction.START_TEST, AppFrameWork.CoilType.HPC, SectionID.Section7, false, true, custommsg, false, -1, true, 0, false, false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.START_TEST, AppFrameWork.CoilType.HPC,true,true,false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.START_POWERTX, AppFrameWork.CoilType.HPC,true,true,false);
                // Waits for the packet defined in AddStatusMsgs; the helper is built from
                // Getupdatedmsgs only after this call returns.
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
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return blnFuncStatus;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnFuncStatus = false;
            try
            {
                QITestResult testResult = new QITestResult("TD_8_1_2 : Verify Received Packet packet");
                QITestResult testResult1 = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double actualTime = 0;
                // Checks for the 8-bit Received Power message with 99 and the Received_Power_Value
                // field, passing testCase.TestResultObject and ObjComm along.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType._8_bit_Received_Power, 99, MsgDecodedEnum.Received_Power_Value, ObjComm);
            }
            catch (Exception ex)
            {
                // The exception is logged with the test id and not rethrown, so ValidateTest still
                // re-applies the result afterwards.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NONE, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnFuncStatus;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstReceive = new List<StatusMessageElement>();
            // This is the single watched element, under CheckAllMsgs; the two texts below describe
            // the received and not-yet-received states.
            StatusMessageElement strReceive = new StatusMessageElement(MsgType._8_bit_Received_Power, false, 1, MsgDecodedEnum.CheckAllMsgs);
            strReceive.strReceivedExpData = "Tester sent RP8 packet.";
            strReceive.strNotreceivedExpData = "Tester yet to send RP8 packet!";
            lstReceive.Add(strReceive);
            return new StatusMessage(lstReceive, 1);
        }
    }
}
