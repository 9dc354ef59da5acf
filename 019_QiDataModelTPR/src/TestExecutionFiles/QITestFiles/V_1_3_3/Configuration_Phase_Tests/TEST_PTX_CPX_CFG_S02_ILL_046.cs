/*
 * Runs one configuration-phase check in which the tester sends a reserved packet type chosen at
 * random each run, and the unit's termination time after it is measured. The chosen type is kept
 * in randomPacket, so execution, the status prompts and validation all work on the same packet.
 * ExecuteTestcase has to run first, both to fill randomPacket and to append the capture that
 * ValidateTest reads at index 0. Each verdict is added as a child entry of the test's
 * QITestResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static AppFrameWork.EnumHelper;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_046 : TCExecutionAbstract
    {
        private List<byte> payload = new List<byte>();
        /// <summary>
        /// Shared across methods: it is written in ExecuteTestcase and read through First in
        /// AddStatusMsgs and ValidateSubTest.
        /// </summary>
        List<MsgType> randomPacket = new List<MsgType>();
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
            // The service start here is paired with the stop at the end, whether or not the test
            // is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> detailspayload = new List<byte>();
                // The random pick must come before the wait below, which calls AddStatusMsgs and
                // reads this field.
                randomPacket = ObjComm.objhelper.getRandomReservedPacket(1);
                // The header is the chosen MsgType value cast to a byte, with the payload from
                // UpdatePayload appended after it.
                detailspayload.Add((byte)randomPacket.First());
                detailspayload.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomPacket.First())); //Payload
                ObjComm.StartTestCase_V_1_3(2, CoilType.PowerTransmitCoil, SectionID.Configuration_Phase, false, true, detailspayload);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.PowerTransmitCoil);
                ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.PowerTransmitCoil);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture read by ValidateTest at index 0 is appended here.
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
                // This passes TestResultObject's current result, as left by the sub-test entries,
                // back through UpdateTestResult.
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
                QITestResult verifyTC = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved packet", 1);
                QITestResult verifyT_term = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");
                double dPreviousStart = 0;

                // If no identification and configuration phase is found, validation falls through
                // to the termination helper at the bottom.
                QIPhaseControl qiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                if (qiphase != null)
                {
                    // If randomPacket was never filled, First throws InvalidOperationException,
                    // and the catch below only logs it.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphase, randomPacket.First());
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyTC, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        verifyTC.UpdateTestResult(TestResult.PASS);
                        verifyTC.UpdateTestDesc("Tester sent Reserved packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        qITest.AddTest(verifyTC);
                        // Find returns the first Fixed_PackegeType assertion in list order whose
                        // start is strictly after the reserved packet's start.
                        AssersionMsg assertionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Fixed_PackegeType && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assertionMsg != null)
                        {
                            // The coil-voltage measurement is preferred, and the QI_Command lookup
                            // is used only when no assertion is found.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(verifyT_term, assertionMsg, Illegal_pkt, testCase.m_MeasurementObj);

                        }
                        else
                        {
                            // The backup timing reference is the first QI_Command that starts
                            // after the reserved packet.
                            QIMsg QIpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QI_Command && x.dStartTime > Illegal_pkt.dStartTime);
                            if (QIpkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(verifyT_term, QIpkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With no later event of either kind, the termination measurement
                                // is reported as FAIL.
                                verifyT_term.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                verifyT_term.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // This measurement entry is added only when the reserved packet was found.
                        qITest.AddTest(verifyT_term);
                    }
                    else
                    {
                        // The tester's packet is missing from the phase, so the check is marked
                        // NOT_EXECUTED and no timing is attempted.
                        verifyTC.UpdateTestResult(TestResult.NOT_EXECUTED);
                        verifyTC.UpdateTestDesc("Tester unable to send Reserved packet,Verify the setup and rerun");
                        qITest.AddTest(verifyTC);
                    }
                }
                else
                {
                    // This is the path taken without a phase: the helper decides termination using
                    // the chosen type's message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(verifyTC, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(randomPacket.First()));
                    qITest.AddTest(verifyTC);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so any entries already added to qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + e);
            }

            return testresult;
        }

        /// <summary>
        /// Describes the single expected packet for the wait, using the randomly chosen type, along
        /// with the operator prompts for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(randomPacket.First(), false, MsgExpirationReferenceTime.Received, MsgDecodedEnum.NONE);
            statusMessageElement.strReceivedExpData = "Tester sent Reserved packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send Reserved packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            StatusMessage statusMessage = new StatusMessage(statusMessageElements);
            return statusMessage;
        }
    }
}
