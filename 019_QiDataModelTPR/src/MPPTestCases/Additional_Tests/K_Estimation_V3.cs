/*
 * Runs a K-estimation check on a transmitter under test. ExecuteTestcase drives the tester through
 * one MPP session and stores the captured messages. ValidateTest then takes the first stored
 * capture, and ValidateSubtest finds the K-estimate response in it and writes a result and
 * description. The capture list is the only state shared between execution and validation, so
 * ExecuteTestcase must run first or the test is reported as not executed. Outcomes are recorded on
 * testCase.TestResultObject.
 */
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Additional_Tests
{
    public class K_Estimation_V3 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Each entry holds one captured message set; ValidateTest only reads the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Takes the shared tester communication object from its config factory and starts with an
        /// empty capture list, which ValidateTest reports as NOT_EXECUTED if nothing is added.
        /// </summary>
        public K_Estimation_V3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;

            //Start service
            ObjComm.Start_Service(testCase.TestId);

            // Only a selected test drives the coil sequence; an unselected one still starts and
            // stops the service but captures nothing.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType _cointype = CoilType.iTX_MP;
                ObjComm.startTestCase_MPP(3, _cointype);

                // Moves the iPP_1 coil in and then the MP transmitter coil out, and only then
                // waits for firmware messages against the current update count held by ObjComm.
                ObjComm.Pol_UserInteractions(TestAction.Moving_in, CoilType.iPP_1);
                ObjComm.Pol_UserInteractions(TestAction.Moving_out, _cointype);
                ObjComm.waitforvalidMsgs(10, 12 * 15, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Stores the updated messages tagged as the Alpha subtest for the MP coil, for
                // later use by ValidateTest.
                _qivalidation.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Alpha, _cointype));
            }
            //Stop service
            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // ValidateSubtest writes PASS or NOT_EXECUTED onto the result object, and the
            // following call re-applies that stored result.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(this.testCase.TestResultObject, _qivalidation[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }

        /// <summary>
        /// Runs four lookups in order: the 128 kHz phase, the Get request for the PTx K estimate,
        /// its response, and then the data element. Whichever step finds nothing sets NOT_EXECUTED
        /// with a message naming that step.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool result = false;
            try
            {
                //Get the qiphasecontrol
                var _phasecontrol_128k_seq = this.ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Flag_128kHz);
                if (_phasecontrol_128k_seq != null)
                {
                    //Get the request message 
                    var get_req = this.ObjComm.obj_MPPhelper.GetExpectedQIMessage(_phasecontrol_128k_seq.qIMsgs, MsgType.GetM1000, MsgDecodedEnum.PTx_K_estimate_9);
                    if (get_req != null)
                    {
                        var Resmsg = this.ObjComm.obj_MPPhelper.GetQImessageResponse(_phasecontrol_128k_seq.qIMsgs, get_req, MsgDecodedEnum.DecodedMsg_Part2_2100);
                        if (Resmsg != null)
                        {
                            var K_estimation_part1 = Resmsg.iMsgElements.GetMsgElement(MsgDecodedEnum.DataMsg_Part2_1_4);
                            if (K_estimation_part1 != null)
                            {
                                var res_part1 = K_estimation_part1.DecodedVal;
                                // Divides the raw decoded value by 4096; for example, a decoded
                                // value of 8192 yields a reported K of 2.
                                var ktx_val = res_part1 / 4096;
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("K-Estimation Value: " + string.Format("{0}",
                                             ktx_val));
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.NOT_EXECUTED);
                                testobj.UpdateTestDesc("Response message for Get_request{PTx K estimate} not found, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.NOT_EXECUTED);
                            testobj.UpdateTestDesc("Response message for Get_request{PTx K estimate} not found, verify setup and rerun.");
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NOT_EXECUTED);
                        testobj.UpdateTestDesc("Get_request{PTx K estimate} was not found, verify setup and rerun.");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testobj.UpdateTestDesc("Negotiation phase at 128kHz sequence was not found, verify setup and rerun.");
                }
            }
            catch (System.Exception)
            {
            }

            // An exception thrown by any lookup is caught above, which leaves the result object as
            // it stood when the exception was thrown.
            return result;
        }
    }
}
