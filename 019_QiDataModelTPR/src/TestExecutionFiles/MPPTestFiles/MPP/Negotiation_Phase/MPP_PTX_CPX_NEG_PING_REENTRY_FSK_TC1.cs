/*
 * Grades a captured session in which the PTx negotiates, goes back to ping, and comes up again
 * through a second identification phase, a second negotiation, and a power transfer that ends in
 * EPT/rep followed by a fresh digital ping. Capture works as in the entry case: ExecuteTestcase
 * records one QIvalidationhelper between Start_Service and Stop_Service, and ValidateTest passes
 * the first one to ValidateSubTest. ValidateSubTest finds each phase by starting its search at the
 * index of the phase before it, so the checks follow the capture in time order. A missing phase or
 * packet marks the current result Aborted and skips the results that depend on it. Once the second
 * identification phase is found, the negotiation and EPT/rep results are still reported.
 */
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    public class MPP_PTX_CPX_NEG_PING_REENTRY_FSK_TC1 : TCExecutionAbstract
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
            bool statusCheck = false;
            // Paired with Stop_Service at the end of the method, which runs whether or not the
            // case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                var coltype = CoilType.RefinedCoil;
                // Same call sequence as the entry case, except that the first argument is 6
                // instead of 5.
                ObjComm.startTestCase_MPP(6, coltype, MPP_TestCase_Phase.Power_Transfer_Phase, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0, false, true, -1);
                ObjComm.Pol_UserInteractions(TestAction.DisplayMessage, coltype, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.WaitVerification, coltype, true, true, false);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // This capture is the only input to validation. If nothing is stored because the
                // case is not selected, ValidateTest reports Aborted.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coltype));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);
            return statusCheck;
        }

        public override bool ValidateTest()
        {
            bool status = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is checked. Afterwards the object's own current result is
                // applied back to it.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }
            
            return status;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;

            try
            {

                // All eight results are built up front. Each is added to testobj at most once, on
                // whichever branch the capture leads to, so a short capture yields fewer entries.
                QITestResult TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Major, Minor versions and Ext field", 1);
                QITestResult TestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID selector and restricted bit", 2);
                QITestResult TestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GET request for PTx XID and its response", 3);
                QITestResult TestResult4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx entering ping phase", 4);
                QITestResult TestResult5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify MPP 512 cycle", 5);
                QITestResult TestResult6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/freq sel and its response", 6);
                QITestResult TestResult7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en and its response", 6);
                QITestResult TestResult8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rep", 7);

                // The first identification phase is looked up without a starting index. Every
                // later search is anchored on it or on a phase found after it.
                QIPhaseControl qIPhase_ID1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);

                if (qIPhase_ID1 != null)
                {
                    //1.10.3.5 - check 1 version packet - 8.0, 21- 01
                    QIMsg qITestData1_Id = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID1.qIMsgs, MsgType.Identification, MsgDecodedEnum.ID_VERSION, -1);
                    if (qITestData1_Id != null)
                    {
                        // Writes its verdict into TestResult1. TestResult1 is added after this
                        // if/else whether the packet was found or not.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(TestResult1, qITestData1_Id, 2, 0, -1, 1, -1, -1);
                    }
                    else
                    {
                        TestResult1.UpdateTestResult(TestResult.Aborted);
                        TestResult1.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                    }
                    testobj.AddTest(TestResult1);

                    //1.11.8.5 - check xid - 8.0, 21- 02
                    QIMsg qITestData2_Xid = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID1.qIMsgs, MsgType.NegoPXIDPacket, MsgDecodedEnum.XID_Selector, -1);
                    if (qITestData2_Xid != null)
                    {
                        // The XID check reads from the same first identification phase as the ID
                        // packet. TestResult2 is added on both branches.
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(TestResult2, qITestData2_Xid, 254, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                    }
                    else
                    {
                        TestResult2.UpdateTestResult(TestResult.Aborted);
                        TestResult2.UpdateTestDesc("XID packet was not sent. Verify setup and rerun.");
                    }
                    testobj.AddTest(TestResult2);

                    //1.11.8.5 - Check for 020A followed by 2800
                    QIPhaseControl qIPhase_Ping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.ExplicitPowerControl, qIPhase_ID1.index);

                    if (qIPhase_Ping != null)
                    {
                        // Takes the last DataRequest in that phase, with 0 as the final argument.
                        // Its response is then looked up among the same phase's messages.
                        QIMsg qITestData3_get = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Ping.qIMsgs, MsgType.DataRequest, MsgDecodedEnum.DATAREQUEST, 0);
                        if (qITestData3_get != null)
                        {
                            QIMsg qITestData4_response = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_Ping.qIMsgs, qITestData3_get , MsgDecodedEnum.DATARESPONSE);
                            // If a response exists but is not GET_UUID, it falls into the same
                            // Aborted branch as no response at all.
                            if (qITestData4_response != null && qITestData4_response.msgType == MsgType.GET_UUID)
                            {
                                TestResult3.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult3, qITestData4_response, "Tester sent " + qITestData4_response.msgType + " at " + qITestData4_response.dStartTime.FormatTime(Units.MILLI));

                                testobj.AddTest(TestResult3);

                                // The search starts from the negotiation phase's index. The ping
                                // phase found is therefore the one that follows the first
                                // negotiation, which is the re-ping this case checks.
                                QIPhaseControl qIPhase_Start = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, qIPhase_Ping.index);

                                if (qIPhase_Start != null)
                                {
                                    TestResult4.UpdateTestResult(TestResult.PASS);
                                    // First() throws if the ping phase has no messages. The catch
                                    // then logs the exception, and TestResult4 is not added.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult4, qIPhase_Start.qIMsgs.First(), "PTx entered ping phase at " + qIPhase_Start.qIMsgs.First().dStartTime.FormatTime(Units.MILLI) + ".");

                                    testobj.AddTest(TestResult4);

                                    // This is the second identification phase, found from the
                                    // re-ping's index. TestResult5 and every later check read from
                                    // it or from phases after it.
                                    QIPhaseControl qIPhase_ID2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qIPhase_Start.index);

                                    if (qIPhase_ID2 != null)
                                    {
                                        // Unlike the request/response lookups above, this lookup
                                        // is by message type only. If the message found has a type
                                        // other than MPP_ACK_Response, TestResult5 is still
                                        // reported Aborted below.
                                        QIMsg qITestData5_MPP_ACK = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_ID2.qIMsgs, MsgType.MPP_ACK);

                                        if (qITestData5_MPP_ACK != null)
                                        {
                                            if (qITestData5_MPP_ACK.msgType == MsgType.MPP_ACK_Response)
                                            {
                                                // Maps TestResult5 to the ACK before its verdict is
                                                // known. The FOP lookup and its PASS/FAIL update
                                                // follow.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult5, qITestData5_MPP_ACK, "PTx sent MPP-ACK response at " + qITestData5_MPP_ACK.dStartTime.FormatTime(Units.MICRO) + ".");

                                                // Finds the first phase, in list order, whose index
                                                // is past the second identification phase, or null
                                                // if there is none. It is passed with the ACK and
                                                // that phase's messages to fetch the FOP assertion
                                                // message after the FSK packet.
                                                QIPhaseControl QIPhase_IDph = QIPktData.QIPhaseControl.Find(x => x.index > qIPhase_ID2.index);
                                                AssersionMsg FOP_Sininusoidal_sw1 = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(qITestData5_MPP_ACK, QIPktData.FWassersionMsgs, qIPhase_ID2.qIMsgs, QIPhase_IDph);

                                                if (FOP_Sininusoidal_sw1 != null)
                                                {
                                                    // The verdict rests only on F_switchingCycle.
                                                    // Exactly 0 passes and any other value fails. A
                                                    // missing assertion message is Aborted instead.
                                                    if (FOP_Sininusoidal_sw1.F_switchingCycle == 0)
                                                    {
                                                        TestResult5.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult5, qITestData5_MPP_ACK, "Measured one bit length in the MPP-ACK response is in " + "512" + " range.");
                                                    }
                                                    else
                                                    {
                                                        TestResult5.UpdateTestResult(TestResult.FAIL);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult5, qITestData5_MPP_ACK, "Measured one bit length in the MPP-ACK response is not in " + "512" + " range.");
                                                    }
                                                }
                                                else
                                                {
                                                    TestResult5.UpdateTestResult(TestResult.Aborted);
                                                    TestResult5.UpdateTestDesc("Frequency data packet was not found in 128kHz sequence");
                                                }
                                                // TestResult5 is added on each branch that reaches
                                                // this point: pass, fail or missing FOP message.
                                                testobj.AddTest(TestResult5);
                                            }
                                            else
                                            {
                                                TestResult5.UpdateTestResult(TestResult.Aborted);
                                                TestResult5.UpdateTestDesc("MPP-ACK response was not found. Verify setup and rerun.");
                                                testobj.AddTest(TestResult5);
                                            }
                                        }
                                        else
                                        {
                                            TestResult5.UpdateTestResult(TestResult.Aborted);
                                            TestResult5.UpdateTestDesc("MPP ACK FSK response was not found. Verify setup and rerun.");
                                            testobj.AddTest(TestResult5);
                                        }

                                        // This search starts from the second ID phase and requires
                                        // an SRQ message, so it matches the negotiation after the
                                        // re-ping.
                                        QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.ExplicitPowerControl, qIPhase_ID2.index, 0, MsgType.Specific_Request);
                                        // When this search fails, TestResult6 is Aborted and
                                        // TestResult7 is never added. The EPT/rep check below
                                        // still runs and reports its own abort.
                                        if (qIPhase_Neg != null)
                                        {
                                            // Takes the last SRQ/freq-index request in the
                                            // negotiation phase, with 1 as the final argument.
                                            // TestResult7 is evaluated only once this request has
                                            // been answered with ACK.
                                            QIMsg qITestDat15_F = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Neg.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_FREQUENCYINDEX,1);
                                            if (qITestDat15_F != null)
                                            {
                                                QIMsg qITestData6_F = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_Neg.qIMsgs, qITestDat15_F , MsgDecodedEnum.DATARESPONSE);
                                                if (qITestData6_F != null)
                                                {
                                                    // Any response type other than ACK aborts
                                                    // TestResult6 and skips the SRQ/en check entirely.
                                                    if (qITestData6_F.msgType == MsgType.ACK)
                                                    {
                                                        TestResult6.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult6, qITestData6_F);

                                                        testobj.AddTest(TestResult6);
                                                        // Searched in the same negotiation phase as the
                                                        // freq-sel request, with 0 as the final argument.
                                                        // Its position does not depend on where the freq-sel
                                                        // request sat.
                                                        QIMsg qITestDat15_En = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Neg.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_EN,0);
                                                        if (qITestDat15_En != null)
                                                        {
                                                            QIMsg qITestData6_En = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_Neg.qIMsgs, qITestDat15_En, MsgDecodedEnum.DATARESPONSE);
                                                            if (qITestData6_En != null)
                                                            {
                                                                // Without braces, only the PASS update depends on
                                                                // the ACK test. The mapping call below runs for both
                                                                // outcomes.
                                                                if (qITestData6_En.msgType == MsgType.ACK)
                                                                    TestResult7.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                {
                                                                    TestResult7.UpdateTestResult(TestResult.Aborted);
                                                                    TestResult7.UpdateTestDesc("SRQ/en response ACK not found. Verify setup and rerun.");
                                                                }
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult7, qITestData6_En ?? qITestDat15_En);
                                                            }
                                                            else
                                                            {
                                                                TestResult7.UpdateTestResult(TestResult.Aborted);
                                                                TestResult7.UpdateTestDesc("SRQ/freqsel response was not found. Verify setup and rerun.");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            TestResult7.UpdateTestResult(TestResult.Aborted);
                                                            TestResult7.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");
                                                        }
                                                        // TestResult7 is added on every branch inside the
                                                        // ACK path: pass, non-ACK response, no response, or
                                                        // no SRQ/en packet.
                                                        testobj.AddTest(TestResult7);
                                                    }
                                                    else
                                                    {
                                                        TestResult6.UpdateTestResult(TestResult.Aborted);
                                                        TestResult6.UpdateTestDesc("ACK response to SRQ/freqsel was not found");
                                                        testobj.AddTest(TestResult6);
                                                    }
                                                }
                                                else
                                                {
                                                    TestResult6.UpdateTestResult(TestResult.Aborted);
                                                    TestResult6.UpdateTestDesc("SRQ/freqsel response was not found. Verify setup and rerun.");
                                                    testobj.AddTest(TestResult6);
                                                }
                                            }
                                            else
                                            {
                                                TestResult6.UpdateTestResult(TestResult.Aborted);
                                                TestResult6.UpdateTestDesc("SRQ/freqsel packet was not found. Verify setup and rerun.");
                                                testobj.AddTest(TestResult6);
                                            }
                                        }
                                        else
                                        {
                                            TestResult6.UpdateTestResult(TestResult.Aborted);
                                            TestResult6.UpdateTestDesc("Negotiation phase was not found after MPP Pattern. Verify setup and rerun.");
                                            testobj.AddTest(TestResult6);
                                        }

                                        // The null check means a missing negotiation phase gives
                                        // null here instead of reading qIPhase_Neg.index.
                                        // TestResult8 is then reported Aborted and still added.
                                        QIPhaseControl qIPhase_Pt = qIPhase_Neg != null ? ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhase_Neg.index, 0, MsgType.EPT_rep) : null;

                                        if (qIPhase_Pt != null)
                                        {
                                            // Takes the last EPT/rep in the power transfer phase,
                                            // with 12 as the final argument. The re-ping search
                                            // below starts from this phase's index, not from the
                                            // message.
                                            QIMsg qITestData8_EPT_rep = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Pt.qIMsgs, MsgType.EPT_rep, MsgDecodedEnum.EPT_AlarmBits, 12);
                                            if (qITestData8_EPT_rep != null)
                                            {
                                                // Requires a ping phase after power transfer that
                                                // holds a Digital_Ping. Its first message is used
                                                // for the result mapping.
                                                QIPhaseControl qIPhase_Pg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, qIPhase_Pt.index, 0, MsgType.Digital_Ping);
                                                if (qIPhase_Pg != null)
                                                {
                                                    TestResult8.UpdateTestResult(TestResult.PASS);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult8, qIPhase_Pg.qIMsgs.First(), "After EPT/rep PTx repings at 360kHz.");
                                                }
                                                else
                                                {
                                                    TestResult8.UpdateTestResult(TestResult.Aborted);
                                                    TestResult8.UpdateTestDesc("After EPT/rep PTx did not reping at 360kHz. Verify setup and rerun.");

                                                }

                                            }
                                            else
                                            {
                                                TestResult8.UpdateTestResult(TestResult.Aborted);
                                                TestResult8.UpdateTestDesc("EPT/rep packet was not found. Verify setup and rerun.");
                                            }
                                        }
                                        else
                                        {
                                            TestResult8.UpdateTestResult(TestResult.Aborted);
                                            TestResult8.UpdateTestDesc("Power transfer phase at 128kHz operating frequency was not found. Verify setup and rerun.");
                                        }
                                        // Added on every path that reaches the second
                                        // identification phase, whatever the negotiation checks
                                        // found.
                                        testobj.AddTest(TestResult8);
                                    }
                                    else
                                    {
                                        // Without a second identification phase, neither the
                                        // negotiation checks nor the EPT/rep check run, so
                                        // TestResult5 is the last result added.
                                        TestResult5.UpdateTestResult(TestResult.Aborted);
                                        TestResult5.UpdateTestDesc("PTx did not enter identification phase hence unable to verify MPP ACK FSK Pattern. Verify setup and rerun.");
                                        testobj.AddTest(TestResult5);
                                    }
                                }
                                else
                                {
                                    TestResult4.UpdateTestResult(TestResult.Aborted);
                                    TestResult4.UpdateTestDesc("PTx did not enter ping phase. Verify setup and rerun.");
                                    // With no re-ping phase, TestResult4 carries the abort and no
                                    // later result is added.
                                    testobj.AddTest(TestResult4);
                                }
                            }
                            else
                            {
                                TestResult3.UpdateTestResult(TestResult.Aborted);
                                TestResult3.UpdateTestDesc("PTx did not send response for GET request. Verify setup and rerun.");
                                testobj.AddTest(TestResult3);
                            }
                        }
                        else
                        {
                            TestResult3.UpdateTestResult(TestResult.Aborted);
                            TestResult3.UpdateTestDesc("GET request PTX XID packet was not found. Verify setup and rerun.");
                            testobj.AddTest(TestResult3);
                        }
                    }
                    else
                    {
                        TestResult3.UpdateTestResult(TestResult.Aborted);
                        // With no negotiation phase after the first identification phase,
                        // TestResult3 carries the abort and nothing after it is added.
                        TestResult3.UpdateTestDesc("PTx did not enter negotiation phase. Verify setup and rerun.");
                        testobj.AddTest(TestResult3);
                    }
                }
                else
                {
                    TestResult1.UpdateTestResult(TestResult.Aborted);
                    // Without any identification phase, TestResult1 is the only result added.
                    TestResult1.UpdateTestDesc("Tester could not establish communication with PTx. Verify setup and rerun.");
                    testobj.AddTest(TestResult1);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, with the test ID. Results already added to testobj
                // stay there, and the method still returns false.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.PCT_C, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return status;
        }
    }
}
