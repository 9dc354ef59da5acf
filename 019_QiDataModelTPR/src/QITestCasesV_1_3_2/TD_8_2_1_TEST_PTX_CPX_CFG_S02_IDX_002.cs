/*
 * Runs one tester scenario on coil A11 in the PTx_CPx section, waits for the tester to report a
 * Configuration packet, and then checks the captured traffic for that packet. ExecuteTestcase must
 * run before ValidateTest, because it fills qIvalidationhelpers with one capture and ValidateTest
 * reads only the first entry of that list. Both methods work through the tester communication
 * object obtained in the constructor. Pass or fail is written into the test case's result object
 * and its sub-results, not into the returned flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using QiDataModelTPR;
using System.Runtime.Remoting;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_1_TEST_PTX_CPX_CFG_S02_IDX_002 : iTestCase
    {
        #region Public

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        #endregion

        #region protected

        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion
        #region Constructor

        public TD_8_2_1_TEST_PTX_CPX_CFG_S02_IDX_002()
        {
            // Fetched once at construction, so every ObjComm call in this class uses this object
            // unless a caller replaces it through the setter.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);

            // Starts empty. An entry is added only when a selected test runs, and ValidateTest
            // treats an empty list as a failed capture.
            _qivalidation = new List<QIvalidationhelper>();



        }
        #endregion
        #region Public Methods
        /// <summary>
        /// ExecuteTestcase
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRet = false;

            // Stop_Service at the end runs whether or not the test is selected, so each start here
            // is paired with one stop.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(1, CoilType.A11, SectionID.PTx_CPx, false, true,null, false, -1, true, 0);             //Start Test, Get parameters as from the controller container
                ObjComm.Pol_UserInteractions(TestAction.red, CoilType.A11, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.green, CoilType.A11, true, true, false);


                // Waits for the status element built by AddStatusMsgs, bounded by the one-minute
                // delay from the timing parameters. Getupdatedmsgs then supplies the gathered
                // messages for a single validation helper.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QiDataModelTPR.QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.unset, CoilType.A11));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            // The flag stays false on every path, so callers read the outcome from
            // testCase.TestResultObject after ValidateTest.
            return bRet;
        }




        public bool ValidateTest()
        {

            bool bRet = false;

            // An empty list means ExecuteTestcase did not run, or ran for an unselected test, so
            // there is no capture and the case is failed with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-submits the result object's own current result after the sub-result has been
                // added to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }


            return bRet;
        }




        /// <summary>
        /// ValidateTest
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QiDataModelTPR.QIvalidationhelper qIvalidationhelper)
        {
            bool bRes = false;

            try
            {
                QiDataResultsModel.QITestResult subTestCase = new QiDataResultsModel.QITestResult("TD_8_2_1 : Verify Configuration packet", 1);
                // Looks up the negotiation phase in the captured phase data. If it is absent, the
                // sub-test is marked Error with the same text as a missing packet.
                var Config_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase,0,2);

                if (Config_phase != null)
                {
                    var config = ObjComm.objhelper.GetExpectedPacketfromPhase(Config_phase, MsgType.Configuration, 1);
                    if (config != null)
                    {
                        subTestCase.UpdateTestResult(TestResult.PASS);

                        subTestCase.UpdateTestDesc("Tester sent Configuration packet at " + StaticHelpers.FormatTime(config.dStartTime, Units.Each));
                        // Attaches the packet's global index and its start and stop times to the
                        // sub-result, so the report can point to where the packet was seen.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(subTestCase, config.GlobalPktIndex, config.dStartTime, config.dStopTime);
                    }
                    else
                    {
                        subTestCase.UpdateTestResult(TestResult.Error);
                        subTestCase.UpdateTestDesc("Tester unable to send Configuration packet.");
                    }
                }
                else
                {
                    subTestCase.UpdateTestResult(TestResult.Error);
                    subTestCase.UpdateTestDesc("Tester unable to send Configuration packet.");
                }

                // Reached on every path that does not throw, so the parent gains exactly one
                // sub-result per call.
                qITest.AddTest(subTestCase);

               
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the parent gets no sub-result from a call that
                // throws.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return bRes;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgEle = new List<StatusMessageElement>();

            // The single expected element is a Configuration message. The two strings are the
            // prompts shown while it is seen or not yet seen.
            StatusMessageElement objStatusMsgEleg = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.TC243_Sent);
            objStatusMsgEleg.strReceivedExpData = "Tester sent Configuration data packet.";
            objStatusMsgEleg.strNotreceivedExpData = "Tester yet to send Configuration data packet, please adjust the coil!";
            lstStatusMsgEle.Add(objStatusMsgEleg);

            return new StatusMessage(lstStatusMsgEle, 1);
        }
        #endregion



    }
}
