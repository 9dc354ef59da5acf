/*
 * Runs one illegal-packet test: the tester is configured to send a QiIllegalPkt72 packet, the
 * capture is collected, and T_terminate after that packet is measured. ExecuteTestcase adds one
 * capture to the inherited qIvalidationhelpers list. ValidateTest reads only the first entry and
 * passes it to ValidateSubTest. ValidateSubTest records a packet result and a timing result, or
 * falls back to a length-based check when the expected phase is missing. AddStatusMsgs describes
 * what the wait step looks for.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    internal class TEST_PTX_CPX_CFG_S02_ILL_027 : TCExecutionAbstract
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

            // Start_Service runs before the selection check and Stop_Service after it, so both run
            // even for an unselected test. An unselected test adds no helper, so ValidateTest
            // later takes its NotTested branch.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload goes after a one-byte message type. For an n-byte payload,
                // configBytes is n + 1 bytes long, with QiIllegalPkt72 at index 0.
                payload = ObjComm.objhelper.UpdatePayload(72); ;

                List<byte> configBytes = new List<byte>
                {
                    (byte)MsgType.QiIllegalPkt72
                };
                configBytes.AddRange(payload);

                ObjComm.StartTestCase_V_1_3(2, CoilType.Type_141_38_12_50mm, SectionID.APPENDIX_J, false, true, configBytes);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Type_141_38_12_50mm, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PlaceOnPowerUnit, CoilType.Type_141_38_12_50mm, true, true, false);

                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_1, CoilType.Type_141_38_12_50mm));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return IsSuccess;
        }

        public override bool ValidateTest()
        {
            bool Status = false;
            // An empty list means no capture was stored, for example because the test was not
            // selected. The test is then reported as NotTested with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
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
                var testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/4 packet", 1);
                var testResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                var Configphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);

                if (Configphase != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Configphase, MsgType.QiIllegalPkt72);
                    if (Illegal_pkt != null)
                    {
                        // The packet's index and timing are attached to testResult1, which is
                        // marked Info because it only records that the packet was sent.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        testResult1.UpdateTestResult(TestResult.Info);

                        testResult1.UpdateTestDesc("Tester sent Prop/4 packet at " + Illegal_pkt.dStartTime.FormatTime(Units.MilliSeconds));
                        qITest.AddTest(testResult1);


                        // T_terminate is taken from the first source found. First, a Qilast41
                        // entry in FWassersionMsgs, measured from coil voltage. If there is none,
                        // a Qi65 entry in qIMsgs. If neither exists, the result is FAIL. Find
                        // returns the first entry in list order that starts after the illegal
                        // packet, or null.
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
                                testResult2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                testResult2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(testResult2);
                    }
                    else
                    {
                        // The phase was found but holds no QiIllegalPkt72, so only testResult1 is
                        // added and no timing is attempted.
                        testResult1.UpdateTestResult(TestResult.NotTested);
                        testResult1.UpdateTestDesc("Tester failed to send Proprietary packet,Verify the setup and rerun");
                        qITest.AddTest(testResult1);
                    }
                }
                else
                {
                    // Without the identification and configuration phase, the check is delegated
                    // using the message length of QiIllegalPkt72, and testResult2 is never added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(testResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.QiIllegalPkt72));
                    qITest.AddTest(testResult1);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so results already added with AddTest
                // stay in place and Status stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return Status;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessage1 = new StatusMessageElement(MsgType.QiIllegalPkt72, false, 1, MsgDecodedEnum.EntireMessageReceived);
            statusMessage1.strReceivedExpData = "Tester sent Prop/4 data packet.";
            statusMessage1.strNotreceivedExpData = "Tester yet to send Prop/4 data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessage1);
            StatusMessage FailMsg = new StatusMessage(statusMessageElements, 1);
            return FailMsg;
        }

        #endregion

    }
}
