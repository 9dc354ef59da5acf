/*
 * Runs and validates the cloak detect-ping case. ExecuteTestcase starts the service, and for a
 * selected case it starts the MPP test on the PT coil. It then prompts the user to remove one coil
 * and move the PT coil, waits for messages, and stores the captured messages as a validation
 * helper. ValidateTest hands that first helper to ValidateSubtest. ValidateSubtest finds a PR_EX
 * phase holding a TEST_EXT message and checks it for CloakLow and Detect requests. It then looks
 * for a later PT phase with an XCE message, and checks the cloak sequence: five EOPs, then two
 * timings. ExecuteTestcase must run on a selected case first, or the helper list stays empty.
 */
using QiDataResultsModel;
using System.Collections.Generic;

using AppFrameWork;
using System;

namespace QiDataModelTPR.MPPTestCases.Cloak_Phase_Test
{
    public class TD_1_12_6_MPP_PTX_CPX_CLOAK_DETECT_PING : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_1_12_6_MPP_PTX_CPX_CLOAK_DETECT_PING()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }


        public bool ExecuteTestcase()
        {
            bool res = false;
            // Stop_Service below pairs with this call and runs whether or not the case is
            // selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // For an unselected case, no helper is added, and ValidateTest's element-0 access will
            // throw.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil value is used to start the test, in the move prompt, and in the
                // stored helper.
                CoilType PTCoil = CoilType.PRMF2CLCPP;
                ObjComm.startTestCase_MPP((Int16)Phase_Type.QI_PHASE_PT,
                           PTCoil,
                           MPP_TestCase_Phase.TD_1_12_6,
                           true, true);
                // The remove prompt for PRMF1LCP comes before the move prompt for the PT coil, and
                // message capture waits until both have returned.
                ObjComm.Pol_UserInteractions(TestAction.RM, CoilType.PRMF1LCP, true, true);
                ObjComm.Pol_UserInteractions(TestAction.MV, PTCoil, true, true);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Each run appends a helper, but ValidateTest only reads the first one.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_1_12_6_MPP_4_Detect_Ping, PTCoil));

            }
            ObjComm.Stop_Service(testCase.TestId);

            return res;
        }
        public bool ValidateTest()
        {
            bool res = false;
            // The outcome is held in the sub-test records; the returned value stays false.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return res;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool res = false;
            QITestResult subTest1 = new QITestResult("TD_1_12_6: verify SRQ CloakL ", 1);
            QITestResult subTest2 = new QITestResult("TD_1_12_6: verify SRQ Detect ", 2);
            QITestResult subTest3 = new QITestResult("TD_1_12_6: verify EOP/cloak count 5 ", 3);
            QITestResult subTest4 = new QITestResult("TD_1_12_6: verify  tdactive ", 4);
            QITestResult subTest5 = new QITestResult("TD_1_12_6: verify  tDcloakdetect ", 5);


            try
            {

                // Despite its name, Ptphase holds a QI_PHASE_PR_EX phase found by its TEST_EXT
                // message. All later searches start from it.
                var Ptphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.QI_PHASE_PR_EX, 0, 0, MsgType.MSG_SS_TEST_EXT, 0);
                if (Ptphase != null)
                {
                    // Only this phase's own messages are searched. A missing CloakLow records
                    // NotTested but does not stop the later checks.
                    var SRQ_CloakLow = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Ptphase.qIMsgs, MsgType.MSG_SS_FIRST, MsgDecodedEnum.SystemSecMsg51_CloakLow, 1);
                    if (SRQ_CloakLow != null)
                    {

                        subTest1.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(subTest1);
                    }
                    else
                    {
                        subTest1.UpdateTestDesc("SRQ CloakLow Packet was not found, verify & rerun", -1);
                        subTest1.UpdateTestResult(TestResult.NotTested);
                        testobj.AddTest(subTest1);

                    }
                    // This check is independent of the CloakLow result, so both sub-tests 1 and 2
                    // are always recorded once the PR_EX phase exists.
                    var SRQ_detect = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Ptphase.qIMsgs, MsgType.MSG_SS_FIRST, MsgDecodedEnum.SystemSecMsg54_Cloak_TDetect, .2);
                    if (SRQ_detect != null)
                    {

                        subTest2.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(subTest2);
                    }
                    else
                    {
                        subTest2.UpdateTestDesc("SRQ CloakLow Packet was not found, verify & rerun", -1);
                        subTest2.UpdateTestResult(TestResult.NotTested);
                        testobj.AddTest(subTest2);

                    }
                    // The PR_EX phase's index is passed, so the PT phase carrying an XCE message
                    // is looked for from that point in the trace.
                    var PtPhaseCloak = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.QI_PHASE_PT, Ptphase.index, 0, MsgType.MSG_SS_XCE, 0);
                    if (PtPhaseCloak != null)
                    {
                        // The helper receives subTest4 and the whole phase list, and returns the
                        // sequence's messages. A null or empty result records only subTest3, as
                        // NotTested.
                        var Cloaksequnece = ObjComm.obj_MPPhelper.iterrateCLoakSequencedPhase(subTest4, QiPktData.QIPhaseControl);
                        if (Cloaksequnece != null && Cloaksequnece.Count > 0)
                        {
                            var EOPCount = Cloaksequnece.FindAll(x => x.msgType == MsgType.MSG_SS_EOP);
                            // Exactly five EOP messages are required. With four or six, subTest3
                            // is NotTested and the timing sub-tests 4 and 5 are never added.
                            if (EOPCount.Count == 5)
                            {
                                subTest3.UpdateTestResult(TestResult.PASS);
                                testobj.AddTest(subTest3);
                                // Both timing checks compare the cloak sequence against the
                                // helper's full message list, not against a single phase.
                                ObjComm.obj_MPPhelper.verifytdactiveCloakSequence(subTest4, Cloaksequnece, QiPktData.qIMsgs);
                                testobj.AddTest(subTest4);
                                ObjComm.obj_MPPhelper.verifyTCloackDetect(subTest5, Cloaksequnece, QiPktData.qIMsgs);
                                testobj.AddTest(subTest5);
                            }
                            else
                            {
                                subTest3.UpdateTestDesc("5 EOP was not found, verify & rerun", -1);
                                subTest3.UpdateTestResult(TestResult.NotTested);
                                testobj.AddTest(subTest3);
                            }
                        }
                        else
                        {
                            subTest3.UpdateTestDesc("5 cloaking sequence was not found, verify & rerun", -1);
                            subTest3.UpdateTestResult(TestResult.NotTested);
                            testobj.AddTest(subTest3);
                        }

                    }
                    else
                    {
                        subTest3.UpdateTestDesc("PT phase was not found, verify & rerun", -1);
                        subTest3.UpdateTestResult(TestResult.NotTested);
                        testobj.AddTest(subTest3);
                    }
                }
                else
                {
                    // Without the PR_EX phase, only subTest1 is recorded, and sub-tests 2 to 5 are
                    // skipped.
                    subTest1.UpdateTestDesc("360 Negotiation Sequence was not found, verify & rerun", -1);
                    subTest1.UpdateTestResult(TestResult.NotTested);
                    testobj.AddTest(subTest1);

                }


            }
            catch (Exception exp)
            {
                // The exception is logged and swallowed. Sub-tests already added remain, and the
                // rest are missing from the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                                ("TD_1_8_5_8_MPP_PTX_CPX_CLOAK_DETECT_PING --> ValidateSubtest()" + exp.ToString()));
            }
            return res;
        }
    }
}
