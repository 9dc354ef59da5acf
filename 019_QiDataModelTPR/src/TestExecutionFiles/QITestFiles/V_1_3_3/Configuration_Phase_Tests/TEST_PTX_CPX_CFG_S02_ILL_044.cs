/*
 * Runs one configuration-phase check built around a ProprietaryPkt20 packet that the tester is
 * made to send. ExecuteTestcase drives the tester and stores one capture, and ValidateTest then
 * hands that capture to ValidateSubTest. ValidateSubTest confirms the packet appeared in the
 * identification and configuration phase and then measures T_terminate from the first later
 * assertion message or QI command. Each verdict is added as a child entry of the test's
 * QITestResult.
 */
using System;
using System.Collections.Generic;
using static AppFrameWork.EnumHelper;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_044 : TCExecutionAbstract
    {
        private List<byte> payload = new List<byte>();
        public override void PreExecutionCheck()
        {
            //Nothing to do here
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool testexecute = false;
            // The service is started ahead of the selection check and stopped after it, so a
            // deselected test still gets a matching start and stop.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // A deselected test records no capture, and ValidateTest then reports NOT_EXECUTED.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> detailspayload = new List<byte>();
                // The header bytes are derived by passing the MsgType value through
                // AdditionalTestcasesEnum_V_1_3 into EnumDecodeV_1_3, and the payload from
                // UpdatePayload follows them in the same list.
                detailspayload = ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3)MsgType.ProprietaryPkt20);
                detailspayload.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.ProprietaryPkt20)); //Payload
                ObjComm.StartTestCase_V_1_3(2, CoilType.PowerTransmitCoil, SectionID.Configuration_Phase, false, true, detailspayload);
                // The start prompt is issued before the stop prompt on the power transmit coil,
                // and the wait follows both.
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.PowerTransmitCoil);
                ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.PowerTransmitCoil);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The stored capture is what ValidateTest reads at index 0, and any later entries
                // in the list are not examined.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return testexecute;
        }

        public override bool ValidateTest()
        {
            bool testresult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                testresult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // This pushes the result the sub-test entries left on TestResultObject back
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return testresult;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool testresult = false;
            try
            {
                QITestResult verifyTC = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary 20 packet", 1);
                QITestResult verifyT_term = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");
                double dPreviousStart = 0;

                // If this lookup returns null, validation skips straight to the termination check
                // at the bottom.
                QIPhaseControl qiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                if (qiphase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphase, MsgType.ProprietaryPkt20);
                    if (Illegal_pkt != null)
                    {
                        // Links the verifyTC entry to the packet's global index and its start and
                        // stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyTC, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        verifyTC.UpdateTestResult(TestResult.PASS);
                        verifyTC.UpdateTestDesc("Tester sent Prop/20 packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        qITest.AddTest(verifyTC);
                        // This takes the first assertion message of Fixed_PackegeType in list
                        // order that starts strictly after the illegal packet, so an equal
                        // timestamp does not match.
                        AssersionMsg assertionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Fixed_PackegeType && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assertionMsg != null)
                        {
                            // The coil-voltage measurement takes priority, and the QI_Command
                            // lookup runs only when no assertion message was found.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(verifyT_term, assertionMsg, Illegal_pkt, testCase.m_MeasurementObj);

                        }
                        else
                        {
                            // The second source for the measurement is the first QI_Command in
                            // list order that starts after the illegal packet.
                            QIMsg QIpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QI_Command && x.dStartTime > Illegal_pkt.dStartTime);
                            if (QIpkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(verifyT_term, QIpkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // No later event of either kind was captured, so the measurement
                                // entry is marked FAIL.
                                verifyT_term.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                verifyT_term.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // verifyT_term is added only on this path, after verifyTC.
                        qITest.AddTest(verifyT_term);
                    }
                    else
                    {
                        // The packet is absent from the phase, so the check is NOT_EXECUTED and no
                        // measurement entry is produced.
                        verifyTC.UpdateTestResult(TestResult.NOT_EXECUTED);
                        verifyTC.UpdateTestDesc("Tester unable to send Proprietary packet,Verify the setup and rerun");
                        qITest.AddTest(verifyTC);
                    }
                }
                else
                {
                    // This fallback runs without a phase: the helper judges termination from the
                    // capture using the ProprietaryPkt20 message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(verifyTC, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.ProprietaryPkt20));
                    qITest.AddTest(verifyTC);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, and entries already added to qITest
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + e);
            }

            return testresult;
        }

        /// <summary>
        /// Supplies the wait in ExecuteTestcase with a single ProprietaryPkt20 element, whose two
        /// texts prompt the operator before and after the packet is seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.ProprietaryPkt20, false, MsgExpirationReferenceTime.Received, MsgDecodedEnum.NONE);
            statusMessageElement.strReceivedExpData = "Tester sent Prop/20 data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send Prop/20 data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            StatusMessage statusMessage = new StatusMessage(statusMessageElements);
            return statusMessage;
        }
    }
}
