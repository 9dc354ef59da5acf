/*
 * Runs one Qi power-transfer test in which the tester loops an extended-mode packet with header
 * 110110 and a generated payload, then judges the capture. ExecuteTestcase has to come first. It
 * sets up the loop, polls with the CP_19MM coil, waits while showing the two prompts from
 * AddStatusMsgs, and keeps the resulting messages in a QIvalidationhelper. ValidateTest sends the
 * first helper to ValidateSubTest, which adds up to three sub-results: the control error packet,
 * the Auxiliary_Data_Control packet's timing against it, and how power ended afterwards. A missing
 * phase or packet becomes a FAIL with a setup hint, while exceptions are only written to the debug
 * log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_019 : TCExecutionAbstract
    {

        #region Test Case Specific Methods
        /// <summary>
        /// The service is stopped even when the test is not selected, and in that case no helper is
        /// added here.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lstPreNegotiationPackets = new List<QiPacket>();
                QiPacket objCPXpkt = new QiPacket(5, Convert.ToByte("000", 2), Convert.ToByte("110110", 2), Convert.ToByte("000", 2), false, false); // ADT/3e 110110
                objCPXpkt.payload = new List<byte>();
                // UpdatePayload receives 54, which is binary 110110, the same value as the header
                // byte above. Its bytes are appended to the freshly emptied payload.
                objCPXpkt.payload.AddRange(ObjComm.objhelper.UpdatePayload(54));
                objCPXpkt.PreambleCount = 0;
                // No preamble is requested, and enableRandomPayload is set on top of the generated
                // bytes.
                objCPXpkt.enableRandomPayload = true;

                lstPreNegotiationPackets.Add(objCPXpkt);

                // The sequence is clear old state, load the loop list, then start the V_1_3 run.
                // The loop is in place before the run begins.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.EXTENDED, lstPreNegotiationPackets);
                ObjComm.StartTestCase_V_1_3(5);

                // Setup polling must precede start polling, and both name the CP_19MM coil.
                ObjComm.Pol_UserInteractions(TestAction.TEST_SETUP_POLLING, CoilType.CP_19MM);

                ObjComm.Pol_UserInteractions(TestAction.TEST_START_POLLING, CoilType.CP_19MM);
                
                // Waits on the three-minute timing parameter with the AddStatusMsgs prompts. The
                // value 10 and the firmware update count go through as given.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Messages are fetched only after the wait, and ValidateTest later looks only at
                // index 0 of this list.
                qIvalidationhelpers.Add ( new QIvalidationhelper(ObjComm.Getupdatedmsgs()));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the aggregate result the result object already holds, once
                // ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        #endregion

        #region Generic methods For PTX
        /// <summary>
        /// Checks run in order: PT_SS phase, then the CE packet in it, then Auxiliary_Data_Control
        /// packets in it. Each sub-result is added when decided, so a later exception leaves
        /// earlier ones in place.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult t1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + "Control Error packet", 1);
                QITestResult t2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + "ADT/3e packet", 2);
                QITestResult t3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + "T-terminate", 3);
                double t_Terminate = 0;

                // All packet lookups until the no-injection branch are confined to this phase.
                // Without it, t1 fails and nothing else is recorded.
                QIPhaseControl expPTPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_SS);

                if (expPTPhase != null)
                {
                    QIMsg expCEpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(expPTPhase, MsgType.PPM_CE);
                    if (expCEpkt != null)
                    {
                        // The CE packet's start time is used as both start and end timing.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(t1, expCEpkt.GlobalPktIndex, expCEpkt.dStartTime, expCEpkt.dStartTime);
                        t1.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(t1);

                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(expPTPhase, MsgType.Auxiliary_Data_Control);

                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(t2, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);

                            // Both bounds are strict, in seconds after CE start. With CE at 20.0
                            // s, a packet at 25.0 s passes, while 22.0 s or 28.0 s fails.
                            if (Illegal_pkt.dStartTime < expCEpkt.dStartTime + 8 &&
                                 Illegal_pkt.dStartTime > expCEpkt.dStartTime + 2)  // time in seconds
                                t2.UpdateTestResult(TestResult.PASS);
                            else
                                t2.UpdateTestResult(TestResult.FAIL);
                            t2.UpdateTestDesc("Tester sent ADT/3e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime) +
                                " Limits[ " +
                                StaticHelpers.FormatTime(expCEpkt.dStartTime + 2) + "~" +
                                StaticHelpers.FormatTime(expCEpkt.dStartTime + 8) + " ]");

                            // Gathers every Auxiliary_Data_Control message in the phase and makes
                            // the last one the reference point for T-terminate below.
                            List<QIMsg> sentLegalpkts = expPTPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Control);

                            if (sentLegalpkts.Count > 0)
                                Illegal_pkt = sentLegalpkts.Last();
                            else
                                Illegal_pkt = null;
                            // Validate for consequtive packets with wild timimgs 5 sec
                            t2.UpdateTestDesc("Tester sent " + sentLegalpkts.Count.ToString() + " consecutive ADT/3e packets.");
                            // The packet list and the values 5000 and 3000 are handed to the
                            // helper as they are, after the count description is set.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(t2, sentLegalpkts, 5000, 3000);
                            qITest.AddTest(t2);

                            // These searches cover the whole capture. Each takes the first data
                            // packet or Enable_Power assertion whose start is later than the last
                            // injected packet.
                            QIMsg Ignored_pkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.DataPacket && x.dStartTime > Illegal_pkt.dStartTime);
                            AssersionMsg powerEnd = qIvalidationhelper.FWassersionMsgs.Find(x=>x.msgType == MsgType.Enable_Power&& x.dStartTime > Illegal_pkt.dStartTime);
                            if (Ignored_pkt != null)
                            {
                                // An Enable_Power assertion takes priority, and T-terminate is
                                // then derived from coil voltage. Otherwise the following data
                                // packet is the end marker.
                                if (powerEnd != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(t3, powerEnd, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                    ObjComm.objhelper.GetT_terminate(t3, Ignored_pkt, Illegal_pkt, testCase.m_MeasurementObj);

                                // Looks back from the data packet's message index for the nearest
                                // earlier Configuration packet in the negotiation category.
                                QIMsg CFG = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Negotiation, 0, Ignored_pkt.iMsgInd);
                                double kv = Ignored_pkt.dStartTime;
                                double? v = CFG?.dStartTime;
                                // Without a CFG packet, x is null and the lifted > comparison is
                                // false, so no FAIL is set. Example: CFG at 12 s and a data packet
                                // at 80 s give x = 68, so t3 fails with the one-minute
                                // description.
                                double? x = kv - v;
                                double y = 60;
                                if (x > y && null != x)
                                {
                                    t3.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    t3.UpdateTestResult(TestResult.FAIL);
                                    if (null != CFG)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(t3, Ignored_pkt.GlobalPktIndex, Ignored_pkt.dStartTime, CFG.dStartTime);
                                }
                                qITest.AddTest(t3);
                            }
                            else
                            {
                                t3.UpdateTestDesc("BSUT didn't removed power signal");
                                t3.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(t3);

                            }
                        }
                        else
                        {
                            // Taken when no Auxiliary_Data_Control packet was found in the phase.
                            // An empty phase message list makes Last() throw, and the catch below
                            // only logs it.
                            QIMsg prev_Pkt = expPTPhase.qIMsgs.Last();
                            // Searches for a PPM phase tied to the PT phase index. Its first data
                            // packet and the expected Auxiliary_Data_Control length feed the
                            // termination check.
                            QIPhaseControl PPphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PPM, expPTPhase.index, 1);
                            if (PPphase != null)
                            {
                                QIMsg PTX_Term_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PPphase, MsgType.DataPacket);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(t3, prev_Pkt, PTX_Term_pkt, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Control));
                            }
                            else
                            {
                                t3.UpdateTestDesc("BSUT didn't removed power signal");
                                t3.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(t3); // To flag Coverage test False in case tester never sent Illegal pkt.
                        }
                    }
                    else
                    {
                        t1.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        t1.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(t1);
                    }
                }
                else
                {
                    t1.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/3e,Verify the setup and re run");
                    t1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(t1);
                }

            }
            catch (Exception ex)
            {
                // Logs the exception with the test id and continues. result remains false, and
                // sub-results added so far are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return result;
        }
        #endregion
                
        #region StatusMessage
        /// <summary>
        /// Lists the prompts shown while waiting. The CE entry is ordered 1 and the
        /// Auxiliary_Data_Control entry is ordered 2, each with a received text and a
        /// not-yet-received text.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement objHandShake_pkt = new StatusMessageElement(MsgType.PPM_CE, false, 1);
            objHandShake_pkt.strReceivedExpData = "Tester establishes Communication with BSUT.";
            objHandShake_pkt.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(objHandShake_pkt);

            StatusMessageElement objCE_pkt = new StatusMessageElement(MsgType.Auxiliary_Data_Control, false, 2);
            objCE_pkt.strReceivedExpData = "Tester sent ADT/3e data packet.";
            objCE_pkt.strNotreceivedExpData = "Tester yet to send ADT/3e data packet, please adjust the coil!";
            statusMessageElements.Add(objCE_pkt);


            return new StatusMessage(statusMessageElements, 2);

        }
        #endregion
    }
}
