/*
 * Executes one test case on the tester, then validates the result. ExecuteTestcase starts the
 * tester service. Only when the case is selected does it decode the case enum to bytes, start the
 * case on the primary coil, send the start and end interactions, wait for the EPT packet defined
 * by AddStatusMsgs, and save the captured messages as a helper. It then stops the service in all
 * cases. ValidateTest depends on that helper: with none it records Aborted, otherwise it sends the
 * first one to Validate812.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_007 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_007()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = (new List<QIvalidationhelper>());
        }

        public QI_TesterCommCfg ObjComm 
        {
            get
            {
                return m_ObjComm;
            }
            set 
            {
                m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper>   qIvalidationhelpers {
            get {
                return _qivalidation;
            }
            set {
                _qivalidation = value;
            }
        }
        
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            // Called ahead of the selection check, so the service starts and stops even when the
            // case is skipped.
            ObjComm.Start_Service(testCase.TestId.ToString()); 
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte>   enumBytes = new List<byte>();


                // Must come first, because its bytes are passed to StartTestCase_V_1_3.
                enumBytes = ObjComm.EnumDecodeV_1_3( AppFrameWork.AdditionalTestcasesEnum_V_1_3.QITC_TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_007);//-1

                ObjComm.StartTestCase_V_1_3   (1, CoilType.PRIMARY_COIL, SectionID.TEST_CASE_TPR_11, false, true, enumBytes);
                // Start and end are sent together before the wait, which then collects what
                // follows them.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.START_TESTCASE, CoilType.PRIMARY_COIL,true );
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.END_TESTCASE, CoilType.PRIMARY_COIL, true);

                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs());

              // Collected only once the wait returns, so the helper reflects the messages updated
              // during it.
              qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
              
            }         
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            // Empty when no selected run of ExecuteTestcase has happened. Each selected run
            // appends one helper, but only index 0 is checked.
            if (qIvalidationhelpers.Count > 0)
            {
             retValue =   ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
             // Records the TestResult that Validate812 left behind as the final result.
             testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {           
               testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Aborted);
               testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun" );
            }
                return retValue;
        }
      

       
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper )
        {
            bool   bRetVal   = false  ;
            try
            {
                QITestResult qSubTest = new QITestResult("TD_8_1_1 : Verify EPT/bf packet");
                QITestResult Section1 = new QITestResult("TD_8_1_1 : Verify T-terminate", 1);

                // Examines the captured TXPACKET messages and stores the verdict in
                // testCase.TestResultObject.
                ObjComm.objhelper.Validate812(
                                              qIvalidationhelper, testCase.TestResultObject,
                                              AppFrameWork.MsgType.TXPACKET,
                                                6,
                                              AppFrameWork.MsgDecodedEnum.NOT_CHANGED
                                              ,ObjComm
                                              );
            }
            catch (Exception ex)
            {
                // Exceptions are written to the debug logger with the test id and swallowed, so
                // the result object keeps its current state.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MESSAGE_MONITOR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRetVal;
        }
        public StatusMessage AddStatusMsgs()
        {
               List<StatusMessageElement> lst = new List<StatusMessageElement>();
               // One expected element: a TXPACKET decoding as EPT, whose seen and not-yet-seen
               // texts are set below.
               StatusMessageElement Msg = new StatusMessageElement(MsgType.TXPACKET, false, 1,
                MsgDecodedEnum.EPT,

                 null);
            
            Msg.strReceivedExpData = "Tester sent EPT packet.";
            Msg.strNotreceivedExpData = "Tester yet to send EPT packet!";

            lst.Add(Msg);           
            return new StatusMessage(lst, 1);
        }
        
    }
}
