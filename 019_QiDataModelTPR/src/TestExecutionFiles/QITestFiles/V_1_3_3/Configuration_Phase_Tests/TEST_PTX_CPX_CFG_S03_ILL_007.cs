/*
 * Runs one configuration-phase case on an EPP2000 coil in which the tester sends a GRQ packet,
 * then grades the captured traffic. ExecuteTestcase opens the service and, only for a selected
 * case, starts it, prompts the user, waits for traffic while showing the status list from
 * AddStatusMsgs, and stores one QIvalidationhelper. ValidateTest must run afterwards, because it
 * reads only the first stored helper; ValidateSubTest grades the GRQ payload, the extension-bit
 * check and T_terminate from it.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_007 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override Boolean PreValidationCheck()
        {
            return true;
        }

        public override Boolean ExecuteTestcase()
        {
            Boolean retValue = false;

            // Start and stop bracket the selection check, so the service is opened and closed even
            // when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<Byte> lst = new List<byte>();
                lst = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_CFG_S03_ILL_007, -1);

                ObjComm.StartTestCase_V_1_3(6, CoilType.EPP2000, SectionID.Configuration_Phase, false, true, lst, false);

                ObjComm.Pol_UserInteractions(TestAction.Insertion, CoilType.EPP2000, true);
                ObjComm.Pol_UserInteractions(TestAction.Connection, CoilType.EPP2000, true);

                // The status list from AddStatusMsgs is passed into the wait, so the user sees
                // whether the GRQ packet has arrived yet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The one helper stored here is what ValidateTest reads at index 0; an unselected
                // case stores none.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CompTesting_Test, CoilType.EPP2000));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return retValue;
        }

        public override Boolean ValidateTest()
        {
            Boolean retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no stored helper the whole case is a tester abort and no subtest is graded.
                testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Abort);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retValue;
        }
        public override Boolean ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean retValue = false;
            try
            {
                // Subtests test2 and test3 are added to qITest only when a GRQ packet is found
                // after the FOD ping response.
                QITestResult qITestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify General Request packet", (int)subtestnumbers.test1);
                QITestResult qITestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", (int)subtestnumbers.test2);
                QITestResult qITestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", (int)subtestnumbers.test3);

                List<QIMsg> qIMsgs = new List<QIMsg>();
                List<MsgType> msgs = new List<MsgType>() { MsgType.DigPingRes, MsgType.FODPingRespPKt, MsgType.ID_PKT_GER_CPX };
                List<List<QIMsg>> qIMsg1 = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, msgs);

                QIMsg dstPktInfo = null;

                if (qIMsg1.Count > 0)
                {
                    // The first group containing a FODPingRespPKt is copied into qIMsgs and the
                    // loop stops; dstPktInfo holds that response for the time comparison below.
                    foreach (List<QIMsg> qIMsgs1 in qIMsg1)
                    {
                        dstPktInfo = qIMsgs1.Find(x => x.msgType == MsgType.FODPingRespPKt);
                        if (dstPktInfo != null)
                        {
                            qIMsgs.AddRange(qIMsgs1); break;
                        }
                    }

                    // Only a GRQ packet starting strictly later than the FOD ping response, within
                    // the chosen group, is accepted.
                    QIMsg Illegal_pkt = qIMsgs.Find(x => x.msgType == MsgType.ID_PKT_GER_CPX && x.dStartTime > dstPktInfo.dStartTime);

                    if (Illegal_pkt != null)
                    {
                        // The capabilities-request element is read before the index and timing are
                        // mapped into subtest 1.
                        QIMsgElement qiDcPayload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.RX_GC_REQ_CAPABILITIES_REQUEST);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // The verdict uses DecodedVal, while the descriptions below print
                        // ParamValue in hex.
                        if (qiDcPayload.DecodedVal == 0x31)
                        {
                            qITestResult1.UpdateTestResult(TestResult.PASS);
                            // The description joins the hex ParamValue and the packet start time
                            // formatted in milliseconds.
                            qITestResult1.UpdateTestDesc("Tester sent GRQ data packet with payload as 0x" + qiDcPayload.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.mS));
                            qITest.AddTest(qITestResult1);
                        }
                        else
                        {
                            qITestResult1.UpdateTestResult(TestResult.Tester_Abort);
                            qITestResult1.UpdateTestDesc("Tester sent GRQ data packet with payload as 0x" + qiDcPayload.ParamValue.ToString("X"));
                            qITest.AddTest(qITestResult1);
                        }
                      
                        // The extension-bit subtest is judged on the FOD ping response packet, not
                        // on the GRQ packet.
                        ObjComm.objhelper.VerifyIdentificationPacket(qITestResult2, dstPktInfo);
                        qITest.AddTest(qITestResult2);

                        // A PowerdetachTarget firmware assertion after the GRQ packet is preferred
                        // for T_terminate; a PTCtrl message is used only when none exists.
                        AssersionMsg assersionMsgVoltage = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.PowerdetachTarget && x.dStartTime > Illegal_pkt.dStartTime);

                        if (assersionMsgVoltage != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestResult3, assersionMsgVoltage, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // This fallback scans the whole capture, not just the chosen group,
                            // for the first PTCtrl after the GRQ packet.
                            QIMsg msgdetachobj = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PTCtrl && x.dStartTime > Illegal_pkt.dStartTime);
                            if (msgdetachobj != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestResult3, msgdetachobj, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither a detach assertion nor a later PTCtrl means subtest 3 is
                                // a fail.
                                qITestResult3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestResult3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qITestResult3);
                    }
                    else
                    {
                        // A FOD ping response without a later GRQ packet aborts subtest 1 only;
                        // subtests 2 and 3 are not recorded.
                        qITestResult1.UpdateTestResult(TestResult.Tester_Abort);
                        qITestResult1.UpdateTestDesc("Tester unable to send GRQ packet, Verify the setup and rerun");
                        qITest.AddTest(qITestResult1);
                    }
                }
                else
                {
                    // With no group at all, subtest 1 is graded by
                    // ValidateIllegalPacketsTermination against the expected length of
                    // ID_PKT_GER_CPX.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.ID_PKT_GER_CPX));
                    qITest.AddTest(qITestResult1);
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged; subtests added before it remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MESSAGES, testCase.TestId + " --> ValidateTest()" + ex );
            }
            return retValue;
        }
        /// <summary>
        /// Builds one status element that watches for ID_PKT_GER_CPX and supplies the received and
        /// not-yet-received prompts used during the wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> testT1 = new List<StatusMessageElement>();
            StatusMessageElement eActiveState = new StatusMessageElement(MsgType.ID_PKT_GER_CPX, false, 1, MsgDecodedEnum.COIL_LOAD_VOLTAGE);
            eActiveState.strReceivedExpData = "Tester sent GRQ/cap data packet.";
            eActiveState.strNotreceivedExpData = "Tester yet to send GRQ/cap data packet, please adjust the coil!";
            testT1.Add(eActiveState);

            return new StatusMessage(testT1, 1);
        }
        public TEST_PTX_CPX_CFG_S03_ILL_007()
        {

        }

    }
}
