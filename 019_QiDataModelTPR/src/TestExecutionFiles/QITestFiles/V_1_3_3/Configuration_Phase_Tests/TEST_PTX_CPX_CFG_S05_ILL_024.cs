/*
 * Runs one configuration-phase compliance case on the transmitter coil. It sends a request
 * payload, prompts the operator to place the device, waits for a configuration packet followed by
 * a packet of the illegal-packet type, then grades the capture. ExecuteTestcase must run first,
 * because it is the only place that adds the helper to qIvalidationhelpers, which ValidateTest
 * hands to ValidateSubTest. ValidateSubTest locates the operating phase and the identification and
 * configuration phase before it, then fills up to three sub-results: the data packet and its mode,
 * the termination time, and the configuration packet.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S05_ILL_024 : TCExecutionAbstract
    {
        #region TEST_FUNCTIONS_#1
        #region Overriden Methods
        /// <summary>
        /// To execute pre validation checks before actual testcase run
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns true unconditionally, so this check never stops validation.
        /// </summary>
        public override Boolean PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // ret is not assigned after this line, so the method returns false on every path; the
            // capture reaches validation through qIvalidationhelpers instead.
            bool ret = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected case still opens and closes it with nothing captured, and ValidateTest
            // then reports a setup failure.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> lCapability = new List<Byte>();
                // The payload is the encoded request followed by three bytes; the first of them,
                // 02, equals the mode value that ValidateSubTest compares against and passes to
                // VerifyRPP.
                lCapability = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.BCID_SIZE_REQUEST_TLV);
                lCapability.Add(02);
                lCapability.Add(0x3A);
                lCapability.Add(0x12);
                // The case starts with the payload before the two operator prompts, and the wait
                // comes after both, so the captured messages span the whole exchange.
                ObjComm.StartTestCase_V_1_3((Int32)(SpecVersionIds.RP_PTX_ID_0), CoilType.PTX_COIL, SectionID.FIRMWARE_UPDATE, false, true, lCapability);
                ObjComm.Pol_UserInteractions(TestAction.INSERT_BSUT, CoilType.PTX_COIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.MOVE_COIL_INTO_POSITON, CoilType.PTX_COIL, true, true);
                // Blocks using the two timing values and the update count, with the expectations
                // from AddStatusMsgs driving the prompts shown while packets are still missing.
                ObjComm.waitforvalidMsgs(ObjComm.QITimingParameters._10Sec_Delay, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper, tagged as step 1, is added per run, and ValidateTest reads only
                // index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TEST_STEP_1, AppFrameWork.CoilType.PTX_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        public override bool ValidateTest()
        {
            bool ret = false;
            // An empty list means ExecuteTestcase did not run or the case was not selected, so
            // nothing is graded and a setup failure is recorded.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Applies the result object's current result to itself again once ValidateSubTest
                // has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_SETUP_FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return ret;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;

            try
            {
                // All three sub-results are built up front, but each is added to qITest only on
                // the paths that reach it, so a failed early lookup reports one sub-result instead
                // of three.
                QITestResult qITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/2 packet", 1);
                QITestResult qITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult qITest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);
                double T_terminate = 0.0;
                // Everything below is measured relative to this operating phase; when none is
                // found, the else branch grades termination from the illegal-packet length
                // instead.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.OPERATING, 0, 1, MsgType.UPDTTYPE_UNDEFINED);
                if (qIPhaseControl != null)
                {
                    // The data packet is searched for only inside the operating phase found above.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.PWRLOSS_ILLEGALPACKETS, 1);
                    if (Illegal_pkt != null)
                    {
                        ObjComm.objhelper.VerifyRPP(qITest1, Illegal_pkt, 2);
                        // The configuration packet must come from the identification and
                        // configuration phase that precedes the operating phase's index.
                        QIPhaseControl PreviousQiPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qIPhaseControl.index);
                        if (PreviousQiPhase != null)
                        {
                            QIMsg previousqimsg = ObjComm.objhelper.GetExpectedPacketfromPhase(PreviousQiPhase, MsgType.CFGTYPE, 1);
                            if (previousqimsg != null)
                            {
                                // The mode field decides qITest1 first, and the adjacency check
                                // below writes qITest1 again afterwards.
                                QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, AppFrameWork.MsgDecodedEnum.QI_F1_RP_PACKET_MODE);
                                if (qIMsgElement.ParamValue == 02)
                                {
                                    qITest1.UpdateTestResult(TestResult.PASS);
                                    qITest1.UpdateTestDesc("Tester sent RP data packet with mode as " + qIMsgElement.ParamValue.ToString());
                                }

                                else
                                {
                                    qITest1.UpdateTestResult(TestResult.TEST_SETUP_FAIL);
                                    qITest1.UpdateTestDesc("Tester sent RP data packet with mode as " + qIMsgElement.ParamValue.ToString());
                                }
                                // The message GetImmediateQImsg returns for the configuration
                                // packet is compared by type with the data packet, to confirm
                                // nothing else was sent between them.
                                QIMsg immediateQIMsg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, previousqimsg, true, MsgDecodedEnum.QI_FWMODE);

                                if (immediateQIMsg.msgType == Illegal_pkt.msgType)
                                {
                                    qITest1.UpdateTestResult(TestResult.PASS);
                                    qITest1.UpdateTestDesc("RP packet is sent next after to CFG packet");
                                    qITest.AddTest(qITest1);
                                }
                                else
                                {
                                    // Set directly, as UpdateTestResult would keep the PASS from VerifyRPP.
                                    if (qITest1.TestResult != TestResult.FAIL)
                                        qITest1.TestResult = TestResult.TEST_SETUP_FAIL;
                                    qITest1.UpdateTestDesc("RP packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(qITest1);
                                }

                                // Termination time uses the first coil-voltage assertion in list
                                // order that starts after the data packet; with the packet at 100
                                // ms and assertions at 90 ms and 120 ms, the 120 ms one is used.
                                AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.COILVTG_RANGE && x.dStartTime > Illegal_pkt.dStartTime);

                                if (assersionMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITest2, assersionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    // When there is no voltage assertion, the first firmware
                                    // mode-status message after the data packet serves as the end
                                    // point.
                                    QIMsg qiChangeMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.FW_OP_MODE_STATUS && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (qiChangeMsg != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(qITest2, qiChangeMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // Neither marker after the data packet means the device
                                        // never detached, so the time check is recorded as a
                                        // failure.
                                        qITest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        qITest2.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                // On this path qITest2 and qITest3 are added whatever their
                                // outcome.
                                qITest.AddTest(qITest2);

                                // The configuration packet is graded from the message found in the
                                // earlier phase, separately from the data packet checks.
                                ObjComm.objhelper.VerifyConfigurationPacket(qITest3, previousqimsg);
                                qITest.AddTest(qITest3);
                            }
                            else
                            {
                                // Only qITest3 is reported here, so the VerifyRPP outcome held in
                                // qITest1 does not appear in the result.
                                qITest3.UpdateTestResult(TestResult.TEST_SETUP_FAIL);
                                qITest3.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(qITest3);
                            }
                        }
                        else
                        {
                            qITest3.UpdateTestResult(TestResult.TEST_SETUP_FAIL);
                            qITest3.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(qITest3);
                        }
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.TEST_SETUP_FAIL);
                        qITest1.UpdateTestDesc("Tester unable to send RP/2 data packet");
                        qITest.AddTest(qITest1);
                    }
                }
                else
                {
                    // With no operating phase, the illegal-packet length is passed so the helper
                    // can judge the device's response, and the outcome is reported as qITest1
                    // alone.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITest1, qIvalidationhelper, (int)EnumHelper.GetMsgLengthfromEnum(MsgType.PWRLOSS_ILLEGALPACKETS));
                    qITest.AddTest(qITest1);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged at medium level and not rethrown, so sub-results added
                // before the failure remain and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.MEDIUM, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return ret;
        }
        #endregion

        #region Custom Functions
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstatusmsg = new List<StatusMessageElement>();
            // The two expectations carry 1 and 2 in the same order ValidateSubTest relies on: the
            // configuration packet, then the data packet.
            StatusMessageElement smecfg = new StatusMessageElement(MsgType.CFGTYPE, false, 1, MsgDecodedEnum.QI_FWMODE);
            smecfg.strReceivedExpData = "Tester sent Configuration packet.";
            smecfg.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            lstatusmsg.Add(smecfg);
            StatusMessageElement smedischarge_ACK = new StatusMessageElement(MsgType.PWRLOSS_ILLEGALPACKETS, false, 2, MsgDecodedEnum.QI_FWMODE);
            smedischarge_ACK.strReceivedExpData = "Tester sent RP data packet.";
            smedischarge_ACK.strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!";
            lstatusmsg.Add(smedischarge_ACK);
            StatusMessage statusMessage = new StatusMessage(lstatusmsg);
            return statusMessage;
        }
        #endregion
        #endregion
    }
}
