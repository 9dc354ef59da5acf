/*
 * Runs scenario 41 and checks three things: that a renegotiation phase is found, that the SRQ/en
 * control message is answered with a NAK, and that the tester sent no FOD/qf packet.
 * ExecuteTestcase must run first and adds one QIvalidationhelper; ValidateTest hands it to
 * ValidateSubTest. The phase is picked in a set order. First comes the renegotiation phase before
 * a fixed power transfer phase. If there is none, the lookup through an ID-matched 20-byte control
 * message is tried with flag true and then with flag false.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    using AppFrameWork;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;

    class TEST_PTX_CPX_NEG_S10_NAK_004 : TCExecutionAbstract
    {
        /// <summary>
        /// The returned status is false on every path; the graded outcome lives in the test result
        /// object.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testcasestatus = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(41, CoilType.PuCoil_A6,
                  SectionID.PL1, false, true, null, false);
                ObjComm.Pol_UserInteractions(TestAction.M_BSStop, CoilType.PrUSB, true, true,
                   false);
                ObjComm.Pol_UserInteractions(TestAction.BSStart, CoilType.PuCoil_A6, true, true,
                  false);
                // The wait tracks only the single FXPWR_mode_20Bytes entry from AddStatusMsgs; the
                // timeout is the literal 180.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount,
                    AddStatusMsgs());
                // A single helper is stored, which ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                  ComplianceSubtestEnum.NA, CoilType.PuCoil_A6));
            }
            // Always paired with Start_Service, including when the test is not selected.
            ObjComm.Stop_Service(testCase.TestId);
            return testcasestatus;
        }
        public override bool ValidateTest()
        {
            bool testResult = false;
            // Empty means nothing was captured for this instance, and that is reported as Error.
            if (qIvalidationhelpers.Count > 0)
            {
                testResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the aggregate result once the sub-results are present.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return testResult;
        }


        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool testResult = false;

            try
            {
                QITestResult NegotiationPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult QITestResult_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of SRQ/en data packet", 2);
                QITestResult QITestResult_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD/qf data packet", 3);


                QIPhaseControl qIPhaseControl = null;
                // If a fixed power transfer phase is found, the renegotiation phase before its
                // index is taken; the message-based lookups are fallbacks.
                QIPhaseControl qIPhaseControl1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.FixedPowerTransferPhase);
                if (qIPhaseControl1 != null)
                    qIPhaseControl = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiation_phase, qIPhaseControl1.index);
                else if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiation_phase,
                    MsgType.ControlMsg_20Bytes, 0, MsgDecodedEnum.ID, true) != null)
                    qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiation_phase,
                    MsgType.ControlMsg_20Bytes, 0, MsgDecodedEnum.ID, true);
                else
                    qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiation_phase,
                   MsgType.ControlMsg_20Bytes, 0, MsgDecodedEnum.ID, false);

                if (qIPhaseControl != null)
                {
                    // This PASS only confirms that a phase was located.
                    NegotiationPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(NegotiationPhase);
                    // FOD/qf is matched as an FXPWR_mode_20Bytes packet whose decoded
                    // MessageContent is 0, and SRQ/en as a 20-byte control message with ID 0, both
                    // within the chosen phase.
                    QIMsg FOD_qf_msg = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.FXPWR_mode_20Bytes, MsgDecodedEnum.MessageContent, 0);
                    QIMsg SRQ_en_msg = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.ControlMsg_20Bytes, MsgDecodedEnum.ID, 0);
                    if (SRQ_en_msg != null)
                    {
                        // The reply is looked up across every captured message, not only within
                        // the phase.
                        QIMsg Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQ_en_msg, MsgDecodedEnum.NotApplicable);
                        if (Response != null)
                        {
                            // A NAK_43752 reply is PASS and any other type is FAIL; the logged
                            // type goes into the description either way.
                            if (Response.msgType == AppFrameWork.MsgType.NAK_43752)
                                QITestResult_1.UpdateTestResult(TestResult.PASS);
                            else
                                QITestResult_1.UpdateTestResult(TestResult.FAIL);
                            QITestResult_1.UpdateTestDesc("Logged response for SRQ/en data packet is " + Response.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(QITestResult_1, Response.GlobalPktIndex, Response.dStartTime,
                Response.dStopTime);
                        }
                        else
                        {
                            // No reply at all is treated as a setup Error.
                            QITestResult_1.UpdateTestResult(TestResult.Error);
                            QITestResult_1.UpdateTestDesc("No response is detected for SRQ/en data packet, Verify the set and rerun.");
                        }
                    }
                    else
                    {
                        QITestResult_1.UpdateTestResult(TestResult.Error);
                        QITestResult_1.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun.");
                    }
                    qITest.AddTest(QITestResult_1);
                    // Presence of the FOD/qf packet is an Error for the tester, and absence is
                    // PASS.
                    if (FOD_qf_msg != null)
                    {
                        QITestResult_2.UpdateTestResult(TestResult.Error);
                        QITestResult_2.UpdateTestDesc("Tester sent FOD/qf data packet at "
                                 + StaticHelpers.FormatTime(FOD_qf_msg.dStartTime, AppFrameWork.Units.SECONDS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestResult_2, FOD_qf_msg.GlobalPktIndex, FOD_qf_msg.dStartTime,
                           FOD_qf_msg.dStopTime);
                    }
                    else
                    {
                        QITestResult_2.UpdateTestResult(TestResult.PASS);
                        QITestResult_2.UpdateTestDesc("Tester haven't sent FOD/qf data packet.");
                    }
                    qITest.AddTest(QITestResult_2);
                }
                else
                {
                    // Without a phase, only this Error sub-result is recorded.
                    NegotiationPhase.UpdateTestResult(TestResult.Error);
                    NegotiationPhase.UpdateTestDesc("Could not find SRQ/en packet");
                    qITest.AddTest(NegotiationPhase);
                }

            }

            catch (Exception exp)
            {
                // Exceptions are logged with the test id; any sub-results already added are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Enable, testCase.TestId.ToString() + " --> ValidateTest()" + exp?.ToString());
            }
            return testResult;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();
            // The wait tracks this one FXPWR_mode_20Bytes entry and has no entry for the SRQ/en
            // control message checked later.
            StatusMessageElement element2 = new StatusMessageElement(MsgType.FXPWR_mode_20Bytes, false, 1,
                MsgDecodedEnum.NotApplicable);
            element2.strReceivedExpData = "Tester havent sent FOD/qf data packet.";
            element2.strNotreceivedExpData = "Tester sent FOD/qf data packet.";
            msgs.Add(element2);
            StatusMessage msg = new StatusMessage(msgs, 1);
            return msg;
        }
    }
}
