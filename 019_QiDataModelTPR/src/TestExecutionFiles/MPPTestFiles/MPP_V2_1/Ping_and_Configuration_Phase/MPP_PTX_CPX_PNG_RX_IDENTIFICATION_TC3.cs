/*
 * Runs MPP ping-and-configuration case number 3 on a QIA12 coil and checks that the transmitter
 * acknowledges the configuration packet with an MPP ACK FSK preamble. ExecuteTestcase captures the
 * message trace into the inherited qIvalidationhelpers list; ValidateTest must follow it and
 * validates only the first entry. ValidateSubTest works on a single identification phase, checking
 * the ID packet, the XID packet, and then the message that answers the configuration packet. Once
 * that phase is found, all three sub-tests are added; all methods return false, leaving outcomes
 * in the QITestResult objects.
 */
using System;
using AppFrameWork;
using System.Collections.Generic;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Ping_and_Configuration_Phase
{
    public class MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC3 : TCExecutionAbstract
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
            // The service is started before and stopped after the selection check, so both calls
            // happen for unselected cases too.
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType testCoil = CoilType.QIA12;
                // Starts the sequence for case 3 in the ping/configuration negotiation phase.
                ObjComm.startTestCase_MPP(3, testCoil, (MPP_TestCase_Phase)MPP_TestCase_Phase.MPP_PING_CFGPKT_NEGOTIATION);
                ObjComm.Pol_UserInteractions(TestAction.PS_ON, testCoil);
                ObjComm.Pol_UserInteractions(TestAction.PRx_Placement, testCoil);
                List<StatusMessageElement> messageElements = new List<StatusMessageElement>();
                // Blocks, with arguments 10 and 180 and the current firmware update count, before
                // Getupdatedmsgs reads what was captured.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(messageElements, (int)eMessageType.Information));
                // Only a selected run adds a helper, and ValidateTest depends on that.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MSTR_PKT_PREAMBLE_PTx, testCoil));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return ret;
        }
        public override bool ValidateTest()
        {
            bool ret = false;
            // Zero helpers means no capture happened, so the whole case is NotCompleted.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotCompleted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return ret;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;
            try
            {
                QITestResult SubTestResult_IDPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Ext field", 1);
                QITestResult SubTestResult_XIDpktFreqChngReq = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID selector, restricted and frequency change request bits", 2);
                QITestResult SubTestResult_MPPFSKVerification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify MPP ACK FSK pattern", 3);

                // Passes default(MsgType), the enum's zero value, where sibling cases pass a
                // specific message type. The phase search starts at index 0.
                QIPhaseControl IDphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_Negotiation, 0, 0, default(MsgType));
                if (IDphase != null)
                {
                    QIMsg IDMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDphase.qIMsgs, MsgType.Identification, MsgDecodedEnum.ID);
                    if (IDMsg != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(SubTestResult_IDPkt, IDMsg,  true,ignprot:true,ignerrflag:true,mppsup:true);
                    else
                    {
                        SubTestResult_IDPkt.UpdateTestResult(TestResult.NotCompleted);
                        SubTestResult_IDPkt.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                    }
                    // Sub-test 1 is added on both the verified and the not-found path.
                    testobj.AddTest(SubTestResult_IDPkt);
                    // The XID is taken by the plain extended-identification decoded kind and
                    // verified with 254 and 0, whereas case 1 passes 254 and 1.
                    QIMsg XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDphase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.EXTENDED_IDENTIFICATION_PACKET);
                    if (XID != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(SubTestResult_XIDpktFreqChngReq, XID, 254, 0,true,ignpartrev:true,ignmanfcode:true,ignManfDatecode:true,ignpowerclass:true,ignhwversmaj:true,ignhwversmin:true,ignfwver1:true,ignfwver2:true,ignmmpverminmax:true);
                    else
                    {
                        SubTestResult_XIDpktFreqChngReq.UpdateTestResult(TestResult.NotCompleted);
                        SubTestResult_XIDpktFreqChngReq.UpdateTestDesc("XID packet was not found. Verify Setup and rerun.");
                    }
                    testobj.AddTest(SubTestResult_XIDpktFreqChngReq);
                    // Gets the message that answers the Configuration message within this phase,
                    // passing 0 as the last argument.
                    QIMsg MPPResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(IDphase.qIMsgs, MsgType.Configuration, 0);
                    if (MPPResponse != null)
                    {
                        // Only a response of type MPPACK_FSK_Preamble passes; any other message
                        // type fails. In both cases the detail string names the actual type and
                        // its start time in milliseconds.
                        if (MPPResponse.msgType == MsgType.MPPACK_FSK_Preamble)
                            SubTestResult_MPPFSKVerification.UpdateTestResult(TestResult.PASS);
                        else
                            SubTestResult_MPPFSKVerification.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SubTestResult_MPPFSKVerification, MPPResponse, string.Format("PTx responded with {0} message at {1}.", MPPResponse.msgType,StaticHelpers.FormatTime(MPPResponse.dStartTime, Units.MILLI)));
                    }
                    else
                    {
                        // No response at all gives NotCompleted rather than FAIL, since nothing
                        // could be judged.
                        SubTestResult_MPPFSKVerification.UpdateTestResult(TestResult.NotCompleted);
                        SubTestResult_MPPFSKVerification.UpdateTestDesc("Response message for the configuration packet is not found. Verify setup and rerun.");
                    }
                    testobj.AddTest(SubTestResult_MPPFSKVerification);

                }
                else
                {
                    // Without the identification phase, only sub-test 1 is recorded.
                    SubTestResult_IDPkt.UpdateTestResult(TestResult.NotCompleted);
                    SubTestResult_IDPkt.UpdateTestDesc("Identification phase sequence was not found. Verify setup and rerun.");
                    testobj.AddTest(SubTestResult_IDPkt);
                }
            }
            catch (Exception e)
            {
                // Logged with the test id and swallowed. Sub-tests attached before the throw stay.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e);
            }
            return ret;
        }

        #endregion
    }
}
