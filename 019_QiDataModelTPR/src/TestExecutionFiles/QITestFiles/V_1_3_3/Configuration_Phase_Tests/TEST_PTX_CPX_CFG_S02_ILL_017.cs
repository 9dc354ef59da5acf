/*
 * Runs and scores an illegal-packet test in which the tester sends an Auxiliary Data Transport
 * packet during identification and configuration. Unlike the enum-decoded selectors, the selector
 * here is built by hand: byte 38 is followed by the bytes from UpdatePayload(38), and the payload
 * field keeps them. ExecuteTestcase then runs the start and stop prompts, waits for the AuxDatTran
 * packet and queues the capture. ValidateTest reads the first queued helper. ValidateSubTest
 * confirms the packet and times the termination after it.
 */
using QiDataResultsModel;
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_017 : TCExecutionAbstract
    {        
        /// <summary>
        /// Overwritten by every selected run of ExecuteTestcase. Only ExecuteTestcase reads it.
        /// </summary>
        List<byte> payload = new List<byte>();
        
        public override void PreExecutionCheck()
        {
           
        }

        public override bool PreValidationCheck()
        {
            return true;
            
        }

        /// <summary>
        /// The return value remains false. Results flow through qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // UpdatePayload receives the same value that becomes the first byte of the
                // selector.
                payload = ObjComm.objhelper.UpdatePayload(38);
               
                // Order matters: 38 goes first and the payload follows it. For example, a payload
                // of two bytes gives a three-byte list starting with 38.
                List<byte> FODneg = new List<byte>() { 38 };
                FODneg.AddRange(payload);
                
                // The hand-built list takes the place of an EnumDecodeV_1_3 result as the final
                // argument.
                ObjComm.StartTestCase_V_1_3((int)TestObjId.Bsut, CoilType.Coil_type1, SectionID.Section2_3_2_3A, false, true, FODneg);

                ObjComm.Pol_UserInteractions(TestAction.Test_Start, CoilType.Coil_type1, true, true);

                ObjComm.Pol_UserInteractions(TestAction.Test_Stop, CoilType.Coil_type1, true, true);
                // Runs after both prompts, watching only for AuxDatTran.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The only helper added by this run. ValidateTest scores index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Actual, CoilType.Coil_type1));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return bRetVal;
        }
        public override bool ValidateTest()
        {
            bool bRetVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-applies the result that the child results left on the case object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Taken when no capture was queued, for example for an unselected case.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", Units.None);
            }
            return bRetVal;
        }
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;

            try
            {
                QiDataResultsModel.QITestResult qITestrdq = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/2e packet", 1);
                QiDataResultsModel.QITestResult qITestct = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                double dTterminate = 0;
                // Current Phase
                QIPhaseControl qIPhaseIntilization = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                // The AuxDatTran packet is searched for only inside
                // Identification_And_Configuration_Phase.
                if (qIPhaseIntilization != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseIntilization, MsgType.AuxDatTran);

                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestrdq, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // The packet counts as validated by being present. The description records
                        // its start time in milliseconds.
                        qITestrdq.UpdateTestResult(TestResult.VALIDATED);
                        qITestrdq.UpdateTestDesc("Tester sent ADT/2e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSec), Units.None);
                        qITest.AddTest(qITestrdq, true);

                        // The first firmware assertion, in list order, that starts after the
                        // packet is preferred for timing.
                        AssersionMsg FWAssert = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FWAssertMsg && x.dStartTime > Illegal_pkt.dStartTime);
                        if (FWAssert != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestct, FWAssert, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            //no fw assert detection, check for 32MSG

                            var QIMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Type_000_32MSG && x.dStartTime > Illegal_pkt.dStartTime);

                            // Fallback path: the first later Type_000_32MSG is timed with
                            // GetT_terminate.
                            if (QIMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestct, QIMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither marker is found after the packet, so the timing result
                                // is NotValidated.
                                qITestct.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", Units.None);
                                qITestct.UpdateTestResult(TestResult.NotValidated);
                            }
                        }
                        // Appended after the packet result whichever timing branch ran.
                        qITest.AddTest(qITestct, true);
                    }
                    else
                    {
                        qITestrdq.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITestrdq.UpdateTestDesc("Tester failed to send Auxiliary Data Transport packet,Verify the setup and rerun", Units.None);
                        qITest.AddTest(qITestrdq, true);
                    }
                }
                else
                {
                    // Without the phase, the helper and the expected AuxDatTran length are passed
                    // to ValidateIllegalPacketsTermination_ID.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITestrdq, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.AuxDatTran));
                    qITest.AddTest(qITestrdq, true);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id and does not rethrow, so ValidateTest still
                // re-applies the current result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return bRetVal;
        }

        /// <summary>
        /// The single watch entry names AuxDatTran, together with the texts shown while waiting.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgsList = new List<StatusMessageElement>();
            StatusMessageElement Smseinit = new StatusMessageElement(MsgType.AuxDatTran, false, 1, MsgDecodedEnum.NONE);
            Smseinit.strReceivedExpData = "Tester sent ADT/2e data packet.";
            Smseinit.strNotreceivedExpData = "Tester yet to send ADT/2e data packet, please adjust the coil!";
            statusMsgsList.Add(Smseinit);
            return new StatusMessage(statusMsgsList, 1);
        }
    }
}
