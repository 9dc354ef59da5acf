/*
 * Drives one MPP ping-and-configuration test case and checks the Qi messages captured while it
 * runs. ExecuteTestcase starts the log service and prompts the operator. It then waits for
 * messages and stores one QIvalidationhelper snapshot in qIvalidationhelpers. ValidateTest passes
 * that snapshot to ValidateSubTest, which walks identification and configuration phases and
 * records up to three sub-results in the test's result object. Each check that cannot find its
 * phase or packet is marked RETEST, not FAIL.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;

namespace QiDataModelTPR
{
    namespace TestExecutionFiles.MPPTestFiles.MPP.Ping_and_Configuration_Phase
    {
        public class MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC2 : TCExecutionAbstract
        {
            public override void PreExecutionCheck()
            {
            }

            public override bool PreValidationCheck()
            {
                return true;
            }

            /// <summary>
            /// The log service is started before the selection check and stopped after it, so
            /// Start_Service and Stop_Service stay paired even for an unselected test.
            /// </summary>
            public override bool ExecuteTestcase()
            {
                bool m_status = false;

                //Initialize the service variable to capture the logs
                ObjComm.Start_Service(testCase.TestId);

                // When the test is not selected, no helper is added, so ValidateTest later finds
                // an empty list and reports RETEST.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType primarycoil = CoilType.MPP_15W;

                    // The first argument, 2, matches this class's TC2 suffix; the sibling classes
                    // pass 3 and 4 with the same coil and phase.
                    ObjComm.startTestCase_MPP(2, primarycoil, MPP_TestCase_Phase.POL_MP_6);

                    // The operator is asked to confirm the transmitter with the MP_A1 coil before
                    // it is powered with the primary coil; the capture depends on this order.
                    ObjComm.Pol_UserInteractions(TestAction.CHECK_MP_PTX_Present, CoilType.MP_A1);

                    ObjComm.Pol_UserInteractions(TestAction.Turn_ON_Power_Transmitter, primarycoil);

                    // The snapshot on the next line is taken only after this wait returns, so it
                    // holds whatever arrived during the wait.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);

                    // This helper is the only input to validation; ValidateTest reads just element
                    // 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.RX_COMP_MP, primarycoil));

                }

                ObjComm.Stop_Service(testCase.TestId);

                return m_status;
            }

            /// <summary>
            /// The result depends entirely on what ValidateSubTest wrote into TestResultObject;
            /// ValidateSubTest's return value is ignored.
            /// </summary>
            public override bool ValidateTest()
            {
                bool testStatus = false;

                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the aggregate verdict that the added sub-results left on the
                    // result object.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.RETEST);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify the setup and rerun.");
                }

                return testStatus;
            }

            /// <summary>
            /// All three sub-results are created up front, but each is added only on the branch
            /// that reaches it, so a run can report one, two or three of them.
            /// </summary>
            public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
            {
                bool status = false;

                try
                {
                    QITestResult XIDVersion = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Major, Minor versions and Ext field", 1);
                    QITestResult XIDRestrictedField = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the restricted field and no frequency change", 2);
                    QITestResult PTxTransitions = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx enters MPP restricted mode", 3);

                    // Searches the captured phases from the start for a PTyp phase holding an
                    // Extended Identification message; every later lookup depends on this phase.
                    QIPhaseControl IdentificationPhase360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PTyp, 0, 0, MsgType.Extended_Identification);

                    if (IdentificationPhase360 != null)
                    {
                        QIMsg XIDmsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IdentificationPhase360.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.Proprietary_PTxBeginShutdown);
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(XIDVersion, XIDmsg, 254, 1);
                        // Only a passing XID check unlocks the ID packet and configuration checks;
                        // any other verdict is rewritten as RETEST at the matching else branch.
                        if (XIDVersion.TestResult == TestResult.PASS)
                        {
                            // Passes the found phase's index, so this second PTyp phase is located
                            // relative to the first rather than from the start.
                            QIPhaseControl IDPhase128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PTyp, IdentificationPhase360.index, 0, MsgType.IDP);
                            if (IDPhase128 != null)
                            {
                                QIMsg IDPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDPhase128.qIMsgs, MsgType.IDP, MsgDecodedEnum.ID);
                                if (IDPacket != null)
                                {
                                    // Writes into the same XIDVersion result that the XID check
                                    // just passed, so the ID packet check decides the final
                                    // verdict of sub-result 1.
                                    ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(XIDVersion, IDPacket, 2, 0, -1, 1);
                                }
                                else
                                {
                                    XIDVersion.UpdateTestResult(TestResult.RETEST);
                                    XIDVersion.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                                }

                                // XIDVersion is added here whether the ID packet was found or not.
                                testobj.AddTest(XIDVersion, true);

                                QIMsg XIDmsg128 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDPhase128.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.Proprietary_PTxBeginShutdown);
                                if (XIDmsg128 != null)
                                    ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(XIDRestrictedField, XIDmsg128, 254, 1);
                                else
                                {
                                    XIDRestrictedField.UpdateTestResult(TestResult.RETEST);
                                    XIDRestrictedField.UpdateTestDesc("XID packet was not sent. Verify setup and rerun.");
                                }

                                testobj.AddTest(XIDRestrictedField, true);

                                // The configuration packet is the anchor for the restricted-mode
                                // check: without it the result is RETEST.
                                QIMsg CFGpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDPhase128.qIMsgs, MsgType.Configuration, MsgDecodedEnum.Configuration);
                                if (CFGpkt != null)
                                {
                                    QIMsg FSKpattern = ObjComm.obj_MPPhelper.GetQImessageResponse(IDPhase128.qIMsgs, CFGpkt, MsgDecodedEnum.FSK_pattern);
                                    // Passing here means no FSK pattern response follows the
                                    // configuration packet; if one is found, the mapping points at
                                    // that response and the result is FAIL.
                                    if (FSKpattern == null)
                                    {
                                        PTxTransitions.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PTxTransitions, CFGpkt);
                                        testobj.AddTest(PTxTransitions, true);
                                    }
                                    else
                                    {
                                        PTxTransitions.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PTxTransitions, FSKpattern, "FSK MPP pattern received after the CFG packet.");
                                        testobj.AddTest(PTxTransitions, true);
                                    }
                                }
                                else
                                {
                                    PTxTransitions.UpdateTestResult(TestResult.RETEST);
                                    PTxTransitions.UpdateTestDesc("Configuration packet was not sent. Verify setup and rerun.");
                                    testobj.AddTest(PTxTransitions, true);
                                }
                            }
                            else
                            {
                                XIDVersion.UpdateTestResult(TestResult.RETEST);
                                XIDVersion.UpdateTestDesc("Identification phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                                testobj.AddTest(XIDVersion, true);
                            }

                        }
                        else
                        {
                            // The description is set before the result here, the reverse of most
                            // branches; both end up on XIDVersion.
                            XIDVersion.UpdateTestDesc("128kHz sequence restricted bit was not set to 1 in the XID packet. Verify setup and rerun.");
                            XIDVersion.UpdateTestResult(TestResult.RETEST);
                            testobj.AddTest(XIDVersion, true);

                        }
                    }
                    else
                    {
                        XIDVersion.UpdateTestDesc("Identification phase was not found at 128kHz operating frequency. Verify setup and rerun.");
                        XIDVersion.UpdateTestResult(TestResult.RETEST);
                        testobj.AddTest(XIDVersion, true);
                    }

                }

                catch (Exception ex)
                {
                    // Any exception is logged and swallowed, and sub-results already added stay in
                    // testobj.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateSubtest()" + ex);
                }

                return status;
            }
        }
    }
}
