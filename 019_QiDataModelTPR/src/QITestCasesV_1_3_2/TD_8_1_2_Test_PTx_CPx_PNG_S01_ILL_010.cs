/*
 * Runs one HPC-coil scenario in which the tester is started with a hand-built custom message and
 * the code waits for a Proprietary 1 even packet. ExecuteTestcase builds the message from a fixed
 * leading byte plus random bytes, runs the tester, and stores the captured messages in a
 * QIvalidationhelper. ValidateTest, called afterwards, checks the first stored helper through
 * Validate812 or records FAIL when nothing was captured.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_010 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get => testObj; set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set { m_ObjComm = value; } }

        private TestCaseDetails testObj = null;
        /// <summary>
        /// ValidateTest only ever reads index 0 of this list.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation =null;
        /// <summary>
        /// Holds the random bytes of the latest selected run, and each run overwrites it.
        /// </summary>
        List<byte> payload = new List<byte>();
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get=> _qivalidation;
            set { _qivalidation = value; }
        }
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_010()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The list is created here so an unselected or unexecuted test reaches the FAIL branch
            // instead of a null reference.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnFuncStatus = false;
            // Bracketed by Stop_Service at the end, this call runs even when the test is not
            // selected.
            ObjComm.Start_Service(testCase.TestId.ToString(),null, false, 223);

            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // Fresh random bytes are requested on every run, so the custom message differs
                // between runs.
                payload = ObjComm.objhelper.getrandomData(1);
                List<byte> custommsg = new List<byte>();
                // The message is built as the byte 0x18 followed by the bytes from
                // getrandomData(1), in that order.
                custommsg.Add(0X18);
                custommsg.AddRange(payload);
                ObjComm.StartTestCase_V_1_3((int)AppFrameWork.TestAction.START_TEST, AppFrameWork.CoilType.HPC, SectionID.Section7, false, true, custommsg, false, -1, true,0,false,false);
                // Uses the two-argument form of Pol_UserInteractions; START_TEST precedes
                // START_POWERTX.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.START_TEST, AppFrameWork.CoilType.HPC);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.START_POWERTX, AppFrameWork.CoilType.HPC);


                // Waits for the Proprietary 1 even packet described by AddStatusMsgs before the
                // captured messages are read on the next line.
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
                blnFuncStatus = ValidateTest( testCase.TestResultObject, this.qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                // Reached when no helper was stored, for example when the test was not selected.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun") ;
            }
            return blnFuncStatus;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnFuncStatus = false;
            try
            {
                QITestResult testResult = new QITestResult("TD_8_1_2 : Verify Proprietary 1 even packet");
                QITestResult testResult1 = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double actualTime = 0;
               
               // Passes -1 as the value and CheckAllMsgs as the field, with Proprietary1even as
               // the message type, to the shared check.
               ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Proprietary1even, -1, MsgDecodedEnum.CheckAllMsgs, ObjComm);
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and suppressed here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NONE, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnFuncStatus;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstReceive = new List<StatusMessageElement>();

            // Watches one Proprietary1even element, and its texts describe the received and
            // pending states.
            StatusMessageElement strReceive = new StatusMessageElement(MsgType.Proprietary1even, false, 1, MsgDecodedEnum.CheckAllMsgs);
            strReceive.strReceivedExpData = "Tester sent Proprietary/1e packet.";
            strReceive.strNotreceivedExpData = "Tester yet to send Proprietary/1e packet!";
            lstReceive.Add(strReceive);
            return new StatusMessage(lstReceive, 1);
        }
    }
}
