/*
 * Checks a captured power-transfer session for ADT traffic. ExecuteTestcase runs one capture and
 * stores its messages as a single QIvalidationhelper, and ValidateTest passes that first helper to
 * ValidateSubtest. ValidateSubtest narrows the attach/detach messages to AD-category packets and
 * keeps at most the first 1000. From that list it derives up to four subtests: packet count,
 * authentication within 250 packets, ATN answers to ADT packets, and whether each ATN-answered
 * pair is byte-identical. A subtest is added to the case's result object only on the branches that
 * reach it, so the reported set varies with the capture.
 */
using AppFrameWork;
using WelvoTra.TestExecutionFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WelvoTra;
using static QiDataResultsModel.CommonHelper;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_ADT_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Setting pTPhaseCheck here puts the flag in place as soon as the case object exists,
        /// before any execution or validation runs.
        /// </summary>
        public PRX_CPX_POW_S11_ADT_002()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            bool Executestatus = false;
            // Start_Service and Stop_Service bracket the run. The stop call sits outside the
            // selection check, so it runs even when the case is not selected and nothing is
            // captured.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The section, the numeric arguments and the baseline coil type select what the
                // harness runs. The next two calls collect the messages it produces.
                ObjComm.startTestCase_V201(SectionID_V201.Section_11, 10, 1, CoilType.Baseline);
                // Waits for messages using the ten-minute timing parameter and the empty
                // status-message set built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper is added per executed run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // Returns false on every path. The outcome of the run is carried by
            // qIvalidationhelpers.
            return Executestatus;
        }
        public override bool ValidateTest()
        {
            bool Validatestatus = false;

            try
            {
                // An empty helper list means nothing was captured, for example because the case
                // was not selected. The case is then marked NA instead of being validated.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // After ValidateSubtest has added its subtests, the object's current result is
                    // passed back through UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                    testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (System.Exception e)
            {
                // Exceptions are logged with the method name and swallowed, so any results set
                // before the exception remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, $"{MethodBase.GetCurrentMethod().Name} {e}");
            }
            return Validatestatus;
        }
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // The four subtests are created up front with ids 1 to 4. None is recorded unless a
            // branch below calls AddTest for it.
            QITestResult itest1 = new($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PRx sent 1000 data packets",1);
            QITestResult itest2 = new($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ATN response for every second ADT packet", 2);
            QITestResult itest3 = new($"{testCase.TestDetailsfromSpecVersion._testID} : Verify two identical ADT data packets",3);
            QITestResult itest4 = new($"{testCase.TestDetailsfromSpecVersion._testID} : PRx to initiate Authentication within 250 data packet",4);
            try
            {
                //fetch all the attached an detached data packets from allmessages
                List<iMsg> AllAD_Pkts = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                // If there are no attach/detach messages, the whole case is set to NA with no
                // subtests.
                if (AllAD_Pkts.Count > 0)
                {

                    //fetch all the adt's from that list by linq of msgcategory
                    List<QIMsg> filAD_Pkts = (from msg in AllAD_Pkts
                                              where msg.msgCategory == MsgCategory.AD
                                              select msg).Cast<QIMsg>().ToList();

                    //if the adt's count is greater than 1000 then take the 1st 1000 packets into an another list
                    if (filAD_Pkts?.Count > 0)
                    {
                        List<QIMsg> ADtPkts = filAD_Pkts;
                        // More than 1000 packets is required for PASS; a capture of exactly 1000
                        // goes to the else branch and is reported NA. Example: 1500 AD packets
                        // gives PASS, and ADtPkts holds packets 0 to 999. 600 packets gives NA,
                        // and all 600 are kept for the later checks.
                        if (filAD_Pkts.Count > 1000)
                        {
                            ADtPkts = filAD_Pkts.GetRange(0, 1000);

                            itest1.UpdateTestResult(TestResult.PASS);
                            itest1.UpdateTestDesc($"TPT logged 1000 data packets");
                        }
                        else
                        {
                            itest1.UpdateTestDesc($"TPT logged {ADtPkts.Count} data packets");
                            itest1.UpdateTestResult(TestResult.NA);
                        }
                        // Maps subtest 1 to the span from the first kept packet's start to the
                        // last kept packet's stop. The list is non-empty here, so the zero
                        // fallbacks are never used.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, ADtPkts?.FirstOrDefault()?.GlobalPktIndex ?? 0, ADtPkts?.FirstOrDefault()?.dStartTime ?? 0, ADtPkts?.LastOrDefault()?.dStopTime ?? 0);
                        testobj.AddTest(itest1, true);


                        //look for authentication within the first 250 packets
                        if (ADtPkts.Count > 250)
                        {
                            List<QIMsg> after250 = ADtPkts;
                            after250 = ADtPkts.GetRange(0, 250);
                            // Find returns the first of the first 250 packets whose type is in
                            // allADTpackets. That packet is what the PASS result is mapped to.
                            QIMsg AuthMsg = after250.Find(x => allADTpackets.Contains(x.msgType));

                            if (AuthMsg != null)
                            {
                                itest4.UpdateTestResult(TestResult.PASS);
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest4, AuthMsg, $"PRx initiated Authentication in the first 250 data packets");
                            }
                            else
                            {
                                itest4.UpdateTestResult(TestResult.NA);
                                itest4.UpdateTestDesc($"PRx failed to initiate Authentication in the first 250 data packets");
                            }
                            testobj.AddTest(itest4, true);
                        }
                        // take all the adt message packets
                        List<QIMsg> RPX_ADT_Pkts = ADtPkts.Where(x => allADTpackets.Contains(x.msgType)).ToList();
                        //pairs of packets answered with atn
                        List<List<QIMsg>> AtnresPattern = new List<List<QIMsg>>();
                        QIMsg TPXFirstAtn = null;
                        // Checks each ADT packet's response in order. An ATN response pairs that
                        // packet with the next one and advances i an extra step, so pairs never
                        // overlap. Example with A, B, C, D: if A and C are answered with ATN, the
                        // pairs are (A,B) and (C,D). If only B is answered, the single pair is
                        // (B,C), and D is then checked on its own.
                        for (int i = 0; i < RPX_ADT_Pkts.Count; i++)
                        {
                            QIMsg itest1msg = RPX_ADT_Pkts[i];
                            //verify for the atn i.e, TPT response for every second ADT packet
                            QIMsg TPTATNAckmsg = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, itest1msg, MsgDecodedEnum.Error_Code);
                            if (TPTATNAckmsg != null)
                            {
                                if (TPTATNAckmsg.msgType == MsgType.ATN)
                                {
                                    // Keeps the first ATN seen so the PASS result of subtest 2 can
                                    // be mapped to it.
                                    if(TPXFirstAtn==null)
                                        TPXFirstAtn = TPTATNAckmsg;

                                    // One ATN response is enough to set subtest 2 to PASS, and
                                    // nothing later in the loop resets it.
                                    itest2.UpdateTestResult(TestResult.PASS);
                                    // An ATN answering the last ADT packet sets PASS but forms no
                                    // pair, because no packet follows it.
                                    if (i + 1 < RPX_ADT_Pkts.Count)
                                    {
                                        QIMsg nextItest = RPX_ADT_Pkts[i + 1];
                                        List<QIMsg> Atnrespat =
                                            new List<QIMsg>() { itest1msg, nextItest };
                                        AtnresPattern.Add(Atnrespat);
                                        i++;
                                    }

                                }

                            }
                        }
                        if (AtnresPattern.Count > 0)
                        {
                            QIMsg pkt1QImsg = null, pkt2QImsg = null;

                            foreach (List<QIMsg> atnlist in AtnresPattern)
                            {
                                //similar packets
                                pkt1QImsg = atnlist[0]; pkt2QImsg = atnlist[1];
                                // A pair counts as identical when the message types match and the
                                // raw byte lists are equal element by element.
                                if (pkt1QImsg.msgType == pkt2QImsg.msgType && pkt1QImsg.PktByteList.SequenceEqual(pkt2QImsg.PktByteList))
                                {
                                    itest3.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    // The first mismatching pair fails subtest 3 and is mapped
                                    // from its first packet's start to its second packet's start.
                                    // It is added immediately and the scan stops, so later pairs
                                    // are not examined.
                                    itest3.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(itest3, pkt1QImsg?.GlobalPktIndex ?? 0, pkt1QImsg?.dStartTime ?? 0, pkt2QImsg?.dStartTime ?? 0, $"Logged data pair consists of different data packets (header and/or data content)");
                                    testobj.AddTest(itest3, true);
                                    break;
                                }
                            }
                            if (itest2.TestResult == TestResult.PASS)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest2, TPXFirstAtn, $"TPT responded with ATN to every second ADT data packet");
                            }
                            else
                            {
                                itest2.UpdateTestResult(TestResult.NA);
                                itest2.UpdateTestDesc($"TPT failed to send ATN response to every second ADT data packet");
                            }
                            testobj.AddTest(itest2, true);

                            // PASS here means every pair matched. The mapping uses pkt1QImsg and
                            // pkt2QImsg left from the final loop pass, which is the last pair. On
                            // FAIL, subtest 3 was already added inside the loop, so it is not
                            // added again.
                            if (itest3.TestResult == TestResult.PASS)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest3, pkt1QImsg.GlobalPktIndex, pkt1QImsg.dStartTime, pkt2QImsg.dStopTime, $"All logged data packet pairs consist of two identical ADT data packets (both header and Data content)");
                                testobj.AddTest(itest3, true);
                            }
                        }
                        else
                        {
                            // When no pair was formed, itest2 passes only if an ATN was found, and
                            // itest3 is never added.
                            itest2.UpdateTestResult(TPXFirstAtn != null ? TestResult.PASS : TestResult.NA);
                            itest2.UpdateTestDesc($"TPT has not logged a pair of ADT data packets");
                            testobj.AddTest(itest2, true);
                        }

                    }
                    else
                    {
                        // If AD-category filtering found nothing, the whole case is set to NA with
                        // no subtests.
                        testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc($"TPT unable to log Data packets");
                    }

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NA);
                    testobj.UpdateTestDesc($"TPT unable to send the Digital Ping");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, $"{MethodBase.GetCurrentMethod().Name} {e}");
            }
        }
        /// <summary>
        /// Builds a status-message set with no elements, which waitforvalidMsgs receives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();
            return new StatusMessage(lstStatusMsgs);
        }
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// This override returns true without checking anything. The actual checks run in
        /// ValidateSubtest, which ValidateTest calls directly.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
