/*
 * Runs and judges a Qi Power Transfer phase case with no looped packet, checking the 24-bit
 * received-power packets in the capture. ExecuteTestcase starts the environment with case number
 * 25 and the TypeA17 coil, issues the Dig Ping and Go interactions, waits, and stores one capture.
 * ValidateTest passes that capture to ValidateSubTest. ValidateSubTest checks phase entry and
 * sorts the packets by their decoded mode. It requires more than five mode-0 packets and no mode 1
 * or 2 packet, then checks each mode-0 packet's gap to the one before and its response.
 * AddStatusMsgs supplies the prompts used while waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// The three bool overrides return false on every path; results are read from the objects that
    /// ValidateSubTest adds.
    /// </summary>
    class TEST_PTX_CPX_POW_S13_CAL_001:TCExecutionAbstract
    {

        public override bool ExecuteTestcase()
        {
            bool TestCaseRun = false;
            // Started before the selection check and stopped before returning, so the service is
            // opened and closed even for an unselected case.
            ObjComm.Start_Service(this.testCase.TestId, null, false, 223);
            // Arrange the coils
            // setup the tester
            // Run through GO
            if (testCase.TestResultObject.m_IsSelected)
            {

                // The last argument is true here, and no packet loop is set up before the
                // environment starts.
                ObjComm.StartTestCase_V_1_3(
                    25,                 //Test Case ID
                    CoilType.TypeA17,       //Coil Ensemble
                    SectionID.Power_Transfer_Phase, //Section ID
                    true,
                    true
                    );

                // Dig Ping uses IDAConsistentTestCoil, while Go and the stored capture use
                // TypeA17.
                ObjComm.Pol_UserInteractions(TestAction.DigPingPing, CoilType.IDAConsistentTestCoil, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.Go, CoilType.TypeA17, true, true, false);

                ObjComm.waitforvalidMsgs(10,ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One capture per run; ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.TypeA17));
            }

            ObjComm.Stop_Service(this.testCase.TestId, null);

            return TestCaseRun;
        }
        public override bool ValidateTest()
        {
            bool TestCaseRun = false;
            if (qIvalidationhelpers.Count > 0)
            {
                TestCaseRun = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current TestResult back to UpdateTestResult after all
                // sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without a capture, no sub-result is built and the case is INCONCLUSIVE.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return TestCaseRun;
        }
        /// <summary>
        /// Adds the entry result with id 1, one mode-and-count result with id 2, and then one
        /// response result with id 3 per mode-0 packet.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool TestCaseRun = false;
            try
            {
                
                QITestResult PTX_ENTRY_101 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult PTX_CAL_001 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 packets", 2);
                // Created anew for each mode-0 packet, so each packet gets its own id 3 entry in
                // qITest.
                QITestResult PTX_CAL_001_RPpackets = null;

                QIPhaseControl expectedphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0x0, MsgType._24_bit_Received_Power);

                // A null phase means no Power Transfer phase with 24-bit received-power packets
                // was found; only a failed entry result is added.
                if (expectedphase != null)
                {
                    
                    PTX_ENTRY_101.UpdateTestResult(TestResult.Explicit_Pass);
                    qITest.AddTest(PTX_ENTRY_101);

                    List<QIMsg> RP0List = new List<QIMsg>();
                    bool modeFail = false;

                    // Lists the phase's 24-bit received-power packets; the decoded
                    // AdPingMode_U8Val value decides each packet's role.
                    List<QIMsg> rplist = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(expectedphase.qIMsgs, MsgType._24_bit_Received_Power);
                    foreach (var rp in rplist)
                    {
                        QIMsgElement rpvalue = ObjComm.objhelper.GetQIdecodedElement(rp.iMsgElements, MsgDecodedEnum.AdPingMode_U8Val);
                        // Mode-0 packets feed both the count and the per-packet checks; modes
                        // other than 0, 1 or 2 are neither counted nor failed.
                        if (rpvalue.DecodedVal == 0x00)
                        {
                            RP0List.Add(rp);
                        }
                        // A mode 1 or 2 packet sets Fail here, and the count check below
                        // keeps that result.
                        if (rpvalue.DecodedVal == 0x01 || rpvalue.DecodedVal == 0x02)
                        {
                            modeFail = true;
                            PTX_CAL_001.UpdateTestResult(TestResult.Explicit_Fail);
                        }
                        // The description is updated for every packet, whatever its mode, before
                        // the count text is set below.
                        PTX_CAL_001.UpdateTestDesc("Tester sent RP packet with mode " + rpvalue.DecodedVal+ " at " + StaticHelpers.FormatTime(rp.dStartTime));

                    }

                    // The count must be strictly more than five. For example, 5 mode-0 packets
                    // give Fail and 6 give Pass, unless a mode 1 or 2 packet was seen.
                    if (RP0List.Count > 5 && !modeFail)
                    {
                        PTX_CAL_001.UpdateTestResult(TestResult.Explicit_Pass);
                        
                    }

                    else
                    {
                        PTX_CAL_001.UpdateTestResult(TestResult.Explicit_Fail);
                    }
                    // Guarded because First and Last throw on an empty list; the mapped span runs
                    // from the first mode-0 start to the last mode-0 stop.
                    if (RP0List.Count > 0)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(PTX_CAL_001, RP0List.First().GlobalPktIndex, RP0List.First().dStartTime, RP0List.Last().dStopTime);
                    PTX_CAL_001.UpdateTestDesc("Tester sent " + RP0List.Count + " RP/0 packets");

                    qITest.AddTest(PTX_CAL_001);

                    QIMsg potentialend = null;

                    // listnum-2 trails the loop by one step, so each packet is compared with its
                    // predecessor; the first packet has none and is not timed.
                    int listnum = 1;
                    foreach (var rplst in RP0List)
                    {
                        // The response is searched for only among phase messages.
                        potentialend = ObjComm.objhelper.GetQImessageResponse(expectedphase.qIMsgs, rplst, MsgDecodedEnum.Unspecified_);
                        PTX_CAL_001_RPpackets = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify responses of RP/0 packets", 3);
                        // The gap check receives the same new result object as the response check
                        // below, with 1d, true and 0.1 as its other arguments.
                        if (listnum > 1)
                            ObjComm.objhelper.validateTimingbetweenMsgs(PTX_CAL_001_RPpackets, RP0List[listnum - 2], rplst, 1d, true, 0.1, false);
                        listnum++;
                        if (potentialend != null)
                        { 
                            // A reply of RP0, RP1, RP2, RP3 or RP4 passes; any other message type
                            // found as the response fails.
                            if (potentialend != null && potentialend.msgType == MsgType.RP0 || potentialend != null && potentialend.msgType == MsgType.RP1 || potentialend != null && potentialend.msgType == MsgType.RP2 || potentialend != null && potentialend.msgType == MsgType.RP3 || potentialend != null && potentialend.msgType == MsgType.RP4)
                            {
                                PTX_CAL_001_RPpackets.UpdateTestResult(TestResult.Explicit_Pass);
                            }

                            else
                                PTX_CAL_001_RPpackets.UpdateTestResult(TestResult.Explicit_Fail);

                            PTX_CAL_001_RPpackets.UpdateTestDesc("Response received for RP/0 packet at " + StaticHelpers.FormatTime(rplst.dStartTime) + " is " + potentialend.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(PTX_CAL_001_RPpackets, potentialend.GlobalPktIndex, potentialend.dStartTime, potentialend.dStopTime);
                        }
                        else
                        {
                            // With no response, the result fails with the packet's own start time,
                            // and no index or timing is mapped.
                            PTX_CAL_001_RPpackets.UpdateTestResult(TestResult.Explicit_Fail);
                            PTX_CAL_001_RPpackets.UpdateTestDesc("No response received for RP/0 packet at " + StaticHelpers.FormatTime(rplst.dStartTime));
                        }
                        qITest.AddTest(PTX_CAL_001_RPpackets);

                    }
                }
                else
                {
                    PTX_ENTRY_101.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase..");
                    PTX_ENTRY_101.UpdateTestResult(TestResult.Explicit_Fail);
                    qITest.AddTest(PTX_ENTRY_101);
                }

            }
            catch (Exception ex)
            {
                // On an exception, results already added stay in qITest, the error is logged with
                // the test id, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }

            return TestCaseRun;
        }

        /// <summary>
        /// Builds the communication prompt and the RP/0 prompt. The second element also carries
        /// AdPingMode_U8Val and 0, the same decoded field and value that ValidateSubTest uses to
        /// pick mode-0 packets.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> iFWstatusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement establishcomm = new StatusMessageElement(MsgType.Comm, false, 1);
            StatusMessageElement strcomdigdetact = new StatusMessageElement(MsgType._24_bit_Received_Power, false, 2, MsgDecodedEnum.AdPingMode_U8Val, 0);

            establishcomm.strReceivedExpData = "Tester establishes Communication with BSUT.";
            establishcomm.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

            iFWstatusMsgElements.Add(establishcomm);

            strcomdigdetact.strReceivedExpData = "Tester sent RP/0 data packet.";
            strcomdigdetact.strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!";
            iFWstatusMsgElements.Add(strcomdigdetact);

            return new StatusMessage(iFWstatusMsgElements, 2);
        }
    }
}
