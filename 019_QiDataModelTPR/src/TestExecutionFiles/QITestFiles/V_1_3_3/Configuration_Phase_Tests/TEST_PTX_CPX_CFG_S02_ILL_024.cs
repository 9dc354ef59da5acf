/*
 * Runs and grades a Configuration-phase test in which the tester sends a Proprietary/3 packet to
 * the unit under test. ExecuteTestcase sends the type byte and a generated payload. It then
 * prompts the operator to place and then remove the SST coil, waits for the packet, and stores the
 * capture as one QIvalidationhelper. ValidateTest grades that first capture through
 * ValidateSubTest, which looks for the packet in the Waiting-for-Response phase and measures
 * T_terminate from a later event. ExecuteTestcase must run first, because the capture list is the
 * only state the two share.
 */
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    internal class TEST_PTX_CPX_CFG_S02_ILL_024 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool TestResult = false;
            // Stop_Service at the end is reached on both paths, so the service is always stopped
            // for this test ID even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected test stores no capture, so ValidateTest later reports
            // UNABLE_TO_EXECUTE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.Proprietary_03);
                // The frame sent is the Proprietary/3 type byte followed by the payload that
                // UpdatePayload built for that type's numeric value.
                List<byte> data = new List<byte>() { (byte)MsgType.Proprietary_03 };
                data.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(2, CoilType.SST, SectionID.Configuration_Phase, false, true, data, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                // Removal is prompted only after placement, and message collection starts after
                // both prompts return.
                ObjComm.Pol_UserInteractions(TestAction.placeCoil, CoilType.SST, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.SST, true, true);
                // Waits, bounded by the one-minute timing parameter, for the packet described by
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest grades only element 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return TestResult;
        }

        public override bool ValidateTest()
        {
            bool _TestResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its rows straight into the test's own result object, which
                // is then written back.
                _TestResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.UNABLE_TO_EXECUTE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _TestResult;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _TestResult = false;
            try
            {
                // Two rows are prepared, but T_Terminate_Check is added only when the packet is
                // found in the phase.
                QITestResult Illegal_Check = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/3 packet", 1);
                QITestResult T_Terminate_Check = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");
                double Ttestaverahe = 0;
                // Unlike the transport tests, this packet is looked for in the
                // Waiting-for-Response phase; if that phase is missing, grading falls to the
                // ID-based check.
                var idqiphase3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Waiting_for_Response_Phase);
                if (idqiphase3 != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(idqiphase3, MsgType.Proprietary_03);
                    // No packet in the phase counts as a setup problem (UNABLE_TO_EXECUTE), not a
                    // failure of the unit.
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_Check, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        Illegal_Check.UpdateTestResult(TestResult.PASS);
                        Illegal_Check.UpdateTestDesc("Tester sent Prop/3 packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        qITest.AddTest(Illegal_Check);

                        // Find returns the first match in list order whose start is strictly after
                        // the packet's start.
                        var lastassertionmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Assertion_BSC_Change_Zero && x.dStartTime > Illegal_pkt.dStartTime);
                        if (lastassertionmsg != null)
                        {
                            // When an assertion follows the packet, T_terminate is taken from the
                            // coil voltage data.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(T_Terminate_Check, lastassertionmsg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback: the first ApplSoftLimitReached message that starts after
                            // the packet.
                            var FWmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.ApplSoftLimitReached && x.dStartTime > Illegal_pkt.dStartTime);
                            if (FWmsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(T_Terminate_Check, FWmsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither later event, the unit is judged never to have
                                // detached and the row fails.
                                T_Terminate_Check.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                T_Terminate_Check.UpdateTestResult(TestResult.FAIL);
                            }
                        }

                        qITest.AddTest(T_Terminate_Check);
                    }
                    else
                    {
                        Illegal_Check.UpdateTestResult(TestResult.UNABLE_TO_EXECUTE);
                        Illegal_Check.UpdateTestDesc("Tester failed to send Proprietary packet,Verify the setup and rerun");
                        qITest.AddTest(Illegal_Check);
                    }
                }
                else
                {
                    // The ID-based check is given the expected Proprietary/3 message length, since
                    // no packet was located.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(Illegal_Check, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary_03));
                    qITest.AddTest(Illegal_Check);
                }
            }
            catch (System.Exception ex)
            {
                // The exception is logged and swallowed, and rows added before it stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return _TestResult;
        }

        /// <summary>
        /// The single element names the Proprietary/3 packet to wait for, with operator texts for
        /// the seen and not-yet-seen cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusList = new List<StatusMessageElement>();
            StatusMessageElement statusMessage1 = new StatusMessageElement(MsgType.Proprietary_03, false, 1, MsgDecodedEnum.NA_ADT_xx_Odd_Transport);
            statusMessage1.strReceivedExpData = "Tester sent Prop/3 data packet.";
            statusMessage1.strNotreceivedExpData = "Tester yet to send Prop/3 data packet, please adjust the coil!";
            StatusList.Add(statusMessage1);
            return new StatusMessage(StatusList, 1);
        }

        /// <summary>
        /// Replaced on every selected run and holds only the payload, without the leading type
        /// byte.
        /// </summary>
        private List<byte> payload = new List<byte>();
    }
}
