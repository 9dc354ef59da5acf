/*
 * Runs the third MPP identification test case with the same capture sequence as its siblings,
 * passing 3 as the test number. ValidateSubTest looks for one PTyp phase that contains a SIL
 * message and checks three things in it: the ID packet versions, an XID packet decoded with the
 * 256B selector, and the message type the transmitter sends back after the configuration packet.
 * Once that phase is found, all three sub-results are always added, each as PASS, FAIL or RETEST.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;

namespace QiDataModelTPR
{
    namespace TestExecutionFiles.MPPTestFiles.MPP.Ping_and_Configuration_Phase
    {
        public class MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC3 : TCExecutionAbstract
        {
            public override void PreExecutionCheck()
            {
            }

            public override bool PreValidationCheck()
            {
                return true;
            }

            public override bool ExecuteTestcase()
            {
                bool m_status = false;

                //Initialize the service variable to capture the logs
                ObjComm.Start_Service(testCase.TestId);

                // An unselected test adds no helper, which sends ValidateTest to its RETEST
                // branch.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType primarycoil = CoilType.MPP_15W;

                    ObjComm.startTestCase_MPP(3, primarycoil, MPP_TestCase_Phase.POL_MP_6);

                    ObjComm.Pol_UserInteractions(TestAction.CHECK_MP_PTX_Present, CoilType.MP_A1);

                    ObjComm.Pol_UserInteractions(TestAction.Turn_ON_Power_Transmitter, primarycoil);

                    // Messages are read on the next line only after this wait returns.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);

                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.RX_COMP_MP, primarycoil));

                }

                ObjComm.Stop_Service(testCase.TestId);

                return m_status;
            }

            /// <summary>
            /// ValidateSubTest's own return value is not used; the verdict comes from the
            /// sub-results it adds to TestResultObject.
            /// </summary>
            public override bool ValidateTest()
            {
                bool testStatus = false;

                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.RETEST);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
                }

                return testStatus;
            }

            /// <summary>
            /// Unlike TC2, no check here gates another: after the phase lookup, each of the three
            /// sub-results is decided and added on its own.
            /// </summary>
            public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
            {
                bool status = false;

                try
                {
                    QITestResult XIDVersion = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Major, Minor versions and Ext field", 1);
                    QITestResult IDPktversion = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID selector, restricted and frequency change request bits", 2);
                    QITestResult ApprovalResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify MPP ACK FSK pattern", 3);

                    // The search starts from the first captured phase and looks for a PTyp phase
                    // that contains a SIL message; a missing phase leaves only a RETEST sub-result
                    // 1.
                    QIPhaseControl IdentificationPhase360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PTyp, 0, 0, MsgType.SIL);

                    if (IdentificationPhase360 != null)
                    {
                        QIMsg IDPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IdentificationPhase360.qIMsgs, MsgType.IDP, MsgDecodedEnum.ID);
                        if (IDPacket != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(XIDVersion, IDPacket, 2, 0, -1, 1);
                        }
                        else
                        {
                            XIDVersion.UpdateTestResult(TestResult.RETEST);
                            XIDVersion.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                        }

                        // Added after either branch, so sub-result 1 is always reported once the
                        // phase exists.
                        testobj.AddTest(XIDVersion, true);

                        QIMsg XIDpacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IdentificationPhase360.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum._256B_selector);
                        if (XIDpacket != null)
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(IDPktversion, XIDpacket, 254, 0);
                        else
                        {
                            IDPktversion.UpdateTestResult(TestResult.RETEST);
                            IDPktversion.UpdateTestDesc("XID packet was not found. Verify Setup and rerun.");
                        }

                        testobj.AddTest(IDPktversion, true);

                        // Takes the message that answers the configuration packet, of any type;
                        // its type decides the verdict below.
                        var PNUpkt = ObjComm.obj_MPPhelper.GetQImessageResponse(IdentificationPhase360.qIMsgs, MsgType.Configuration);
                        if (PNUpkt != null)
                        {
                            // Only a PNU response passes; any other response type fails, and a
                            // missing response is RETEST.
                            if (PNUpkt.msgType == MsgType.PNU)
                                ApprovalResult.UpdateTestResult(TestResult.PASS);
                            else
                                ApprovalResult.UpdateTestResult(TestResult.FAIL);

                            // The description names the actual response type and its start time
                            // formatted in Units.ti, so a FAIL shows what came instead of PNU.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ApprovalResult, PNUpkt, string.Format("PTx responded with {0} message at {1}.", PNUpkt.msgType, StaticHelpers.FormatTime(PNUpkt.dStartTime, Units.ti)));
                        }
                        else
                        {
                            ApprovalResult.UpdateTestResult(TestResult.RETEST);
                            ApprovalResult.UpdateTestDesc("Response message for the configuration packet is not found. Verify setup and rerun.");
                        }
                        testobj.AddTest(ApprovalResult, true);
                    }
                    else
                    {
                        XIDVersion.UpdateTestResult(TestResult.RETEST);
                        XIDVersion.UpdateTestDesc("Identification phase sequence was not found. Verify setup and rerun.");
                        testobj.AddTest(XIDVersion, true);
                    }

                }

                catch (Exception ex)
                {
                    // Exceptions are logged with the test id and swallowed; sub-results added
                    // before the exception remain.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateSubtest()" + ex);
                }

                return status;
            }
        }
    }
}
