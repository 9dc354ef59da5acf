/*
 * Checks a proprietary packet with header 0x48 in the power transfer phase: it transmits the
 * packet, captures the exchange and grades it. ExecuteTestcase sets up the looped packet, starts
 * section 10 on the primary coil and walks the operator through power on and load. It waits on the
 * COMMUNICATION and PROP_0x48 messages named in AddStatusMsgs and appends the capture to
 * qIvalidationhelpers. ValidateTest takes the first appended helper and lets ValidateSubTest
 * attach up to three child results. Without a stored capture, the case ends as Warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Keeps no state of its own beyond the base members testCase, ObjComm and qIvalidationhelpers.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_OPT_007 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bRet = false;
            // Paired with Stop_Service before the return. Both run even when m_IsSelected is
            // false, in which case no helper is appended.
            ObjComm.Start_Service(testCase.TestId);
            #region TEST_PTX_CPX_POW_S11_OPT_007
            if (testCase.TestResultObject.m_IsSelected)
            {
                //// Tell comm thread to start collecting packets and parse them looking for the desired test condition
                List<QiPacket> QiPkts = new List<QiPacket>();
                // Header 0x48 must match the UpdatePayload argument and every PROP_0x48 used
                // below; changing only one breaks the link between what is sent and what is
                // validated.
                QiPacket QiPkt1 = new QiPacket(5, 0x00, 0x48, 0x00, false, false);
                QiPkt1.payload = new List<byte>();
                QiPkt1.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x48));
                QiPkt1.PreambleCount = 0;
                QiPkt1.enableRandomPayload = true;
                QiPkts.Add(QiPkt1);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The looped packet is set up after ClearPrevTestCase and before
                // StartTestCase_V_1_3 and the operator prompts.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.During_Preamble_High, QiPkts);
                ObjComm.StartTestCase_V_1_3(6, CoilType.PRIMARY, SectionID.SECTION_10);
                ObjComm.Pol_UserInteractions(TestAction.PowerOn, CoilType.PRIMARY);
                ObjComm.Pol_UserInteractions(TestAction.OnLoad, CoilType.PRIMARY);

                // Uses AddStatusMsgs so the operator sees which awaited packet is still missing;
                // the second argument evaluates to 180.
                ObjComm.waitforvalidMsgs(10, 3 * 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Appended even when the wait ended without both messages; completeness is judged
                // later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PRIMARY));
            }
            #endregion
            ObjComm.Stop_Service(testCase.TestId);
            return bRet;
        }

        public override bool ValidateTest()
        {
            bool bret = false;
            // Only index 0 is used. With no helper, ValidateSubTest is skipped and the case gets
            // Warning with a re-run text.
            if (qIvalidationhelpers.Count > 0)
            {
                bret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the case's existing TestResult through UpdateTestResult after
                // children were added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bret;
        }

        /// <summary>
        /// Produces children 1 to 3. Children 1 and 3 are attached only when both the phase and the
        /// COMMUNICATION packet are found. Otherwise only child 2 is attached, as Warning. bRet
        /// stays as initialised.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            QITestResult TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/4 Packet", 1);
            QITestResult TestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error Packet", 2);
            QITestResult TestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of Proprietary packet ", 3);
            // Exceptions are logged and swallowed; children not yet attached are dropped.
            try
            {
                QIPhaseControl PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.PROP_0x48);
                if (PowerTransferPhase != null)
                {
                    // Anchor for child 2's mapping and for the timing window of child 3.
                    QIMsg CommunicationPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerTransferPhase, MsgType.COMMUNICATION, 1);
                    if (CommunicationPkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestResult2, CommunicationPkt.GlobalPktIndex, CommunicationPkt.dStartTime, CommunicationPkt.dStartTime);
                        TestResult2.UpdateTestResult(TestResult.Compliant);
                        List<QIMsg> lstPropPkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PowerTransferPhase.qIMsgs, MsgType.PROP_0x48);
                        // Five is the threshold. Example: 5 packets give Compliant, mapped to the
                        // first one; 3 give FAIL with the text "Tester sent 3 PROP packets".
                        if (lstPropPkts.Count >= 5)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TestResult1, lstPropPkts.First().GlobalPktIndex, lstPropPkts.First().dStartTime, lstPropPkts.First().dStartTime);
                            TestResult1.UpdateTestResult(TestResult.Compliant);
                        }
                        else
                            TestResult1.UpdateTestResult(TestResult.FAIL);
                        TestResult1.UpdateTestDesc("Tester sent " + lstPropPkts.Count.ToString() + " PROP packets");
                        // Looked up with type PROP_0x48; the window check and the ID check use
                        // this packet.
                        QIMsg ControlErrorPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerTransferPhase, MsgType.PROP_0x48, 1);
                        if (ControlErrorPkt != null)
                        {
                            // Open interval. With a communication start of 50, only starts greater
                            // than 52 and less than 58 are Compliant; exactly 52 or 58 gives
                            // Warning.
                            if (ControlErrorPkt.dStartTime < (CommunicationPkt.dStartTime + 8) && ControlErrorPkt.dStartTime > (CommunicationPkt.dStartTime + 2))
                                TestResult3.UpdateTestResult(TestResult.Compliant);
                            else
                                TestResult3.UpdateTestResult(TestResult.Warning);
                            TestResult3.UpdateTestDesc("Tester sent Proprietary/4 packet at " + ControlErrorPkt.dStartTime.FormatTime(Units.MILLI) + " Limits[ " + (CommunicationPkt.dStartTime + 2).FormatTime(Units.MILLI) + "~" + (CommunicationPkt.dStartTime + 8).FormatTime(Units.MILLI) + " ]");
                            // All PROP_0x48 messages of the phase, taken straight from qIMsgs, go
                            // to ValidateConsecutivePacketTiming with TestResult3 and the values
                            // 5000 and 3000.
                            List<QIMsg> lstmsgs = PowerTransferPhase.qIMsgs.FindAll(x => x.msgType == MsgType.PROP_0x48);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(TestResult3, lstmsgs, 5000, 3000);

                            QIMsgElement qIMepkt = ObjComm.objhelper.GetQIdecodedElement(ControlErrorPkt.iMsgElements, MsgDecodedEnum.PROPRIETARY_ID);
                            // Replaces child 1's count-based result and text. An ID of 0x48 gives
                            // Compliant and any other value gives Warning, so the count verdict
                            // remains only when no PROP packet was returned.
                            if (qIMepkt.ParamValue == 0x48)
                            {
                                TestResult1.UpdateTestResult(TestResult.Compliant);
                                TestResult1.UpdateTestDesc("Tester sent " + ControlErrorPkt.msgType.ToString() + " at " + ControlErrorPkt.dStartTime.FormatTime(Units.MILLI));
                            }
                            else
                            {
                                TestResult1.UpdateTestResult(TestResult.Warning);
                                TestResult1.UpdateTestDesc("Tester unable to send Prop 0x48 data packet");
                            }
                        }
                        else
                        {
                            TestResult3.UpdateTestResult(TestResult.Warning);
                            TestResult3.UpdateTestDesc("Tester failed to send Proprietary Packet .");
                        }

                        qITest.AddTest(TestResult1);
                        qITest.AddTest(TestResult2);
                        qITest.AddTest(TestResult3);
                    }
                    else
                    {
                        TestResult2.UpdateTestResult(TestResult.Warning);
                        TestResult2.UpdateTestDesc("Tester failed to send Control error Packet .");
                        qITest.AddTest(TestResult2);
                    }
                }
                else
                {
                    // Phase lookup found nothing for PROP_0x48; child 2 alone is recorded, as
                    // Warning.
                    TestResult2.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0x48 pakcets.");
                    TestResult2.UpdateTestResult(TestResult.Warning);
                    qITest.AddTest(TestResult2);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorException, testCase.TestId + " --> ValidateTest()" + e);
            }
            return bRet;
        }

        /// <summary>
        /// Two wait entries, numbered 1 for COMMUNICATION and 2 for PROP_0x48, each carrying
        /// received and not-received texts; StatusMessage gets the count 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMessages = new List<StatusMessageElement>();
            StatusMessageElement strmsg1 = new StatusMessageElement(MsgType.COMMUNICATION, false, 1, MsgDecodedEnum.LIST_OF_MSGS);
            strmsg1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            strmsg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMessages.Add(strmsg1);
            StatusMessageElement strmsg2 = new StatusMessageElement(MsgType.PROP_0x48, false, 2, MsgDecodedEnum.LIST_OF_MSGS);
            strmsg2.strReceivedExpData = "Tester sent Proprietary/4 data packet.";
            strmsg2.strNotreceivedExpData = "Tester yet to send Proprietary/4 data packet, please adjust the coil!";
            lstStatusMessages.Add(strmsg2);
            StatusMessage sm = new StatusMessage(lstStatusMessages, lstStatusMessages.Count);
            return sm;
        }
    }
}
