/*
 * Runs one configuration-phase case on an EPP2000 coil and grades the captured packets.
 * ExecuteTestcase opens the service and, only for a selected case, starts it, prompts the user,
 * waits for traffic and stores one QIvalidationhelper; the service is stopped either way.
 * ValidateTest must run afterwards: it reads only the first stored helper, and ValidateSubTest
 * grades the PCH payload, the extension-bit check and T_terminate from it.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_006 : TCExecutionAbstract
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

            // The service is started before the selection check and stopped after it, so an
            // unselected case still opens and closes it without capturing anything.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<Byte> lst = new List<byte>();
                // The byte list built from this case's enum value is what StartTestCase_V_1_3
                // receives below.
                lst = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_CFG_S03_ILL_006, -1);

                ObjComm.StartTestCase_V_1_3(6, CoilType.EPP2000, SectionID.Configuration_Phase, false, true, lst, false);

                ObjComm.Pol_UserInteractions(TestAction.Insertion, CoilType.EPP2000, true);
                ObjComm.Pol_UserInteractions(TestAction.Connection, CoilType.EPP2000, true);

                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount);

                // Wraps the messages gathered so far into the single helper that ValidateTest
                // later reads at index 0; for an unselected case nothing is added and validation
                // aborts.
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
                // No helper was stored, so the whole case is a tester abort and ValidateSubTest is
                // never called.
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
                // All three subtests are built up front, but test2 and test3 are added to qITest
                // only when a PCH packet is found after the FOD ping response.
                QITestResult qITestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PCH packet", (int)subtestnumbers.test1);
                QITestResult qITestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", (int)subtestnumbers.test2);
                QITestResult qITestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", (int)subtestnumbers.test3);

                List<QIMsg> qIMsgs = new List<QIMsg>();
                List<MsgType> msgs = new List<MsgType>() { MsgType.DigPingRes, MsgType.FODPingRespPKt, MsgType.PTx_ILLEGAL_PKT };
                List<List<QIMsg>> qIMsg1 = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, msgs);

                QIMsg dstPktInfo = null;

                if (qIMsg1.Count > 0)
                {
                    // Only the first group holding a FODPingRespPKt is copied into qIMsgs; later
                    // groups are ignored, and dstPktInfo keeps that response as the time
                    // reference.
                    foreach (List<QIMsg> qIMsgs1 in qIMsg1)
                    {
                        dstPktInfo = qIMsgs1.Find(x => x.msgType == MsgType.FODPingRespPKt);
                        if (dstPktInfo != null)
                        {
                            qIMsgs.AddRange(qIMsgs1); break;
                        }
                    }

                    // The PCH packet must start strictly after the FOD ping response and be within
                    // the chosen group; one starting at the same instant does not match.
                    QIMsg Illegal_pkt = qIMsgs.Find(x => x.msgType == MsgType.PTx_ILLEGAL_PKT && x.dStartTime > dstPktInfo.dStartTime);
                    if (Illegal_pkt != null)
                    {
                        // Packet index and start and stop times go into subtest 1 before the
                        // verdict, so they are recorded whether it passes or aborts.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        QIMsgElement qiDcPayload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.TX_PAYLOAD);
                        // A payload other than 0x0A, or none decoded, means the tester did not
                        // inject what the case needs, so the result is a tester abort, not a fail.
                        // The extension-bit and timing checks still run after it.
                        if (qiDcPayload?.ParamValue == 0x0A)
                        {
                            qITestResult1.UpdateTestResult(TestResult.PASS);
                            // For ParamValue 0x0A, ToString("X") gives "A", so the text reads
                            // "payload as 0xA" followed by the start time in milliseconds.
                            qITestResult1.UpdateTestDesc("Tester sent PCH data packet with payload as 0x" + qiDcPayload.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.mS));
                            qITest.AddTest(qITestResult1);
                        }
                        else
                        {
                            qITestResult1.UpdateTestResult(TestResult.Tester_Abort);
                            // When no TX_PAYLOAD element was decoded, the null-conditional yields
                            // null, which concatenates as empty text, so the description ends at
                            // "0x".
                            qITestResult1.UpdateTestDesc("Tester sent PCH data packet with payload as 0x" + qiDcPayload?.ParamValue.ToString("X"));
                            qITest.AddTest(qITestResult1);
                        }

                        // The extension-bit subtest is checked on the FOD ping response packet,
                        // not on the PCH packet.
                        ObjComm.objhelper.VerifyIdentificationPacket(qITestResult2, dstPktInfo);
                        qITest.AddTest(qITestResult2);

                        // T_terminate is taken preferably from the first PowerdetachTarget
                        // firmware assertion starting after the PCH packet.
                        AssersionMsg assersionMsgVoltage = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.PowerdetachTarget && x.dStartTime > Illegal_pkt.dStartTime);

                        if (assersionMsgVoltage != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestResult3, assersionMsgVoltage, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // This fallback searches the whole capture, not only the chosen group,
                            // for the first PTCtrl message after the PCH packet.
                            QIMsg msgdetachobj = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PTCtrl && x.dStartTime > Illegal_pkt.dStartTime);
                            if (msgdetachobj != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestResult3, msgdetachobj, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                qITestResult3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestResult3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qITestResult3);
                    }
                    else
                    {
                        // A group with a FOD ping response but no later PCH packet aborts only
                        // subtest 1; subtests 2 and 3 are not added.
                        qITestResult1.UpdateTestResult(TestResult.Tester_Abort);
                        qITestResult1.UpdateTestDesc("Tester unable to send PCH packet, Verify the setup and rerun");
                        qITest.AddTest(qITestResult1);
                    }
                }
                else
                {
                    // When no group was found at all, grading of subtest 1 is left to
                    // ValidateIllegalPacketsTermination, given the expected length of
                    // PTx_ILLEGAL_PKT.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.PTx_ILLEGAL_PKT));
                    qITest.AddTest(qITestResult1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; subtests already added to qITest stay in place and
                // the method still returns retValue.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MESSAGES, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return retValue;
        }
        /// <summary>
        /// Builds a status list with one element that watches for PTx_ILLEGAL_PKT and carries the
        /// received and not-yet-received texts shown to the user.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> testT1 = new List<StatusMessageElement>();
            StatusMessageElement eActiveState = new StatusMessageElement(MsgType.PTx_ILLEGAL_PKT, false, 1, MsgDecodedEnum.COIL_LOAD_VOLTAGE);
            eActiveState.strReceivedExpData = "Tester sent PCH data packet.";
            eActiveState.strNotreceivedExpData = "Tester yet to send PCH data packet, please adjust the coil!";
            testT1.Add(eActiveState);

            return new StatusMessage(testT1, 1);
        }
        public TEST_PTX_CPX_CFG_S03_ILL_006()
        {

        }

    }
}
