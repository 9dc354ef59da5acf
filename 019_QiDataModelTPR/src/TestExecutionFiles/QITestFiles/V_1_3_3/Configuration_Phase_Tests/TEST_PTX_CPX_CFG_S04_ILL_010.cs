/*
 * Runs one compliance case in which the tester injects an Auxiliary_Data_Transport_1_Odd packet,
 * and then judges how the transmitter under test terminates the session. ExecuteTestcase forms the
 * packet, runs the tester and appends a capture to qIvalidationhelpers. ValidateTest consumes
 * entry 0 later, so it depends on that earlier call. ValidateSubTest finds the packet in the
 * post-ADT phase and marks it Info. It then measures T_terminate to the first later PKR_START
 * assertion, or else to the first later FOD_PING_PKT message.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_ILL_010 : TCExecutionAbstract
    {
        /// <summary>
        /// Keeps the most recent generated payload; it is used only to build the pattern within
        /// ExecuteTestcase.
        /// </summary>
        List<byte> payload = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool bRetry = false;
            // Matched by Stop_Service before returning, whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0xDF);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Generates the payload for the odd ADT message type from its int value.
                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.Auxiliary_Data_Transport_1_Odd);
                // Header byte first, then the payload: a payload of N bytes yields a pattern of N
                // + 1 bytes.
                List<byte> pattern = new List<byte>() { (byte)MsgType.Auxiliary_Data_Transport_1_Odd };
                pattern.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(8, CoilType.TPR_MP1, SectionID.Configuration_Phase, false, true, pattern, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                // The tester must be powered up before the base station is added.
                ObjComm.Pol_UserInteractions(TestAction.QI_POWERUP, CoilType.TPR_MP1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.QI_ADD_BSS, CoilType.TPR_MP1, true, true, false);
                // Waits for the ADT/1o packet listed in AddStatusMsgs, limited by the one-minute
                // delay parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the collected messages for coil TEST_COIL1; ValidateTest reads only index
                // 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TEST_COIL1, CoilType.TPR_MP1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRetry;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            // Without a captured helper the result becomes NotAvailable with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bRetVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                QITestResult Test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/1o packet", (int)COMPLIANCE.MANDATORY);
                QITestResult Test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                //Calculate/validate command Data
                QIPhaseControl Q3Packets = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Post_ADT, 0, 1, MsgType.VALIDMSG);
                // When no post-ADT phase is found, the fallback check receives Test1 and the
                // ADT/1o message length.
                if (Q3Packets != null)
                {
                    // Check whether any illegal packets are transmitted
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Q3Packets, MsgType.Auxiliary_Data_Transport_1_Odd, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The presence of the packet alone gives Info; its payload is not decoded
                        // here.
                        Test1.UpdateTestResult(TestResult.Info);
                        Test1.UpdateTestDesc("Tester sent ADT/1o data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO), -1);
                        // Test1 is added before the timing branch, so it is reported whatever that
                        // branch finds.
                        qITest.AddTest(Test1, true);

                        // The first PKR_START assertion in list order whose start time is strictly
                        // after the packet's start time.
                        AssersionMsg PKRassert = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.PKR_START && x.dStartTime > Illegal_pkt.dStartTime);
                        if (PKRassert != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Test2, PKRassert, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Used only when there is no such assertion: the first FOD_PING_PKT
                            // message after the packet.
                            QIMsg PKRstart = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.FOD_PING_PKT && x.dStartTime > Illegal_pkt.dStartTime);
                            if (PKRstart != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Test2, PKRstart, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither event follows the packet, so Test2 is set to FAIL with
                                // this description.
                                Test2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                Test2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(Test2, true);
                    }
                    else
                    {
                        // The phase exists without an ADT/1o packet; only Test1 is reported.
                        Test1.UpdateTestResult(TestResult.NotAvailable);
                        Test1.UpdateTestDesc("Tester unable to send Auxiliary data transport packet,Verify the setup and rerun", -1);
                        qITest.AddTest(Test1, true);
                    }
                }
                else
                {

                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Test1, qIvalidationhelper, MsgType.Auxiliary_Data_Transport_1_Odd.GetMsgLengthfromEnum());
                    qITest.AddTest(Test1, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and results already added stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SEGWISE, testCase.TestId + " --> ValidateTest()" + ex);
            }
            
            return bRetVal;
        }


        /// <summary>
        /// A single mandatory ADT/1o entry. Its texts tell the operator whether the packet has
        /// arrived yet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> smElements = new List<StatusMessageElement>();
            StatusMessageElement DSR = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_1_Odd, false, (int)COMPLIANCE.MANDATORY, MsgDecodedEnum.NONE);
            DSR.strReceivedExpData = "Tester sent ADT/1o data packet.";
            DSR.strNotreceivedExpData = "Tester yet to send ADT/1o data packet, please adjust the coil!";
            smElements.Add(DSR);
            return new StatusMessage(smElements, 1);
        }
    }
}
