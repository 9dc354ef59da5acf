/*
 * Runs one negotiation-phase check against a tester on a fixed WPC coil and grades what the tester
 * sent. ExecuteTestcase starts the service and the test case, walks the two polarity prompts,
 * waits for a configuration packet and SPP8 packets, and stores the captured messages in
 * qIvalidationhelpers. ValidateTest later reads that list at index 0, so ExecuteTestcase has to
 * run first. ValidateSubTest looks for a power transfer phase that holds SPP8 packets and requires
 * at least two of them. It then checks the configuration packet in the preceding PDT phase for a
 * negotiation bit of 1. The shared DUT profile is set to NONE for the wait and put back after the
 * service stops.
 */
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_QUASALIA_001 : TCExecutionAbstract
    {
        public  override void PreExecutionCheck()
        {
           
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
       
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Keeps the current shared DUT profile so it can be restored after Stop_Service; the
            // restore runs whether or not the test case was selected.
            DutProfile iPPAcutalProfile = LordeLix.QIHelper._dutProfile;

            // As it is Opposite polarity case, userinteraction null override is false
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false,223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                    ObjComm.StartTestCase_V_1_3(1, CoilType.WPC_STANDARDCOIL_FIXED_3, SectionID.FC2COM_COM_GEN_NEG_8, false, true, null, false, -1, true, 0,false,false,-1, QISpecVersion.QiVersion_1_3_3);
                    // Polarity Chamge as  Normal
                    ObjComm.Pol_UserInteractions(TestAction.FPT, CoilType.FIXED_COIL_INVALID_1, true, true);
                 // Polarity Change as Reverse
                    ObjComm.Pol_UserInteractions(TestAction.BPT, CoilType.WPC_STANDARDCOIL_FIXED_3, true, true);
                    // The shared profile stays NONE for the message wait and the rest of this
                    // block, until the restore after Stop_Service.
                    LordeLix.QIHelper._dutProfile = DutProfile.NONE;

                    //Wait for 2 mins
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Snapshots the messages gathered during the wait; ValidateTest grades only
                    // the first entry of qIvalidationhelpers.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SUBTEST_OTHER1, CoilType.WPC_STANDARDCOIL_FIXED_3));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            LordeLix.QIHelper._dutProfile = iPPAcutalProfile;
            // The return value stays false; whether anything was captured shows up only as an
            // entry in qIvalidationhelpers or its absence.
            return retVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;
            // The list is empty when the test case was not selected or nothing was stored.
            if (qIvalidationhelpers.Count > 0)
            {
                // Subresults are added to the test's own result object, and its overall result is
                // then pushed back through UpdateTestResult.
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.CPC_PARTIALLY_PASS)
            {
                // Reached only when nothing was captured and the result is not already
                // CPC_PARTIALLY_PASS; a partially passed result keeps its state and description.
                testCase.TestResultObject.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return retVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                // Subresult 1 grades the SPP8 count and subresult 2 grades the configuration
                // packet; each is added to qITest only on the branches that grade it.
                QITestResult phasetest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Second RP8 packet", 1);
                QITestResult pkttest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration packet", 2);
                // Finds the power transfer phase that contains an SPP8 packet; a null result sends
                // control to the PP8 fallback below.
                QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.SPP8);
                if (phase != null)
                {
                    List<QIMsg> lstrp8 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(phase.qIMsgs, MsgType.SPP8);
                    // The second packet is the one reported: with three SPP8 packets, index 1
                    // supplies the start time for the description and the index and timing for the
                    // result.
                    if (lstrp8.Count >= 2)
                    {
                        phasetest.UpdateTestResult(TestResult.CPC_PARTIALLY_PASS);
                        phasetest.UpdateTestDesc("Tester sent second RP8 packet at " + StaticHelpers.FormatTime(lstrp8[1].dStartTime, Units.SECONDS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(phasetest,lstrp8[1].GlobalPktIndex, lstrp8[1].dStartTime, lstrp8[1].dStopTime);
                        qITest.AddTest(phasetest);
                    }
                    else
                    {
                        phasetest.UpdateTestResult(TestResult.CPC_FAIL);
                        phasetest.UpdateTestDesc("Tester unable to send atleast 2 RP8 packets,Verify the setup and rerun");
                        // With exactly one packet, its position is still mapped so the failure can
                        // be located; with none, the failure carries no timing.
                        if (lstrp8.Count > 0)
                            ModuleHelperTPR.Map_TestResult_Index_Timing(phasetest,lstrp8.First().GlobalPktIndex, lstrp8.First().dStartTime, lstrp8.First().dStopTime);
                        qITest.AddTest(phasetest);
                    }
                    // Searches back from the power transfer phase's index for a PDT phase, where
                    // the configuration packet is looked for.
                    QIPhaseControl prvphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PDT, phase.index);
                    if (prvphase != null)
                    {
                        // Takes the configuration packet from that PDT phase, with the helper's
                        // third argument passed as 1.
                        QIMsg filtData = ObjComm.objhelper.GetExpectedPacketfromPhase(prvphase, MsgType.Configuration, 1);
                        if (filtData != null)
                        {
                            QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(filtData.iMsgElements, MsgDecodedEnum.NEGOTIATION_BIT);
                            //Test Data
                            ModuleHelperTPR.Map_TestResult_Index_Timing(pkttest, filtData.GlobalPktIndex, filtData.dStartTime, filtData.dStopTime);
                            // A negotiation bit of 1 is partially passed and any other value is
                            // graded invalid data; the value goes into the description either way.
                            if (element.ParamValue == 1)
                                pkttest.UpdateTestResult(TestResult.CPC_PARTIALLY_PASS);
                            else
                                pkttest.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                            pkttest.UpdateTestDesc("Tester send configuration packet with NEG bit as " + element.ParamValue);
                            qITest.AddTest(pkttest);
                        }
                        else
                        {
                            pkttest.UpdateTestDesc("Tester unable to send Configuration packet,Verify the setup and rerun");
                            pkttest.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                            qITest.AddTest(pkttest);
                        }
                    }
                    else
                    {
                        pkttest.UpdateTestDesc("Tester unable to send configuration packet,Verify the setup and rerun");
                        pkttest.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                        qITest.AddTest(pkttest);
                    }
                }
                else
                {
                    // Without SPP8, a power transfer phase with PP8 means the tester reached power
                    // transfer without sending two SPP8 packets, which is graded a fail. No such
                    // phase at all is graded invalid data. Only subresult 1 is recorded on this
                    // path.
                    phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.PP8);
                    if (phase != null)
                    {
                        phasetest.UpdateTestResult(TestResult.CPC_FAIL);
                        phasetest.UpdateTestDesc("Tester entered PT phase and unable to send atleast 2 RP8 packets.");
                    }
                    else
                    {
                        phasetest.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                        phasetest.UpdateTestDesc("Tester unable to send first RP8 packet.");
                    }
                    qITest.AddTest(phasetest);
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are only logged; subresults already added to qITest stay, and the
                // method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Builds the expectations the wait in ExecuteTestcase watches for: a configuration packet,
        /// then an SPP8 packet, each with the prompts shown when it is or is not yet received. The
        /// list holds two entries, and 2 is passed with it.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
             var Messages = new List<StatusMessageElement>();

            Messages.Add(new StatusMessageElement(MsgType.Configuration,false,1, MsgDecodedEnum.COMPLIANCE_SUCCESS,null));
            Messages.Last().strReceivedExpData = "Tester sent configuration data packet.";
            Messages.Last().strNotreceivedExpData = "Tester yet to send configuration data packet, please adjust the coil!";

            Messages.Add(new StatusMessageElement(MsgType.SPP8, false, 2, MsgDecodedEnum.COMPLIANCE_SUCCESS,null));
            Messages.Last().strReceivedExpData = "Tester sent packet RP8 data packet.";
            Messages.Last().strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!";

            return new StatusMessage(Messages, 2);
        }
    }
}
