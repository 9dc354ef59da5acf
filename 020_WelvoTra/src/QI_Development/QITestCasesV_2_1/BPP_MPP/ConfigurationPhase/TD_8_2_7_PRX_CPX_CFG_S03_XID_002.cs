/*
 * Checks that the receiver sends an XID data packet whose byte B0 is 0xFE. ExecuteTestcase starts
 * the tester service and, if the test is selected, waits until the status condition from
 * AddStatusMsgs is met or the wait ends. It then stores the captured messages as one validation
 * helper and stops the service. ValidateTest hands that first helper to ValidateSubtest.
 * ValidateSubtest looks for the first SSPtupMode1 message, grades byte B0 and adds the subtest to
 * the test's result. The constructor raises the shared configuration phase-check flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using ElteNor;
using ModuleHelperTPT = WelvoTra.ModuleHelperTPT;
using System.IO.Compression;
using System.Reflection;

namespace WelvoTra.QI_Development.QITestCasesV_2_1.BPP_MPP.ConfigurationPhase
{
    class TD_8_2_7_PRX_CPX_CFG_S03_XID_002 : iTestCase
    {

        #region PROPERTIES AND DEPENDANCIES
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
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
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_8_2_7_PRX_CPX_CFG_S03_XID_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

            // Set on construction, so the flag is raised as soon as the engine instantiates this
            // class by reflection.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            
        }
        #endregion

        //Define Message,dataset,LKT,HSK,LIM,Tables etc here 
        #region TEST EXECUTION
        /// <summary>
        /// 1. Pre-Test: Verify reports captured by TPT in API log
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool _testResult = false;
            
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // An unselected test captures nothing, which leaves the list empty, so ValidateTest
            // reports NotImplemented.
            if (testCase.TestResultObject.m_IsSelected)
            {
            ObjComm.waitforvalidMsgs(10,120,ObjComm.iFWmsupdateCount,AddStatusMsgs());  // wait for 120sec from the time of Trx going to RecfgPing state and all the necessary msgs;
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.NONE,testCase.TestResultObject.TestCoilType)); // Compliance test case related msgs
          }
            // The service is stopped whether or not messages were captured.
            ObjComm.Stop_Service(testCase.TestId, null);
            return _testResult;
        }

        /// <summary>
        /// Validation to be done in validate test
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool _testResult = false;
            try
            {
                // Only the first helper is validated; one helper is added per execution.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the result already held on the test result object, after the
                    // subtest has been added to it.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotImplemented);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return _testResult;
        }



        ////////////////////--Validate sub test cases--////////////////////////

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _subtestResult = false;
            QITestResult _subtest;
            try
            {
                _subtest = new QITestResult(string.Format("Verify that a Power Receiver sends an XID data packet with the correct format"));
                // Find returns the first SSPtupMode1 message or null; a null result grades the
                // subtest FAIL instead of throwing.
                QIMsg packetValidationMessage = QiPktData.qIMsgs.Find(x => (x.msgType == MsgType.SSPtupMode1));

                if (packetValidationMessage != null)
                {
                    // Copies the packet's global index and start and stop times onto the subtest
                    // before it is graded.
                    ModuleHelperTPT.Map_TestResult_Index_Timing(_subtest, packetValidationMessage.GlobalPktIndex, packetValidationMessage.dStartTime, packetValidationMessage.dStopTime);
                    // The byte is read at index B0, as the descriptions name it. If no
                    // element has that index, Find returns null and the catch below swallows the
                    // exception, so the subtest is never added.
                    int XIDMSB = packetValidationMessage.iMsgElements.Find(x => x.ByteIndex == ByteInd.B0).ParamValue;
                    // Example: a ParamValue of 0xFE (254) grades PASS; any other value, such as
                    // 0xFF, grades FAIL.
                    if (XIDMSB == 0xFE)
                    {
                        _subtest.UpdateTestResult(TestResult.PASS);
                        _subtest.UpdateTestDesc("The logged XID data packet byte B0 contains the value 0xFE");
                    }
                    else
                    {
                        _subtest.UpdateTestResult(TestResult.FAIL);
                        _subtest.UpdateTestDesc("The logged XID data packet byte B0 does not contain the value 0xFE");
                    }
                }
                else 
                {
                    _subtest.UpdateTestResult(TestResult.FAIL);
                    _subtest.UpdateTestDesc("The TPT does not receive an XID data packet");
                }
                //Append _subtest obj to testCaseObj
                testObj.TestResultObject.AddTest(_subtest,true);                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            // The grade is carried by the added subtest; this flag is never assigned.
            return _subtestResult;
        }
        #endregion

        /// <summary>
        /// StatusMessage defenition to stop test at points
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the stop condition passed to waitforvalidMsgs: a single SSMode1 element, with
            // one text shown once it has been logged and another while it is still awaited.
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
        
            StatusMessageElement element = new StatusMessageElement(MsgType.SSMode1, false, 1, MsgDecodedEnum._8327, null);
            element.strReceivedExpData = "TPT logged Identification packet.";
            element.strNotreceivedExpData = "TPT yet to log Identification packet, please wait until PRx sends Identification packet!";
            elements.Add(element);
            
            return new StatusMessage(elements, 1);
        }
    }
}
