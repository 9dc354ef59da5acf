/*
 * Runs one tester-driven test case and then checks it. ExecuteTestcase starts the tester service.
 * Only for a selected case does it decode the case enum into bytes, start the case on the primary
 * coil, issue the start and end interactions, wait for the EPT packet described by AddStatusMsgs,
 * and store the captured messages as a helper. It stops the service either way. ValidateTest,
 * called afterwards, marks the result Aborted when no helper exists, and otherwise passes the
 * first helper to Validate812.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_005 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_005()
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
            // The service is started before the selection check, so it is started and stopped even
            // for an unselected case.
            ObjComm.Start_Service(testCase.TestId.ToString()); 
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte>   enumBytes = new List<byte>();


                enumBytes = ObjComm.EnumDecodeV_1_3( AppFrameWork.AdditionalTestcasesEnum_V_1_3.QITC_TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_005);//-1

                ObjComm.StartTestCase_V_1_3   (1, CoilType.PRIMARY_COIL, SectionID.TEST_CASE_TPR_11, false, true, enumBytes);
                // The start and end interactions are sent back to back before the wait, so the
                // wait covers the messages that follow both.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.START_TESTCASE, CoilType.PRIMARY_COIL,true );
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.END_TESTCASE, CoilType.PRIMARY_COIL, true);

                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs());

              // This is read only after the wait returns, so the helper holds the messages updated
              // during it.
              qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
              
            }         
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            // The list is empty when ExecuteTestcase has not run or the case was not selected,
            // because the helper is added only inside that branch. Only the first helper is ever
            // validated.
            if (qIvalidationhelpers.Count > 0)
            {
             retValue =   ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
             // Re-applies the TestResult that Validate812 left on the result object, making it the
             // recorded outcome.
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
                QITestResult qSubTest = new QITestResult("TD_8_1_1 : Verify EPT/ov packet");
                QITestResult Section1 = new QITestResult("TD_8_1_1 : Verify T-terminate", 1);

                // Checks the captured TXPACKET messages and writes its verdict into
                // testCase.TestResultObject.
                ObjComm.objhelper.Validate812(
                                              qIvalidationhelper, testCase.TestResultObject,
                                              AppFrameWork.MsgType.TXPACKET,
                                                4,
                                              AppFrameWork.MsgDecodedEnum.NOT_CHANGED
                                              ,ObjComm
                                              );
            }
            catch (Exception ex)
            {
                // An exception from Validate812 is logged under the test id and not rethrown, so
                // the result object keeps whatever state it had reached.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MESSAGE_MONITOR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRetVal;
        }
        public StatusMessage AddStatusMsgs()
        {
               List<StatusMessageElement> lst = new List<StatusMessageElement>();
               // The single expected element is a TXPACKET that decodes as EPT, and the texts
               // below describe it as seen or not yet seen.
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
