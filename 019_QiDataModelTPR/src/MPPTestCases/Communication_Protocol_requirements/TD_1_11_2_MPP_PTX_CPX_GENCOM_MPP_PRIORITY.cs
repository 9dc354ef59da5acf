/*
 * Checks that the BSUT answers a tester-initiated negotiation request inside a
 * PT_TaskedPower_128_KHz phase. ExecuteTestcase starts the shared tester service, drives one MPP
 * capture and stores the captured messages as a QIvalidationhelper. ValidateTest then passes the
 * first stored capture to ValidateSubtest, which adds subtest results to the test case's result
 * object. ExecuteTestcase must run before ValidateTest, because an empty capture list is reported
 * as a procedure error. Outcomes are recorded on the result objects, and every bool returned here
 * stays false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using QiDataResultsModel;


namespace QiDataModelTPR.MPPTestCases.Communication_Protocol_requirements
{
    public class TD_1_11_2_MPP_PTX_CPX_GENCOM_MPP_PRIORITY : iTestCase
    {
        /// <summary>
        /// Shared tester connection, taken from QI_TesterCommCfg.GetTesterCommCfgObject in the
        /// constructor. Execution, packet lookup and result mapping all go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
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

        /// <summary>
        /// Holds the captures made by ExecuteTestcase. Only element 0 is ever validated, so a
        /// capture appended by a second run is ignored by ValidateTest.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers 
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_1_11_2_MPP_PTX_CPX_GENCOM_MPP_PRIORITY()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // Start_Service runs before the selection check and Stop_Service runs after it, so the
            // service is cycled even for an unselected test. An unselected test leaves the capture
            // list empty.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.TPC;
                ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.PT_PT_Cfg);
                // The setup prompt names the TIP coil, while the capture prompt and the stored
                // helper use the TPC coil held in coilType.
                ObjComm.Pol_UserInteractions(TestAction.VERIFY_TEST_SETUP, CoilType.TIP, true);
                ObjComm.Pol_UserInteractions(TestAction.CapturingMsg, coilType, true);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage());

                // The messages are collected after the wait and stored with the TPC coil type.
                // ValidateSubtest later searches the phase list and assertion messages of this
                // helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_ReportedGeneral_CommunicationProtocol, coilType));
                
            }

            ObjComm.Stop_Service(testCase.TestId, null);
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Subtests are appended to TestResultObject itself. After that, its own TestResult
                // is passed back through UpdateTestResult.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when the test was not selected or ExecuteTestcase was never called.
                testCase.TestResultObject.UpdateTestResult(TestResult.TestProcedureError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }


            return result;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            try
            {
                QITestResult test1 = new QITestResult("TD_1_11_2 : Establish Communication with BSUT", 1);
                QITestResult test2 = new QITestResult("TD_1_11_2 : Verify CFG packet NEG bit set to 1", 2);
                QITestResult test3 = new QITestResult("TD_1_11_2 : Verify MPP-ACK from BSUT", 2);

                // Searches for the PT_TaskedPower_128_KHz phase that holds a CFG packet. If no
                // such phase exists, only test1 is reported, as a procedure error.
                QIPhaseControl Expectedphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(
                    QiPktData.QIPhaseControl, Phase_Type.PT_TaskedPower_128_KHz, 0, 0, MsgType.CFG_Mask);
                if (Expectedphase != null)
                {
                    // Picks the CFG packet in that phase that is matched on a NEGOTIATION_NEGBIT
                    // value of 1. When none is found, test2 becomes a procedure error and the ACK
                    // check is skipped.
                    QIMsg rxcfg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Expectedphase.qIMsgs, MsgType.CFG_Mask, 
                        MsgDecodedEnum.NEGOTIATION_NEGBIT, 1);

                    if (rxcfg != null)
                    {
                        QIMsgElement negbit = rxcfg.iMsgElements.GetMsgElement(
                            MsgDecodedEnum.NEGOTIATION_NEGBIT);
                        if (negbit != null)
                        {
                            // A NEG bit other than 1 gives TestProcedureError, not FAIL. Either
                            // way, test2 is mapped to rxcfg with the value it actually read.
                            if (negbit.ParamValue == 1)
                                test2.UpdateTestResult(TestResult.PASS);
                            else
                                test2.UpdateTestResult(TestResult.TestProcedureError);

                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test2, rxcfg, 
                                string.Format("Tester initiated CFG packet with Neg bit set to {0}", negbit.ParamValue));
                            testobj.AddTest(test2);
                        }
                        // The reply is looked up among the same phase's messages relative to
                        // rxcfg. This lookup still runs when the NEG bit element is missing; in
                        // that case test2 is never added.
                        QIMsg ackpkt = ObjComm.obj_MPPhelper.GetQImessageResponse(Expectedphase.qIMsgs, rxcfg, MsgDecodedEnum.PKT_DEF_MPP_YES_NO_RESP);
                        if (ackpkt != null)
                        {
                            // The BSUT passes only if its reply's message type, cast to int,
                            // equals 0xAAF0. Any other reply type is a FAIL, and no reply at all
                            // is a procedure error.
                            if ((int)ackpkt.msgType == 0xAAF0)
                                test3.UpdateTestResult(TestResult.PASS);
                            else
                                test3.UpdateTestResult(TestResult.FAIL);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test3, ackpkt,
                                string.Format("BSUT responded with {0} message at {1}",
                                ackpkt.msgType, StaticHelpers.FormatTime(ackpkt.dStartTime, Units.MILLI)));
                            testobj.AddTest(test3);

                        }
                        else
                        {
                            test3.UpdateTestResult(TestResult.TestProcedureError);
                            test3.UpdateTestDesc("Response message for configuration packet is not found, Verify setup and rerun");
                            testobj.AddTest(test3);
                        }
                    }
                    else
                    {
                        test2.UpdateTestResult(TestResult.TestProcedureError);
                        test2.UpdateTestDesc("PRx failed to send Configuration packet with Neg bit set to 1");
                        testobj.AddTest(test2);
                    }
                }
                else
                {
                    test1.UpdateTestResult(TestResult.TestProcedureError);
                    test1.UpdateTestDesc("Tester could not establish communication with BSUT");
                    testobj.AddTest(test1);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id. Subtests added before the exception
                // remain on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }


            return result;
        }

        
        
    }

}
