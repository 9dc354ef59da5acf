/*
 * Runs one configuration-phase check using a reserved packet type picked at random for each run.
 * ExecuteTestcase picks the type, stores it in randomPacket, makes the tester send it, and keeps
 * the capture. ValidateSubTest then looks for that same type in the identification and
 * configuration phase and measures T_terminate after it. randomPacket is the state shared by
 * ExecuteTestcase, AddStatusMsgs and ValidateSubTest, so the pick must happen before the other two
 * read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static AppFrameWork.EnumHelper;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_045 : TCExecutionAbstract
    {
        private List<byte> payload = new List<byte>();
        /// <summary>
        /// Holds the reserved packet type chosen in ExecuteTestcase, and every later step reads
        /// only its first element.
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
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> detailspayload = new List<byte>();
                // The pick happens here, before AddStatusMsgs is called by the wait below, because
                // that method reads randomPacket.
                randomPacket = ObjComm.objhelper.getRandomReservedPacket(1);
                // Unlike the proprietary-packet tests, the header is the chosen MsgType value cast
                // directly to a byte rather than bytes from EnumDecodeV_1_3, and the payload
                // follows it.
                detailspayload.Add((byte)randomPacket.First());
                detailspayload.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomPacket.First())); //Payload
                ObjComm.StartTestCase_V_1_3(2, CoilType.PowerTransmitCoil, SectionID.Configuration_Phase, false, true, detailspayload);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.PowerTransmitCoil);
                ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.PowerTransmitCoil);
                // The wait's expectation list names the randomly chosen type, so it looks for the
                // same packet that was just configured.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture stored here is read at index 0 by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return testexecute;
        }

		public override bool ValidateTest()
		{
            bool testresult = false;
            // No capture means nothing to validate, and the test is reported NOT_EXECUTED.
            if (qIvalidationhelpers.Count > 0)
            {
                testresult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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

                QIPhaseControl qiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                if (qiphase != null)
                {
                    // The lookup uses the type picked during execution; if randomPacket is still
                    // empty, First throws InvalidOperationException, which the catch below logs.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphase, randomPacket.First());
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyTC, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        verifyTC.UpdateTestResult(TestResult.PASS);
                        verifyTC.UpdateTestDesc("Tester sent Reserved packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        qITest.AddTest(verifyTC);
                        // This takes the first Fixed_PackegeType assertion in list order starting
                        // strictly after the reserved packet, and a message at the same start time
                        // is ignored.
                        AssersionMsg assertionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Fixed_PackegeType && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assertionMsg != null)
                        {
                            // The measurement comes from coil voltage when the assertion is found,
                            // and otherwise the QI_Command route is tried.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(verifyT_term, assertionMsg, Illegal_pkt, testCase.m_MeasurementObj);

                        }
                        else
                        {
                            // The fallback measurement source is the first QI_Command that starts
                            // after the reserved packet.
                            QIMsg QIpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QI_Command && x.dStartTime > Illegal_pkt.dStartTime);
                            if (QIpkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(verifyT_term, QIpkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With no later assertion or command, the termination entry fails.
                                verifyT_term.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                verifyT_term.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(verifyT_term);
                    }
                    else
                    {
                        // The reserved packet was not seen, so only verifyTC is reported, as
                        // NOT_EXECUTED.
                        verifyTC.UpdateTestResult(TestResult.NOT_EXECUTED);
                        verifyTC.UpdateTestDesc("Tester unable to send Reserved packet,Verify the setup and rerun");
                        qITest.AddTest(verifyTC);
                    }
                }
                else
                {
                    // With no phase found, termination is checked by the helper using the message
                    // length of the chosen reserved type.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(verifyTC, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(randomPacket.First()));
                    qITest.AddTest(verifyTC);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, and entries added before it stay in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + e);
            }

            return testresult;
        }

        /// <summary>
        /// Returns one expectation element for the randomly chosen reserved type; it relies on
        /// randomPacket already being filled, since First throws on an empty list.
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
