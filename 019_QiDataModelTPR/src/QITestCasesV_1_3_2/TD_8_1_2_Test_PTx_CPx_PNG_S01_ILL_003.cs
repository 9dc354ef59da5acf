/*
 * Runs one HPC-coil scenario in which the tester is started with a charge-complete custom message
 * and the code waits for a charge status packet. ExecuteTestcase captures the messages into a
 * QIvalidationhelper when the test is selected, and ValidateTest must come after it. ValidateTest
 * then runs the shared Validate812 check on the first helper, or marks FAIL with a setup hint when
 * none exists.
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
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_003 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get => testObj; set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set { m_ObjComm = value; } }

        private TestCaseDetails testObj = null;

        /// <summary>
        /// This list is the only hand-off from ExecuteTestcase to ValidateTest, and only its first
        /// element is ever validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
      
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get => _qivalidation;
            set { _qivalidation = value; }
        }
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The list starts empty rather than null, so the Count check in ValidateTest works
            // even if ExecuteTestcase was never called.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnFuncStatus = false;
            // Start_Service and the Stop_Service call at the end both key on the same test id, and
            // they run whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> custommsg = new List<byte>();
                
                // The custom message sent to the tester comes from EnumDecodeV_1_3 for the
                // charge-complete value.
                custommsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FODrp19cpx_ChargeCompletePacket,-1);
                ObjComm.StartTestCase_V_1_3((int)AppFrameWork.TestAction.START_TEST, AppFrameWork.CoilType.HPC, SectionID.Section7, false, true,custommsg,false,-1,true,0,false,false);
                // The two interaction steps run in this order, START_TEST and then START_POWERTX,
                // both on the HPC coil.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.START_TEST, AppFrameWork.CoilType.HPC,true,true,false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.START_POWERTX, AppFrameWork.CoilType.HPC,true,true,false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots whatever Getupdatedmsgs returns after the wait, tagged CheckAllMsgs
                // and HPC, for later validation.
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
                // Re-applies the result object's current TestResult, which Validate812 was handed
                // inside the overload.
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
                QITestResult testResult = new QITestResult("TD_8_1_2 : Verify Charge Status packet");
                QITestResult testResult1 = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double actualTime = 0;
                // Validates the RP5 message against 82 and the ChargeCompletePacket field using
                // testCase.TestResultObject.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.RP5, 82, MsgDecodedEnum.ChargeCompletePacket, ObjComm);
            }
            catch (Exception ex)
            {
                // Any failure inside the check is only written to the debug log with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NONE, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnFuncStatus;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstReceive = new List<StatusMessageElement>();
            // One RP5 element is watched under CheckAllMsgs, and its texts name the CHS packet in
            // the received and not-yet-received states.
            StatusMessageElement strReceive = new StatusMessageElement(MsgType.RP5, false, 1, MsgDecodedEnum.CheckAllMsgs);
            strReceive.strReceivedExpData = "Tester sent CHS packet.";
            strReceive.strNotreceivedExpData = "Tester yet to send CHS packet!";
            lstReceive.Add(strReceive);
            return new StatusMessage(lstReceive, 1);
        }
    }
}
