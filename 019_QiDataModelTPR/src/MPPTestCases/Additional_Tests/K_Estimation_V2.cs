/*
 * Runs a K-estimation compliance check on captured wireless-power messages and scores it.
 * ExecuteTestcase opens the tester service, drives an MPP session in the ping phase on an SPP
 * coil, waits for status messages and stores the captured messages as a QIvalidationhelper in the
 * shared validation list. ValidateTest must run afterwards. It reads the first stored helper and
 * uses ValidateSubtest to find the 128 kHz negotiation phase, the K-estimate Get request and its
 * response, then scales the decoded value into the pass description. Each missing step sets FAIL
 * with its own message.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using Newtonsoft.Json;

namespace QiDataModelTPR.MPPTestCases.Additional_Tests
{
    public class K_Estimation_V2 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest, so the two calls share results only
        /// through this list.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public K_Estimation_V2()
        {
            m_ObjComm =  QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #region iTestCase Members
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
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
        public bool ExecuteTestcase()
        {
            bool b_testResult = false;
            ObjComm.Start_Service(testCase.TestId);
            // When the test is not selected, no helper is added, so a later ValidateTest takes its
            // empty-list branch and reports FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                QIAppMode qIAppMode = QIAppMode.Normal_Mode;
                CoilType tempCoil = CoilType.Coil_SPP;
                // The spec version is set to normal mode before the MPP session starts, so the
                // session runs under that mode.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Spec_Version(qIAppMode);
                ObjComm.startTestCase_MPP(3, tempCoil, MPP_TestCase_Phase.ping_phase, false, false, null, 0, 0, false, true);
                // The script-defined UI step is given the TPR_1A coil, while the placement step
                // below uses the SPP coil chosen above.
                ObjComm.Pol_UserInteractions(TestAction.ScriptDefinedUI, CoilType.TPR_1A);
                ObjComm.Pol_UserInteractions(TestAction.ScriptDefinedMppPlacements, tempCoil);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Getupdatedmsgs is read only after the wait returns, so the helper holds whatever
                // messages were captured by then.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.K_Estimation, tempCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return b_testResult;
        }
        public bool ValidateTest()
        {
            bool b_testresult = false;
            if (_qivalidation.Count > 0)
            {
                // Only the first helper is checked, so any entries added by repeated executions
                // are ignored.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes to UpdateTestResult the result that ValidateSubtest left on the same
                // object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return b_testresult;
        }
        
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool b_testResult = false;
            try
            {
                // The captured phases are searched for the 128 kHz K-estimate phase that holds a
                // Get request; null leads to the negotiation-phase failure.
                QIPhaseControl qIPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Mpp_128_K, 0, 0, MsgType.Get_Request, 0);
                if (qIPhase != null)
                {
                    QIMsg qIMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase.qIMsgs, MsgType.Control_primitive_transmission, MsgDecodedEnum.Get_Request__PTx_K_estimate__lsb_, 7);
                    if (qIMsg != null)
                    {
                        // The response is looked up for this particular request within the same
                        // phase's messages.
                        QIMsg qIMsg_response = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase.qIMsgs, qIMsg, MsgDecodedEnum.Response__PTx_estimate__in_primitive_units_);
                        if (qIMsg_response != null)
                        {
                            QIMsgElement qIMsgElement_response = qIMsg_response.iMsgElements.GetMsgElement(MsgDecodedEnum.PTx_K_estimate__in_primitive_units_);
                            if (qIMsgElement_response != null)
                            {
                                double k_estimation_response = qIMsgElement_response.DecodedVal;
                                // The raw decoded value is divided by 4096, so a decoded 2048 is
                                // reported as 0.5 and 4096 as 1.
                                double kestimatedvalue = (double)k_estimation_response / 4096;
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc(string.Format("K-Estimation Value: {0}",kestimatedvalue),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Response message for Get_request{PTx K estimate} not found, verify setup and rerun.", -1);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("Response message for Get_request{PTx K estimate} not found, verify setup and rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Get_request{PTx K estimate} was not found, verify setup and rerun.", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("Negotiation phase at 128kHz sequence was not found, verify setup and rerun.", -1);
                }
            }
            catch(Exception x)
            { 
            }
            return b_testResult;
        }
    }
}
