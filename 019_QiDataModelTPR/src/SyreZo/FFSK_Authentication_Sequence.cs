/*
 * Runs a test in which the tester starts test case 2 in the ChargingRange1W_12W section with the
 * A11_1600G2 coil, guides the operator through a coil swap, and records the resulting message
 * trace. ExecuteTestcase must run first to fill qIvalidationhelpers. ValidateTest then passes the
 * first helper to ValidateTest1; if nothing was captured, it marks the test unable-to-test. While
 * the tester waits for messages, the status check tracks FFSK packets through the element built in
 * AddStatusMsgs.
 */
using System;
using System.Windows.Forms;

using QiDataResultsModel;
using AppFrameWork;
using System.Collections.Generic;




namespace QiDataModelTPR.SyreZo
{
    internal class FFSK_Authentication_Sequence : iTestCase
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

        public FFSK_Authentication_Sequence()
        {

            // The constructor fetches the tester communication object at construction, so ObjComm
            // has a value even if the caller never assigns one.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }


        #endregion


        #region Public Methods

        public bool ExecuteTestcase()
        {

            bool isAbort = false;
            // The service starts before the selection check and stops after it, so it runs and
            // stops even for an unselected test.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)MsgHandlerType.RESPONSE);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(2, CoilType.A11_1600G2, SectionID.ChargingRange1W_12W, false, true, null, false, -1, true, 00, false, true,-1);

                ObjComm.Pol_UserInteractions(TestAction.REPLACE, CoilType.CUSTOM_TPR, true, true);
                // A 500 pause separates replacing the coil from removing it and starting the test.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_START_TEST, CoilType.A11_1600G2, true, true);

                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Stores the trace with the A11_1600G2 compliance subtest and coil. This is the
                // helper that ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A11_1600G2, CoilType.A11_1600G2));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            // isAbort is never changed, so the result is always false.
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

                // Only the first captured helper is passed on; one run of ExecuteTestcase adds at
                // most one.
                isAbort = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }

            else
            {
                // Only a result that is not already PASS is downgraded to unable-to-test, so a
                // PASS set earlier survives an empty capture.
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
           // Watches FFSK_MSG packets decoded by NCYCLES, with an INFINITE save count. The two
           // strings give the operator's text for the received and not-yet-received states.
           StatusMessageElement SRQmsgCondI = new StatusMessageElement(MsgType.FFSK_MSG, false, (int)NoOfMsgItersToSaveStatus.INFINITE, MsgDecodedEnum.NCYCLES) { strReceivedExpData = "Tester sent SRQ/FFSK packet.", strNotreceivedExpData = "Tester yet to send SRQ/FFSK packet, please adjust the coil!" };
         

            statusMsgElements.Add(SRQmsgCondI);
       
            return  new StatusMessage(statusMsgElements, (int)NoOfMsgItersToSaveStatus.INFINITE);
        }
        #endregion
    }
}
