/*
 * Two test cases loop a tester packet whose payload is the single byte 51, inject a Specific
 * Request whose trailing bytes differ per class (3,0 or 3,8), capture the traffic, and then grade
 * it. ExecuteTestcase must run first. It starts the service, arms the loop and the case, and waits
 * on the conditions from AddStatusMsgs. It then stores the captured messages as the single entry
 * of qIvalidationhelpers, and Stop_Service runs on both branches. ValidateTest passes that entry
 * to ValidateSubTest, which locates the Power Transfer phase and the Negotiation phase before it
 * and adds up to four kinds of sub-result to the case result. The bool returns of ExecuteTestcase
 * and ValidateSubTest stay false, so outcomes travel only through the result objects.
 */
using AppFrameWork;
using TelroTra;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
/// <summary>
/// Appends bytes 3 and 0 to the injected SRQ and overrides the two pre-checks, which the class
/// below leaves to its base.
/// </summary>
internal class TEST_PTX_CPX_POW_S15_TIM_001 : TCExecutionAbstract
{
    /// <summary>
    /// Empty override, so no check runs before execution.
    /// </summary>
    public override void PreExecutionCheck()
    {
    }

    /// <summary>
    /// Always reports ready, so ValidateTest runs on whatever was captured.
    /// </summary>
    public override bool PreValidationCheck()
    {
        return true;
    }

