/*
 * Runs one configuration-phase check in which the tester is told to inject a ProprietaryPkt16
 * packet, the captured traffic is stored, and validation confirms the packet was sent and measures
 * the time until the unit under test terminates after it. ExecuteTestcase must run before
 * ValidateTest, because validation reads the first capture it appended to qIvalidationhelpers.
 * Outcomes are recorded as sub-entries on the test's QITestResult rather than through the returned
 * flags.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using static AppFrameWork.EnumHelper;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_043 : TCExecutionAbstract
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
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> detailspayload = new List<byte>();
                // The command bytes come from EnumDecodeV_1_3, and the packet payload is appended
                // after them, so the list holds the header bytes first and the payload after.
                detailspayload = ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3)MsgType.ProprietaryPkt16);
                detailspayload.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.ProprietaryPkt16)); //Payload
                ObjComm.StartTestCase_V_1_3(2, CoilType.PowerTransmitCoil, SectionID.Configuration_Phase, false, true, detailspayload);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.PowerTransmitCoil);
                ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.PowerTransmitCoil);
                // The expected-message list from AddStatusMsgs and the _1_MinutesDelay timing
                // value are handed to the wait before the capture is read.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This capture is the one ValidateTest later reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return testexecute;
        }

		public override bool ValidateTest()
        {
            bool testresult = false;
            // With no stored capture there is nothing to check, so the test is marked NOT_EXECUTED
            // with a setup hint.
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
                QITestResult verifyTC = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary 16 packet", 1);
                QITestResult verifyT_term = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");
                double dPreviousStart = 0;

				// A null phase means the identification and configuration phase was not found,
				// which sends validation to the fallback at the bottom.
				QIPhaseControl qiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                if (qiphase != null)
                {
                    // A null packet means the injected ProprietaryPkt16 was not found inside that
                    // phase.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphase, MsgType.ProprietaryPkt16);
					if (Illegal_pkt != null)
					{
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyTC, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
						verifyTC.UpdateTestResult(TestResult.PASS);
						verifyTC.UpdateTestDesc("Tester sent Prop/16 packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
						qITest.AddTest(verifyTC);
                        // Find returns the first match in list order whose start is strictly later
                        // than the illegal packet, so a message starting at the same instant is
                        // not counted.
                        AssersionMsg assertionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Fixed_PackegeType && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assertionMsg != null)
                        {
							// When such an assertion message exists, T_terminate is measured from
							// coil voltage and the QI_Command route below is skipped.
							ObjComm.objhelper.GetT_terminatefromCoilVtg(verifyT_term, assertionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            QIMsg QIpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QI_Command && x.dStartTime > Illegal_pkt.dStartTime);
							if (QIpkt != null)
                            {
								ObjComm.objhelper.GetT_terminate(verifyT_term, QIpkt, Illegal_pkt, testCase.m_MeasurementObj);
							}
                            else
                            {
								// With neither a later assertion message nor a later command, the
								// measurement entry is failed.
								verifyT_term.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
								verifyT_term.UpdateTestResult(TestResult.FAIL);
							}
                        }
                        qITest.AddTest(verifyT_term);
					}
					else
					{
                        // The packet never showed up, so only this NOT_EXECUTED entry is added and
                        // no T_terminate entry is reported.
                        verifyTC.UpdateTestResult(TestResult.NOT_EXECUTED);
						verifyTC.UpdateTestDesc("Tester unable to send Proprietary packet,Verify the setup and rerun");
						qITest.AddTest(verifyTC);
					}
				}
                else
                {
					// This fallback runs when the phase is missing: the helper checks termination
					// using the ProprietaryPkt16 message length and writes its verdict into
					// verifyTC.
					ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(verifyTC, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.ProprietaryPkt16));
                    qITest.AddTest(verifyTC);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, and any entries already added to qITest
                // stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + e);
            }

            return testresult;
        }

        /// <summary>
        /// Builds the one-element expectation list for the wait in ExecuteTestcase: a
        /// ProprietaryPkt16 element plus the operator texts shown when it has or has not yet been
        /// received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.ProprietaryPkt16, false, MsgExpirationReferenceTime.Received, MsgDecodedEnum.NONE);
            statusMessageElement.strReceivedExpData = "Tester sent Prop/16 data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send Prop/16 data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            StatusMessage statusMessage = new StatusMessage(statusMessageElements);
            return statusMessage;
        }
    }
}
