/*
 * Runs the illegal-packet test that uses QiIllegalPkt81. The tester configuration is decoded from
 * the QI_PTx_CPx_CFG_S02_ILL_028 entry instead of being assembled by hand. ExecuteTestcase starts
 * the service, runs the start and place-on-power-unit interactions, waits for the packet, and
 * stores one capture in qIvalidationhelpers. ValidateTest hands the first capture to
 * ValidateSubTest. ValidateSubTest reports the packet and then T_terminate, measured from the
 * first later Qilast41 or Qi65 message.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    internal class TEST_PTX_CPX_CFG_S02_ILL_028 : TCExecutionAbstract
    {
        #region Variable Declaration

        List<byte> payload = new List<byte>();

        #endregion
        #region Public Methods

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }


        public override bool ExecuteTestcase()
        {
            bool IsSuccess = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Define Payload Here

                List<byte> configBytes = new List<byte>();
                // The decoded list replaces the empty list created just above, so the whole
                // configuration comes from EnumDecodeV_1_3.
                configBytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.QI_PTx_CPx_CFG_S02_ILL_028);

                // Execute Test Case

                ObjComm.StartTestCase_V_1_3(2, CoilType.Type_141_38_12_50mm, SectionID.APPENDIX_J, false, true, configBytes);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Type_141_38_12_50mm, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PlaceOnPowerUnit, CoilType.Type_141_38_12_50mm, true, true, false);

                // Waits, using the one-minute timing parameter, for the QiIllegalPkt81 element
                // from AddStatusMsgs. The messages gathered are then stored as Subtest_1.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_1, CoilType.Type_141_38_12_50mm));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return IsSuccess;
        }

        public override bool ValidateTest()
        {
            bool Status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only qIvalidationhelpers[0] is checked. After ValidateSubTest adds its
                // sub-results, the result object's own TestResult is passed back to
                // UpdateTestResult.
                Status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return Status;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Status = false;

            try
            {
                var testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration packet", 1);
                var testResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                // This lookup passes 1 as an extra argument. If no identification and
                // configuration phase is returned, the else branch below uses the length-based
                // fallback.
                var Configphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 1);

                if (Configphase != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Configphase, MsgType.QiIllegalPkt81);

                    if (Illegal_pkt != null)
                    {
                        // testResult1 is marked Info, not judged, because it only records that the
                        // tester sent the packet and when.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        testResult1.UpdateTestResult(TestResult.Info);

                        testResult1.UpdateTestDesc("Tester sent CFG packet at " + Illegal_pkt.dStartTime.FormatTime(Units.MilliSeconds));
                        qITest.AddTest(testResult1);


                        // Find returns the first entry in list order that starts after the illegal
                        // packet, or null. A Qilast41 assertion message takes priority and uses
                        // the coil-voltage measurement. Without one, the first later Qi65 packet
                        // is used instead.
                        var msg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Qilast41 && x.dStartTime > Illegal_pkt.dStartTime);
                        if (msg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(testResult2, msg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            var QIpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Qi65 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (QIpkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(testResult2, QIpkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Reached only when neither a later Qilast41 nor a later Qi65 is
                                // in the capture, so the timing result is set to FAIL.
                                testResult2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                testResult2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(testResult2);
                    }
                    else
                    {
                        // The phase exists but contains no QiIllegalPkt81, so only testResult1 is
                        // added, as NotTested.
                        testResult1.UpdateTestResult(TestResult.NotTested);
                        testResult1.UpdateTestDesc("Tester failed to send Configuration packet,Verify the setup and rerun");
                        qITest.AddTest(testResult1);
                    }
                }
                else
                {
                    // The fallback check gets the message length derived from QiIllegalPkt81, and
                    // testResult2 is left out.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(testResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.QiIllegalPkt81));
                    qITest.AddTest(testResult1);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so any sub-results already added remain
                // and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return Status;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // A single element waits for the complete QiIllegalPkt81 message. Its two strings give
            // the text for the received and not-yet-received cases.
            StatusMessageElement statusMessage1 = new StatusMessageElement(MsgType.QiIllegalPkt81, false, 1, MsgDecodedEnum.EntireMessageReceived);
            statusMessage1.strReceivedExpData = "Tester sent CFG data packet.";
            statusMessage1.strNotreceivedExpData = "Tester yet to send CFG data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessage1);
            StatusMessage FailMsg = new StatusMessage(statusMessageElements, 1);
            return FailMsg;
        }

        #endregion

    }
}
