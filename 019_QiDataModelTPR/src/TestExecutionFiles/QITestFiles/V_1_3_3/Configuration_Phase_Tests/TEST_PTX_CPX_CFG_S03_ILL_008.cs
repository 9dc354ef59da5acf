/*
 * Runs one configuration-phase case on an EPP2000 coil in which the tester sends a NEGO
 * (Renegotiate) packet, then grades the captured traffic. ExecuteTestcase opens the service and,
 * only for a selected case, starts it, prompts the user, waits with the AddStatusMsgs status list,
 * and stores one QIvalidationhelper. ValidateTest must follow it, since it reads only the first
 * helper; ValidateSubTest grades the NEGO payload, the extension-bit check and T_terminate.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_008 : TCExecutionAbstract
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

            // The service is opened before and closed after the selection check, so it runs
            // briefly even for an unselected case.
            ObjComm.Start_Service(testCase.TestId.ToString(),null,false);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<Byte> lst = new List<byte>();
                lst = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_CFG_S03_ILL_008, -1);

                ObjComm.StartTestCase_V_1_3(6, CoilType.EPP2000, SectionID.Configuration_Phase, false, true, lst, false);

                ObjComm.Pol_UserInteractions(TestAction.Insertion, CoilType.EPP2000, true);
                ObjComm.Pol_UserInteractions(TestAction.Connection, CoilType.EPP2000, true);

                // Passing AddStatusMsgs here lets the wait tell the user whether the NEGO packet
                // has been seen yet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // This single helper is what ValidateTest reads at index 0; nothing is stored for
                // an unselected case.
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
                // No stored helper makes the whole case a tester abort without grading any
                // subtest.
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
                // Subtests test2 and test3 reach qITest only when a Renegotiate packet follows the
                // FOD ping response.
                QITestResult qITestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify NEGO packet", (int)subtestnumbers.test1);
                QITestResult qITestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", (int)subtestnumbers.test2);
                QITestResult qITestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", (int)subtestnumbers.test3);

                List<QIMsg> qIMsgs = new List<QIMsg>();
                List<MsgType> msgs = new List<MsgType>() { MsgType.DigPingRes, MsgType.FODPingRespPKt, MsgType.Renegotiate };
                List<List<QIMsg>> qIMsg1 = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, msgs);

                QIMsg dstPktInfo = null;

                if (qIMsg1.Count > 0)
                {
                    // Stops at the first group that contains a FODPingRespPKt, copies it into
                    // qIMsgs and keeps that response in dstPktInfo as the time reference.
                    foreach (List<QIMsg> qIMsgs1 in qIMsg1)
                    {
                        dstPktInfo = qIMsgs1.Find(x => x.msgType == MsgType.FODPingRespPKt);
                        if (dstPktInfo != null)
                        {
                            qIMsgs.AddRange(qIMsgs1); break;
                        }
                    }

                    // The Renegotiate packet must start strictly after the FOD ping response and
                    // lie within the chosen group.
                    QIMsg Illegal_pkt = qIMsgs.Find(x => x.msgType == MsgType.Renegotiate && x.dStartTime > dstPktInfo.dStartTime);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Index and timing are mapped into subtest 1 before its verdict, so they
                        // are kept whether it passes or aborts.
                        QIMsgElement qiDcPayload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.RX_GC_REQ_CAPABILITIES_REQUEST);
                        // A zero decoded value passes; any other value is a tester abort rather
                        // than a fail.
                        if (qiDcPayload.DecodedVal == 0x00)
                        {
                            qITestResult1.UpdateTestResult(TestResult.PASS);
                            // The text prefixes "0x0" to the hex ParamValue, so a value of 0
                            // prints as "0x00" and 0x1F would print as "0x01F".
                            qITestResult1.UpdateTestDesc("Tester sent NEGO data packet with payload as 0x0" + qiDcPayload.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.mS));
                            qITest.AddTest(qITestResult1);
                        }
                        else
                        {
                            qITestResult1.UpdateTestResult(TestResult.Tester_Abort);
                            qITestResult1.UpdateTestDesc("Tester sent NEGO data packet with payload as 0x0" + qiDcPayload.ParamValue.ToString("X"));
                            qITest.AddTest(qITestResult1);
                        }
                       
                        // The extension-bit subtest is checked on the FOD ping response packet,
                        // not on the Renegotiate packet.
                        ObjComm.objhelper.VerifyIdentificationPacket(qITestResult2, dstPktInfo);
                        qITest.AddTest(qITestResult2);

                        // The first PowerdetachTarget firmware assertion after the Renegotiate
                        // packet is preferred for T_terminate.
                        AssersionMsg assersionMsgVoltage = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.PowerdetachTarget && x.dStartTime > Illegal_pkt.dStartTime);

                        if (assersionMsgVoltage != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestResult3, assersionMsgVoltage, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback scans the whole capture, not only the chosen group, for the
                            // first PTCtrl message after the Renegotiate packet.
                            QIMsg msgdetachobj = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PTCtrl && x.dStartTime > Illegal_pkt.dStartTime);
                            if (msgdetachobj != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestResult3, msgdetachobj, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Without a detach assertion or later PTCtrl message, subtest 3 is
                                // recorded as a fail.
                                qITestResult3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestResult3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qITestResult3);
                    }
                    else
                    {
                        // A FOD ping response with no later Renegotiate packet aborts subtest 1
                        // only; subtests 2 and 3 are not added.
                        qITestResult1.UpdateTestResult(TestResult.Tester_Abort);
                        qITestResult1.UpdateTestDesc("Tester unable to send NEGO packet, Verify the setup and rerun");
                        qITest.AddTest(qITestResult1);
                    }
                }
                else
                {
                    // With no group at all, subtest 1 is graded by
                    // ValidateIllegalPacketsTermination against the expected length of
                    // Renegotiate.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Renegotiate));
                    qITest.AddTest(qITestResult1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; any subtests already added stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MESSAGES, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retValue;
        }
        /// <summary>
        /// Builds one status element that watches for Renegotiate and carries the received and
        /// not-yet-received prompts used during the wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> testT1 = new List<StatusMessageElement>();
            StatusMessageElement eActiveState = new StatusMessageElement(MsgType.Renegotiate, false, 1, MsgDecodedEnum.COIL_LOAD_VOLTAGE);
            eActiveState.strReceivedExpData = "Tester sent NEGO data packet.";
            eActiveState.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            testT1.Add(eActiveState);

            return new StatusMessage(testT1, 1);
        }
        public TEST_PTX_CPX_CFG_S03_ILL_008()
        {

        }

    }
}
