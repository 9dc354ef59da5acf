/*
 * Runs an MPP scenario and grades a negotiation that ends power transfer and then starts a second
 * round. The graded items are the tester's identification and XID packets, its Specific_Request
 * exchanges with the PTx, and the End_Power_Transfer packet. The second round adds identification,
 * XID and negotiation with a get-XID request and the PTx XID reply. ExecuteTestcase drives the
 * tester and stores one QIvalidationhelper of captured messages, and ValidateTest passes the first
 * helper to ValidateSubTest. That method walks the log as one nested chain in which each lookup
 * starts from the phase or message found before it. A missing item marks the current sub-test and
 * stops the chain, so later sub-tests are never added.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    /// <summary>
    /// ObjComm, testCase and qIvalidationhelpers are not declared in this class. ExecuteTestcase
    /// fills the list and ValidateTest reads it, so they must run in that order.
    /// </summary>
    public class MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        { }
        /// <summary>
        /// Never blocks validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Follows the same sequence as the frequency-selection scenario in this folder, except
        /// that 9 is passed to startTestCase_MPP. Returns false on every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            // Start_Service and Stop_Service bracket the run even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            // Only a selected case drives the tester; otherwise nothing is added to
            // qIvalidationhelpers here.
            if (testCase.TestResultObject.m_IsSelected)
            {
                var CoilType = AppFrameWork.CoilType.Configurable;

                ObjComm.startTestCase_MPP(9, CoilType, MPP_TestCase_Phase.UPTO_POWER_TRANSFER_STATE);
                // The frequency update goes to the Monitored coil, while start-up, PTx removal and
                // the stored helper use the Configurable coil.
                ObjComm.Pol_UserInteractions(TestAction.UPDATE_OPF_FREQ, AppFrameWork.CoilType.Monitored, true);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_PTX, CoilType);
                // The snapshot on the next line only holds what this wait collected, so the order
                // of these two calls matters.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // ValidateTest reads only entry 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Single_PTx_Single_PRx, CoilType));

            }
            ObjComm.Stop_Service(testCase.TestId);

            return retValue;
        }

        /// <summary>
        /// With no stored helper, the whole case is NOT_EXECUTED with a setup hint. Otherwise only
        /// the first helper is graded and the result object's own result is re-applied afterwards.
        /// Returns false either way.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retValue = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                this.testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify the setup and rerun.");
            }
            return retValue;
        }


        /// <summary>
        /// The eight sub-results are created inside the try block, so a failure while building them
        /// is logged like any later one. A sub-result is reported only once AddTest is called.
        /// test15 is the only one added after its inner branches rejoin.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retValue = false;
            try
            {
                QITestResult test2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify tester ID packet", 1);
                QITestResult test3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify tester XID request", 2);
                QITestResult test4 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify in 128kHz, tester sending 360kHz request in Freq/sel packet", 3);
                QITestResult test10 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify after PTx ACK", 4);
                QITestResult test12 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en and EPT/re are sent from tester", 5);
                QITestResult test13 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify in 360kHz ID packet", 6);
                QITestResult test14 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify in 360kHz XID packet", 7);
                QITestResult test15 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : In 360kHz MPP negotiation, verify tester is sending Get request for PTx XID and its response", 8);


                // test2 is marked PASS as soon as the first ID/config phase exists, and the
                // identification check then grades the same object. If the Identification message
                // is missing, that branch overwrites the PASS with NOT_EXECUTED.
                var initialQIphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.ID_CONFIG_NEG, 0, 0, MsgType.Identification);
                if (initialQIphase != null)
                {
                    test2.UpdateTestResult(TestResult.PASS);
                    test2.UpdateTestDesc("Tester entered identification and configuration phase.");

                    // Finds the Identification message by its PRCTL_ID_MajorVersion element in the
                    // first ID/config phase.
                    var msgCount = ObjComm.obj_MPPhelper.GetExpectedQIMessage(initialQIphase.qIMsgs, MsgType.Identification, MsgDecodedEnum.PRCTL_ID_MajorVersion, -1);
                    if (msgCount != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(test2, msgCount);
                        testobj.AddTest(test2, true);

                        var Msg_XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(initialQIphase.qIMsgs, MsgType.MPP_XID, MsgDecodedEnum.PRCTL_XID_Selector, -1);
                        if (Msg_XID != null)
                        {
                            // The XID check result in test3 does not gate the chain; only the XID
                            // message's presence does.
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(test3, Msg_XID, 0xFE);
                            testobj.AddTest(test3, true);

                            // Searches for the negotiation phase from the first ID/config phase
                            // index, this time also passing Specific_Request as the message type.
                            var NegPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.NEG_NEGOTIATION, initialQIphase.index, 0, MsgType.Specific_Request);
                            if (NegPhase != null)
                            {

                                // Takes the last Specific_Request whose request element matches
                                // 240. test4 passes only when its attribute is 1; the failure text
                                // treats any other value as the preferred frequency not being
                                // 360kHz.
                                var SRQ_Freqsel = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.PRCTL_SRQ_Request, 240);
                                if (SRQ_Freqsel != null)
                                {
                                    var attribute = SRQ_Freqsel.iMsgElements.GetMsgElement(MsgDecodedEnum.PRCTL_SRQ_Attribute);
                                    if (attribute.ParamValue == 1)
                                    {
                                        test4.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test4, SRQ_Freqsel, "Tester sent SRQ/freqsel set to 360kHz  at " + StaticHelpers.FormatTime(SRQ_Freqsel.dStartTime, Units.MilliSecond) + ".");
                                        testobj.AddTest(test4, true);

                                        // A null reply and a non-ACK reply both set test10
                                        // NOT_EXECUTED, each with its own text.
                                        var SRQ_ACK = ObjComm.obj_MPPhelper.GetQImessageResponse(NegPhase.qIMsgs, SRQ_Freqsel, MsgDecodedEnum.ANALYSIS_RSPRecvd);
                                        if (SRQ_ACK != null)
                                        {
                                            if (SRQ_ACK.msgType == MsgType.ACK)
                                            {
                                                test10.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test10, SRQ_ACK, string.Format("PTx sent {0} at {1}.", SRQ_ACK.msgType, StaticHelpers.FormatTime(SRQ_ACK.dStartTime, Units.MilliSecond)));
                                                testobj.AddTest(test10, true);

                                                // Unlike the last-message search used for the first
                                                // request, this uses GetExpectedQIMessage with
                                                // request value 0. test12 passes only when this
                                                // request gets an ACK and an EPT packet follows in
                                                // the power-transfer phase.
                                                var EN_Req = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.PRCTL_SRQ_Request, 0);
                                                if (EN_Req != null)
                                                {
                                                    var EN_Ack = ObjComm.obj_MPPhelper.GetQImessageResponse(NegPhase.qIMsgs, EN_Req, MsgDecodedEnum.ANALYSIS_RSPRecvd);
                                                    if (EN_Ack != null)
                                                    {
                                                        // A non-ACK reply stops the chain here with test12
                                                        // NOT_EXECUTED.
                                                        if (EN_Ack.msgType == MsgType.ACK)
                                                        {
                                                            // The power-transfer phase is looked up without an
                                                            // index or message type. Its index then bounds the
                                                            // search for the second ID/config phase.
                                                            var PTphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                                                            if (PTphase != null)
                                                            {
                                                                // Looks for an End_Power_Transfer whose EPT code
                                                                // element matches 12; finding it passes test12.
                                                                var EPT_Rep = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PTphase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.PRCTL_EPT_EPTCode, 12);
                                                                if (EPT_Rep != null)
                                                                {
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test12, EPT_Rep, string.Format("Tester sent {0} packet at {1}.", EPT_Rep.msgType, StaticHelpers.FormatTime(EPT_Rep.dStartTime, Units.MilliSecond)));
                                                                    test12.UpdateTestResult(TestResult.PASS);
                                                                    testobj.AddTest(test12, true);

                                                                    // The second ID/config phase is searched from
                                                                    // PTphase.index, rather than 0 as in the first
                                                                    // lookup. The sub-test titles name this the 360kHz
                                                                    // round, but no frequency is measured in this
                                                                    // method.
                                                                    var NewnegPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.ID_CONFIG_NEG, PTphase.index);
                                                                    if (NewnegPhase != null)
                                                                    {
                                                                        var MsgID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NewnegPhase.qIMsgs, MsgType.Identification, MsgDecodedEnum.PRCTL_ID_MajorVersion, -1);
                                                                        if (MsgID != null)
                                                                        {
                                                                            // test13 keeps whatever result the identification
                                                                            // check sets; only the message's presence gates the
                                                                            // next step.
                                                                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(test13, MsgID);
                                                                            testobj.AddTest(test13, true);

                                                                            var MsgXID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NewnegPhase.qIMsgs, MsgType.MPP_XID, MsgDecodedEnum.PRCTL_XID_Selector, -1);
                                                                            if (MsgXID != null)
                                                                            {
                                                                                // The second-round XID is graded with the same 0xFE
                                                                                // value as the first round.
                                                                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(test14, MsgXID, 0xFE);
                                                                                testobj.AddTest(test14, true);

                                                                                // Searches for the negotiation phase of the second
                                                                                // round, starting from the second ID/config phase
                                                                                // index.
                                                                                var newNegphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.NEG_NEGOTIATION, NewnegPhase.index);
                                                                                if (newNegphase != null)
                                                                                {
                                                                                    // Takes the last MPP_GetXid message found by its
                                                                                    // COMMON_RcvBitRateMod element with value 0. Its
                                                                                    // reply must be of type MPP_PTX_XID.
                                                                                    var MsgGetXID = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(newNegphase.qIMsgs, MsgType.MPP_GetXid, MsgDecodedEnum.COMMON_RcvBitRateMod, 0);
                                                                                    if (MsgGetXID != null)
                                                                                    {
                                                                                        var Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(newNegphase.qIMsgs, MsgGetXID, MsgDecodedEnum.ANALYSIS_RSPRecvd);
                                                                                        // A missing reply and a reply of any other type are
                                                                                        // treated alike, both giving NOT_EXECUTED.
                                                                                        if (Resp != null && Resp.msgType == MsgType.MPP_PTX_XID)
                                                                                        {
                                                                                            // The PTx XID content is graded first, then the
                                                                                            // reply and its time are mapped into test15.
                                                                                            ObjComm.obj_MPPhelper.Verify_ExtendedPowerTransmitter_IdentificationPacket(test15, Resp);

                                                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test15, Resp, string.Format("PTX sent {0} at {1}.", Resp.msgType, StaticHelpers.FormatTime(Resp.dStartTime, Units.MilliSecond)));
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            test15.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                                                            test15.UpdateTestDesc("Expected response was not found. Verify setup and rerun.");
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        test15.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                                                        test15.UpdateTestDesc("Get request XID packet was not found. Verify setup and rerun.");
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    test15.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                                                    test15.UpdateTestDesc("Negotiation phase at 360kHz operating frequency was not found. Verify setup and rerun.");
                                                                                }
                                                                                // Added on every branch inside the XID-found block,
                                                                                // so test15 appears whether it was graded or marked
                                                                                // NOT_EXECUTED.
                                                                                testobj.AddTest(test15, true);

                                                                            }
                                                                            else
                                                                            {
                                                                                test14.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                                                test14.UpdateTestDesc("XID packet was not found in negotiation phase at 360kHz operating frequency. Verify setup and rerun.");
                                                                                testobj.AddTest(test14, true);
                                                                            }

                                                                        }
                                                                        else
                                                                        {
                                                                            test13.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                                            test13.UpdateTestDesc("ID packet was not found in negotiation phase at 360kHz operating frequency. Verify setup and rerun.");
                                                                            testobj.AddTest(test13, true);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        test13.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                                        test13.UpdateTestDesc("Identification and configuration phase at 360kHz operating frequency was not found. Verify setup and rerun.");
                                                                        testobj.AddTest(test13, true);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    test12.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                                    test12.UpdateTestDesc("EPT/rep packet was not found. Verify setup and rerun.");
                                                                    testobj.AddTest(test12, true);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                test12.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                                test12.UpdateTestDesc("Power transfer phase was not found. Verify setup and rerun.");
                                                                testobj.AddTest(test12, true);
                                                            }

                                                        }
                                                        else
                                                        {
                                                            test12.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                            test12.UpdateTestDesc("PTx did not respond to ACK for SRQ/en packet. Verify setup and rerun.");
                                                            testobj.AddTest(test12, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Reached when the request with value 0 got no reply
                                                        // at all.
                                                        test12.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                        test12.UpdateTestDesc("PTx did not respond ACK for SRQ/EndNeg packet. Verify setup and rerun.");
                                                        testobj.AddTest(test12, true);
                                                    }
                                                }
                                                else
                                                {
                                                    test12.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                    test12.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");
                                                    testobj.AddTest(test12, true);
                                                }

                                            }
                                            else
                                            {
                                                test10.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                test10.UpdateTestDesc("PTx did not respond ACK for SRQ/Freqsel packet. Verify setup and rerun.");
                                                testobj.AddTest(test10, true);
                                            }
                                        }
                                        else
                                        {
                                            test10.UpdateTestResult(TestResult.NOT_EXECUTED);
                                            test10.UpdateTestDesc("PTx did not respond for SRQ/Freqsel packet. Verify setup and rerun.");
                                            testobj.AddTest(test10, true);
                                        }
                                    }
                                    else
                                    {
                                        // An attribute other than 1 is a FAIL for test4, and
                                        // nothing later is graded.
                                        test4.UpdateTestResult(TestResult.FAIL);
                                        test4.UpdateTestDesc("Preferred frequency not set to 360kHz in SRQ/freqsel packet. Verify setup and rerun.");
                                        testobj.AddTest(test4, true);
                                    }
                                }
                                else
                                {
                                    test4.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    test4.UpdateTestDesc("SRQ/freqsel packet was not found. Verify setup and rerun.");
                                    testobj.AddTest(test4, true);
                                }
                            }
                            else
                            {
                                // A missing negotiation phase is reported under test4, the first
                                // sub-test that needs it.
                                test4.UpdateTestResult(TestResult.NOT_EXECUTED);
                                test4.UpdateTestDesc("Negotiation phase was not found. Verify the setup & rerun.");
                                testobj.AddTest(test4, true);
                            }
                        }
                        else
                        {
                            test3.UpdateTestResult(TestResult.NOT_EXECUTED);
                            test3.UpdateTestDesc("XID packet not found in identification and configuration phase. Verify setup and rerun.");
                            testobj.AddTest(test3, true);
                        }
                    }
                    else
                    {
                        test2.UpdateTestResult(TestResult.NOT_EXECUTED);
                        test2.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
                        testobj.AddTest(test2, true);
                    }
                }
                else
                {
                    // This text is identical to the missing-Identification case, so the two causes
                    // read the same in the report.
                    test2.UpdateTestResult(TestResult.NOT_EXECUTED);
                    test2.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
                    testobj.AddTest(test2, true);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id. Sub-tests already added keep their results.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TestCaseHelper, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return retValue;
        }
    }
}
