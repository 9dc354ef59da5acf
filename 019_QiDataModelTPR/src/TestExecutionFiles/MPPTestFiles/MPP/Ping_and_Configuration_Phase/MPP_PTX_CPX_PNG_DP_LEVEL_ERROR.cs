/*
 * Runs an MPP ping-and-configuration test on the primary coil, then checks the captured Qi message
 * trace for the configuration handshake and a GET[Error Status] exchange. ExecuteTestcase drives
 * the setup through ObjComm and stores the captured messages in qIvalidationhelpers. ValidateTest
 * reads the first stored helper and passes it to ValidateSubTest. ValidateSubTest follows a fixed
 * chain: ping phase, identification and configuration phase, configuration packet and its
 * response, and, only after a CFGAck1 response, the negotiation phase. Each missing link ends the
 * chain with an INCONCLUSIVE child result, so PASS or FAIL is only reported for checks whose
 * messages were all found.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Ping_and_Configuration_Phase
{
    /// <summary>
    /// ValidateTest depends on ExecuteTestcase having run first, because it reads the helper list
    /// that execution fills; with an empty list it reports INCONCLUSIVE.
    /// </summary>
    public class MPP_PTX_CPX_PNG_DP_LEVEL_ERROR : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
           
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The service is started and stopped around the selection check in every case, so a
        /// deselected test still opens and closes the service but captures nothing.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;

            // Start test case, using TestID to make service call
            this.ObjComm.Start_Service(this.testCase.TestId);
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                #region Test Setup
                CoilType _coilUTand = CoilType.COIL_PRI;

                // Starts the MPP run with the argument 7, the primary coil and the
                // Ping_Config_Follow phase; the activate and deactivate steps follow in this order
                // before capture begins.
                this.ObjComm.startTestCase_MPP(7, _coilUTand, MPP_TestCase_Phase.Ping_Config_Follow, true, true);

                this.ObjComm.Pol_UserInteractions(TestAction.Activate_coil, CoilType.COIL_NONE, true, true);

                this.ObjComm.Pol_UserInteractions(TestAction.Deactivate_coil, _coilUTand, true, true);

                #endregion

                // Waits for the message capture, passing 10, 180, the framework's update count and
                // an empty status message; Getupdatedmsgs is read only after this wait returns.
                this.ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                 
                // Wraps the captured messages with no compliance subtest and the coil under test;
                // ValidateTest uses only the first entry of this list.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, _coilUTand));
            }
            //Stop test case, using TestID to make service call
            this.ObjComm.Stop_Service(this.testCase.TestId);
            return result;
        }

        /// <summary>
        /// With at least one helper, ValidateSubTest adds child results to the test's result
        /// object, and the object's current TestResult is then re-applied through UpdateTestResult;
        /// with none, the whole test is INCONCLUSIVE with a rerun hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");

            }

            return result;
        }

        /// <summary>
        /// Child results are built for the identification, configuration-response and error-status
        /// checks, but each is added to testobj only on a branch that reaches it, so a run reports
        /// one or two children. Exceptions are logged and swallowed, and any children already added
        /// stay in place.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool result = false;

            try
            {
                #region Test Cases
                QITestResult identificationPhase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify identification phase", 1);
                QITestResult NegotiationPhase_configPacket = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify response after CFG packet", 3);
                QITestResult NegotiationPhase_DPerrorStGet = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify GET[Error Status] response", 4);
                #endregion

                //Ping phase should contain signal strength packet
                var negPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase,0,0, MsgType.Signal_Strength);
                // negPhase holds the ping phase found by its Signal_Strength message; failures at
                // this level are reported on the identification-phase result, as there is no
                // separate ping-phase result.
                if(negPhase != null)
                {
                    var signalStrengthPkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(negPhase, MsgType.Signal_Strength);
                    if (signalStrengthPkt != null)
                    {
                        // The identification and configuration phase is located by its
                        // Extended_Identification message, and within it the Configuration packet
                        // becomes the trigger whose response is checked.
                        var ConfigurationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0,0, MsgType.Extended_Identification);
                        if (ConfigurationPhase != null)
                        {
                            var ConfigrationPhasepkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(ConfigurationPhase, MsgType.Configuration);
                            if (ConfigrationPhasepkt != null)
                            {
                                // The response to the configuration packet is looked up among that
                                // phase's messages, matched on the decoded Type element.
                                var responsetoConfiguraionpacket = ObjComm.obj_MPPhelper.GetQImessageResponse(ConfigurationPhase.qIMsgs, ConfigrationPhasepkt, 
                                                                            MsgDecodedEnum.Type);
                                if(responsetoConfiguraionpacket != null)
                                {
                                    // Any of CFGAck1, CFGAck2 or CFGMPP1 passes the configuration
                                    // check; any other response type that is found fails it.
                                    NegotiationPhase_configPacket.UpdateTestResult(
                                        ((responsetoConfiguraionpacket.msgType == MsgType.CFGAck1) 
                                        || responsetoConfiguraionpacket.msgType == MsgType.CFGAck2 
                                        || responsetoConfiguraionpacket.msgType == MsgType.CFGMPP1) 
                                        ? TestResult.PASS : TestResult.FAIL);

                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(NegotiationPhase_configPacket, responsetoConfiguraionpacket, 
                                        $"{responsetoConfiguraionpacket.msgType} response for configuration packet is at {StaticHelpers.FormatTime(responsetoConfiguraionpacket.dStartTime)}, Expected response: {MsgType.CFGAck1} or MPP or ACK.");
                                    testobj.AddTest(NegotiationPhase_configPacket);

                                    // Only a CFGAck1 response leads on to the error-status check;
                                    // after CFGAck2 or CFGMPP1 the run reports just the
                                    // configuration result.
                                    if (responsetoConfiguraionpacket.msgType == MsgType.CFGAck1)
                                    {
                                        // powerTransferphase holds the negotiation phase that
                                        // contains a GetErrorStatus message; unlike the earlier
                                        // lookups, this one passes the configuration phase's index
                                        // instead of 0.
                                        var powerTransferphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ConfigurationPhase.index, 0, MsgType.GetErrorStatus);
                                        if (powerTransferphase != null)
                                        {
                                            // Picks the GetErrorStatus message whose
                                            // RequestedDataType element equals 9, then looks up
                                            // its response matched on the DPInStatus element.
                                            var errorstGet = ObjComm.obj_MPPhelper.GetExpectedQIMessage(powerTransferphase.qIMsgs, MsgType.GetErrorStatus, MsgDecodedEnum.RequestedDataType, 9);
                                            if (errorstGet != null)
                                            {
                                                var errorstGetRes = ObjComm.obj_MPPhelper.GetQImessageResponse(powerTransferphase.qIMsgs, errorstGet, MsgDecodedEnum.DPInStatus);
                                                // The response must be a Reply; a missing response
                                                // and a response of another type both give
                                                // INCONCLUSIVE, not FAIL.
                                                if (errorstGetRes != null && errorstGetRes.msgType == MsgType.Reply)
                                                {
                                                    double DPInStatusvalue = errorstGetRes.iMsgElements.GetMsgElement(MsgDecodedEnum.DPInStatus).DecodedVal;

                                                    // Passes only when the decoded DPInStatus value
                                                    // equals exactly 1; for example, a decoded 0 or 2
                                                    // fails.
                                                    NegotiationPhase_DPerrorStGet.UpdateTestResult(DPInStatusvalue == 1 ? TestResult.PASS : TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(NegotiationPhase_DPerrorStGet, errorstGetRes, $"{errorstGetRes.msgType} response for Get[ErrorStatus] is at {StaticHelpers.FormatTime(errorstGetRes.dStartTime)}.");
                                                }
                                                else
                                                {
                                                    NegotiationPhase_DPerrorStGet.UpdateTestDesc($"Expected response {MsgType.Reply} for Get[ErrorStatus] was not found. Verify setup and rerun.");
                                                    NegotiationPhase_DPerrorStGet.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                }
                                            }
                                            else
                                            {
                                                NegotiationPhase_DPerrorStGet.UpdateTestDesc("Get[ErrorStatus] packet was not found. Verify setup and rerun.");
                                                NegotiationPhase_DPerrorStGet.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            }
                                        }
                                        else
                                        {

                                            NegotiationPhase_DPerrorStGet.UpdateTestDesc("Negotiation phase was not found. Verify setup and rerun.");
                                            NegotiationPhase_DPerrorStGet.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        }
                                        // The error-status child is added on every branch under
                                        // CFGAck1, whether it ended in PASS, FAIL or INCONCLUSIVE.
                                        testobj.AddTest(NegotiationPhase_DPerrorStGet);
                                    }
                                    
                                }
                                else
                                {
                                    NegotiationPhase_configPacket.UpdateTestDesc("Response for configuration packet was not found. Verify setup and rerun.");
                                    NegotiationPhase_configPacket.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    testobj.AddTest(NegotiationPhase_configPacket);
                                }
                            }
                            else
                            {
                                NegotiationPhase_configPacket.UpdateTestDesc("Configuration packet was not found. Verify setup and rerun.");
                                NegotiationPhase_configPacket.UpdateTestResult(TestResult.INCONCLUSIVE);
                                testobj.AddTest(NegotiationPhase_configPacket);
                            }
                        }
                        else
                        {
                            NegotiationPhase_configPacket.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.");
                            NegotiationPhase_configPacket.UpdateTestResult(TestResult.INCONCLUSIVE);
                            testobj.AddTest(NegotiationPhase_configPacket);
                        }
                    }
                    else
                    {
                        identificationPhase.UpdateTestDesc("Signal strength packet was not found in identification phase. Verify setup and rerun.");
                        identificationPhase.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testobj.AddTest(identificationPhase);
                    }
                }
                else
                {
                    identificationPhase.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.");
                    identificationPhase.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testobj.AddTest(identificationPhase);
                }
            }
            catch(Exception ex)
            {
                // Exceptions from the helper calls end validation here; the message goes to the
                // debug log tagged with the test id, and nothing is rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }
            return result;
        }
    }
}
