/*
 * Runs and scores an illegal-packet test in which the tester sends an Auxiliary Data Control
 * packet during identification and configuration. ExecuteTestcase sends the selector decoded from
 * PPGD, runs the start and stop prompts, waits for the packet named by AddStatusMsgs, and queues
 * the captured messages. ValidateTest then hands the first queued helper to ValidateSubTest.
 * ValidateSubTest confirms the packet and times the station's termination after it, first from a
 * later firmware assertion and otherwise from a later Type_000_32MSG.
 */
using QiDataResultsModel;
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_016 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
           
        }
        public override bool PreValidationCheck()
        {
            return true;
            
        }

        /// <summary>
        /// The result flag is never set. The captured messages reach ValidateTest through
        /// qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // When the case is not selected, no messages are captured and only Start_Service and
            // Stop_Service run.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> list = new List<byte>();
                // The PPGD selector bytes are the last argument of StartTestCase_V_1_3.
                list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PPGD, -1);

                ObjComm.StartTestCase_V_1_3((int)TestObjId.Bsut, CoilType.Coil_type1, SectionID.Section2_3_2_3A, false, true, list);

                ObjComm.Pol_UserInteractions(TestAction.Test_Start, CoilType.Coil_type1, true, true);

                ObjComm.Pol_UserInteractions(TestAction.Test_Stop, CoilType.Coil_type1, true, true);
                // Called only after the stop prompt returns. The watch list holds only the
                // Auxiliary_Data_Control entry.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // ValidateTest uses index 0 only, so this is the helper that gets scored.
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
                // An empty helper list, for example from an unselected case, makes the whole case
                // INCONCLUSIVE.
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
                QiDataResultsModel.QITestResult qITestrdq = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADC packet", 1);
                QiDataResultsModel.QITestResult qITestct = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                double dTterminate = 0;
                // Current Phase
                QIPhaseControl qIPhaseIntilization = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                // The phase searched here is Identification_And_Configuration_Phase, not the
                // initialization phase.
                if (qIPhaseIntilization != null)
                {
                    // Takes the Auxiliary_Data_Control packet from that phase. A null result leads
                    // to the INCONCLUSIVE branch.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseIntilization, MsgType.Auxiliary_Data_Control);

                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestrdq, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // Presence alone validates the packet, and no field inside it is checked.
                        // The description carries its start time formatted in milliseconds.
                        qITestrdq.UpdateTestResult(TestResult.VALIDATED);
                        qITestrdq.UpdateTestDesc("Tester sent ADC packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSec), Units.None);
                        qITest.AddTest(qITestrdq, true);

                        // Timing is anchored on the first firmware assertion, in list order, that
                        // starts after the packet.
                        AssersionMsg FWAssert = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FWAssertMsg && x.dStartTime > Illegal_pkt.dStartTime);
                        if (FWAssert != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestct, FWAssert, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            //no fw assert detection, check for 32MSG

                            var QIMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Type_000_32MSG && x.dStartTime > Illegal_pkt.dStartTime);

                            // Used only when no assertion follows the packet. Any Type_000_32MSG
                            // starting later is timed with GetT_terminate.
                            if (QIMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestct, QIMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // No later marker of either kind means detachment was not seen.
                                qITestct.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", Units.None);
                                qITestct.UpdateTestResult(TestResult.NotValidated);
                            }
                        }
                        // The timing result always follows the packet result when the packet
                        // exists.
                        qITest.AddTest(qITestct, true);
                    }
                    else
                    {
                        qITestrdq.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITestrdq.UpdateTestDesc("Tester failed to send Auxiliary Data control packet,Verify the setup and rerun", Units.None);
                        qITest.AddTest(qITestrdq, true);
                    }
                }
                else
                {
                    // The phase is absent, so the helper and the expected Auxiliary_Data_Control
                    // length go to ValidateIllegalPacketsTermination_ID instead.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITestrdq, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Control));
                    qITest.AddTest(qITestrdq, true);
                }
            }
            catch (Exception ex)
            {
                // Logs and swallows the exception. Any child results already added remain on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return bRetVal;
        }

        /// <summary>
        /// Creates the one-element watch list for the Auxiliary_Data_Control packet, used by the
        /// wait in ExecuteTestcase.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgsList = new List<StatusMessageElement>();
            StatusMessageElement Smseinit = new StatusMessageElement(MsgType.Auxiliary_Data_Control, false, 1, MsgDecodedEnum.NONE);
            Smseinit.strReceivedExpData = "Tester sent ADC/auth data packet.";
            Smseinit.strNotreceivedExpData = "Tester yet to send ADC/auth data packet, please adjust the coil!";
            statusMsgsList.Add(Smseinit);
            return new StatusMessage(statusMsgsList, 1);
        }
    }
}
