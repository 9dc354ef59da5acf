/*
 * Runs MPP ping-and-configuration case number 2 on a QIA12 coil. It checks that, after an
 * identification exchange with the restricted XID packet, the transmitter does not answer the
 * configuration packet with an FSK pattern. ExecuteTestcase captures the messages into the
 * inherited qIvalidationhelpers list, and ValidateTest, which must run after it, validates only
 * the first entry. ValidateSubTest looks for two identification phases in sequence: the first
 * holds an Extended_Identification message, and the second, searched from the first one's index,
 * holds an Identification message. All packet checks use the second phase, and every method
 * returns false, leaving results in the QITestResult objects.
 */
using System;
using AppFrameWork;
using System.Collections.Generic;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Ping_and_Configuration_Phase
{
    public class MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC2 : TCExecutionAbstract
    {
        #region Public_properties

        #endregion
        #region Private_variables
        #endregion
        #region Constructors

        #endregion
        #region Public_methods
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            bool ret = true;
            return ret;
        }
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // Start_Service and Stop_Service bracket the run even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType testCoil = CoilType.QIA12;
                // Case number 2 is what sets this sequence start apart from the sibling cases.
                ObjComm.startTestCase_MPP(2, testCoil, (MPP_TestCase_Phase)MPP_TestCase_Phase.MPP_PING_CFGPKT_NEGOTIATION);
                ObjComm.Pol_UserInteractions(TestAction.PS_ON, testCoil);
                ObjComm.Pol_UserInteractions(TestAction.PRx_Placement, testCoil);
                List<StatusMessageElement> messageElements = new List<StatusMessageElement>();
                // Waits with the arguments 10 and 180 against the current firmware update count
                // before the captured messages are read.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(messageElements, (int)eMessageType.Information));
                // Nothing is added when the case is unselected, so ValidateTest then reports
                // NotCompleted.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MSTR_PKT_PREAMBLE_PTx, testCoil));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return ret;
        }
        public override bool ValidateTest()
        {
            bool ret = false;
            // Only the first helper is validated, and ExecuteTestcase adds at most one helper per
            // run.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current TestResult after ValidateSubTest has added its
                // sub-tests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotCompleted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify the setup and rerun.");
            }
            return ret;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;
            try
            {
                QITestResult SubTestResult_IDPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Ext field", 1);
                QITestResult SubTestResult_XIDpktRestricted = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the restricted field and no frequency change", 2);
                QITestResult SubTestResult_MPPConfirmation = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx enters MPP restricted mode", 3);

                // The first phase is the earliest Identification_Negotiation phase, searched from
                // index 0, that contains an Extended_Identification message. The error text below
                // labels it the 128kHz phase.
                QIPhaseControl FirstIDPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_Negotiation, 0, 0, MsgType.Extended_Identification);
                if (FirstIDPhase != null)
                {
                    // The second search starts at the first phase's index and requires an
                    // Identification message. The messages of this phase feed all three sub-tests.
                    QIPhaseControl MPPIDPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_Negotiation, FirstIDPhase.index, 0, MsgType.Identification);
                    if (MPPIDPhase != null)
                    {
                        QIMsg IDMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPPIDPhase.qIMsgs, MsgType.Identification, MsgDecodedEnum.ID);
                        if (IDMsg != null)
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(SubTestResult_IDPkt, IDMsg, true, ignprot: true, ignerrflag: true, mppsup: true);
                        else
                        {
                            SubTestResult_IDPkt.UpdateTestResult(TestResult.NotCompleted);
                            SubTestResult_IDPkt.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                        }
                        // Sub-test 1 is always added once the second phase exists, whether
                        // verified or NotCompleted.
                        testobj.AddTest(SubTestResult_IDPkt);
                        // The XID is selected by the restricted decoded kind alone. The values 254
                        // and 1 are passed only to the verification.
                        QIMsg XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPPIDPhase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.EXT_IDENTIFICATION_PACKET_WITH_RESTRICTED);
                        if (XID != null)
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(SubTestResult_XIDpktRestricted, XID, 254, 1, true, ignpartrev: true, ignmanfcode: true, ignManfDatecode: true, ignpowerclass: true,ignhwversmaj:true,ignhwversmin:true,ignfwver1:true,ignfwver2:true,ignmmpverminmax:true);
                        else
                        {
                            SubTestResult_XIDpktRestricted.UpdateTestResult(TestResult.NotCompleted);
                            SubTestResult_XIDpktRestricted.UpdateTestDesc("XID packet was not sent. Verify setup and rerun.");
                        }
                        // Sub-test 2 is added on both paths, so the configuration check still runs
                        // when the XID is missing.
                        testobj.AddTest(SubTestResult_XIDpktRestricted);
                        // Sub-test 3 depends on a configuration packet in the same phase. Without
                        // one it cannot be judged and becomes NotCompleted.
                        QIMsg Cfgpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPPIDPhase.qIMsgs, MsgType.Configuration, MsgDecodedEnum.CONFIGURATION_PACKET);
                        if (Cfgpkt != null)
                        {
                            // Looks among this phase's messages for an FSK_PATTERN message that
                            // answers the configuration packet.
                            QIMsg MPPFSKResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(MPPIDPhase.qIMsgs, Cfgpkt, MsgDecodedEnum.FSK_PATTERN);
                            // Absence is the pass condition. No FSK response after the
                            // configuration packet passes and is mapped to that packet with an
                            // empty note; a found response fails and is mapped to the response
                            // itself.
                            if (MPPFSKResponse == null)
                            {
                                SubTestResult_MPPConfirmation.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SubTestResult_MPPConfirmation, Cfgpkt, "");
                                testobj.AddTest(SubTestResult_MPPConfirmation);
                            }
                            else
                            {
                                SubTestResult_MPPConfirmation.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SubTestResult_MPPConfirmation, MPPFSKResponse, "FSK MPP pattern received after the CFG packet.");
                                testobj.AddTest(SubTestResult_MPPConfirmation);
                            }
                        }
                        else
                        {
                            SubTestResult_MPPConfirmation.UpdateTestResult(TestResult.NotCompleted);
                            SubTestResult_MPPConfirmation.UpdateTestDesc("Configuration packet was not sent. Verify setup and rerun.");
                            testobj.AddTest(SubTestResult_MPPConfirmation);
                        }
                    }
                    else
                    {
                        // If the second phase is missing, only sub-test 1 is recorded, with the
                        // 360kHz hint.
                        SubTestResult_IDPkt.UpdateTestResult(TestResult.NotCompleted);
                        SubTestResult_IDPkt.UpdateTestDesc("Identification phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                        testobj.AddTest(SubTestResult_IDPkt);
                    }
                }
                else
                {
                    // If the first phase is missing, only sub-test 1 is recorded, with the 128kHz
                    // hint.
                    SubTestResult_IDPkt.UpdateTestDesc("Identification phase was not found at 128kHz operating frequency. Verify setup and rerun.");
                    SubTestResult_IDPkt.UpdateTestResult(TestResult.NotCompleted);
                    testobj.AddTest(SubTestResult_IDPkt);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged with the test id and swallowed. Sub-tests added before the
                // throw remain in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e);
            }
            return ret;
        }
        #endregion
    }
}
