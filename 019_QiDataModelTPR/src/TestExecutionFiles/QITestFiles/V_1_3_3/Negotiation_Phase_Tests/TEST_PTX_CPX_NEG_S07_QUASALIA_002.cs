/*
 * Runs one negotiation-phase compliance case and judges the captured Qi packet trace.
 * ExecuteTestcase starts the service, asks the operator to set and remove coupling, and waits
 * while AddStatusMsgs drives the on-screen prompts. It then stores the captured messages in
 * qIvalidationhelpers. ValidateTest hands the first stored helper to ValidateSubTest, which adds
 * up to three sub-results: a second RP packet in the phase holding repeated digital pings, the NEG
 * bit of the configuration packet before that phase, and a digital ping following that
 * configuration packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using TelroTraTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_QUASALIA_002 : TCExecutionAbstract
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
            var bRet = false;

            // The service is started before the selection check and stopped at the end either way,
            // so an unselected case still opens and closes it without capturing anything.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0xdf);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the case for Section 9.0 of QI v1.3.3 with the resonant coil; the
                // remaining positional arguments are framework options passed as they stand.
                ObjComm.StartTestCase_V_1_3(2, CoilType.RESONANT, SectionID.SECTION_9_0,
                    false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.QIv1_3_3);

                // The operator is asked to couple the standard BSUT1 coil and then remove the
                // resonant coil, in that order, before capture begins.
                ObjComm.Pol_UserInteractions(TestAction.SetCoupling, CoilType.STD_BSUT1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoupling, CoilType.RESONANT, true, true, false);

                // Waits using the two-minute timing parameter while the prompts from AddStatusMsgs
                // are shown; the collected packets are then read through Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // ValidateTest looks for this entry; an unselected case adds none, so validation
                // reports Aborted.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NI, CoilType.RESONANT));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return bRet;
        }

        public override bool ValidateTest()
        {
            var bRet = false;

            // An empty helper list means nothing was captured, so the case is marked Aborted with
            // a rerun hint instead of being validated.
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-applies the result that the result object holds once ValidateSubTest has
                // added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bRet;
        }
        /// <summary>
        /// Validates Sub Test 
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns success/failure></returns>        

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;

            try
            {
                // The second argument numbers each sub-result; these three are 1, 2 and 3.
                var rpPingTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Second RP packet", 0x1);

                var cfgPacketTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration packet", 0x2);

                var rpFirstPacketTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify First RP packet", 0x3);

                QIPhaseControl NegPhase = null;

                // Every phase is checked, and a later match replaces an earlier one. NegPhase
                // therefore ends as the last phase with at least two digital pings. For example,
                // phases holding 1, 3 and 2 pings leave the third phase selected.
                foreach (var v in qIvalidationhelper.QIPhaseControl)
                {
                    if (v.qIMsgs.FindAll(x => x.msgType == MsgType.DIGITAL_PING).Count > 0x1)
                        NegPhase = v;
                }

                if (NegPhase != null)
                {
                    // The pings are collected again through the helper, and the pass test below
                    // counts this list, not the FindAll result.
                    List<QIMsg> qIMsgList = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(NegPhase.qIMsgs, MsgType.DIGITAL_PING);

                    // Index 1 is the second ping, whose packet index and start time are reported
                    // on a pass.
                    if (qIMsgList.Count >= 0x2)
                    {
                        rpPingTestResult.UpdateTestResult(TestResult.PASS);

                        rpPingTestResult.UpdateTestDesc("Second RP packet is observed at " + StaticHelpers.FormatTime(qIMsgList[1].dStartTime, Units.SECONDS));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(rpPingTestResult, qIMsgList[1].GlobalPktIndex, qIMsgList[1].dStartTime, qIMsgList[1].dStopTime);
                    }
                    else
                    {
                        rpPingTestResult.UpdateTestResult(TestResult.FAIL);

                        // On failure the first ping, when there is one, is still mapped so that it
                        // can be located in the trace.
                        if (qIMsgList.Count > 0)
                            ModuleHelperTPR.Map_TestResult_Index_Timing(rpPingTestResult, qIMsgList.First().GlobalPktIndex, qIMsgList.First().dStartTime, qIMsgList.First().dStopTime);

                        rpPingTestResult.UpdateTestDesc("Tester unable to send second RP packet,Verify the setup and rerun");
                    }

                    qITest.AddTest(rpPingTestResult);

                    // Looks for the identification and configuration phase that comes before the
                    // chosen phase's index, where the configuration packet is expected.
                    var identificationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, NegPhase.index);
                    if (identificationPhase != null)
                    {
                        var cfgPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(identificationPhase, MsgType.Configuration, 0x1);
                        if (cfgPacket != null)
                        {
                            var negPacket = ObjComm.objhelper.GetQIdecodedElement(cfgPacket.iMsgElements, MsgDecodedEnum.Neg);
                            // A NEG value of 1 passes; any other value marks this sub-result
                            // Aborted, not FAIL.
                            if (negPacket.ParamValue == 0x1)
                                cfgPacketTestResult.UpdateTestResult(TestResult.PASS);
                            else
                                cfgPacketTestResult.UpdateTestResult(TestResult.Aborted);

                            cfgPacketTestResult.UpdateTestDesc("Tester send configuration packet with NEG bit as " + negPacket.ParamValue.ToString());

                            ModuleHelperTPR.Map_TestResult_Index_Timing(cfgPacketTestResult, cfgPacket.GlobalPktIndex, cfgPacket.dStartTime, cfgPacket.dStopTime);

                            qITest.AddTest(cfgPacketTestResult);

                            // Reads two packets from the full capture, starting at the
                            // configuration packet's message index. The entry at index 1 must be a
                            // digital ping for the first RP check to pass.
                            var confi = ObjComm.objhelper.GetListofPacketsFromaIndex(qIvalidationhelper.qIMsgs, cfgPacket.iMsgInd, 0x2);

                            if (confi[0x1]?.msgType == MsgType.DIGITAL_PING)
                            {
                                rpFirstPacketTestResult.UpdateTestDesc("RP8 packet is sent after CFG packet");
                                rpFirstPacketTestResult.UpdateTestResult(TestResult.PASS);
                                // Timing is mapped from the first entry of that list.
                                if (confi.Count > 0)
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(rpFirstPacketTestResult, confi.First().GlobalPktIndex, confi.First().dStartTime, confi.First().dStopTime);
                            }
                            else
                            {
                                rpFirstPacketTestResult.UpdateTestDesc("RP8 packet is not sent immediately after CFG packet, Verify the setup and rerun");
                                rpFirstPacketTestResult.UpdateTestResult(TestResult.FAIL);
                            }

                            qITest.AddTest(rpFirstPacketTestResult);
                        }
                        else
                        {
                            // A missing configuration packet ends validation with only the RP and
                            // configuration sub-results reported.
                            cfgPacketTestResult.UpdateTestDesc("Tester unable to send Configuration packet,Verify the setup and rerun");
                            cfgPacketTestResult.UpdateTestResult(TestResult.Aborted);
                            qITest.AddTest(cfgPacketTestResult);
                        }
                    }
                    else
                    {
                        cfgPacketTestResult.UpdateTestDesc("BSUT could not enter into Identification and configuration Phase,Verify the setup and rerun");
                        cfgPacketTestResult.UpdateTestResult(TestResult.Aborted);
                        qITest.AddTest(cfgPacketTestResult);
                    }

                }
                else
                {
                    // With no multi-ping phase, a power transfer phase holding a digital ping
                    // counts as FAIL, because the tester moved on without two pings. If there is
                    // no such phase, no ping was seen and the result is Aborted.
                    NegPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0x0, 0x0, MsgType.DIGITAL_PING);
                    if (NegPhase != null)
                    {
                        rpPingTestResult.UpdateTestResult(TestResult.FAIL);
                        rpPingTestResult.UpdateTestDesc("Tester entered PT phase and unable to send atleast 2 RP8 packets.");
                    }
                    else
                    {
                        rpPingTestResult.UpdateTestResult(TestResult.Aborted);
                        rpPingTestResult.UpdateTestDesc("Tester unable to send first RP8 packet.");
                    }
                    qITest.AddTest(rpPingTestResult);
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged; sub-results added before the exception stay on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.OPERATIONAL, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + e);
            }
            return bRet;
        }

        /// <summary>
        /// Builds three prompts shown while waitforvalidMsgs runs: configuration, signal strength
        /// and the reserved digital ping type. They are numbered 1 to 3, and 3 is given to
        /// StatusMessage along with the list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ObjstatusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement strMsgs1 = new StatusMessageElement(MsgType.Configuration, false, 0x1, MsgDecodedEnum.QI_PROTOCOL);
            strMsgs1.strReceivedExpData = "Tester sent CFG data packet.";
            strMsgs1.strNotreceivedExpData = "Tester yet to send CFG data packet, please adjust the coil!";
            ObjstatusMessageElements.Add(strMsgs1);

            StatusMessageElement strMsgs2 = new StatusMessageElement(MsgType.SIG_STR, false, 0x2, MsgDecodedEnum.QI_PROTOCOL);
            strMsgs2.strReceivedExpData = "Tester established Communication with BSUT.";
            strMsgs2.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            ObjstatusMessageElements.Add(strMsgs2);

            StatusMessageElement strMsgs3 = new StatusMessageElement(MsgType.Rsrvd_DIGITAL_PING, false, 0x3, MsgDecodedEnum.QI_PROTOCOL);
            strMsgs3.strReceivedExpData = "Tester sent RP8 data packet.";
            strMsgs3.strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!";
            ObjstatusMessageElements.Add(strMsgs3);

            return new StatusMessage(ObjstatusMessageElements, 0x3);
        }
    }
}
