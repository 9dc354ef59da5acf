/*
 * Runs one power-transmitter configuration-phase test in which the tester sends a WPID/lo data
 * packet as an illegal command, then grades how the unit under test reacts. ExecuteTestcase opens
 * the controller link, primes the tester with the decoded case parameters, waits until the
 * configuration and WPID/lo packets are seen, and stores the captured messages in
 * qIvalidationhelpers. ValidateTest hands the first stored capture to ValidateSubTest.
 * ValidateSubTest locates the illegal-command phase, the identification/configuration phase before
 * it, and their packets, then attaches up to three numbered sub-results: WPID/lo content and
 * ordering, T_terminate, and the configuration packet. ExecuteTestcase has to run first, or
 * ValidateTest finds an empty list and reports Info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using WelriNo;
using TelroTra;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S05_ILL_021 : TCExecutionAbstract
    {

        #region Execution
        public override void PreExecutionCheck()
        {
            try
            {

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> PreExecutionCheck() " + ex);
            }
        }
        public override bool PreValidationCheck()
        {
            try
            {
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> PreValidationCheck() " + ex);
            }
            // Validation may always proceed: true is returned on every path.
            return true;
        }
        public override bool ExecuteTestcase()
        {

            bool isSuccess = false;
            // The link is opened before the selection check, so the Stop_Service call at the end
            // runs for selected and deselected cases alike.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);// START THE CONNECTION BETWEEN DLL AND CONTROLLER
            // Only a selected case talks to the tester and stores a capture, so a deselected case
            // leaves qIvalidationhelpers empty and ValidateTest takes its Info branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region CASE-1: Illegal Command
                List<Byte> paramValues = new List<Byte>();
                // The parameter bytes come only from this case's enum entry, with nothing
                // appended, unlike the RP cases, which add three bytes after decoding.
                paramValues = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_CFG_S05_ILL_021, -1);
                // The tester is primed before the user is shown the alignment information and
                // asked to press Start.
                ObjComm.StartTestCase_V_1_3(18, CoilType.PTx, SectionID.ID008, false, true, paramValues, false, -1,
                                           true, 0, false, false, -1, QISpecVersion.v1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.UserMessageInformation, CoilType.PTx, true, true);// IF THE TEST CASE IS NEW , ALIGNMENT INFO 
                ObjComm.Pol_UserInteractions(TestAction.StartButton, CoilType.PTx, true, true);//PROMPT FOR START BUTTON AND WAIT TILL USER CLICKS ON START BUTTON
                // Waits, bounded by the one-minute timing parameter, for the two packets listed by
                // AddStatusMsgs, the configuration packet first and the WPID/lo packet second.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Whatever was captured by the time the wait ended is wrapped here, and
                // ValidateTest reads only the first entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
                #endregion
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);// STOP THE CONNECTION WITH CONTROLLER
            return isSuccess;
        }
        public override bool ValidateTest()
        {
            bool isSuccess = false;
            // An empty list means no capture was stored, and the overall result becomes Info with
            // a re-run hint rather than FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                isSuccess = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After ValidateSubTest has added its sub-tests to the same object, its current
                // TestResult is written back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Info);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return isSuccess;
        }
        /// <summary>
        /// Each missing phase or packet ends the search at that step, so only the sub-test tied to
        /// that step is added, with Info. An exception is logged and false is returned, and
        /// sub-tests added before the exception stay on qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isSuccess = false;
            try
            {
                #region Case-1
                QITestResult Tbswpid_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID/lo packet", 1);
                QITestResult T_term_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult cfg_pkt_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);
                double T_terminate = 0;

                //FIND THE EXPECTED PHASE
                QIPhaseControl expPhase_illegalcmd = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiData_Analysis_through_illegalCmd_Analysis, 0, 1);
                // With no illegal-command-analysis phase, the outer else branch judges the capture
                // through ValidateIllegalPacketsTermination instead.
                if (expPhase_illegalcmd != null)
                {
                    //FIND EXPECTED PACKET
                    QIMsg expPkt_illegalpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(expPhase_illegalcmd, MsgType.WpidLoDataPkt, 1);
                    // The phase exists but holds no WPID/lo packet, so only sub-test 1 is
                    // reported, as Info.
                    if (expPkt_illegalpkt != null)
                    {
                        #region T_terminate and PTU enters Configuration
                        //T_TERMINATE AND PTU ENTERS CONFIG

                        //PREVIOUS PHASE SHOULD BE CONFIGURATION PHASE
                        QIPhaseControl expectedPhase_Identify = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, expPhase_illegalcmd.index);
                        //EXPECTED MESSAGE FROM IDENTIFICATION PHASE SHOULD BE CONFIGURATION PACKET
                        if (expectedPhase_Identify != null)
                        {
                            // The configuration packet is taken from the
                            // identification/configuration phase found relative to the
                            // illegal-command phase's index. Both the ordering check and sub-test
                            // 3 rely on it.
                            QIMsg expectedPkt_Idenfy = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedPhase_Identify, MsgType.Configuration, 1);
                            if (expectedPkt_Idenfy != null)
                            {
                                #region WPID/lo testresult update
                                //TESTRESULT FOR WPID/LO pkt

                                QIMsgElement wpid_id = ObjComm.objhelper.GetQIdecodedElement(expPkt_illegalpkt.iMsgElements, MsgDecodedEnum.WPID_data);
                                QIMsgElement wpid_CRC = ObjComm.objhelper.GetQIdecodedElement(expPkt_illegalpkt.iMsgElements, MsgDecodedEnum.WPID_CRC);
                                // The content check passes only when the WPID data and its CRC
                                // both equal these two constants exactly; otherwise sub-test 1 is
                                // Info. Either way, the values and the send time are written into
                                // the description.
                                if (wpid_id.ParamValue == 0x238EA1 && wpid_CRC.ParamValue == 0x53C6)
                                {
                                    Tbswpid_Test.UpdateTestResult(TestResult.PASS);
                                    Tbswpid_Test.UpdateTestDesc("Tester sent WPID data packet is " + wpid_id.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(expPkt_illegalpkt.dStartTime));
                                    Tbswpid_Test.UpdateTestDesc("Tester sent WPID packet With CRC value " + wpid_CRC.ParamValue.ToString());
                                }
                                else
                                {
                                    Tbswpid_Test.UpdateTestResult(TestResult.Info);
                                    Tbswpid_Test.UpdateTestDesc("Tester sent WPID data packet is " + wpid_id.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(expPkt_illegalpkt.dStartTime));
                                    Tbswpid_Test.UpdateTestDesc("Tester sent WPID packet With CRC value " + wpid_CRC.ParamValue.ToString());
                                }

                                //IMMEDIATE MESSAGE SHOULD BE WPID/LO 
                                QIMsg immediate_msg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, expectedPkt_Idenfy, true, MsgDecodedEnum.CFG_Identification);

                                //map immediate pkt from controller
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Tbswpid_Test, immediate_msg.GlobalPktIndex, immediate_msg.dStartTime, immediate_msg.dStopTime);
                                // The packet and timing of the message that follows the
                                // configuration packet have already been mapped onto sub-test 1.
                                // This ordering check then updates sub-test 1 a second time, after
                                // the content check, and adds it.
                                if (immediate_msg.msgType == expPkt_illegalpkt.msgType)
                                {
                                    Tbswpid_Test.UpdateTestResult(TestResult.PASS);
                                    Tbswpid_Test.UpdateTestDesc("WPID packet is sent next after to CFG packet");
                                    qITest.AddTest(Tbswpid_Test);
                                }
                                else
                                {
                                    Tbswpid_Test.UpdateTestResult(TestResult.Info);
                                    Tbswpid_Test.UpdateTestDesc("WPID packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(Tbswpid_Test);
                                }
                                #endregion

                                #region T_Terminate
                                // T_terminate comes first from the earliest idle status assertion
                                // that starts after the illegal packet, measured from coil
                                // voltage. List.Find returns the first match in list order.
                                AssersionMsg Idle_Msg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.SystemStatus_Idle_ST15 && x.dStartTime > expPkt_illegalpkt.dStartTime);

                                if (Idle_Msg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(T_term_Test, Idle_Msg, expPkt_illegalpkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    // If there is no idle assertion, the first Disc message after
                                    // the illegal packet is used for the measurement instead.
                                    QIMsg next_disc_msg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Disc && x.dStartTime > expPkt_illegalpkt.dStartTime);
                                    if (next_disc_msg != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(T_term_Test, next_disc_msg, expPkt_illegalpkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // Neither an idle assertion nor a Disc follows the illegal
                                        // packet, so sub-test 2 fails with this fixed description.
                                        T_term_Test.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        T_term_Test.UpdateTestResult(TestResult.FAIL);
                                    }
                                }

                                // Sub-test 2 is added whichever of the three branches set its
                                // result.
                                qITest.AddTest(T_term_Test);
                                #endregion

                                //CONFIGURATION PACKET  FROM IDENTIFICATION
                                ObjComm.objhelper.VerifyConfigurationPacket(cfg_pkt_Test, expectedPkt_Idenfy);
                                // Sub-test 3 is verified against the configuration packet found
                                // above, and it is reached only when both phases and both packets
                                // exist.
                                qITest.AddTest(cfg_pkt_Test);
                            }
                            else
                            {
                                // With no configuration packet, only sub-test 3 is reported, as
                                // Info, and sub-tests 1 and 2 are never added.
                                cfg_pkt_Test.UpdateTestResult(TestResult.Info);
                                cfg_pkt_Test.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(cfg_pkt_Test);
                            }
                        }
                        else
                        {
                            // With no identification/configuration phase before the illegal
                            // command, only sub-test 3 is added, as Info.
                            cfg_pkt_Test.UpdateTestResult(TestResult.Info);
                            cfg_pkt_Test.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(cfg_pkt_Test);
                        }
                        #endregion
                    }
                    else
                    {
                        Tbswpid_Test.UpdateTestResult(TestResult.Info);
                        Tbswpid_Test.UpdateTestDesc("Tester unable to send WPID/lo data packet");
                        qITest.AddTest(Tbswpid_Test);
                    }
                }
                else
                {
                    //ILLEGAL COMMAND NOT SENT BY TESTER -  FILE IST NOT PRIMED
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Tbswpid_Test, qIvalidationhelper, (int)EnumHelper.GetMsgLengthfromEnum(MsgType.WpidLoDataPkt));
                    // The helper receives sub-test 1, the whole capture and the WPID/lo message
                    // length from the enum, and sub-test 1 is then added.
                    qITest.AddTest(Tbswpid_Test);
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Logged under the ValidateTest() tag even though it is thrown inside
                // ValidateSubTest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Lists what waitforvalidMsgs watches for. Each element pairs a packet type with the text
        /// shown once it arrives and the prompt shown while it is missing, and the numbers 1 and 2
        /// give their order.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            #region 
            List<StatusMessageElement> msgElemnts = new List<StatusMessageElement>();
            StatusMessageElement strElement = new StatusMessageElement(MsgType.Configuration, false, 1);
            strElement.strReceivedExpData = "Tester sent Configuration packet.";
            strElement.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            msgElemnts.Add(strElement);

            StatusMessageElement strElement1 = new StatusMessageElement(MsgType.WpidLoDataPkt, false, 2);
            strElement1.strReceivedExpData = "Tester sent WPID/lo data packet.";
            strElement1.strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!";
            msgElemnts.Add(strElement1);

            // The count of 2 passed here equals the number of elements added above.
            return new StatusMessage(msgElemnts, 2);
            #endregion
        }

        #endregion

    }
}
