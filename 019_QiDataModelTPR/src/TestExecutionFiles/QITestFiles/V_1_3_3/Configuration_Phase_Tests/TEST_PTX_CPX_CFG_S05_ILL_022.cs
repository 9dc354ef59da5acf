/*
 * Runs one power-transmitter configuration-phase test in which the tester sends an RP data packet
 * in mode 0 as an illegal command, then grades how the unit under test reacts. ExecuteTestcase
 * opens the controller link, primes the tester with decoded enum bytes plus three appended bytes,
 * waits until the configuration and RP packets are seen, and stores the capture in
 * qIvalidationhelpers. ValidateTest passes the first capture to ValidateSubTest. ValidateSubTest
 * finds the phase holding the RP packet, the identification/configuration phase before it and its
 * configuration packet, then attaches up to three sub-results: RP/0 content and ordering,
 * T_terminate, and the configuration packet. ExecuteTestcase must run first, or validation reports
 * Info.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using WelriNo;
using TelroTra;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S05_ILL_022 : TCExecutionAbstract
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

                return true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> PreValidationCheck() " + ex);
            }
            // Validation may always proceed, because both exits return true.
            return true;
        }
        public override bool ExecuteTestcase()
        {
            
            bool isSuccess = false;
            // The link is opened before the selection check, so Stop_Service closes it whether or
            // not the case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);// START THE CONNECTION BETWEEN DLL AND CONTROLLER
            // Only a selected case primes the tester and stores a capture, so a deselected case
            // leads ValidateTest into its Info branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region CASE-2: Illegal Command
                List<Byte> paramValues = new List<Byte>();
                paramValues = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_CFG_S05_ILL_022, -1);
                // Three bytes follow the decoded enum bytes. The first, 0x00, is the same value
                // that ValidateSubTest later expects in the RPP_Mode field.
                paramValues.Add(0x00);//RESTART
                paramValues.Add(0x3A);
                paramValues.Add(0x12);
                // The tester is primed with the extended byte list before the alignment message
                // and the Start prompt.
                ObjComm.StartTestCase_V_1_3(18, CoilType.PTx, SectionID.ID008, false, true, paramValues,
                    false, -1,
                                           true, 0, false, false, -1, QISpecVersion.v1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.UserMessageInformation, CoilType.PTx, true, true);// IF THE TEST CASE IS NEW , ALIGNMENT INFO 
                ObjComm.Pol_UserInteractions(TestAction.StartButton, CoilType.PTx, true, true);//PROMPT FOR START BUTTON AND WAIT TILL USER CLICKS ON START BUTTON
                // Waits, bounded by the one-minute timing parameter, until the configuration
                // packet and the RP packet listed by AddStatusMsgs are seen.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages are stored for ValidateTest, which reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
                #endregion
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);// STOP THE CONNECTION WITH CONTROLLER
            return isSuccess;
        }
        public override bool ValidateTest()
        {
            bool isSuccess = false;
            // With no stored capture, the overall result becomes Info with a re-run hint instead
            // of a verdict.
            if (qIvalidationhelpers.Count > 0)
            {
                isSuccess = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once ValidateSubTest has added its sub-tests, the object's own TestResult is
                // written back.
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
        /// Each missing phase or packet stops the search and adds only the sub-test for that step,
        /// as Info. An exception is logged and false is returned, and earlier sub-tests stay
        /// attached.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isSuccess = false;
            try
            {
                #region Case-2
                QITestResult rpp_test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 packet", 1);
                QITestResult T_term_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult cfg_pkt_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);
                double T_terminate = 0;

                //FIND THE EXPECTED PHASE
                QIPhaseControl expPhase_illegalcmd = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Unknown, 0, 1);
                // The illegal-command phase is searched as Phase_Type.Unknown. When none is found,
                // the outer else branch falls back to ValidateIllegalPacketsTermination.
                if (expPhase_illegalcmd != null)
                {
                    //FIND EXPECTED PACKET
                    QIMsg expPkt_illegalpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(expPhase_illegalcmd, MsgType.RP0, 1);
                    if (expPkt_illegalpkt != null)
                    {
                        // VerifyRPP checks the packet against mode 0x00 as soon as it is found,
                        // before either phase lookup, so sub-test 1 already carries its result if
                        // a later step fails.
                        ObjComm.objhelper.VerifyRPP(rpp_test, expPkt_illegalpkt, 0x00);

                        #region IDENTIFICATION

                        //PREVIOUS PHASE SHOULD BE CONFIGURATION PHASE
                        QIPhaseControl expectedPhase_Identify = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, expPhase_illegalcmd.index);
                        //EXPECTED MESSAGE FROM IDENTIFICATION PHASE SHOULD BE CONFIGURATION PACKET
                        if (expectedPhase_Identify != null)
                        {
                            // The configuration packet is taken from the
                            // identification/configuration phase found relative to the RP phase's
                            // index. The ordering check and sub-test 3 both depend on it.
                            QIMsg expectedPkt_Idenfy = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedPhase_Identify, MsgType.Configuration, 1);
                            if (expectedPkt_Idenfy != null)
                            {
                                #region RPP testresult update
                                //TESTRESULT FOR RPP
                                QIMsgElement mode = ObjComm.objhelper.GetQIdecodedElement(expPkt_illegalpkt.iMsgElements, MsgDecodedEnum.RPP_Mode);
                                // The RPP_Mode field must be 0x00, the byte appended at priming;
                                // any other mode leaves sub-test 1 at Info. Either way, the mode
                                // is recorded.
                                if (mode.ParamValue == 0x00)
                                {
                                    rpp_test.UpdateTestResult(TestResult.PASS);
                                    rpp_test.UpdateTestDesc("Tester sent RP data packet with mode as " + mode.ParamValue.ToString());
                                }
                                else
                                {
                                    rpp_test.UpdateTestResult(TestResult.Info);
                                    rpp_test.UpdateTestDesc("Tester sent RP data packet with mode as " + mode.ParamValue.ToString());
                                }

                                //IMMEDIATE MESSAGE SHOULD BE RPP
                                QIMsg immediate_msg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, expectedPkt_Idenfy, true, MsgDecodedEnum.CFG_Identification);
                                // The message right after the configuration packet must have the
                                // RP packet's type. This check updates sub-test 1 again, after the
                                // mode check, and adds it.
                                if (immediate_msg.msgType == expPkt_illegalpkt.msgType)
                                {
                                    rpp_test.UpdateTestResult(TestResult.PASS);
                                    rpp_test.UpdateTestDesc("RP packet is sent next after to CFG packet");
                                    qITest.AddTest(rpp_test);
                                }
                                else
                                {
                                    rpp_test.UpdateTestResult(TestResult.Info);
                                    rpp_test.UpdateTestDesc("RP packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(rpp_test);
                                }
                                #endregion

                                #region T_Terminate
                                // T_terminate comes first from the earliest idle status assertion
                                // after the RP packet, using coil voltage. Find returns the first
                                // match in list order.
                                AssersionMsg Idle_Msg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.SystemStatus_Idle_ST15 && x.dStartTime > expPkt_illegalpkt.dStartTime);

                                if (Idle_Msg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(T_term_Test, Idle_Msg, expPkt_illegalpkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    // With no idle assertion, the first Disc message after the RP
                                    // packet is the fallback end point.
                                    QIMsg next_disc_msg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Disc && x.dStartTime > expPkt_illegalpkt.dStartTime);
                                    if (next_disc_msg != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(T_term_Test, next_disc_msg, expPkt_illegalpkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // Neither an idle assertion nor a Disc follows the RP
                                        // packet, so sub-test 2 fails with this fixed text.
                                        T_term_Test.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        T_term_Test.UpdateTestResult(TestResult.FAIL);
                                    }
                                }

                                // Sub-test 2 is added whichever branch set its result.
                                qITest.AddTest(T_term_Test);
                                #endregion

                                //CONFIGURATION PACKET  FROM IDENTIFICATION
                                ObjComm.objhelper.VerifyConfigurationPacket(cfg_pkt_Test, expectedPkt_Idenfy);
                                // Sub-test 3 is reached with a verdict only when both phases and
                                // both packets were found.
                                qITest.AddTest(cfg_pkt_Test);
                            }
                            else
                            {
                                // With no configuration packet, only sub-test 3 is added, as Info,
                                // even though VerifyRPP has already run on sub-test 1.
                                cfg_pkt_Test.UpdateTestResult(TestResult.Info);
                                cfg_pkt_Test.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(cfg_pkt_Test);
                            }
                        }
                        else
                        {
                            // With no identification/configuration phase before the RP phase, only
                            // sub-test 3 is reported, as Info.
                            cfg_pkt_Test.UpdateTestResult(TestResult.Info);
                            cfg_pkt_Test.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(cfg_pkt_Test);
                        }

                        #endregion
                    }
                    else
                    {
                        // The phase exists but holds no RP packet, so only sub-test 1 is reported,
                        // as Info.
                        rpp_test.UpdateTestResult(TestResult.Info);
                        rpp_test.UpdateTestDesc("Tester unable to send RP/0 data packet");
                        qITest.AddTest(rpp_test);
                    }
                }
                else
                {
                    //ILLEGAL COMMAND NOT SENT BY TESTER -  FILE IST NOT PRIMED
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(rpp_test, qIvalidationhelper, (int)EnumHelper.GetMsgLengthfromEnum(MsgType.RP0));
                    // The fallback gives the helper sub-test 1, the whole capture and the RP0
                    // message length from the enum, then adds sub-test 1.
                    qITest.AddTest(rpp_test);
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Logged under the ValidateTest() tag although thrown inside ValidateSubTest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return isSuccess;
        }
        /// <summary>
        /// Lists the two packets the capture wait looks for, in order 1 and 2. Each has a received
        /// message and a not-yet-received prompt.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            #region 
            List<StatusMessageElement> msgElemnts = new List<StatusMessageElement>();
            StatusMessageElement strElement = new StatusMessageElement(MsgType.Configuration, false, 1);
            strElement.strReceivedExpData = "Tester sent Configuration packet.";
            strElement.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            msgElemnts.Add(strElement);

            StatusMessageElement strElement1 = new StatusMessageElement(MsgType.RP0, false, 2);
            strElement1.strReceivedExpData = "Tester sent RP data packet.";
            strElement1.strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!";
            msgElemnts.Add(strElement1);

            // The count 2 equals the number of elements added above.
            return new StatusMessage(msgElemnts, 2);
            #endregion
        }


        #endregion
    }
}
