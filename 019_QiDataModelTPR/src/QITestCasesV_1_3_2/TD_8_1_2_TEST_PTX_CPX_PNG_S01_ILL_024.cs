/*
 * Runs one TPR primary-coil test case in which the tester starts a proprietary-section session
 * with five extra bytes: 0x47 followed by four bytes from getrandomData. The case then checks for
 * an ADT_4_Odd packet. ExecuteTestcase opens the service and, only when the case is selected,
 * sends those bytes, prompts the user twice, waits for the packet expectation from AddStatusMsgs
 * and stores the capture. ValidateTest reads only the first stored capture and hands it to
 * Validate812, which updates testCase.TestResultObject. With no capture it sets NotCompleted and a
 * rerun description. Stop_Service closes the session whether or not the case was selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_024 : iTestCase
    {
        /// <summary>
        /// Shared tester communication object obtained in the constructor; the ObjComm setter can
        /// swap it before a run.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest, both of which dereference it
        /// for TestId and TestResultObject.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one helper per selected run, but ValidateTest reads index 0
        /// only.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Bytes from the latest selected run, replaced on every selected execution and sent after
        /// the 0x47 lead byte.
        /// </summary>
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Property which get QIvalidationhelper
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Property which get test case deatisl
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Property which gets QI_TesterCommCfg
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_024()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starts empty so that an unselected run leaves Count at zero instead of null.
            this._qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Execute test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Opened before the selection check so that the Stop_Service at the end closes it on
            // both paths.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, Convert.ToInt16("223", 10));
            // When false, nothing is sent or captured and ValidateTest later reports NotCompleted.
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.getrandomData(4);
                List<byte> additionalcustomizablebytes = new List<byte>();
                // Index 0 holds 0x47 and indices 1 to 4 hold the payload, giving five bytes in
                // total.
                additionalcustomizablebytes.Add(0x47);
                additionalcustomizablebytes.AddRange(payload);
                // Execute test case
                ObjComm.StartTestCase_V_1_3(Convert.ToInt16(2), CoilType.TPR_Primary, SectionID.Proprietary, false, true,
                    additionalcustomizablebytes, false, -1, true);

                // Interact with user
                ObjComm.Pol_UserInteractions(TestAction.Connection_Established, CoilType.TPR_Primary);

                // The capture wait below starts only after both prompts have returned.
                ObjComm.Pol_UserInteractions(TestAction.LowPower_Disabled, CoilType.TPR_Primary);

                // Acquire status update for test case
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Get the update messages from QI_TesterCommCfg
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            // Runs whether or not the case was selected.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRetVal;
        }
        /// <summary>
        /// Validate test case
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is judged; the nested overload records its verdict on
                // TestResultObject.
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the TestResult already held by TestResultObject through
                // UpdateTestResult once validation has run.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase stored nothing, for example for an unselected case.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotCompleted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bRetVal;
        }
        /// <summary>
        /// Validate ADT4 packet
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            // Exceptions from Validate812 are logged with the test id and swallowed, so the outer
            // ValidateTest still runs its UpdateTestResult step.
            try
            {
                QITestResult qIADT4ODD = new QITestResult("TD_8_1_2 : Verify Auxiliary Data Transport 4 Odd packet");
                QITestResult qITerminateTestcase = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);
                double t = 0;
                // The check targets ADT_4_Odd, with -1 and MsgDecodedEnum.NONE as the remaining
                // arguments; the result lands on testCase.TestResultObject, which is qITest when
                // called from ValidateTest().
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.ADT_4_Odd, -1, MsgDecodedEnum.NONE, ObjComm);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + e);
            }
            return bRetVal;
        }
        /// <summary>
        /// Status message
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // One expectation for ADT_4_Odd, whose received and not-received texts are what
            // waitforvalidMsgs works from.
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();

            StatusMessageElement elem5 = new StatusMessageElement(MsgType.ADT_4_Odd);
            elem5.strReceivedExpData = "Tester sent ADT/4o packet.";
            elem5.strNotreceivedExpData = "Tester yet to send ADT/4o packet!";
            lstStatusMsgs.Add(elem5);

            return new StatusMessage(lstStatusMsgs);
        }
    }
}
