/*
 * Runs a configuration-phase session with a payload decoded from the illegal-packet configuration
 * entry, then grades the capture. ExecuteTestcase waits for the configuration packet and then the
 * illegal packet, and keeps the capture as one validation helper for ValidateTest and
 * ValidateSubTest. Validation starts from the Detach phase and steps back to the connection-check
 * phase before it. It checks that the packet right after the configuration packet has the illegal
 * packet's type, measures T_terminate from the illegal packet, and verifies the configuration
 * packet. With no Detach phase, grading is handed to the illegal-packet termination check.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S05_ILL_002 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }


        public override bool PreValidationCheck()
        {
            return true;
        }


        //2.3.3.3.5	PTx_CPx/CFG/S05/ILL-002
        public override bool ExecuteTestcase()
        {
            bool isTestcasepassed = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // Only a selected case runs the session; otherwise nothing is captured, and
            // ValidateTest reports Undefined.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payloads = new List<byte>();
                // The payload comes wholly from EnumDecodeV_1_3 for the illegal
                // configuration-phase entry, and the empty list made on the previous line is
                // replaced.
                payloads = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.IllegalPkt_ConfigPhase, -1);
                ObjComm.StartTestCase_V_1_3((int)TestCaseType.PTx_CPx_CFG_S05_ILL_002, CoilType.Prm3_Type7, SectionID._8_2_3_3_3_1_2_, false, true, payloads,
                    false, -1, true, 0, false, false, -1, QISpecVersion.QI_Spec_V1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.Null, CoilType.Prm3_Type7, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Connect, CoilType.Prm3_Type7, true, true, false);
                // Waits, using the one-minute delay from QITimingParameters, on the two status
                // entries built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._NA_, CoilType.Prm3_Type7));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return isTestcasepassed;
        }


        public override bool ValidateTest()
        {
            bool isTestcasepassed = false;
            // Without a captured helper the case is marked Undefined with a re-run hint instead of
            // being graded.
            if (qIvalidationhelpers.Count > 0)
            {
                isTestcasepassed = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return isTestcasepassed;
        }


        //2.3.3.3.5	PTx_CPx/CFG/S05/ILL-002
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool tempResult = false;
            try
            {
                QITestResult II_StaticPrimAck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/rpr packet", 1);
                QITestResult III_StaticPrimAck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult I_StaticPrimAck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);
                double t_Terminate = 0;  // variable to store time
                // Grading is anchored on the Detach phase, and every other packet is searched for
                // relative to it.
                QIPhaseControl Illegal_Packet_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Detach);
                if (Illegal_Packet_Phase != null)
                {
                    // The illegal packet must lie in the Detach phase. If it is missing, the
                    // SRQ/rpr sub-result is Undefined and the other two are not added.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Illegal_Packet_Phase, MsgType.IllegalPacket, 1);
                    if (Illegal_pkt != null)
                    {
                        // The configuration packet is looked for in the connection-check phase
                        // before the Detach phase's index.
                        var config_Phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Conn_Check_Transaction, Illegal_Packet_Phase.index);
                        if (config_Phase != null)
                        {
                            var CFG = ObjComm.objhelper.GetExpectedPacketfromPhase(config_Phase, MsgType.Configuration, 1);
                            if (CFG != null)
                            {
                                // Takes the QI message right after CFG. A null or a different type
                                // gives Undefined rather than FAIL, and timing is still graded
                                // afterwards.
                                var SRQ_rqr = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFG, true);
                                if (SRQ_rqr?.msgType == Illegal_pkt.msgType)
                                {
                                    II_StaticPrimAck.UpdateTestResult(TestResult.PASS);
                                    II_StaticPrimAck.UpdateTestDesc("SRQ packet is send next immediate to CFG packet", -1);
                                    qITest.AddTest(II_StaticPrimAck, true);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(II_StaticPrimAck, SRQ_rqr.GlobalPktIndex, SRQ_rqr.dStartTime, SRQ_rqr.dStopTime);
                                }
                                else
                                {
                                    II_StaticPrimAck.UpdateTestResult(TestResult.Undefined);
                                    II_StaticPrimAck.UpdateTestDesc("SRQ packet is not send next immediate to CFG packet, Verify the setup and rerun", -1);
                                    qITest.AddTest(II_StaticPrimAck, true);
                                }

                                // Timing is measured from the illegal packet. The first
                                // APP_TX2_GEN_PIN_REQUEST_START after its start goes through the
                                // coil-voltage helper; failing that, the first NG after it goes
                                // through GetT_terminate; finding neither is a FAIL. The helpers
                                // receive m_MeasurementObj for the measurement.
                                AssersionMsg assertion_msg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.APP_TX2_GEN_PIN_REQUEST_START && x.dStartTime > Illegal_pkt.dStartTime);
                                if (assertion_msg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(III_StaticPrimAck, assertion_msg, Illegal_pkt, testCase.m_MeasurementObj);

                                }
                                else
                                {
                                    var NG = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.NG && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (NG != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(III_StaticPrimAck, NG, Illegal_pkt, testCase.m_MeasurementObj);

                                    }
                                    else
                                    {
                                        III_StaticPrimAck.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                        III_StaticPrimAck.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                // The timing result is added on every path through this branch,
                                // followed by the configuration packet check with its extra
                                // arguments as given.
                                qITest.AddTest(III_StaticPrimAck, true);
                                ObjComm.objhelper.VerifyConfigurationPacket(I_StaticPrimAck, CFG, -1, -1, 0);
                                qITest.AddTest(I_StaticPrimAck, true);

                            }
                            else
                            {
                                // Without a CFG packet, only this Undefined result is recorded;
                                // the SRQ/rpr and timing sub-results are not added.
                                I_StaticPrimAck.UpdateTestResult(TestResult.Undefined);
                                I_StaticPrimAck.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.", -1);
                                qITest.AddTest(I_StaticPrimAck, true);
                            }
                        }
                        else
                        {
                            I_StaticPrimAck.UpdateTestResult(TestResult.Undefined);
                            I_StaticPrimAck.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun", -1);
                            qITest.AddTest(I_StaticPrimAck, true);
                        }
                    }
                    else
                    {
                        II_StaticPrimAck.UpdateTestResult(TestResult.Undefined);
                        II_StaticPrimAck.UpdateTestDesc("Tester unable to send SRQ/rpr packet", -1);
                        qITest.AddTest(II_StaticPrimAck, true);
                    }
                }
                else
                {
                    // When no Detach phase exists, grading is handed to
                    // ValidateIllegalPacketsTermination with the illegal packet type's length from
                    // EnumHelper. Its verdict lands on the SRQ/rpr sub-result.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(II_StaticPrimAck, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.IllegalPacket));
                    qITest.AddTest(II_StaticPrimAck, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, and any sub-results added before the throw
                // stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MandatoryLogs, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return tempResult;
        }

        /// <summary>
        /// Two status entries in send order, the configuration packet then the illegal packet. The
        /// user texts call the illegal packet a Specific Request data packet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Msgs = new List<StatusMessageElement>();
            StatusMessageElement CFG_StaticPrimAck = new StatusMessageElement(MsgType.Configuration, false, 1);
            CFG_StaticPrimAck.strReceivedExpData = "Tester sent Configuration packet.";
            CFG_StaticPrimAck.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            Msgs.Add(CFG_StaticPrimAck);
            StatusMessageElement IllegalPacket_StaticPrimAck = new StatusMessageElement(MsgType.IllegalPacket, false, 2);
            IllegalPacket_StaticPrimAck.strReceivedExpData = "Tester sent Specific Request data packet.";
            IllegalPacket_StaticPrimAck.strNotreceivedExpData = "Tester yet to send Specific Request data packet, please adjust the coil!";
            Msgs.Add(IllegalPacket_StaticPrimAck);
            StatusMessage AddStatusMsgs = new StatusMessage(Msgs, 2);
            return AddStatusMsgs;
        }
    }
}
