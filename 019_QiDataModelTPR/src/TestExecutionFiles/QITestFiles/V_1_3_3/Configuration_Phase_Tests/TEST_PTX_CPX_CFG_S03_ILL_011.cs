/*
 * Runs one configuration-phase test in which the tester sends a hand-built packet starting with
 * 0x17, then checks the reaction of the device under test. ExecuteTestcase assembles the bytes,
 * runs the tester through ObjComm and appends the captured messages to qIvalidationhelpers.
 * ValidateTest hands the first stored capture to ValidateSubTest. ValidateSubTest finds the ID
 * header, the Auxiliary_Data_Transport_1_Odd packet after it and the following termination,
 * filling up to three numbered sub-results. AddStatusMsgs provides the texts shown while waiting
 * for that packet.
 */
using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_011 : TCExecutionAbstract
    {
        #region Properties
        /// <summary>
        /// Receives the bytes from UpdatePayload on each selected run, and only the copy appended
        /// to Msg_DSR_ack reaches the tester.
        /// </summary>
        List<byte> payload = new List<byte>();
        #endregion

        #region Methods

        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
           
            bool retstatus = false;
            this.ObjComm.Start_Service(testCase.TestId.ToString(),null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Despite its name, Msg_DSR_ack carries 0x17 followed by the bytes UpdatePayload
                // returns for 0x17. A three-byte payload, for example, gives a four-byte list.
                payload = ObjComm.objhelper.UpdatePayload(0x17);
                List<byte> Msg_DSR_ack = new List<byte> { 0x17 };
                Msg_DSR_ack.AddRange(payload);
                // Starts the CFG subtest on a LEGACY_NONUNIFORM_WPT coil in ChargingSectionA with
                // that list, passing the other arguments as given.
                this.ObjComm.StartTestCase_V_1_3((int)ComplianceSubtestEnum.CFG,
                                                                               CoilType.LEGACY_NONUNIFORM_WPT, SectionID.ChargingSectionA,
                                                                               false, true, Msg_DSR_ack,
                                                                               false,
                                                                               -1, true, 0, false, false, -1);
                // Start is called first, then Stop, and both complete before collection begins.
                this.ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Start, AppFrameWork.CoilType.LEGACY_NONUNIFORM_WPT, true, true, false);
                this.ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Stop, AppFrameWork.CoilType.LEGACY_NONUNIFORM_WPT, true, true, false);

                // Waits for the Auxiliary_Data_Transport_1_Odd message described by AddStatusMsgs,
                // passing 10, the one-minute delay parameter and iFWmsupdateCount.
                this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._1_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Repeated runs append further helpers, but validation uses only the first.
                qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.LN));
            }
            this.ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return retstatus;
        }

        //Validation Area
        public override bool ValidateTest()
        {
            bool retstatus = false;
            // If nothing was captured, the test is marked NotDone with a request to check the
            // setup.
            if (qIvalidationhelpers.Count > 0)
            {
                retstatus = this.ValidateSubTest(testCase.TestResultObject,qIvalidationhelpers[0]
                                                                         );
                // The sub-results added by ValidateSubTest live on this object, and its TestResult
                // is passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotDone);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retstatus;
        }
        #endregion
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retstatus = false;
            try
            {
                // Despite its name, sub-result 1 checks the Auxiliary_Data_Transport_1_Odd packet,
                // and sub-results 2 and 3 cover the Ext bit field and T_terminate.
                QITestResult qIVerify_Illegal_DSR_ack_packet = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/1o packet", 1);
                QITestResult qIVerify_Ext_bitfield = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                QITestResult qItestresult_throw = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                double MsgTime = 0;
                List<QIMsg> IllegalTerm_packets = new List<QIMsg>();
                List<MsgType> msgTypes = new List<MsgType> { MsgType.IdReq, MsgType.IDReq_BSUT_id_header, MsgType.Auxiliary_Data_Transport_1_Odd };

                // Builds sequences from IdReq, IDReq_BSUT_id_header and
                // Auxiliary_Data_Transport_1_Odd; when none exist, the fallback below runs.
                List<List<QIMsg>> allMsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, msgTypes);
                QIMsg validQIMsg = null;
                if (allMsgs.Count > 0)
                {
                    // Keeps only the first sequence with an IDReq_BSUT_id_header.
                    foreach (List<QIMsg> list in allMsgs)
                    {
                        validQIMsg = list.Find(x => x.msgType == MsgType.IDReq_BSUT_id_header);
                        if (validQIMsg != null)
                        {
                           IllegalTerm_packets.AddRange(list);
                            break;
                        }
                    }
                    // Picks the first odd packet strictly after the header. A header at 3.0 s with
                    // odd packets at 2.7 s and 3.1 s selects the one at 3.1 s.
                    QIMsg Illegal_pkt = IllegalTerm_packets.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_1_Odd && x.dStartTime > validQIMsg.dStartTime);
                    
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIVerify_Illegal_DSR_ack_packet, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Any such packet passes sub-result 1, because its payload is not
                        // examined.
                        qIVerify_Illegal_DSR_ack_packet.UpdateTestResult(TestResult.PASS);
                        qIVerify_Illegal_DSR_ack_packet.UpdateTestDesc("Tester sent ADT/1o data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                        qITest.AddTest(qIVerify_Illegal_DSR_ack_packet);
                        // The Ext bit field is checked on the header message from the chosen
                        // sequence.
                        ObjComm.objhelper.VerifyIdentificationPacket(qIVerify_Ext_bitfield, validQIMsg, 1);
                        qITest.AddTest(qIVerify_Ext_bitfield);

                        // Checks for a firmware assertion of type code 4105 after the packet
                        // first, measured from coil voltage, and then for a captured message of
                        // type code 4066. With neither present, sub-result 3 fails with the detach
                        // text.
                        AssersionMsg sAssersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);
                        if (sAssersionMsg != null)
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qItestresult_throw, sAssersionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                        else
                        {
                            QIMsg validresistuser = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (validresistuser != null)
                                ObjComm.objhelper.GetT_terminate(qItestresult_throw, validresistuser, Illegal_pkt, testCase.m_MeasurementObj);
                            else
                            {
                                qItestresult_throw.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qItestresult_throw.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // Sub-result 3 is added whenever the odd packet was located.
                        qITest.AddTest(qItestresult_throw);
                    }
                    else
                    {
                        // Without an odd packet after the header, only sub-result 1 is added,
                        // marked NotDone.
                        qIVerify_Illegal_DSR_ack_packet.UpdateTestResult(TestResult.NotDone);
                        qIVerify_Illegal_DSR_ack_packet.UpdateTestDesc("Tester unable to send ADT/1o packet, Verify the setup and rerun");
                        qITest.AddTest(qIVerify_Illegal_DSR_ack_packet);
                    }
                }
                else
                {
                    // With no matching sequence, the whole capture is checked by
                    // ValidateIllegalPacketsTermination using the odd packet's message length, and
                    // only sub-result 1 is filled.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qIVerify_Illegal_DSR_ack_packet, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_1_Odd));
                    qITest.AddTest(qIVerify_Illegal_DSR_ack_packet);

                }
            }
            catch (Exception e)
            {

                // Exceptions are logged with the test ID, and whatever sub-results were already
                // added remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + e);
            }


            return retstatus;
        }
        /// <summary>
        /// Supplies a single status entry for Auxiliary_Data_Transport_1_Odd, with texts for the
        /// packet having been received and for it still being awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement messageElement;
            messageElement = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_1_Odd, false, 1, MsgDecodedEnum.Description);
            messageElement.strReceivedExpData = "Tester sent ADT/1o data packet."; messageElement.strNotreceivedExpData = "Tester yet to send ADT/1o data packet, please adjust the coil!";
            statusMessageElements.Add(messageElement);

            return new StatusMessage(statusMessageElements);
        }
    }
}
