/*
 * Runs one HPC-coil scenario in which the tester is started with a hand-built custom message and
 * the code waits for a Proprietary 1 odd packet. ExecuteTestcase prefixes random bytes with a
 * fixed leading byte, drives the tester, and stores the captured traffic as a QIvalidationhelper.
 * ValidateTest must follow it and checks the first helper with Validate812, or sets FAIL when the
 * list is empty.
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
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_011 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get => testObj; set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set { m_ObjComm = value; } }

        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds to this list and ValidateTest consumes it, reading index 0 only.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation =null;
        /// <summary>
        /// Keeps the random bytes used by the most recent selected run.
        /// </summary>
        List<byte> payload = new List<byte>();
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get=> _qivalidation;
            set { _qivalidation = value; }
        }
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_011()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // An empty list from the start means ValidateTest's Count test needs no null guard;
            // testCase must be set before use.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnFuncStatus = false;
            // Runs before the selection check, and its matching Stop_Service runs at the end in
            // both cases.
            ObjComm.Start_Service(testCase.TestId.ToString(),null, false, 223);

            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // New random bytes are drawn each run, so the sent message varies.
                payload = ObjComm.objhelper.getrandomData(1);
                List<byte> custommsg = new List<byte> ();
                // The message layout is the byte 0x19 first, then the bytes from getrandomData(1).
                custommsg.Add(0X19);
                custommsg.AddRange(payload);
                ObjComm.StartTestCase_V_1_3((int)AppFrameWork.TestAction.START_TEST, AppFrameWork.CoilType.HPC, SectionID.Section7, false, true, custommsg, false, -1, true, 0, false,false);
                // The two-argument Pol_UserInteractions form is used, with START_TEST issued
                // before START_POWERTX.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.START_TEST, AppFrameWork.CoilType.HPC);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.START_POWERTX, AppFrameWork.CoilType.HPC);


                // Waits for the Proprietary 1 odd packet from AddStatusMsgs, and only then are the
                // messages read with Getupdatedmsgs.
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
                // Re-applies the result object's own TestResult after the overload has passed it
                // to Validate812.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun") ;
            }
            return blnFuncStatus;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnFuncStatus = false;
            try
            {
                QITestResult testResult = new QITestResult("TD_8_1_2 : Verify Proprietary 1 Odd packet");
                QITestResult testResult1 = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double actualTime = 0;
               
               // Checks the Proprietary1odd message type with -1 and CheckAllMsgs, using
               // testCase.TestResultObject rather than the qITest parameter.
               ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Proprietary1odd, -1, MsgDecodedEnum.CheckAllMsgs, ObjComm);
            }
            catch (Exception ex)
            {
                // The error goes only to the debug log with the test id, so the caller continues
                // normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NONE, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnFuncStatus;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstReceive = new List<StatusMessageElement>();

            // Watches a single Proprietary1odd element under CheckAllMsgs.
            StatusMessageElement strReceive = new StatusMessageElement(MsgType.Proprietary1odd, false, 1, MsgDecodedEnum.CheckAllMsgs);
            strReceive.strReceivedExpData = "Tester sent Proprietary/1o packet.";
            strReceive.strNotreceivedExpData = "Tester yet to send Proprietary/1o packet!";
            lstReceive.Add(strReceive);
            return new StatusMessage(lstReceive, 1);
        }
    }
}
