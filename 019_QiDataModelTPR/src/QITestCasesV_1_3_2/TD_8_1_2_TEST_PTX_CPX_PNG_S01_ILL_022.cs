/*
 * Runs one single-coil check in which the tester sends a fixed leading byte followed by three
 * random bytes, then judges the capture for the Proprietary 3 message. ExecuteTestcase starts the
 * tester service. If the test is selected, it sends the packet, steps through setup and start, and
 * waits for the element from AddStatusMsgs. It then stores the capture as one validation helper
 * and finally stops the service. ValidateTest, called later, passes the first helper to
 * Validate812, or records an inconclusive outcome when nothing was stored.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_022 : iTestCase
    {
        /// <summary>
        /// Tester connection used throughout; the public setter allows a caller to replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Written by ExecuteTestcase and read by ValidateTest, so it is empty until a selected run
        /// has completed.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Random bytes of the latest run; replaced rather than appended to.
        /// </summary>
        private List<byte> payload = new List<byte>();

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get => testObj;

            set => testObj = value;
        }

        public QI_TesterCommCfg ObjComm
        {
            get => m_ObjComm;
            set => m_ObjComm = value;
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get => _qivalidation;
            set => _qivalidation = value;
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_022()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // Started before the selection check, so even an unselected test opens and closes the
            // service.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Three random bytes; after the leading 0x38 the list sent is four bytes long.
                payload = ObjComm.objhelper.getrandomData(3);
                List<byte> lstBytes = new List<byte>();
                lstBytes.Add(0x38);
                lstBytes.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(2, CoilType.SingleCoil, SectionID.SectionID7, false, true, lstBytes, false,-1,true);
                ObjComm.Pol_UserInteractions(TestAction.SetupMode, CoilType.SingleCoil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.SingleCoil, true, true, false);
                // The helper below is built from Getupdatedmsgs once this wait returns, whether
                // the message arrived or not.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A, CoilType.SingleCoil));
                
            }
            // stop service
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Only the first helper is validated; none stored means INCONCLUSIVE, with a hint to
            // verify the setup.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Commits the outcome left on the result object, which Validate812 was given.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return result;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult MPktSubTest = new QITestResult("TD_8_1_2 : Verify Proprietary 3 packet");
                QITestResult TTerminateSubtest = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);
                double dPropertary2Time = 0;
                {
                    // The stored helper and the test's result object go to Validate812 with the
                    // Proprietary 3 type, -1 and NA_SUCCESS.
                    ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Proprietary_3, -1, MsgDecodedEnum.NA_SUCCESS, ObjComm);
                }
            }

            catch (Exception x)
            {
                // Failures are logged with the test id and swallowed, so ValidateTest() still
                // commits the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateTest()" + x.ToString());
            }
            return result;

        }
        /// <summary>
        /// One expected element for Proprietary 3, with the text shown on receipt and the text
        /// shown while it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.Proprietary_3, false, 1, MsgDecodedEnum.NA_SUCCESS);
            element.strReceivedExpData = "Tester sent Proprietary/3 packet.";
            element.strNotreceivedExpData = "Tester yet to send Proprietary/3 packet!";
            lst.Add(element);
            return new StatusMessage(lst);
        }
    }
}
