/*
 * Runs one compliance case in which the tester sends an SRQ/gp request built from SRQ_GP_REQUEST,
 * and then checks how the transmitter under test terminates. ExecuteTestcase drives the tester and
 * captures messages into qIvalidationhelpers, and ValidateTest must follow it to read entry 0.
 * Unlike an ADT case, ValidateSubTest searches the negotiation phase, decodes the request and
 * reports Info only when the decoded value is 0x01. T_terminate is then measured to the first
 * later PKR_START assertion, or else to the first later FOD_PING_PKT message. AddStatusMsgs
 * defines what the capture wait expects.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_ILL_011 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bRetry = false;
            // Paired with Stop_Service at the end, which runs for selected and unselected cases
            // alike.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0xDF);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> pattern = new List<byte>();
                // The decoded pattern replaces the freshly created empty list and defines the
                // bytes the tester sends.
                pattern = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ_GP_REQUEST, -1);
                ObjComm.StartTestCase_V_1_3(8, CoilType.TPR_MP1, SectionID.Configuration_Phase, false, true, pattern, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                // Power-up precedes adding the base station.
                ObjComm.Pol_UserInteractions(TestAction.QI_POWERUP, CoilType.TPR_MP1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.QI_ADD_BSS, CoilType.TPR_MP1, true, true, false);
                // Waits for the SRQ/gp packet named by AddStatusMsgs, bounded by the one-minute
                // delay parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the captured messages; only this first helper is validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TEST_COIL1, CoilType.TPR_MP1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRetry;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            // With no captured helper, validation is skipped and the case is reported
            // NotAvailable.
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
                QITestResult Test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/gp packet", (int)COMPLIANCE.MANDATORY);
                QITestResult Test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                //Calculate/validate command Data
                QIPhaseControl Q3Packets = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negoitation, 0, 1, MsgType.VALIDMSG);
                if (Q3Packets != null)
                {
                    // Check whether any illegal packets are transmitted
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Q3Packets, MsgType.SRQGP, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The decoded SRQGP element gives both the value being tested and the
                        // parameter printed in the description.
                        QIMsgElement Decodedmsg = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.SRQGP);
                        // The test uses DecodedVal, while the description prints ParamValue in
                        // hex: a ParamValue of 1 prints as "0x1".
                        if (Decodedmsg.DecodedVal == 0x01)
                        {
                            Test1.UpdateTestResult(TestResult.Info);
                            Test1.UpdateTestDesc("Tester sent SRQ data packet with request as 0x" + Decodedmsg.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO), -1);
                        }
                        else
                        {
                            // Any other decoded value gives NotAvailable, but termination timing
                            // is still measured below.
                            Test1.UpdateTestResult(TestResult.NotAvailable);
                            Test1.UpdateTestDesc("Tester sent SRQ data packet with request as 0x" + Decodedmsg.ParamValue.ToString("X"), -1);
                        }
                        // Test1 is added before timing, so its result is kept in every later
                        // branch.
                        qITest.AddTest(Test1, true);
                        // The first assertion, in list order, that starts strictly after the
                        // packet's start time, or null.
                        AssersionMsg PKRassert = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.PKR_START && x.dStartTime > Illegal_pkt.dStartTime);
                        if (PKRassert != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Test2, PKRassert, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback: the first FOD_PING_PKT message following the packet.
                            QIMsg PKRstart = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.FOD_PING_PKT && x.dStartTime > Illegal_pkt.dStartTime);
                            if (PKRstart != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Test2, PKRstart, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // No later reference event exists, so T_terminate is recorded as
                                // FAIL.
                                Test2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                Test2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(Test2, true);
                    }
                    else
                    {
                        // The negotiation phase holds no SRQ/gp packet, so no timing subtest is
                        // added.
                        Test1.UpdateTestResult(TestResult.NotAvailable);
                        Test1.UpdateTestDesc("Tester unable to send SRQ/gp packet,Verify the setup and rerun", -1);
                        qITest.AddTest(Test1, true);
                    }
                }
                else
                {

                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Test1, qIvalidationhelper, MsgType.SRQGP.GetMsgLengthfromEnum());
                    qITest.AddTest(Test1, true);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and keeps whatever subtests were already added to qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SEGWISE, testCase.TestId + " --> ValidateTest()" + ex);
            }
            
            return bRetVal;
        }
        /// <summary>
        /// A single mandatory SRQ/gp entry whose texts are shown to the operator while
        /// waitforvalidMsgs waits.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> smElements = new List<StatusMessageElement>();
            StatusMessageElement SRQ = new StatusMessageElement(MsgType.SRQGP, false, (int)COMPLIANCE.MANDATORY, MsgDecodedEnum.NONE);
            SRQ.strReceivedExpData = "Tester sent SRQ/gp data packet.";
            SRQ.strNotreceivedExpData = "Tester yet to send SRQ/gp data packet, please adjust the coil!";
            smElements.Add(SRQ);
            return new StatusMessage(smElements, 1);
        }
    }
}
