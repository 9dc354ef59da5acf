/*
 * Drives the tester through test case 1 in the ChargingRange1W_12W section with the A11_1600G2
 * coil, asks the operator to swap coils, and stores the captured message trace. ExecuteTestcase
 * must run before ValidateTest, because it is the only place qIvalidationhelpers gains an entry.
 * ValidateTest forwards the first entry to ValidateTest1, or reports unable-to-test when the
 * capture is empty. AddStatusMsgs supplies the FFSK packet condition that the wait loop shows to
 * the operator.
 */
using System;
using System.Windows.Forms;

using QiDataResultsModel;
using AppFrameWork;
using System.Collections.Generic;




namespace QiDataModelTPR.SyreZo
{
    internal class FFSK_Normal_Sequence : iTestCase
    {
        #region Properties

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }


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
        #endregion
        #region Fields

        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

       
        #region Constuctor

        public FFSK_Normal_Sequence()
        {

            // Because the communication object is obtained here, ObjComm is usable without an
            // explicit assignment by the caller.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }


        #endregion


        #region Public Methods

        public bool ExecuteTestcase()
        {

            bool isAbort = false;
            // Start_Service runs regardless of selection and is matched by Stop_Service after the
            // selected block.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)MsgHandlerType.RESPONSE);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(1, CoilType.A11_1600G2, SectionID.ChargingRange1W_12W, false, true, null, false, -1, true, 00, false, true,-1);

                ObjComm.Pol_UserInteractions(TestAction.REPLACE, CoilType.CUSTOM_TPR, true, true);
                // The 500 wait sits between the coil replacement and the remove-and-start step.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_START_TEST, CoilType.A11_1600G2, true, true);

                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The stored trace is tagged with the A11_1600G2 subtest and coil, and
                // ValidateTest reads it as entry 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A11_1600G2, CoilType.A11_1600G2));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            // No path changes isAbort, so false is returned every time.
            return isAbort;
        }



        /// <summary>
        /// Method to validate the testcase and thereafter update the test
        /// </summary>
        /// <returns>return false if there is no failures else true</returns>
        public bool ValidateTest()
        {
            bool isAbort = false;
            if (qIvalidationhelpers.Count > 0)
            {

                // Any helpers past index 0 are ignored, though one execution adds only one.
                isAbort = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }

            else
            {
                // The unable-to-test result and its description are applied only when the result
                // is not PASS already.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.unabletotest);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);

                }


            }

            return isAbort;
        }

     

        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isAbort = false;
            try
            {   }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestCaseEnum.ToString() +" --> ValidateTest()" + ex);
            }

            return isAbort;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
           // Tracks FFSK_MSG by its NCYCLES element with an INFINITE save count. The strings
           // describe the received and not-yet-received states for the operator.
           StatusMessageElement SRQmsgCondI = new StatusMessageElement(MsgType.FFSK_MSG, false, (int)NoOfMsgItersToSaveStatus.INFINITE, MsgDecodedEnum.NCYCLES) { strReceivedExpData = "Tester sent SRQ/FFSK packet.", strNotreceivedExpData = "Tester yet to send SRQ/FFSK packet, please adjust the coil!" };
         

            statusMsgElements.Add(SRQmsgCondI);
       
            return  new StatusMessage(statusMsgElements, (int)NoOfMsgItersToSaveStatus.INFINITE);
        }
        #endregion
    }
}
