/*
 * Checks how the device answers packets of one selected type during MPP negotiation and power
 * transfer. ExecuteTestcase maps the subtest ID to a message type, builds a one-byte header and a
 * header-plus-random-bytes list for it, and loads both into the tester before running the MPP
 * negotiation sequence and capturing messages. ValidateSubtest maps the same ID again, so it
 * searches for the same type. It requires an ND reply to every such packet in the negotiation
 * phase. It then requires no reply to the first ten such packets in the power transfer phase that
 * follows. ExecuteTestcase must store a snapshot before ValidateTest runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Other_MPP_Test
{
    /// <summary>
    /// Exposes the same three iTestCase properties over private fields; the constructor initializes
    /// the tester object and an empty helper list.
    /// </summary>
    public class TD_1_10_7_3_MPP_PTX_CPX_MISC_DSR_PROP : iTestCase
    {

        public TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }

        }


        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        #region Constructor/Destructor
        public TD_1_10_7_3_MPP_PTX_CPX_MISC_DSR_PROP()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        public bool ExecuteTestcase()
        {
            bool ret = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType_off = CoilType.Coil_Off;
                // The previous test case is cleared first, so the packet settings below are
                // applied to a fresh test setup.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // For example, subtest ID 2 selects Data_Read. That gives header byte 0x2A and a
                // list of 0x2A followed by whatever getrandomData(2) returns.
                MsgType mSGTypeIllegal = selectIllegalPacket(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                byte msgByte = IllegaByteList(mSGTypeIllegal);
                List<byte> illegalPacketByteList = IllegaByteListInNegPhase(mSGTypeIllegal);
                // Both tester settings are made before startTestCase_MPP, so the chosen packet is
                // already set when the sequence begins.
                ObjComm.objTester.ObjTesterAPI.setIllegalPacketForOthrMPP(msgByte);
                ObjComm.objTester.ObjTesterAPI.illegelPacketwithTiming(0, illegalPacketByteList, true);


                // Unlike the subtest-driven setup above, this call passes 0 in the subtest
                // position, along with 3 and MPP_NEGOTIATION_360_KHZ_PHASE.
                ObjComm.startTestCase_MPP(3, coilType_off,
                    MPP_TestCase_Phase.MPP_NEGOTIATION_360_KHZ_PHASE, false, true, null, 0, 0, false, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveRec, CoilType.Coil_2, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceRec, coilType_off, true, true);

                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The messages captured after the remove-and-place prompts become the helper that
                // ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPLAINCE, coilType_off));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;
            // Reads index 0 directly, so the list must already hold the snapshot that
            // ExecuteTestcase adds.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

            return ret;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;

            QITestResult newTest;
            QITestResult newTest1;
            QITestResult newTest2;

            try
            {
                // Recomputing the type from the same subtest ID keeps validation in step with the
                // packet that ExecuteTestcase configured.
                MsgType illegalMsgtype = selectIllegalPacket(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                newTest = new QITestResult("TD_1_10_7_3: Verify Negotiation phase", 1);
                newTest1 = new QITestResult(string.Format("TD_1_10_7_3: Verify Prop packet - {0} in Negotiation phase", illegalMsgtype), 2);
                newTest2 = new QITestResult("TD_1_10_7_3: Verify Prop packet in Power Transfer phase", 3);


                // qIPhaseControl_Negotiation holds the first Power_transfer_Phase with a
                // Power_Transfer message, searched from the start. Its index anchors the next
                // lookup.
                QIPhaseControl qIPhaseControl_Negotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                    Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Power_Transfer, 0);

                if (qIPhaseControl_Negotiation != null)
                {
                    // qIPhaseControl_Power_Transfer holds the Negotiation_phase containing a
                    // Configuration message, found relative to that power transfer phase's index.
                    QIPhaseControl qIPhaseControl_Power_Transfer = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                        Phase_Type.Negotiation_phase, qIPhaseControl_Negotiation.index, 0, MsgType.Configuration, 0);
                    if(qIPhaseControl_Power_Transfer!=null)
                    {
                      // Collects every message of the chosen type in that negotiation phase, in
                      // capture order.
                      var prop_pkt_in_360= qIPhaseControl_Power_Transfer.qIMsgs.FindAll(x => x.msgType == illegalMsgtype);
                        if(prop_pkt_in_360.Count>0)
                        {
                            foreach(QIMsg prop_pkt in prop_pkt_in_360)
                            {
                                // Every proprietary packet must be answered with an ND. The
                                // first wrong or missing reply stops the loop, so later packets
                                // are not checked.
                                QIMsg res_nd = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhaseControl_Power_Transfer.qIMsgs, prop_pkt, MsgDecodedEnum.MessageType);
                                if(res_nd !=null)
                                {
                                    // Each ND reply sets PASS again, so a run of ND replies keeps
                                    // PASS. For replies ND, ND, ACK, the third sets FAIL and maps
                                    // to the ACK reply.
                                    newTest1.UpdateTestResult(res_nd.msgType == MsgType.ND ? TestResult.PASS : TestResult.FAIL);
                                    if(newTest1.TestResult== TestResult.FAIL)
                                    {
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(newTest1, res_nd, string.Format("{0} response for Prop Packet was not found", res_nd.msgType));
                                        break;
                                    }
                                    
                                }
                                else
                                {
                                    // A packet with no reply sets EXECUTED and maps to the packet
                                    // itself. Because the result is no longer PASS, the summary
                                    // mapping below is skipped.
                                    newTest1.UpdateTestResult(TestResult.EXECUTED);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(newTest1, prop_pkt, "Response for Prop Packet in Negotiation phase was not found");
                                    break;
                                }
                            }
                            
                        }
                        else
                        {
                            // When no packet of the chosen type is present, newTest1 is still
                            // added with EXECUTED and this description.
                            newTest1.UpdateTestResult(TestResult.EXECUTED);
                            newTest1.UpdateTestDesc("Expected PROP Packet was not found in Negotiation phase", -1);
                        }

                        // PASS only if every packet had an ND reply. The mapping then spans
                        // from the first to the last such packet.
                        if(newTest1.TestResult==TestResult.PASS)
                        {
                            newTest1.UpdateTestDesc("ND response for Prop Packet in negotiation phase was found", -1);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(newTest1, prop_pkt_in_360.First().GlobalPktIndex, prop_pkt_in_360.First().dStartTime, prop_pkt_in_360.Last().dStopTime, string.Format("{0} in negotiation phase", illegalMsgtype));
                        }

                        testobj.AddTest(newTest1);
                        // Looks for a Power_transfer_Phase with a PowerReceiverDataPacket,
                        // anchored at the negotiation phase's index. The result is stored in
                        // qIPhaseControl_Digital_Ping.
                        QIPhaseControl qIPhaseControl_Digital_Ping = ObjComm.obj_MPPhelper.GetExpectedQIphase(
                            QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhaseControl_Power_Transfer.index, 0, MsgType.PowerReceiverDataPacket, 0);

                        if (qIPhaseControl_Digital_Ping != null)
                        {
                           var ext_prop_pkt= qIPhaseControl_Digital_Ping.qIMsgs.FindAll(x => x.msgType == illegalMsgtype);

                            // At least ten packets of the chosen type are required, and only the
                            // first ten are checked. With twelve packets where the fourth has a
                            // reply, the result is FAIL at index 3 and the rest are not checked.
                            // With nine packets, the result is EXECUTED and the description
                            // reports 9.
                            if(ext_prop_pkt.Count>=10)
                            {
                                for(int m_count=0; m_count<10; m_count++)
                                {
                                    QIMsg responsePkt = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhaseControl_Digital_Ping.qIMsgs, ext_prop_pkt[m_count], MsgDecodedEnum.MessageType);
                                    if(responsePkt!=null)
                                    {
                                        newTest2.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(newTest2, responsePkt, string.Format("response found for {0} data packets", illegalMsgtype));
                                        break;
                                    }
                                    else
                                    {
                                        // Each unanswered packet sets PASS, so PASS remains only
                                        // if none of the ten checked packets has a reply.
                                        newTest2.UpdateTestResult(TestResult.PASS);
                                    }
                                }
                               
                            }
                            else
                            {
                                newTest2.UpdateTestResult(TestResult.EXECUTED);
                                newTest2.UpdateTestDesc(string.Format("{0} Power Reciever {1} data packets was found. Expected : 10", ext_prop_pkt?.Count, illegalMsgtype), -1);
                            }

                            if (newTest2.TestResult == TestResult.PASS)
                            {
                                // The mapping spans from the first found packet to the last one in
                                // the phase, which can lie beyond the ten that were checked.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(newTest2, ext_prop_pkt.First().GlobalPktIndex, ext_prop_pkt.First().dStartTime, ext_prop_pkt.Last().dStopTime, "Response for Prop Packet in Power Transfer phase was not found");
                            }

                            testobj.AddTest(newTest2);

                        }
                        else
                        {
                            // Missing-phase failures are all reported on newTest, each with its
                            // own description; newTest1 and newTest2 are added only when their
                            // phases exist.
                            newTest.UpdateTestResult(TestResult.EXECUTED);
                            newTest.UpdateTestDesc("360KHz Power transfer phase was not found, verify setup and rerun", -1);
                            testobj.AddTest(newTest);
                        }
                    }


                    else
                    {
                        newTest.UpdateTestResult(TestResult.EXECUTED);
                        newTest.UpdateTestDesc("360KHz Negotiation phase was not found, verify setup and rerun", -1);
                        testobj.AddTest(newTest);
                    }

                }
                else
                {
                    //update qi msgs not found
                    newTest.UpdateTestResult(TestResult.EXECUTED);
                    newTest.UpdateTestDesc("128KHz Power transfer Phase was not found, verify setup and rerun", -1);
                    testobj.AddTest(newTest);

                }


            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test ID, and subtests added before the throw stay
                // in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GUI, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return ret;
        }

        /// <summary>
        /// Maps subtest IDs 0 to 6 to seven message types. Any other ID returns the MsgType with
        /// value 0.
        /// </summary>
        private MsgType selectIllegalPacket(int testCaseSubID)
        {
            switch(testCaseSubID)
            {
                case 0:
                    return MsgType.Extended_Configuration_ID_Packet;
                case 1:
                    return MsgType.Extended_Identification;
                case 2:
                    return MsgType.Data_Read;
                case 3:
                    return MsgType.Data_Write;
                case 4:
                    return MsgType.Data_Write_DELAY;
                case 5:
                    return MsgType.Data_Read_DELAY;
                case 6:
                    return MsgType.Extended_DATA_READ_DELAY;
                    default:
                    return 0;
            }
        }

        /// <summary>
        /// Must give the same header byte that IllegaByteListInNegPhase puts first for each type.
        /// Types outside the seven listed give 0x00.
        /// </summary>
        private byte IllegaByteList(MsgType illegalMsgType)
        {
            switch(illegalMsgType)
            {
                case MsgType.Extended_Configuration_ID_Packet:
                    return 0x1A;
                case MsgType.Extended_Identification:
                    return 0x1B;
                case MsgType.Data_Read:
                    return 0x2A;
                case MsgType.Data_Write:
                    return 0x2B;
                case MsgType.Data_Write_DELAY:
                    return 0x39;
                case MsgType.Data_Read_DELAY:
                    return 0x49;
                case MsgType.Extended_DATA_READ_DELAY:
                    return 0x59;
                default:
                    return 0x00;
            }
        }

        /// <summary>
        /// Builds a new list on each call: the header byte, then getrandomData called with a count
        /// per type (1, 1, 2, 2, 3, 4, 5 in case order). Validation matches captured packets by
        /// type only, so the random bytes are not compared later.
        /// </summary>
        private List<byte> IllegaByteListInNegPhase(MsgType illegalMsgType)
        {
            List<byte> illegalPacketByte = new List<byte>();
            switch (illegalMsgType)
            {
                case MsgType.Extended_Configuration_ID_Packet:
                    illegalPacketByte.Add(0x1A);
                    illegalPacketByte.AddRange(ObjComm.obj_MPPhelper.getrandomData(1));
                    break;
                case MsgType.Extended_Identification:
                    illegalPacketByte.Add(0x1B);
                    illegalPacketByte.AddRange(ObjComm.obj_MPPhelper.getrandomData(1));
                    break;
                case MsgType.Data_Read:
                    illegalPacketByte.Add(0x2A);
                    illegalPacketByte.AddRange(ObjComm.obj_MPPhelper.getrandomData(2));
                    break;
                case MsgType.Data_Write:
                    illegalPacketByte.Add(0x2B);
                    illegalPacketByte.AddRange(ObjComm.obj_MPPhelper.getrandomData(2));
                    break;
                case MsgType.Data_Write_DELAY:
                    illegalPacketByte.Add(0x39);
                    illegalPacketByte.AddRange(ObjComm.obj_MPPhelper.getrandomData(3));
                    break;
                case MsgType.Data_Read_DELAY:
                    illegalPacketByte.Add(0x49);
                    illegalPacketByte.AddRange(ObjComm.obj_MPPhelper.getrandomData(4));
                    break;
                case MsgType.Extended_DATA_READ_DELAY:
                    illegalPacketByte.Add(0x59);
                    illegalPacketByte.AddRange(ObjComm.obj_MPPhelper.getrandomData(5));
                    break;
                default:
                    illegalPacketByte.Add(0x00);
                    break;
            }
            return illegalPacketByte;
        }
    }
}
