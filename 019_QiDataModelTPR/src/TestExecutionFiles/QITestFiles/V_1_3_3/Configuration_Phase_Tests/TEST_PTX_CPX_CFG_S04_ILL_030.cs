/*
 * Runs and checks a configuration-phase test that injects an Extended Identification (XID) packet
 * on the primary coil at 18 dBm. ExecuteTestcase builds the injection from the bytes
 * EnumDecodeV_1_3 gives for Power_XID_AdHocMode, with the XID payload appended, then starts the
 * capture, runs the coil prompts, waits for the XID packet and stores the captured messages in
 * qIvalidationhelpers. ValidateTest reads that helper, so it must run afterwards. ValidateSubTest
 * finds the XID packet through the selection phase and measures T_terminate from the next idle
 * rising edge.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_ILL_030 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Start_Service is paired with the Stop_Service call that runs after the selection
            // check, whether the test is selected or not.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, RDC_Version_Comp.ver_1_3_3);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The empty list is discarded at once; the list EnumDecodeV_1_3 returns is the one
                // that gets extended below.
                List<byte> injectedData = new List<byte>();
                injectedData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Power_XID_AdHocMode);

                // The XID payload bytes are appended after the decoded ad hoc mode bytes, so order
                // matters: mode bytes first, payload last.
                injectedData.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.power2hostTx_XID));
                // Same start call at 18 dBm on the primary coil in Configuration_Real_Power, with
                // injectedData passed as the bytes to inject; the other arguments are forwarded
                // unchanged.
                ObjComm.StartTestCase_V_1_3((int)CoilTxPower.dBm_18, CoilType.PrimaryCoil, SectionID.Configuration_Real_Power,
                    false, true, injectedData, false, -1, true, 0, false, false, -1, QISpecVersion.v1_3_3);

                ObjComm.Pol_UserInteractions(TestAction.QiCoilPresnt, CoilType.PrimaryCoil);
                ObjComm.Pol_UserInteractions(TestAction.QiCoilPresntOK, CoilType.PrimaryCoil);

                // Waits on the XID condition from AddStatusMsgs, limited by 10 and the one-minute
                // delay.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Stored only for a selected run; ValidateTest treats an empty list as N_T.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PrimaryCoil));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The first helper is validated, and its sub-results are added to
                // TestResultObject.
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.N_T);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        /// <summary>
        /// Produces the XID packet check (1) and the T_terminate measurement (2). Exceptions are
        /// logged as Critical, and results added before the exception are kept.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                //Check the tester is not responding to the illegal packet
                QITestResult Rxed_Pkt_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Extended Identification packet", 1);

                QITestResult Tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure T_terminate", 2);

                // Unlike the ADT cases, the lookup is in Selection_Phase, with 0, 0 and the XID
                // type as arguments; a null result leads to the length-based fallback.
                QIPhaseControl ExpectedQIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Selection_Phase, 0, 0, MsgType.power2hostTx_XID);

                if (ExpectedQIphase != null)
                {
                    // The first XID packet in the phase is taken.
                    QIMsg Packet_rxed = ObjComm.objhelper.GetExpectedPacketfromPhase(ExpectedQIphase, MsgType.power2hostTx_XID, 1);
                    if (Packet_rxed != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Rxed_Pkt_Test, Packet_rxed.GlobalPktIndex, Packet_rxed.dStartTime, Packet_rxed.dStopTime);
                        Rxed_Pkt_Test.UpdateTestResult(TestResult.S_T);
                        Rxed_Pkt_Test.UpdateTestDesc("Tester sent XID data packet at " + StaticHelpers.FormatTime(Packet_rxed.dStartTime, Units.mS));
                        qITest.AddTest(Rxed_Pkt_Test, true);

                        //Get the Tterminate, even if there is ping, take that as reference for time measurement
                        AssersionMsg Ping_pkt = qIvalidationhelper.FWassersionMsgs.Find(
                            x => x.msgType == MsgType.FSK_IdleRising && x.dStartTime > Packet_rxed.dStartTime);
                        // The first FSK_IdleRising assertion after the packet's start is the
                        // preferred reference for the measurement.
                        if (Ping_pkt != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, Ping_pkt, Packet_rxed, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Without it, the first FSK_Idle_ND_RISING decoded message after the
                            // packet is used instead.
                            QIMsg ND_Ping_pkt = qIvalidationhelper.qIMsgs.Find(
                            x => x.msgType == MsgType.FSK_Idle_ND_RISING && x.dStartTime > Packet_rxed.dStartTime);

                            if (ND_Ping_pkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Tterminate, ND_Ping_pkt, Packet_rxed, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // No idle edge follows the packet, so T_terminate fails.
                                Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Tterminate.UpdateTestResult(TestResult.F_T);
                            }
                        }
                        // All three measurement outcomes reach this line and add T_terminate.
                        qITest.AddTest(Tterminate, true);
                    }
                    else
                    {
                        // XID not captured gives N_T, and T_terminate is not reported.
                        Rxed_Pkt_Test.UpdateTestResult(TestResult.N_T);
                        Rxed_Pkt_Test.UpdateTestDesc("Tester unable to send Extended identification packet");
                        qITest.AddTest(Rxed_Pkt_Test, true);
                    }
                }
                else
                {
                    // The fallback receives the XID message length from EnumHelper.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Rxed_Pkt_Test, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.power2hostTx_XID));
                    qITest.AddTest(Rxed_Pkt_Test, true);
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, testCase.TestId + " --> ValidateTest()" + err);
            }
            return retVal;
        }

        /// <summary>
        /// One element for the power2hostTx_XID packet, built with false, 1 and Don_tCare, and
        /// wrapped in a StatusMessage with a count of 1. The texts tell the operator whether the
        /// packet has arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.power2hostTx_XID,
                false, 1, MsgDecodedEnum.Don_tCare);

            statusMessageElement1.strReceivedExpData = "Tester sent XID data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send XID data packet, please adjust the coil!";

            statusMessageElements.Add(statusMessageElement1);
            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
