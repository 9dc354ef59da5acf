/*
 * Runs one configuration-phase illegal-packet test on the primary coil and grades the receiver's
 * reaction from the captured messages. ExecuteTestcase opens a service session and builds a
 * payload from the FOD status enum entry. It starts the tester, restarts transmitter power and
 * waits for traffic, then stores the capture as one validation helper. ValidateTest passes the
 * first stored helper to ValidateSubTest. That method looks for a requested-power, capabilities,
 * FOD status run and adds three numbered sub-results: FOD packet content, capabilities check and
 * termination time. ValidateTest depends on ExecuteTestcase having filled qIvalidationhelpers;
 * with nothing stored it reports NOT_RUN.
 */
using System;
using System.Collections.Generic;

using AppFrameWork;
using QiDataResultsModel;
using TelroTraTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// TEST_PTX_CPX_CFG_S03_ILL_015
    /// </summary>
    class TEST_PTX_CPX_CFG_S03_ILL_015 : TCExecutionAbstract
    {
        /// <summary>
        /// PreExecutionCheck
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// PreValidationCheck
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            // Returns true unconditionally, so no precondition blocks validation in this test.
            return true;
        }

        /// <summary>
        /// ExecuteTestcase
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool btestcaseexecuted = false;
            // The session opened here under the test ID is closed by the Stop_Service call at the
            // end of the method, whether or not the test was selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // Only a selected test drives the tester and captures messages; an unselected one
            // leaves qIvalidationhelpers empty, which ValidateTest reports as NOT_RUN.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // The empty list created on the line above is discarded and replaced by the
                // payload that EnumDecodeV_1_3 builds for the 1341 illegal-packet entry.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ILLEGAL_PACKETS_CONFIGURATION_PHASE_1341, -1);
                // Starts the tester case in section S03_01 under spec 1.3.3 on the primary coil,
                // carrying the decoded payload.
                ObjComm.StartTestCase_V_1_3(6, CoilType.Primary, SectionID.S03_01_ILL_PACKETS_IN_CFG_PHASE, false, true, payload, false, -1, true,
                    0, false, false, -1, QISpecVersion.V_1_3_3);
                // Power is stopped and then started in this order, so the capture that follows
                // covers a freshly begun power transfer.
                ObjComm.Pol_UserInteractions(TestAction.Stop_TX_Power, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Start_TX_Power, CoilType.Primary, true, true, false);
                // Blocks for up to the one-minute timing parameter while the operator sees the
                // prompts from AddStatusMsgs, which expect one FOD status packet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages captured so far are wrapped as the single helper that ValidateTest
                // later reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoneSelected, CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return btestcaseexecuted;
        }


        /// <summary>
        /// ValidateTest
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool result = false;
            // At least one captured helper is needed; only the first one is validated.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its sub-results to testCase.TestResultObject, and the next
                // line re-applies that object's own TestResult to update it.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                /***Update result*/
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                // The description tells the operator to re-check the setup, because no capture was
                // stored.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }

        /// <summary>
        /// ValidateSubTest
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // Three sub-results, numbered 1 to 3, are built up front and added to qITest as
                // each check completes.
                QITestResult qtr = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD packet", 1);
                QITestResult qtrIdentificationPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                QITestResult qtr3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                double Timediff = 0;
                List<QIMsg> listofIllegalSeq = new List<QIMsg>();
                // The illegal packet is a FOD status that follows a capabilities packet, which
                // itself follows requested power.
                List<MsgType> IllegalSequence = new List<MsgType>() { MsgType.PacketType_Requested_Power, MsgType.Qi_Capabilities, MsgType.FOD_Status };
                // Each matching run of this pattern in the capture comes back as its own list; an
                // empty result falls through to the length-based termination check.
                List<List<QIMsg>> SelectedlistofSeq = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, IllegalSequence);
                QIMsg qInegot = null;
                if (SelectedlistofSeq.Count > 0)
                {
                    // Only the first run that holds a capabilities packet is kept, and later runs
                    // are ignored.
                    foreach (List<QIMsg> sublist in SelectedlistofSeq)
                    {
                        qInegot = sublist.Find(x => x.msgType == MsgType.Qi_Capabilities);
                        if (qInegot != null)
                        {
                            listofIllegalSeq.AddRange(sublist);
                            break;
                        }
                    }
                    // Picks the FOD status packet that starts after the capabilities packet. For
                    // example, with capabilities at 120.0 ms, a FOD status at 131.5 ms is chosen,
                    // while one at 110.0 ms is skipped.
                    QIMsg Illegal_pkt = listofIllegalSeq.Find(x => x.msgType == MsgType.FOD_Status && x.dStartTime > qInegot.dStartTime);
                    if (Illegal_pkt != null)
                    {
                        // Sub-result 1 records where the illegal packet sits in the capture and
                        // its start and stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qtr, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Foreign_Object_Detection_Status);
                        // A decoded FOD status value of 0x39 gives PASS with the packet time; any
                        // other value gives NOT_RUN rather than FAIL and reports the value seen in
                        // hex.
                        if (qIMsgElement.DecodedVal == 0x39)
                        {
                            qtr.UpdateTestResult(TestResult.PASS);
                            qtr.UpdateTestDesc("Tester sent FOD data packet with support data as 0x" + qIMsgElement.ParamValue.ToString("X") +
                                " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                            qITest.AddTest(qtr);
                        }
                        else
                        {
                            qtr.UpdateTestResult(TestResult.NOT_RUN);
                            qtr.UpdateTestDesc("Tester sent FOD data packet with support data as 0x" + qIMsgElement.ParamValue.ToString("X"));
                            qITest.AddTest(qtr);
                        }
                        // Sub-result 2 checks the capabilities packet of the chosen run, and it is
                        // added whatever the FOD value was.
                        ObjComm.objhelper.VerifyIdentificationPacket(qtrIdentificationPacket, qInegot);
                        qITest.AddTest(qtrIdentificationPacket);
                        // Termination is timed from the first type-4105 assertion message after
                        // the illegal packet, using coil voltage. If there is none, it falls back
                        // to the first type-4066 message after the packet.
                        AssersionMsg ControlErrorResponse = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);
                        if (ControlErrorResponse != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qtr3, ControlErrorResponse, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            QIMsg qIdetach = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (qIdetach != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qtr3, qIdetach, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither message follows the illegal packet, so sub-result 3
                                // fails with this description.
                                qtr3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qtr3.UpdateTestResult(TestResult.FAIL);
                            }

                        }
                        // Sub-result 3 is added on every path once the illegal packet is found.
                        qITest.AddTest(qtr3);

                    }
                    else
                    {
                        // A run was found but it held no FOD status after capabilities, so only
                        // sub-result 1 is reported, as NOT_RUN.
                        qtr.UpdateTestResult(TestResult.NOT_RUN);
                        qtr.UpdateTestDesc("Tester unable to send FOD packet, Verify the setup and rerun");
                        qITest.AddTest(qtr);
                    }


                }
                else
                {
                    // With no matching run, the helper judges termination from the captured
                    // messages, given the FOD status message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qtr, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.FOD_Status));
                    qITest.AddTest(qtr);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so sub-results added before the failure remain on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CatchException, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return result;
        }

        /// <summary>
        /// AddStatusMsgs
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElementsList = new List<StatusMessageElement>();
            // Declares one expected FOD_Status packet, with the texts shown to the operator when
            // it has or has not arrived yet.
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.FOD_Status, false, 1, MsgDecodedEnum.NONE, null)
            {
                strReceivedExpData = "Tester sent FOD/qf data packet.",
                strNotreceivedExpData = "Tester yet to send FOD/qf data packet, please adjust the coil!"
            };
            statusMessageElementsList.Add(statusMessageElement1);
            // The list and a count of 1 form the status message that waitforvalidMsgs reports
            // against.
            return new StatusMessage(statusMessageElementsList, 1);
        }
    }
}
