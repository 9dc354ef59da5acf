/*
 * Runs and scores an illegal-packet test in which the tester sends an AuxDat2tran packet during
 * identification and configuration. The selector is built by hand: byte 39 is followed by the
 * bytes from UpdatePayload(39), stored in the payload field. ExecuteTestcase runs the start and
 * stop prompts, waits for the AuxDat2tran packet and queues the capture. ValidateTest passes the
 * first queued helper to ValidateSubTest. ValidateSubTest confirms the packet and times the
 * station's termination after it.
 */
using QiDataResultsModel;
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_018 : TCExecutionAbstract
    {

        /// <summary>
        /// Replaced on each selected run. Only ExecuteTestcase uses it.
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
        /// The returned flag is never set. The outcome travels through qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The argument matches the leading selector byte added next.
                payload = ObjComm.objhelper.UpdatePayload(39);

                // Byte 39 leads and the payload bytes follow. For example, one payload byte gives
                // the two-byte list 39 then that byte.
                List<byte> FODneg = new List<byte>() { 39 };
                FODneg.AddRange(payload);

                // The hand-built selector is the last argument of StartTestCase_V_1_3.
                ObjComm.StartTestCase_V_1_3((int)TestObjId.Bsut, CoilType.Coil_type1, SectionID.Section2_3_2_3A, false, true, FODneg);

                ObjComm.Pol_UserInteractions(TestAction.Test_Start, CoilType.Coil_type1, true, true);

                ObjComm.Pol_UserInteractions(TestAction.Test_Stop, CoilType.Coil_type1, true, true);
                // Waits after both prompts, with a watch list holding only AuxDat2tran.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Becomes index 0, the only helper that ValidateTest checks.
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

                // Re-applies whatever result the child results left on the case object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list gives an INCONCLUSIVE case with a setup hint.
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
                QiDataResultsModel.QITestResult qITestrdq = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/2o packet", 1);
                QiDataResultsModel.QITestResult qITestct = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                double dTterminate = 0;
                // Current Phase
                QIPhaseControl qIPhaseIntilization = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                // The AuxDat2tran packet is looked up in Identification_And_Configuration_Phase
                // only.
                if (qIPhaseIntilization != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseIntilization, MsgType.AuxDat2tran);

                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestrdq, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // Finding the packet is enough to validate it. Its start time is shown in
                        // milliseconds.
                        qITestrdq.UpdateTestResult(TestResult.VALIDATED);
                        qITestrdq.UpdateTestDesc("Tester sent ADT/2o packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSec), Units.None);
                        qITest.AddTest(qITestrdq, true);

                        // Timing starts from the first firmware assertion, in list order, that is
                        // later than the packet.
                        AssersionMsg FWAssert = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FWAssertMsg && x.dStartTime > Illegal_pkt.dStartTime);
                        if (FWAssert != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestct, FWAssert, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            //no fw assert detection, check for 32MSG

                            var QIMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Type_000_32MSG && x.dStartTime > Illegal_pkt.dStartTime);

                            // With no later assertion, the first later Type_000_32MSG is timed
                            // instead.
                            if (QIMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestct, QIMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither marker follows the packet, so termination timing is
                                // NotValidated.
                                qITestct.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", Units.None);
                                qITestct.UpdateTestResult(TestResult.NotValidated);
                            }
                        }
                        // The timing result is added after the packet result in every branch where
                        // the packet exists.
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
                    // The phase is missing, so the expected AuxDat2tran length and the helper go
                    // to ValidateIllegalPacketsTermination_ID.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITestrdq, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.AuxDat2tran));
                    qITest.AddTest(qITestrdq, true);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed. Child results added before the failure stay attached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return bRetVal;
        }

        /// <summary>
        /// Builds the one-entry watch list that the wait in ExecuteTestcase uses for AuxDat2tran.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgsList = new List<StatusMessageElement>();
            StatusMessageElement Smseinit = new StatusMessageElement(MsgType.AuxDat2tran, false, 1, MsgDecodedEnum.NONE);
            Smseinit.strReceivedExpData = "Tester sent ADT/2o data packet.";
            Smseinit.strNotreceivedExpData = "Tester yet to send ADT/2o data packet, please adjust the coil!";
            statusMsgsList.Add(Smseinit);
            return new StatusMessage(statusMsgsList, 1);
        }
    }
}
