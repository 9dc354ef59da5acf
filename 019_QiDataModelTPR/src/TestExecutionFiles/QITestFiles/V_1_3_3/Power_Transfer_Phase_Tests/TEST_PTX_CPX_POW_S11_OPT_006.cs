/*
 * Sends a looped proprietary packet with header 0x38 during power transfer and then grades what
 * was captured. ExecuteTestcase sets the packet up on the tester, starts section 10 on the primary
 * coil and prompts the operator. It then waits on the messages listed by AddStatusMsgs and stores
 * the capture as a QIvalidationhelper in the inherited qIvalidationhelpers list. ValidateTest
 * reads the first stored helper and passes it to ValidateSubTest, which attaches up to three child
 * results to the case result. ExecuteTestcase must run first; if it stored nothing, the case is
 * graded Warning.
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
    /// Has no fields of its own; it uses only the base members testCase, ObjComm and
    /// qIvalidationhelpers.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_OPT_006 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bRet = false;
            // This call and Stop_Service at the end run whether or not the case is selected, so an
            // unselected case still starts and stops the service but stores no helper.
            ObjComm.Start_Service(testCase.TestId);
            #region TEST_PTX_CPX_POW_S11_OPT_006
            if (testCase.TestResultObject.m_IsSelected)
            {
                //// Tell comm thread to start collecting packets and parse them looking for the desired test condition
                List<QiPacket> QiPkts = new List<QiPacket>();
                // The 0x38 here, the 0x38 passed to UpdatePayload and the PROP_0x38 type used in
                // ValidateSubTest and AddStatusMsgs must stay in step, or validation searches for
                // a packet type the tester was not given.
                QiPacket QiPkt1 = new QiPacket(5, 0x00, 0x38, 0x00, false, false);
                QiPkt1.payload = new List<byte>();
                QiPkt1.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x38));
                QiPkt1.PreambleCount = 0;
                QiPkt1.enableRandomPayload = true;
                QiPkts.Add(QiPkt1);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The packet list goes to the tester after the previous case is cleared and before
                // the section starts and the operator powers on, so the loop is already set up
                // when the exchange begins.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.During_Preamble_High, QiPkts);
                ObjComm.StartTestCase_V_1_3(6, CoilType.PRIMARY, SectionID.SECTION_10);
                ObjComm.Pol_UserInteractions(TestAction.PowerOn, CoilType.PRIMARY);
                ObjComm.Pol_UserInteractions(TestAction.OnLoad, CoilType.PRIMARY);

                // The status list tells the operator which of the communication and PROP packets
                // have been seen; the second argument evaluates to 180.
                ObjComm.waitforvalidMsgs(10, 3 * 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored whether or not both awaited messages arrived, and
                // ValidateSubTest judges its content.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PRIMARY));
            }
            #endregion
            ObjComm.Stop_Service(testCase.TestId);
            return bRet;
        }

        public override bool ValidateTest()
        {
            bool bret = false;
            // Only the first helper is validated, even if more are present. With an empty list,
            // ValidateSubTest is never called and the case gets Warning with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                bret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the case's current TestResult through UpdateTestResult after
                // ValidateSubTest has added its children.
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
        /// Builds three child results numbered 1 to 3 and attaches them to qITest. If the phase
        /// lookup or the COMMUNICATION lookup returns null, only child 2 is attached, as Warning.
        /// Otherwise all three are attached, in the order 1, 2, 3. bRet is returned unchanged.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            QITestResult TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/3 Packet", 1);
            QITestResult TestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error Packet", 2);
            QITestResult TestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of Proprietary packet ", 3);
            // An exception inside the try is only logged, so any child not yet passed to AddTest
            // is lost.
            try
            {
                QIPhaseControl PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.PROP_0x38);
                if (PowerTransferPhase != null)
                {
                    // This COMMUNICATION packet is the anchor for child 2's index and time and for
                    // the timing window used for child 3.
                    QIMsg CommunicationPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerTransferPhase, MsgType.COMMUNICATION, 1);
                    if (CommunicationPkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestResult2, CommunicationPkt.GlobalPktIndex, CommunicationPkt.dStartTime, CommunicationPkt.dStartTime);
                        TestResult2.UpdateTestResult(TestResult.Compliant);
                        List<QIMsg> lstPropPkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PowerTransferPhase.qIMsgs, MsgType.PROP_0x38);
                        // Example: 4 matching packets give FAIL and the text "Tester sent 4 PROP
                        // packets". Five or more give Compliant and map child 1 to the first
                        // packet's index and start time.
                        if (lstPropPkts.Count >= 5)
                        {
                            TestResult1.UpdateTestResult(TestResult.Compliant);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TestResult1, lstPropPkts.First().GlobalPktIndex, lstPropPkts.First().dStartTime, lstPropPkts.First().dStartTime);
                        }
                        else
                            TestResult1.UpdateTestResult(TestResult.FAIL);
                        TestResult1.UpdateTestDesc("Tester sent " + lstPropPkts.Count.ToString() + " PROP packets");
                        // ControlErrorPkt is looked up with type PROP_0x38; the window check and
                        // the ID check below both run on it.
                        QIMsg ControlErrorPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerTransferPhase, MsgType.PROP_0x38, 1);
                        if (ControlErrorPkt != null)
                        {
                            // Both bounds are strict. If the communication packet starts at 100, a
                            // start of 105 is Compliant, while 102 or 108 gives Warning.
                            if (ControlErrorPkt.dStartTime < (CommunicationPkt.dStartTime + 8) && ControlErrorPkt.dStartTime > (CommunicationPkt.dStartTime + 2))
                                TestResult3.UpdateTestResult(TestResult.Compliant);
                            else
                                TestResult3.UpdateTestResult(TestResult.Warning);
                            TestResult3.UpdateTestDesc("Tester sent Proprietary/3 packet at " + ControlErrorPkt.dStartTime.FormatTime(Units.MILLI) + " Limits[ " + (CommunicationPkt.dStartTime + 2).FormatTime(Units.MILLI) + "~" + (CommunicationPkt.dStartTime + 8).FormatTime(Units.MILLI) + " ]");
                            // Collects every PROP_0x38 message of the phase directly with FindAll.
                            // These go to ValidateConsecutivePacketTiming together with
                            // TestResult3 and the values 5000 and 3000.
                            List<QIMsg> lstmsgs = PowerTransferPhase.qIMsgs.FindAll(x => x.msgType == MsgType.PROP_0x38);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(TestResult3, lstmsgs, 5000, 3000);

                            QIMsgElement qIMepkt = ObjComm.objhelper.GetQIdecodedElement(ControlErrorPkt.iMsgElements, MsgDecodedEnum.PROPRIETARY_ID);
                            // Overwrites child 1's result and text from the count check. A
                            // matching ID gives Compliant even with fewer than five packets, and a
                            // mismatch gives Warning. The count verdict survives only when the
                            // lookup above returned null.
                            if (qIMepkt.ParamValue == 0x38)
                            {
                                TestResult1.UpdateTestResult(TestResult.Compliant);
                                TestResult1.UpdateTestDesc("Tester sent " + ControlErrorPkt.msgType.ToString() + " at " + ControlErrorPkt.dStartTime.FormatTime(Units.MILLI));

                            }
                            else
                            {
                                TestResult1.UpdateTestResult(TestResult.Warning);
                                TestResult1.UpdateTestDesc("Tester unable to send Prop 0x38 data packet");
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
                    // Reached when no power transfer phase matching PROP_0x38 is found; only child
                    // 2 is recorded.
                    TestResult2.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0x38 packets.");
                    TestResult2.UpdateTestResult(TestResult.Warning);
                    qITest.AddTest(TestResult2);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorException, testCase.TestId + "--> ValidateTest()" + e);
            }
            return bRet;
        }

        /// <summary>
        /// Returns a two-entry wait list: entry 1 for COMMUNICATION and entry 2 for PROP_0x38, each
        /// with texts for received and not yet received. The count given to StatusMessage is 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMessages = new List<StatusMessageElement>();
            StatusMessageElement strmsg1 = new StatusMessageElement(MsgType.COMMUNICATION, false, 1, MsgDecodedEnum.LIST_OF_MSGS);
            strmsg1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            strmsg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMessages.Add(strmsg1);
            StatusMessageElement strmsg2 = new StatusMessageElement(MsgType.PROP_0x38, false, 2, MsgDecodedEnum.LIST_OF_MSGS);
            strmsg2.strReceivedExpData = "Tester sent Proprietary/3 data packet.";
            strmsg2.strNotreceivedExpData = "Tester yet to send Proprietary/3 data packet, please adjust the coil!";
            lstStatusMessages.Add(strmsg2);
            StatusMessage sm = new StatusMessage(lstStatusMessages, lstStatusMessages.Count);
            return sm;
        }
    }
}
