/*
 * Runs one MPP test case for the Valmedex_260511 entry and grades the captured packet log.
 * ExecuteTestcase starts the service, has the tester remove and then place the coil, waits for
 * status messages and stores the capture as a QIvalidationhelper. When the valmedex entry is
 * missing or inactive, ExecuteTestcase instead takes the result from the self-declaration form and
 * sets NAUpdated. ValidateTest then grades the first stored helper through ValidateSubTest, or,
 * when nothing was stored, marks the case INCMPLT unless NAUpdated is set. ValidateSubTest walks
 * the log as one chain of eight dependent checks, and most phase searches start from the index of
 * the phase found before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using QiDataResultsModel;
using LordeLix;
using AppFrameWork;
using System.CodeDom;

using PelvoTec;
using System.Windows.Forms;
using Newtonsoft.Json;
using TelroTra;
using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Valmedex_260511_1
{
    /// <summary>
    /// State carries from ExecuteTestcase to ValidateTest on the same instance: the inherited
    /// qIvalidationhelpers list receives the capture and NAUpdated records the self-declaration
    /// path, so ValidateTest must run after ExecuteTestcase on this object.
    /// </summary>
    public class MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC5 : TCExecutionAbstract
    {
        /// <summary>
        /// Set when the valmedex is inactive so that ValidateTest does not overwrite the
        /// self-declaration result with INCMPLT.
        /// </summary>
        private bool NAUpdated = false;
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Nothing is checked before validation; whether there is anything to grade is decided
        /// inside ValidateTest by the helper count and NAUpdated.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retValue = false;

            Notals valmedexDetails = default;
            // The valmedex map may be null; the null-conditional lookup then yields null and the
            // ?? false fallback sends the run to the self-declaration branch, just as a present
            // but inactive entry does.
            if ((QIHelper.qIConfiguration.valmedex?.TryGetValue(ValmedexNumber.Valmedex_260511, out valmedexDetails) ?? false) && valmedexDetails.isActive)
            {
                // Start_Service is paired with the Stop_Service call below, which runs whether or
                // not the case is selected.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);

                // An unselected case starts and stops the service without capturing, leaving
                // qIvalidationhelpers empty and NAUpdated false, so ValidateTest later marks it
                // INCMPLT.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType CoilType = CoilType.HMFG;

                    ObjComm.startTestCase_MPP(9, CoilType, MPP_TestCase_Phase.TC8, true, true, null);

                    // The coil is removed before the HMFG coil is placed, so the status-message
                    // wait and the capture that follow come after the placement.
                    ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.NONE, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Place, CoilType);

                    //Wait for Capture i.e. 10 valid status messages
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                    ////Update Results
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType));
                }

                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // With the valmedex off nothing is captured; the result comes from the
                // self-declaration form.
                testCase.TestResultObject.UpdateTestDesc("This is Valmedex Testcase. Please update the self-declaration form and rerun.");
                ObjComm.obj_MPPhelper.UpdateSDF_TestResults(this.testCase.TestResultObject);
                NAUpdated = true;
            }

            return retValue;
        }

        public override bool ValidateTest()
        {
            bool retValue = false;

            // Only the first helper is graded; ExecuteTestcase adds one helper per selected run.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After ValidateSubTest has added its subtests, the object's own current
                // TestResult is passed back through UpdateTestResult, which re-applies it as the
                // case result.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture, NAUpdated separates the self-declaration path, whose result
                // must stand, from a skipped or failed capture, which is marked INCMPLT.
                if (!NAUpdated)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCMPLT);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
                }
            }

            return retValue;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retValue = false;
            try
            {
                // All eight subtests are built up front, but each one is added to testobj only
                // when the chain reaches it, so a break early in the chain leaves every later
                // subtest out of the report. For example, with no negotiation phase after the ID
                // phase, the report holds Test1, Test2 and an INCMPLT Test3, and nothing for Test4
                // to Test8.
                var Test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tester ID packet", 1);
                var Test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tester XID request", 2);
                var Test3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify in 128kHz, tester sending 360kHz request in SRQ/freqsel packet", 3);
                var Test4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify after PTx ACK", 4);
                var Test5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en and EPT/re are sent from tester",5);
                var Test6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify in 360kHz ID packet",5);
                var Test7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify in 360khz XID packet",6);
                var Test8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : In 360kHz MPP negotiation, verify tester is sending General request PTx ID and its response", 7);
                
                // The search starts at phase index 0 and looks for an identification and
                // configuration phase that holds an Identification message; a null result ends the
                // chain with Test1 INCMPLT.
                var Id_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.IDandCfg, 0, 0, MsgType.Identification);
                if (Id_phase != null)
                {
                    // Test1 is marked PASS when the phase is found, before the Identification
                    // packet itself is looked up and verified.
                    Test1.UpdateTestResult(TestResult.PASS);
                    Test1.UpdateTestDesc("Tester entered identification and configuration phase.");
                    var TesterID_Msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Id_phase.qIMsgs, MsgType.Identification,MsgDecodedEnum.Major_Version);
                    if (TesterID_Msg != null)
                    {
                        // Verify_MPP_IdentificationPacket grades the packet against the fixed
                        // expected values passed here; the same call with the same values is
                        // reused for the second ID packet under Test6.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(Test1, TesterID_Msg, 2, 0, -1, 1, -1, -1);
                        testobj.AddTest(Test1, true);
                        //Check XID packet
                        var TesterXID_Msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Id_phase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.XID_Selector);
                        if (TesterXID_Msg != null)
                        {
                            // The XID packet is checked with the same arguments here and again for
                            // Test7, so the first and second identification phases are held to one
                            // expectation.
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(Test2, TesterXID_Msg, 0xFE, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                            testobj.AddTest(Test2, true);
                            // Passing Id_phase.index starts the search from the first ID phase, so
                            // the negotiation phase used comes after it and must hold a
                            // Specific_Request.
                            var NegotiationPhase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, Id_phase.index, 0, MsgType.Specific_Request);

                            
                            if (NegotiationPhase_1 != null)
                            {
                                //Check SRQ/freqsel
                                var SRQfreqsel = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegotiationPhase_1.qIMsgs, MsgType.Specific_Request,MsgDecodedEnum.Request,240);
                                if (SRQfreqsel != null)
                                {
                                    // The request found with value 240 must carry a
                                    // Frequency_Selector of 1 to pass Test3; any other value
                                    // records FAIL and stops the chain.
                                    var bitField = SRQfreqsel.iMsgElements.GetMsgElement(MsgDecodedEnum.Frequency_Selector);
                                    if (bitField.ParamValue == 0x1)
                                    {
                                        Test3.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test3, SRQfreqsel, "Tester sent SRQ/freqsel set to 360kHz at " + StaticHelpers.FormatTime(SRQfreqsel.dStartTime) + ".");
                                        testobj.AddTest(Test3, true);
                                        //Check PTx ACK for above packet
                                        var PtxResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(NegotiationPhase_1.qIMsgs, SRQfreqsel, MsgDecodedEnum.ACK);
                                        // A response that exists but is not an ACK is reported
                                        // separately from no response at all; both leave Test4
                                        // INCMPLT and end the chain.
                                        if (PtxResponse != null)
                                        {
                                            if (PtxResponse.msgType == MsgType.ACK)
                                            {
                                                Test4.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test4, PtxResponse, $"PTx sent {PtxResponse.msgType} at {StaticHelpers.FormatTime(PtxResponse.dStartTime)}.");
                                                testobj.AddTest(Test4, true);
                                                //Check SRQ/en
                                                var SRQen = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegotiationPhase_1.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 0);
                                                // The SRQ with request value 0 is looked up in the
                                                // same negotiation phase as the frequency request
                                                // rather than after it, and it must be answered with
                                                // an ACK before the power transfer phase is
                                                // searched.
                                                if (SRQen != null)
                                                {
                                                    var SRQEnResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(NegotiationPhase_1.qIMsgs, SRQen, MsgDecodedEnum.ACK);
                                                    if (SRQEnResponse != null)
                                                    {
                                                        if (SRQEnResponse.msgType == MsgType.ACK)
                                                        {
                                                            // This search starts again from index 0 rather than
                                                            // from the negotiation phase, so it returns the
                                                            // first power transfer phase in the log.
                                                            var PTP = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0);
                                                            if(PTP!=null)
                                                            {
                                                                // The EPT packet must carry End_Power_Transfer_Code
                                                                // 12; when none is found, the chain ends with FAIL
                                                                // rather than INCMPLT.
                                                                var EPTRep=ObjComm.obj_MPPhelper.GetExpectedQIMessage(PTP.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.End_Power_Transfer_Code,12);
                                                                if (EPTRep != null)
                                                                {
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test5, EPTRep, $"Tester sent {EPTRep.msgType} packet at {StaticHelpers.FormatTime(EPTRep.dStartTime)}.");
                                                                    Test5.UpdateTestResult(TestResult.PASS);
                                                                    testobj.AddTest(Test5, true);
                                                                    var newCfgPhase = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > EPTRep.iMsgInd && x.msgType == MsgType.Phase_CFG && !x.MsgDesc.Contains("Depth") );
                                                                    // Starting at PTP.index, this finds the
                                                                    // identification and configuration phase that
                                                                    // follows the power transfer phase, which the result
                                                                    // texts treat as the 360kHz restart.
                                                                    var NegotiationPhase_1_15 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.IDandCfg, PTP.index, 0);
                                                                    if (NegotiationPhase_1_15 != null)
                                                                    {
                                                                        //Then check ID
                                                                        var TesterID_Msg_15 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegotiationPhase_1_15.qIMsgs, MsgType.Identification, MsgDecodedEnum.Major_Version);
                                                                        if (TesterID_Msg_15 != null)
                                                                        {
                                                                            // Test6 is set to PASS after the verification call,
                                                                            // on the strength of the packet having been found.
                                                                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(Test6, TesterID_Msg_15, 2, 0, -1, 1, -1, -1);
                                                                            Test6.UpdateTestResult(TestResult.PASS);
                                                                            testobj.AddTest(Test6, true);
                                                                            var TesterXID_Msg_15 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegotiationPhase_1_15.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.XID_Selector);
                                                                            if (TesterXID_Msg_15 != null)
                                                                            {
                                                                                //Check XID
                                                                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(Test7, TesterXID_Msg_15, 0xFE, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                                                                                testobj.AddTest(Test7, true);
                                                                                // The negotiation phase searched here must follow
                                                                                // the second identification phase and, unlike the
                                                                                // first negotiation search, is not required to hold
                                                                                // any particular message type.
                                                                                var NegotiationPhase_16_0 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, NegotiationPhase_1_15.index, 0);
                                                                                if(NegotiationPhase_16_0!=null)
                                                                                {
                                                                                    // Within that phase the general request with value
                                                                                    // 48 is looked up; a missing request, a missing
                                                                                    // response or a missing phase each give Test8
                                                                                    // INCMPLT with its own text.
                                                                                    var GeneralRequestPinningCap = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegotiationPhase_16_0.qIMsgs, MsgType.General_Request, MsgDecodedEnum.Request, 48);
                                                                                    if (GeneralRequestPinningCap != null)
                                                                                    {
                                                                                        //Check PTx ACK
                                                                                        var PTx_ResponseForGeneralRequest = ObjComm.obj_MPPhelper.GetQImessageResponse(NegotiationPhase_16_0.qIMsgs, GeneralRequestPinningCap, MsgDecodedEnum.ACK);
                                                                                        if (PTx_ResponseForGeneralRequest != null)
                                                                                        {
                                                                                            // Only a Power_Transmitter_Identification reply
                                                                                            // passes, and any other reply type found as the
                                                                                            // response is a FAIL; in both cases the reply's type
                                                                                            // and time are written into the mapping.
                                                                                            if (PTx_ResponseForGeneralRequest.msgType == MsgType.Power_Transmitter_Identification)
                                                                                            {
                                                                                                Test8.UpdateTestResult(TestResult.PASS);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                Test8.UpdateTestResult(TestResult.FAIL);
                                                                                            }
                                                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test8, PTx_ResponseForGeneralRequest, $"PTX sent {PTx_ResponseForGeneralRequest.msgType} at {StaticHelpers.FormatTime(PTx_ResponseForGeneralRequest.dStartTime)}.");
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            Test8.UpdateTestResult(TestResult.INCMPLT);
                                                                                            Test8.UpdateTestDesc("Expected response for General Request PTx ID packet was not found. Verify setup and rerun.");
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        Test8.UpdateTestResult(TestResult.INCMPLT);
                                                                                        Test8.UpdateTestDesc("General Request PTx ID packet was not found. Verify setup and rerun.");
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    Test8.UpdateTestResult(TestResult.INCMPLT);
                                                                                    Test8.UpdateTestDesc("Negotiation phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                                                                                }
                                                                                // Test8 is added here on every branch below the
                                                                                // second XID check, so it is reported whether it
                                                                                // passed, failed or stayed incomplete.
                                                                                testobj.AddTest(Test8, true);

                                                                            }
                                                                            else
                                                                            {
                                                                                Test7.UpdateTestResult(TestResult.INCMPLT);
                                                                                Test7.UpdateTestDesc("XID packet was not found in negotiation phase at 360kHz operating frequency. Verify setup and rerun.");
                                                                                testobj.AddTest(Test7, true);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            Test6.UpdateTestResult(TestResult.INCMPLT);
                                                                            Test6.UpdateTestDesc("ID packet was not found in negotiation phase at 360kHz operating frequency. Verify setup and rerun.");
                                                                            testobj.AddTest(Test6, true);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        Test6.UpdateTestResult(TestResult.INCMPLT);
                                                                        Test6.UpdateTestDesc("Identification and configuration phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                                                                        testobj.AddTest(Test6, true);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    Test6.UpdateTestResult(TestResult.FAIL);
                                                                    Test6.UpdateTestDesc("EPT/rep packet was not found.");
                                                                    testobj.AddTest(Test6, true);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                Test6.UpdateTestResult(TestResult.INCMPLT);
                                                                Test6.UpdateTestDesc("Power transfer phase was not found. Verify setup and rerun.");
                                                                testobj.AddTest(Test6, true);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            Test5.UpdateTestResult(TestResult.INCMPLT);
                                                            Test5.UpdateTestDesc("PTx did not respond ACK for SRQ/en packet. Verify setup and rerun.");
                                                            testobj.AddTest(Test5, true);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        Test5.UpdateTestResult(TestResult.INCMPLT);
                                                        Test5.UpdateTestDesc("PTx did not respond for SRQ/en packet. Verify setup and rerun.");
                                                        testobj.AddTest(Test5, true);
                                                    }
                                                }
                                                else
                                                {
                                                    Test5.UpdateTestResult(TestResult.INCMPLT);
                                                    Test5.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");
                                                    testobj.AddTest(Test5, true);
                                                }
                                            }
                                            else
                                            {
                                                Test4.UpdateTestResult(TestResult.INCMPLT);
                                                Test4.UpdateTestDesc("PTx did not respond ACK for SRQ/freqsel packet. Verify setup and rerun.");
                                                testobj.AddTest(Test4, true);
                                            }
                                        }
                                        else
                                        {
                                            Test4.UpdateTestResult(TestResult.INCMPLT);
                                            Test4.UpdateTestDesc("PTx did not respond for SRQ/freqsel packet. Verify setup and rerun.");
                                            testobj.AddTest(Test4, true);
                                        }
                                    }
                                    else
                                    {
                                        Test3.UpdateTestResult(TestResult.FAIL);
                                        Test3.UpdateTestDesc("Preferred frequency was not set to 360kHz in SRQ/freqsel packet. Verify setup and rerun.");
                                        testobj.AddTest(Test3, true);
                                    }

                                }
                                else
                                {
                                    Test3.UpdateTestResult(TestResult.INCMPLT);
                                    Test3.UpdateTestDesc("SRQ/freqsel packet was not found. Verify setup and rerun.");
                                    testobj.AddTest(Test3, true);
                                }
                            }
                            else
                            {
                                Test3.UpdateTestResult(TestResult.INCMPLT);
                                Test3.UpdateTestDesc("Negotiation phase was not found. Verify setup and rerun.");
                                testobj.AddTest(Test3, true);
                            }
                        }
                        else
                        {
                            Test2.UpdateTestResult(TestResult.INCMPLT);
                            Test2.UpdateTestDesc("XID packet was not found in identification and configuration phase. Verify setup and rerun.");
                            testobj.AddTest(Test2, true);
                        }
                    }
                    else
                    {
                        Test1.UpdateTestResult(TestResult.INCMPLT);
                        Test1.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
                        testobj.AddTest(Test1, true);
                    }
                }
                else
                {
                    Test1.UpdateTestResult(TestResult.INCMPLT);
                    Test1.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
                    testobj.AddTest(Test1, true);
                }
            }
            catch (Exception ex)
            {
                // An exception ends grading at the point where it happened; subtests already added
                // to testobj stay in the report, and the error goes only to the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.error, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }

            return retValue;
        }

    }
}
