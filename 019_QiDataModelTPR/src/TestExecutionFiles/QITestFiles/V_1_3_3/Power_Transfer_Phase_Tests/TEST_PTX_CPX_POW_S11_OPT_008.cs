/*
 * Runs the power transfer check for a proprietary packet with header 0x58 and then grades the
 * result. ExecuteTestcase loops that packet on the tester, starts section 10 on the primary coil
 * and prompts power on and load. It waits on the messages from AddStatusMsgs and stores the
 * capture in the inherited qIvalidationhelpers. ValidateTest hands the first stored capture to
 * ValidateSubTest, which records the packet count and ID, the communication packet and the start
 * timing as up to three children. ValidateTest must follow ExecuteTestcase; with no capture
 * stored, the result is Warning.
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
    /// Relies only on the base members testCase, ObjComm and qIvalidationhelpers; it declares no
    /// fields.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_OPT_008 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bRet = false;
            // Start and the matching Stop_Service run on every call; only the selected path
            // appends a helper.
            ObjComm.Start_Service(testCase.TestId);
            #region TEST_PTX_CPX_POW_S11_OPT_008
            if (testCase.TestResultObject.m_IsSelected)
            {
                //// Tell comm thread to start collecting packets and parse them looking for the desired test condition
                List<QiPacket> QiPkts = new List<QiPacket>();
                // Header 0x58 ties this packet to UpdatePayload(0x58) and to every PROP_0x58
                // lookup below; all of them must change together.
                QiPacket QiPkt1 = new QiPacket(5, 0x00, 0x58, 0x00, false, false);
                QiPkt1.payload = new List<byte>();
                QiPkt1.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x58));
                QiPkt1.PreambleCount = 0;
                QiPkt1.enableRandomPayload = true;
                QiPkts.Add(QiPkt1);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The packet loop is given to the tester after ClearPrevTestCase and before the
                // section starts, so it is in place before the operator powers on the primary
                // coil.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.During_Preamble_High, QiPkts);
                ObjComm.StartTestCase_V_1_3(6, CoilType.PRIMARY, SectionID.SECTION_10);
                ObjComm.Pol_UserInteractions(TestAction.PowerOn, CoilType.PRIMARY);
                ObjComm.Pol_UserInteractions(TestAction.OnLoad, CoilType.PRIMARY);

                // Waits using the two entries from AddStatusMsgs; the second argument evaluates to
                // 180.
                ObjComm.waitforvalidMsgs(10, 3 * 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stored regardless of whether both messages arrived; ValidateSubTest reports what
                // is missing.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PRIMARY));
            }
            #endregion
            ObjComm.Stop_Service(testCase.TestId);
            return bRet;
        }

        public override bool ValidateTest()
        {
            bool bret = false;
            // Validation reads index 0 only. An empty list gives Warning and a re-run hint, and
            // ValidateSubTest is not called.
            if (qIvalidationhelpers.Count > 0)
            {
                bret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the case's current TestResult through UpdateTestResult once the
                // children are attached.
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
        /// Attaches children 1, 2 and 3 only when the phase and the COMMUNICATION packet are both
        /// found. A missing phase or a missing COMMUNICATION packet attaches child 2 alone, as
        /// Warning. The returned bRet is never changed here.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            QITestResult TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/5 Packet", 1);
            QITestResult TestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error Packet", 2);
            QITestResult TestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of Proprietary packet ", 3);
            // A thrown exception is logged with the test id, and children not yet attached are
            // discarded.
            try
            {
                QIPhaseControl PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.PROP_0x58);
                if (PowerTransferPhase != null)
                {
                    // Provides the index and time for child 2 and the base time for the window
                    // check on child 3.
                    QIMsg CommunicationPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerTransferPhase, MsgType.COMMUNICATION, 1);
                    if (CommunicationPkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestResult2, CommunicationPkt.GlobalPktIndex, CommunicationPkt.dStartTime, CommunicationPkt.dStartTime);
                        TestResult2.UpdateTestResult(TestResult.Compliant);
                        List<QIMsg> lstPropPkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PowerTransferPhase.qIMsgs, MsgType.PROP_0x58);
                        // Example: 6 packets give Compliant, mapped to the first packet's index
                        // and time; 2 give FAIL with the text "Tester sent 2 PROP packets".
                        if (lstPropPkts.Count >= 5)
                        {
                            TestResult1.UpdateTestResult(TestResult.Compliant);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TestResult1, lstPropPkts.First().GlobalPktIndex, lstPropPkts.First().dStartTime, lstPropPkts.First().dStartTime);
                        }
                        else
                            TestResult1.UpdateTestResult(TestResult.FAIL);
                        TestResult1.UpdateTestDesc("Tester sent " + lstPropPkts.Count.ToString() + " PROP packets");
                        // Looked up with type PROP_0x58; its start time and PROPRIETARY_ID drive
                        // the checks below.
                        QIMsg ControlErrorPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerTransferPhase, MsgType.PROP_0x58, 1);
                        if (ControlErrorPkt != null)
                        {
                            // Strict window from base + 2 to base + 8. With a base of 10, a start
                            // of 15 is Compliant and a start of 8 or 18 is Warning.
                            if (ControlErrorPkt.dStartTime < (CommunicationPkt.dStartTime + 8) && ControlErrorPkt.dStartTime > (CommunicationPkt.dStartTime + 2))
                                TestResult3.UpdateTestResult(TestResult.Compliant);
                            else
                                TestResult3.UpdateTestResult(TestResult.Warning);
                            TestResult3.UpdateTestDesc("Tester sent Proprietary/5 packet at " + ControlErrorPkt.dStartTime.FormatTime(Units.MILLI) + " Limits[ " + (CommunicationPkt.dStartTime + 2).FormatTime(Units.MILLI) + "~" + (CommunicationPkt.dStartTime + 8).FormatTime(Units.MILLI) + " ]");
                            // FindAll over the phase's messages gathers every PROP_0x58.
                            // ValidateConsecutivePacketTiming receives them with TestResult3 and
                            // the values 5000 and 3000.
                            List<QIMsg> lstmsgs = PowerTransferPhase.qIMsgs.FindAll(x => x.msgType == MsgType.PROP_0x58);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(TestResult3, lstmsgs, 5000, 3000);

                            QIMsgElement qIMepkt = ObjComm.objhelper.GetQIdecodedElement(ControlErrorPkt.iMsgElements, MsgDecodedEnum.PROPRIETARY_ID);
                            // Child 1 is rewritten here. An ID of 0x58 gives Compliant and any
                            // other value gives Warning, whatever the packet count was. The count
                            // verdict is kept only when the lookup above returned null.
                            if (qIMepkt.ParamValue == 0x58)
                            {
                                TestResult1.UpdateTestResult(TestResult.Compliant);
                                TestResult1.UpdateTestDesc("Tester sent " + ControlErrorPkt.msgType.ToString() + " at " + ControlErrorPkt.dStartTime.FormatTime(Units.MILLI));

                            }
                            else
                            {
                                TestResult1.UpdateTestResult(TestResult.Warning);
                                TestResult1.UpdateTestDesc("Tester unable to send Prop 0x58 data packet");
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
                    // No phase matching PROP_0x58 was found; only child 2 is recorded, as Warning.
                    TestResult2.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0x58 packets.");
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
        /// Builds entry 1 for COMMUNICATION and entry 2 for PROP_0x58, each with received and
        /// not-received texts, wrapped in a StatusMessage with count 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMessages = new List<StatusMessageElement>();
            StatusMessageElement strmsg1 = new StatusMessageElement(MsgType.COMMUNICATION, false, 1, MsgDecodedEnum.LIST_OF_MSGS);
            strmsg1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            strmsg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMessages.Add(strmsg1);
            StatusMessageElement strmsg2 = new StatusMessageElement(MsgType.PROP_0x58, false, 2, MsgDecodedEnum.LIST_OF_MSGS);
            strmsg2.strReceivedExpData = "Tester sent Proprietary/5 data packet.";
            strmsg2.strNotreceivedExpData = "Tester yet to send Proprietary/5 data packet, please adjust the coil!";
            lstStatusMessages.Add(strmsg2);
            StatusMessage sm = new StatusMessage(lstStatusMessages, lstStatusMessages.Count);
            return sm;
        }
    }
}