    public override bool ExecuteTestcase()
    {
        bool flag = false;
        // The service is started for this test id before any setup, and it is stopped at the end
        // whether or not the case is selected.
        this.ObjComm.Start_Service(this.testCase.TestId, null, false, 223);
        // An unselected case skips all setup and capture, which leaves qIvalidationhelpers empty,
        // so ValidateTest later reports FAIL.
        if (this.testCase.TestResultObject.m_IsSelected)
        {
            List<QiPacket> list = new List<QiPacket>();
            // One packet is built with the constructor arguments as shown, and its payload is the
            // single byte 51. The 51.0 that ValidateSubTest uses to find the Data Stream Response
            // in the Power Transfer phase is the same number.
            QiPacket qiPacket = new QiPacket(3.0, 0, 21, 0, false, false);
            qiPacket.payload = new List<byte>();
            qiPacket.payload.Add(51);
            qiPacket.PreambleCount = 0;
            list.Add(qiPacket);
            // Clears tester state from the previous case before the new loop list is registered.
            this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            // Registers the list for timed looping in Normal mode, and the list holds only the one
            // packet built above.
            this.ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.Normal, list);
            CoilType coilType = CoilType.Ultrathin_A11;
            List<byte> list2 = new List<byte>();
            // The decoded SRQ bytes replace the empty list created just before, and 3 and 0 are
            // appended after them. The 3 is the value that ValidateSubTest searches for as 3.0 and
            // passes to VerifySpecificRequest_V2_0.
            list2 = this.ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ, -1);
            list2.Add(3);
            list2.Add(0);
            // Starts the scripted case with the SRQ bytes, the Ultrathin_A11 coil, the
            // NegativeTests section and spec version V2_0_2, and passes the other arguments as
            // given.
            this.ObjComm.StartTestCase_V_1_3(42, coilType, SectionID.NegativeTests, true, false, list2, false, -1, true, 0, false, false, -1, QISpecVersion.V2_0_2);
            // ExecuteTest is issued for TxTestFixtureTypeA before LoadNewTestCase is issued for
            // the test coil, and both classes keep this order.
            this.ObjComm.Pol_UserInteractions(TestAction.ExecuteTest, CoilType.TxTestFixtureTypeA, true, true, false);
            this.ObjComm.Pol_UserInteractions(TestAction.LoadNewTestCase, coilType, true, true, false);
            // Waits on the conditions from AddStatusMsgs, passing 10, 180 and the current
            // iFWmsupdateCount. The messages gathered are then read by Getupdatedmsgs.
            this.ObjComm.waitforvalidMsgs(10, 180, this.ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
            // Only one helper is added per run, which is why the validation methods read index 0.
            this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
        }
        this.ObjComm.Stop_Service(this.testCase.TestId, null, false);
        return flag;
    }

    public override bool ValidateTest()
    {
        bool flag = false;
        // An empty helper list means nothing was captured, because the case was unselected or the
        // run did not complete.
        if (this.qIvalidationhelpers.Count > 0)
        {
            // ValidateSubTest adds its sub-results into TestResultObject. The call that follows
            // then re-applies that object's current TestResult to itself.
            flag = this.ValidateSubTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
            this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
        }
        else
        {
            // Without a capture a single FAIL with a setup hint is recorded, and no sub-results
            // are added.
            this.testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
        }
        return flag;
    }

    public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
    {
        // Results numbered 1 to 4 are created up front, but each one is added to qITest only on
        // the branches that reach it. For example, a run that never reaches Power Transfer reports
        // only result 1.
        bool flag = false;
        try
        {
            QITestResult qITestResult = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + ": Verify Power Transfer Phase", 1);
            QITestResult qITestResult2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + ": Verify DSR/Poll packet", 2);
            QITestResult qITestResult3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + ": Verify T_Response of DSR/Poll packet", 3);
            QITestResult qITestResult4 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + ": Verify inserted SRQ/fsk data packet", 4);
            // Finds the Power Transfer phase in the captured phases, using 0, 10 and MsgType.NONE
            // as given. A null result ends validation with result 1 as FAIL.
            QIPhaseControl expectedQIphase = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10, MsgType.NONE);
            if (expectedQIphase != null)
            {
                qITestResult.UpdateTestResult(TestResult.PASS);
                qITest.AddTest(qITestResult, true);
                // The Negotiation phase is looked up before the Power Transfer phase's index, in
                // the stored helper rather than the parameter. When ValidateTest is the caller,
                // both are the same object.
                QIPhaseControl previousQIPhase = this.ObjComm.objhelper.GetPreviousQIPhase(this.qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, expectedQIphase.index);
                if (previousQIPhase != null)
                {
                    // An SRQ with value 2.0 must be present in the negotiation messages before the
                    // injected 3.0 request is examined. If it is absent, result 4 fails with the
                    // rpr text.
                    QIMsg expectedQIMessage = this.ObjComm.objhelper.GetExpectedQIMessage(previousQIPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.ID_SRQ, 2.0);
                    if (expectedQIMessage != null)
                    {
                        QIMsg expectedQIMessage2 = this.ObjComm.objhelper.GetExpectedQIMessage(previousQIPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.ID_SRQ, 3.0);
                        if (expectedQIMessage2 != null)
                        {
                            // The helper grades the injected request against 3 first, and the
                            // UpdateTestResult calls below run after it on the same result 4.
                            this.ObjComm.objhelper.VerifySpecificRequest_V2_0(qITestResult4, expectedQIMessage2, 3);
                            QIMsg qImessageResponse = this.ObjComm.objhelper.GetQImessageResponse(previousQIPhase.qIMsgs, expectedQIMessage2, MsgDecodedEnum.ID_DISC_LBL_S);
                            if (qImessageResponse != null)
                            {
                                // The result is PASS only when the response's msgType, cast to
                                // int, equals 43751, and any other response is FAIL. In both cases
                                // the description names the received type and its start time.
                                if ((int)qImessageResponse.msgType == 43751)
                                {
                                    qITestResult4.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    qITestResult4.UpdateTestResult(TestResult.FAIL);
                                }
                                qITestResult4.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", qImessageResponse.msgType, StaticHelpers.FormatTime(qImessageResponse.dStartTime, Units.milliSec)));
                            }
                            else
                            {
                                qITestResult4.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                qITestResult4.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(qITestResult4, true);
                        }
                        else
                        {
                            qITestResult4.UpdateTestResult(TestResult.FAIL);
                            qITestResult4.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                            qITest.AddTest(qITestResult4, true);
                        }
                    }
                    else
                    {
                        qITestResult4.UpdateTestResult(TestResult.FAIL);
                        qITestResult4.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                        qITest.AddTest(qITestResult4, true);
                    }
                    // Result 2 is evaluated whatever result 4 became, but only inside the branch
                    // where the Negotiation phase was found. Both messages come from the Power
                    // Transfer phase: a 16-bit Received Power with NACK and value 0.0, and a Data
                    // Stream Response with value 51.0, which matches the looped payload byte.
                    QIMsg expectedQIMessage3 = this.ObjComm.objhelper.GetExpectedQIMessage(expectedQIphase.qIMsgs, MsgType._16_bit_Received_Power, MsgDecodedEnum.NACK, 0.0);
                    QIMsg expectedQIMessage4 = this.ObjComm.objhelper.GetExpectedQIMessage(expectedQIphase.qIMsgs, MsgType.Data_Stream_Response, MsgDecodedEnum.ID_CLEAR_CHARGE_STATUS, 51.0);
                    if (expectedQIMessage3 != null)
                    {
                        if (expectedQIMessage4 != null)
                        {
                            // Only the upper limit is compared. With RP/0 at 100.0 and the DSR at
                            // 103.0, 103.0 < 105.0 gives PASS, while a DSR at 105.0 gives FAIL.
                            // The description still prints the range from +1.0 to +5.0.
                            if (expectedQIMessage4.dStartTime < expectedQIMessage3.dStartTime + 5.0)
                            {
                                qITestResult2.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                qITestResult2.UpdateTestResult(TestResult.FAIL);
                            }
                            qITestResult2.UpdateTestDesc("DSR packet is observed at " + StaticHelpers.FormatTime(expectedQIMessage4.dStartTime, Units.milliSec) + " Limits[ " + StaticHelpers.FormatTime(expectedQIMessage3.dStartTime + 1.0, Units.milliSec) + "~" + StaticHelpers.FormatTime(expectedQIMessage3.dStartTime + 5.0, Units.milliSec) + " ]");
                            // Links result 2 to the DSR's global packet index and its start and
                            // stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, expectedQIMessage4.GlobalPktIndex, expectedQIMessage4.dStartTime, expectedQIMessage4.dStopTime);
                        }
                        else
                        {
                            qITestResult2.UpdateTestResult(TestResult.FAIL);
                            qITestResult2.UpdateTestDesc("Tester unable to send DSR/Poll data packet .");
                        }
                    }
                    else
                    {
                        qITestResult2.UpdateTestResult(TestResult.FAIL);
                        qITestResult2.UpdateTestDesc("Tester unable to send RP/0 data packet .");
                    }
                    // The DSR list used for the consecutive timing and T_response checks is taken
                    // from the Negotiation phase, not from the Power Transfer phase searched just
                    // above.
                    List<QIMsg> listOfSimilarPacketsinPhase = this.ObjComm.objhelper.GetListOfSimilarPacketsinPhase(previousQIPhase.qIMsgs, MsgType.Data_Stream_Response);
                    // Result 2 and the DSR list are passed to the helper with 5000.0 and 1000.0.
                    // Result 2 is added only after this call, so its entry carries the effect of
                    // both checks.
                    this.ObjComm.objhelper.ValidateConsecutivePacketTiming_UpperBound(qITestResult2, listOfSimilarPacketsinPhase, 5000.0, 1000.0);
                    qITest.AddTest(qITestResult2, true);
                    QIProtocolTimeParams qIProtocolTimeParams = new QIProtocolTimeParams();
                    // At least five DSRs are required. With four, a single FAIL result 3 is added,
                    // and with six, six separate result 3 entries are added.
                    if (listOfSimilarPacketsinPhase.Count >= 5)
                    {
                        double num = 0.0;
                        for (int i = 0; i < listOfSimilarPacketsinPhase.Count; i++)
                        {
                            // Each packet gets a fresh result object so that it has its own entry.
                            // The instance built earlier is used only when fewer than five DSRs
                            // were found.
                            qITestResult3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify T_Response of DSR/Poll packet", 3);
                            QIMsg qImessageResponse2 = this.ObjComm.objhelper.GetQImessageResponse(previousQIPhase.qIMsgs, listOfSimilarPacketsinPhase[i], MsgDecodedEnum.ID_DISC_LBL_S);
                            if (qImessageResponse2 != null)
                            {
                                // T_response runs from the DSR's stop time to the response's
                                // start. A response starting at 12.0 after a DSR stopping at 10.0
                                // gives 2.0, which is compared inclusively with t_Response_min and
                                // t_Response_max.
                                num = qImessageResponse2.dStartTime - listOfSimilarPacketsinPhase[i].dStopTime;
                                if (num <= qIProtocolTimeParams.t_Response_max && num >= qIProtocolTimeParams.t_Response_min)
                                {
                                    qITestResult3.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    // An out-of-range T_response is a Warning rather than a FAIL,
                                    // and only a missing response is a FAIL.
                                    qITestResult3.UpdateTestResult(TestResult.Warning);
                                }
                                qITestResult3.UpdateTestDesc("Measured T_response for DSR/poll packet is " + StaticHelpers.FormatTime(num, Units.milliSec) + " at " + StaticHelpers.FormatTime(listOfSimilarPacketsinPhase[i].dStartTime, Units.milliSec));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, qImessageResponse2.GlobalPktIndex, qImessageResponse2.dStartTime, qImessageResponse2.dStopTime);
                                // The measurement is keyed by the DSR stop time as text, with the
                                // value multiplied by 1000, so 2.0 is stored as 2000.0.
                                this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_response, listOfSimilarPacketsinPhase[i]?.dStopTime.ToString(), num * 1000.0, Measurement_Unit.Second, Measurement_Unit_Prefix.secs));
                            }
                            else
                            {
                                qITestResult3.UpdateTestResult(TestResult.FAIL);
                                qITestResult3.UpdateTestDesc("No response is generated for DSR/Poll data packet at " + StaticHelpers.FormatTime(listOfSimilarPacketsinPhase[i].dStartTime, Units.milliSec));
                            }
                            qITest.AddTest(qITestResult3, true);
                        }
                    }
                    else
                    {
                        qITestResult3.UpdateTestResult(TestResult.FAIL);
                        qITestResult3.UpdateTestDesc("Tester failed to send atleast 5 DSR/Poll data packets");
                        qITest.AddTest(qITestResult3, true);
                    }
                }
                else
                {
                    qITestResult4.UpdateTestResult(TestResult.FAIL);
                    qITestResult4.UpdateTestDesc("BSUT failed to enter Negotiation phase");
                    qITest.AddTest(qITestResult4, true);
                }
            }
            else
            {
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                qITest.AddTest(qITestResult, true);
            }
        }
        catch (Exception arg)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, this.testCase.TestId + "--> ValidateTest()" + arg);
        }
        return flag;
    }

    /// <summary>
    /// Builds the two conditions the capture wait watches, numbered 1 and 2: a Control_Error packet
    /// and a Data_Stream_Response, each with its seen and not-yet-seen text. The StatusMessage
    /// receives the list together with 2.
    /// </summary>
    public StatusMessage AddStatusMsgs()
    {
        List<StatusMessageElement> list = new List<StatusMessageElement>();
        list.Add(new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.ID_DISC_LBL_S)
        {
            strReceivedExpData = "Tester establishes Communication with BSUT.",
            strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
        });
        list.Add(new StatusMessageElement(MsgType.Data_Stream_Response, false, 2, MsgDecodedEnum.ID_DISC_LBL_S)
        {
            strReceivedExpData = "Tester sent DSR/poll data packet.",
            strNotreceivedExpData = "Tester yet to send DSR/poll data packet, please adjust the coil!"
        });
        return new StatusMessage(list, 2);
    }
}
/// <summary>
/// Follows the flow of the class above, with three differences. The SRQ ends in bytes 3 and 8,
/// VerifySpecificRequest_V2_0 receives -1 and 1 in addition, and the wait watches FOD_Status and
/// Specific_Request. This class has no pre-check overrides.
/// </summary>
internal class TEST_PTX_CPX_POW_S15_TIM_003 : TCExecutionAbstract
{
    public override bool ExecuteTestcase()
    {
        bool flag = false;
        // As in the class above, the service is started first and stopped on both branches.
        this.ObjComm.Start_Service(this.testCase.TestId, null, false, 223);
        // An unselected case leaves qIvalidationhelpers empty, so ValidateTest reports FAIL.
        if (this.testCase.TestResultObject.m_IsSelected)
        {
            List<QiPacket> list = new List<QiPacket>();
            QiPacket qiPacket = new QiPacket(3.0, 0, 21, 0, false, false);
            qiPacket.payload = new List<byte>();
            // Payload byte 51 is later searched for as the 51.0 Data Stream Response.
            qiPacket.payload.Add(51);
            qiPacket.PreambleCount = 0;
            list.Add(qiPacket);
            this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            this.ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.Normal, list);
            CoilType coilType = CoilType.Ultrathin_A11;
            List<byte> list2 = new List<byte>();
            list2 = this.ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ, -1);
            list2.Add(3);
            // Byte 8 appears here where the class above uses 0. The leading 3 still matches the
            // 3.0 lookup in ValidateSubTest.
            list2.Add(8);
            // Ultrathin_A11 is written as a literal here, in LoadNewTestCase and in the helper
            // construction, so changing the coil means editing all three places.
            this.ObjComm.StartTestCase_V_1_3(42, CoilType.Ultrathin_A11, SectionID.NegativeTests, true, false, list2, false, -1, true, 0, false, false, -1, QISpecVersion.V2_0_2);
            this.ObjComm.Pol_UserInteractions(TestAction.ExecuteTest, CoilType.TxTestFixtureTypeA, true, true, false);
            this.ObjComm.Pol_UserInteractions(TestAction.LoadNewTestCase, CoilType.Ultrathin_A11, true, true, false);
            // The wait uses this class's AddStatusMsgs, so it waits for FOD_Status and the SRQ
            // instead of Control_Error and the DSR.
            this.ObjComm.waitforvalidMsgs(10, 180, this.ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
            this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Ultrathin_A11));
        }
        this.ObjComm.Stop_Service(this.testCase.TestId, null, false);
        return flag;
    }

    public override bool ValidateTest()
    {
        bool flag = false;
        // Relies on ExecuteTestcase having stored exactly one helper at index 0.
        if (this.qIvalidationhelpers.Count > 0)
        {
            flag = this.ValidateSubTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
            this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
        }
        else
        {
            this.testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            // Without a capture a single FAIL is recorded, and no sub-results are added.
            this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
        }
        return flag;
    }

    public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
    {
        bool flag = false;
        try
        {
            QITestResult qITestResult = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
            QITestResult qITestResult2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify DSR/Poll packet", 2);
            QITestResult qITestResult3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify T_Response of DSR/Poll packet", 3);
            QITestResult qITestResult4 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted SRQ/fsk data packet", 4);
            // A null phase here ends validation with only result 1 recorded, as FAIL.
            QIPhaseControl expectedQIphase = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10, MsgType.NONE);
            if (expectedQIphase != null)
            {
                qITestResult.UpdateTestResult(TestResult.PASS);
                qITest.AddTest(qITestResult, true);
                // The lookup reads the stored helper, which is the same object as the parameter
                // when ValidateTest is the caller.
                QIPhaseControl previousQIPhase = this.ObjComm.objhelper.GetPreviousQIPhase(this.qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, expectedQIphase.index);
                if (previousQIPhase != null)
                {
                    QIMsg expectedQIMessage = this.ObjComm.objhelper.GetExpectedQIMessage(previousQIPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.ID_SRQ, 2.0);
                    if (expectedQIMessage != null)
                    {
                        QIMsg expectedQIMessage2 = this.ObjComm.objhelper.GetExpectedQIMessage(previousQIPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.ID_SRQ, 3.0);
                        if (expectedQIMessage2 != null)
                        {
                            // The -1 and 1 arguments are the only change from the class above in
                            // the injected-request check.
                            this.ObjComm.objhelper.VerifySpecificRequest_V2_0(qITestResult4, expectedQIMessage2, 3, -1, 1);
                            QIMsg qImessageResponse = this.ObjComm.objhelper.GetQImessageResponse(previousQIPhase.qIMsgs, expectedQIMessage2, MsgDecodedEnum.ID_DISC_LBL_S);
                            if (qImessageResponse != null)
                            {
                                // The comparison with 43751 decides PASS or FAIL, and it runs
                                // after the helper's grading of result 4.
                                if ((int)qImessageResponse.msgType == 43751)
                                {
                                    qITestResult4.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    qITestResult4.UpdateTestResult(TestResult.FAIL);
                                }
                                qITestResult4.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", qImessageResponse.msgType, StaticHelpers.FormatTime(qImessageResponse.dStartTime, Units.milliSec)));
                            }
                            else
                            {
                                qITestResult4.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                qITestResult4.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(qITestResult4, true);
                        }
                        else
                        {
                            qITestResult4.UpdateTestResult(TestResult.FAIL);
                            qITestResult4.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                            qITest.AddTest(qITestResult4, true);
                        }
                    }
                    else
                    {
                        qITestResult4.UpdateTestResult(TestResult.FAIL);
                        qITestResult4.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                        qITest.AddTest(qITestResult4, true);
                    }
                    QIMsg expectedQIMessage3 = this.ObjComm.objhelper.GetExpectedQIMessage(expectedQIphase.qIMsgs, MsgType._16_bit_Received_Power, MsgDecodedEnum.NACK, 0.0);
                    // The 51.0 lookup matches the looped payload byte, and the 0.0 lookup finds
                    // the NACK Received Power packet.
                    QIMsg expectedQIMessage4 = this.ObjComm.objhelper.GetExpectedQIMessage(expectedQIphase.qIMsgs, MsgType.Data_Stream_Response, MsgDecodedEnum.ID_CLEAR_CHARGE_STATUS, 51.0);
                    if (expectedQIMessage3 != null)
                    {
                        if (expectedQIMessage4 != null)
                        {
                            // Same upper-only comparison: the DSR must start less than 5.0 after
                            // RP/0.
                            if (expectedQIMessage4.dStartTime < expectedQIMessage3.dStartTime + 5.0)
                            {
                                qITestResult2.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                qITestResult2.UpdateTestResult(TestResult.FAIL);
                            }
                            qITestResult2.UpdateTestDesc("DSR packet is observed at " + StaticHelpers.FormatTime(expectedQIMessage4.dStartTime, Units.milliSec) + " Limits[ " + StaticHelpers.FormatTime(expectedQIMessage3.dStartTime + 1.0, Units.milliSec) + "~" + StaticHelpers.FormatTime(expectedQIMessage3.dStartTime + 5.0, Units.milliSec) + " ]");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, expectedQIMessage4.GlobalPktIndex, expectedQIMessage4.dStartTime, expectedQIMessage4.dStopTime);
                        }
                        else
                        {
                            qITestResult2.UpdateTestResult(TestResult.FAIL);
                            qITestResult2.UpdateTestDesc("Tester unable to send DSR/Poll data packet .");
                        }
                    }
                    else
                    {
                        qITestResult2.UpdateTestResult(TestResult.FAIL);
                        qITestResult2.UpdateTestDesc("Tester unable to send RP/0 data packet .");
                    }
                    // The DSR list again comes from the Negotiation phase.
                    List<QIMsg> listOfSimilarPacketsinPhase = this.ObjComm.objhelper.GetListOfSimilarPacketsinPhase(previousQIPhase.qIMsgs, MsgType.Data_Stream_Response);
                    this.ObjComm.objhelper.ValidateConsecutivePacketTiming_UpperBound(qITestResult2, listOfSimilarPacketsinPhase, 5000.0, 1000.0);
                    qITest.AddTest(qITestResult2, true);
                    QIProtocolTimeParams qIProtocolTimeParams = new QIProtocolTimeParams();
                    // Fewer than five DSRs give a single FAIL, and otherwise each DSR gets its own
                    // result 3 entry.
                    if (listOfSimilarPacketsinPhase.Count >= 5)
                    {
                        double num = 0.0;
                        for (int i = 0; i < listOfSimilarPacketsinPhase.Count; i++)
                        {
                            qITestResult3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify T_Response of DSR/Poll packet", 3);
                            QIMsg qImessageResponse2 = this.ObjComm.objhelper.GetQImessageResponse(previousQIPhase.qIMsgs, listOfSimilarPacketsinPhase[i], MsgDecodedEnum.ID_DISC_LBL_S);
                            if (qImessageResponse2 != null)
                            {
                                // Same T_response calculation, from DSR stop to response start,
                                // with limits from a new QIProtocolTimeParams.
                                num = qImessageResponse2.dStartTime - listOfSimilarPacketsinPhase[i].dStopTime;
                                if (num <= qIProtocolTimeParams.t_Response_max && num >= qIProtocolTimeParams.t_Response_min)
                                {
                                    qITestResult3.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    // An out-of-range value gives a Warning, and only a missing
                                    // response gives a FAIL.
                                    qITestResult3.UpdateTestResult(TestResult.Warning);
                                }
                                qITestResult3.UpdateTestDesc("Measured T_response for DSR/poll packet is " + StaticHelpers.FormatTime(num, Units.milliSec) + " at " + StaticHelpers.FormatTime(listOfSimilarPacketsinPhase[i].dStartTime, Units.milliSec));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, qImessageResponse2.GlobalPktIndex, qImessageResponse2.dStartTime, qImessageResponse2.dStopTime);
                                // Stores the scaled T_response, multiplied by 1000, keyed by the
                                // DSR stop time as text.
                                this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_response, listOfSimilarPacketsinPhase[i]?.dStopTime.ToString(), num * 1000.0, Measurement_Unit.Second, Measurement_Unit_Prefix.secs));
                            }
                            else
                            {
                                qITestResult3.UpdateTestResult(TestResult.FAIL);
                                qITestResult3.UpdateTestDesc("No response is generated for DSR/Poll data packet at " + StaticHelpers.FormatTime(listOfSimilarPacketsinPhase[i].dStartTime, Units.milliSec));
                            }
                            qITest.AddTest(qITestResult3, true);
                        }
                    }
                    else
                    {
                        qITestResult3.UpdateTestResult(TestResult.FAIL);
                        qITestResult3.UpdateTestDesc("Tester failed to send atleast 5 DSR/Poll data packets");
                        qITest.AddTest(qITestResult3, true);
                    }
                }
                else
                {
                    qITestResult4.UpdateTestResult(TestResult.FAIL);
                    qITestResult4.UpdateTestDesc("BSUT failed to enter Negotiation phase");
                    qITest.AddTest(qITestResult4, true);
                }
            }
            else
            {
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                qITest.AddTest(qITestResult, true);
            }
        }
        catch (Exception arg)
        {
            // Exceptions are logged, and results added before the throw remain in qITest.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, this.testCase.TestId + "--> ValidateTest()" + arg);
        }
        return flag;
    }

    /// <summary>
    /// The wait conditions are an FOD_Status packet, reported as entry into Negotiation, then the
    /// tester's SRQ, numbered 1 and 2.
    /// </summary>
    public StatusMessage AddStatusMsgs()
    {
        List<StatusMessageElement> list = new List<StatusMessageElement>();
        list.Add(new StatusMessageElement(MsgType.FOD_Status, false, 1, MsgDecodedEnum.ID_DISC_LBL_S)
        {
            strReceivedExpData = "BSUT entered into Negotiation Phase.",
            strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!"
        });
        list.Add(new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.ID_DISC_LBL_S)
        {
            strReceivedExpData = "Tester sent SRQ data packet.",
            strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!"
        });
        return new StatusMessage(list, 2);
    }
}
}
