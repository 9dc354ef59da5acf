/*
 * Runs one compliance case in which the tester injects a data-stream packet carrying the payload
 * from DSR_PAYLOAD_FF, and then judges the power transmitter's reaction. ExecuteTestcase opens the
 * service, drives the tester and captures messages into the inherited qIvalidationhelpers list.
 * ValidateTest must run afterwards, because it reads entry 0 of that list. ValidateSubTest finds
 * the injected packet in the post-ADT phase and records whether the tester sent 0xFF. It then
 * times termination from that packet to a later PKR_START assertion, or else to a later
 * FOD_PING_PKT message. AddStatusMsgs supplies the packet that the capture wait looks for.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_ILL_008 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bRetry = false;
            // Stop_Service at the end of the method runs whether or not the case is selected, so
            // every start is paired with a stop.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0xDF);
            // Unselected cases add no helper, so ValidateTest later sees an empty list unless an
            // earlier run filled it.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> pattern = new List<byte>();
                // The decoded pattern replaces the empty list created on the line above and is the
                // byte sequence the tester is set up to send.
                pattern = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.DSR_PAYLOAD_FF, -1);
                ObjComm.StartTestCase_V_1_3(8, CoilType.TPR_MP1, SectionID.Configuration_Phase, false, true, pattern, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                // The tester is powered up before the base station is added; both interactions use
                // the same coil type as the capture.
                ObjComm.Pol_UserInteractions(TestAction.QI_POWERUP, CoilType.TPR_MP1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.QI_ADD_BSS, CoilType.TPR_MP1, true, true, false);
                // Waits for the packet described by AddStatusMsgs, bounded by the one-minute delay
                // parameter, before the messages are collected.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the collected messages into a helper tagged TEST_COIL1; validation
                // reads only this first helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TEST_COIL1, CoilType.TPR_MP1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRetry;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            // An empty list means no capture took place, so the case is marked NotAvailable
            // instead of being validated.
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
                QITestResult Test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Data Stream Response packet", (int)COMPLIANCE.MANDATORY);
                QITestResult Test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                //Calculate/validate command Data
                QIPhaseControl Q3Packets = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Post_ADT, 0, 1, MsgType.VALIDMSG);
                // If no post-ADT phase is found, the fallback check receives Test1 and the QI_DATA
                // message length and does the termination check over the whole capture.
                if (Q3Packets != null)
                {
                    // Check whether any illegal packets are transmitted
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Q3Packets, MsgType.QI_DATA, 1);
                    // Only the first QI_DATA packet in the phase (occurrence 1) is examined.
                    if (Illegal_pkt != null)
                    {
                        // Ties Test1 to the packet's global index and start/stop times so that the
                        // result points at the captured packet.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        QIMsgElement Decodedmsg = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.DSR);
                        // A decoded DSR value of 255 (0xFF) matches the injected payload and gives
                        // Info. Any other value gives NotAvailable, because this only confirms
                        // what the tester sent.
                        if (Decodedmsg.DecodedVal == 255)
                        {

                            Test1.UpdateTestResult(TestResult.Info);
                            Test1.UpdateTestDesc("Tester sent DSR data packet with payload as 0xFF at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO), -1);
                        }
                        else
                        {
                            Test1.UpdateTestResult(TestResult.NotAvailable);
                            Test1.UpdateTestDesc("Tester unable to send DSR data packet with payload as 0xFF at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO), -1);
                        }
                        // Test1 is added before the timing step, so its outcome is kept whichever
                        // termination branch follows.
                        qITest.AddTest(Test1, true);
                        // List.Find returns the first assertion, in list order, whose start time
                        // is strictly later than the packet's, or null if there is none.
                        AssersionMsg PKRassert = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.PKR_START && x.dStartTime > Illegal_pkt.dStartTime);
                        if (PKRassert != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Test2, PKRassert, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // With no firmware assertion, the first FOD_PING_PKT message after the
                            // packet serves as the termination reference.
                            QIMsg PKRstart = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.FOD_PING_PKT && x.dStartTime > Illegal_pkt.dStartTime);
                            if (PKRstart != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Test2, PKRstart, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither reference event was found after the packet, so the
                                // timing subtest fails outright.
                                Test2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                Test2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(Test2, true);
                    }
                    else
                    {
                        // The phase exists but contains no QI_DATA packet, so only Test1 is
                        // reported and T_terminate is not measured.
                        Test1.UpdateTestResult(TestResult.NotAvailable);
                        Test1.UpdateTestDesc("Tester unable to send DSR packet,Verify the setup and rerun", -1);
                        qITest.AddTest(Test1, true);
                    }
                }
                else
                {

                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Test1, qIvalidationhelper, MsgType.QI_DATA.GetMsgLengthfromEnum());
                    qITest.AddTest(Test1, true);
                }
            }
            catch (Exception ex)
            {
                // An exception ends validation here. Subtests already passed to AddTest stay on
                // qITest, and the exception text goes only to the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SEGWISE, testCase.TestId + " --> ValidateTest()" + ex);
            }
           
            return bRetVal;
        }
        /// <summary>
        /// Builds a single mandatory QI_DATA entry. Its two strings are the operator texts for the
        /// received and not-yet-received states during the wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> smElements = new List<StatusMessageElement>();
            StatusMessageElement DSR = new StatusMessageElement(MsgType.QI_DATA, false, (int)COMPLIANCE.MANDATORY, MsgDecodedEnum.NONE);
            DSR.strReceivedExpData = "Tester sent DSR data packet.";
            DSR.strNotreceivedExpData = "Tester yet to send DSR data packet, please adjust the coil!";
            smElements.Add(DSR);
            return new StatusMessage(smElements, 1);
        }
    }
}
