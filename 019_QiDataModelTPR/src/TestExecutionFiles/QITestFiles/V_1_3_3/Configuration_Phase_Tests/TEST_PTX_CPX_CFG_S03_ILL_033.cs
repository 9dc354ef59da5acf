/*
 * Runs one configuration-phase test in which the tester injects a Prop/5 data packet (header byte
 * 0x58), then judges how the device under test reacts. ExecuteTestcase captures the message
 * traffic while the service runs and, when the case is selected, stores it in qIvalidationhelpers.
 * ValidateTest later reads the first stored helper and passes it to ValidateSubTest.
 * ValidateSubTest finds the injected packet after the configuration-phase marker, checks the
 * marker's Ext bit, and measures T_terminate from the first stop assertion or detach that follows.
 * AddStatusMsgs supplies the prompts used while waiting for the packet.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_033 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        #region Execution
        /// <summary>
        /// Overwritten on every selected run with the bytes from UpdatePayload; the data actually
        /// passed on is the separate _testdata list built from it.
        /// </summary>
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Start_Service and Stop_Service bracket the run even when the case is not selected. In
        /// that case no validation helper is added, and ValidateTest reports NotTested.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testresult = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The header byte 0x58 is passed to UpdatePayload and also placed first in
                // _testdata, so the sent data is [0x58, payload...]. The Proprietary_0x58 type
                // that validation searches for is named after the same byte.
                payload = ObjComm.objhelper.UpdatePayload(0x58);
                List<byte> _testdata = new List<byte> { 0x58 };
                _testdata.AddRange(payload); 
                ObjComm.StartTestCase_V_1_3(6, CoilType._1_Coil_0, SectionID.Sec_8_APTx, false, true, _testdata, false, -1, true, 0, false, FastFSK: false, SpecVer: QISpecVersion.v1_3_3);
                // The coil is removed and then placed again before the wait. Validation later
                // expects a WPT_Link_Entry_Request, ILL_CFG_Phase_Sent, Proprietary_0x58 sequence
                // in this capture.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType._1_Coil_0, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType._1_Coil_0, true, true, false);
                // Waits with the one-minute delay parameter, watching for the single
                // Proprietary_0x58 element that AddStatusMsgs builds.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay,
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Captured messages are tagged Normal and _1_Coil_0; ValidateTest reads only index
                // 0 of qIvalidationhelpers.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, CoilType._1_Coil_0));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return testresult;
        }

        #endregion
        #region Validation
        public override bool ValidateTest()
        {
            bool testresult = false;
            // An empty list, for example after an unselected run, yields NotTested with a re-run
            // hint instead of calling ValidateSubTest.
            if (qIvalidationhelpers.Count > 0)
            {
                testresult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's own TestResult after the sub-results were added to it,
                // so the reported verdict comes from the object rather than from testresult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return testresult;
        }
        /// <summary>
        /// Builds three numbered sub-results (1 packet, 2 Ext bit, 3 T_terminate) and adds each to
        /// qITest only on the branch that evaluates it. If the packet is missing, only sub-result 1
        /// appears. The return value stays false; verdicts travel through qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool testresult = false;
            try
            {
                var qITest_ILL_Prop5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prop/5 packet", 1);
                var qITest_ExtCheck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                var qITestTterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);

                List<QIMsg> lstIllegalpktSequence = new List<QIMsg>();
                //1. check Illegaly sent Prop/5 packet
                List<MsgType> lstillegal = new List<MsgType>() { MsgType.WPT_Link_Entry_Request, MsgType.ILL_CFG_Phase_Sent, MsgType.Proprietary_0x58 };
                // Searches the capture for the sequence link entry request, ILL_CFG_Phase_Sent,
                // Proprietary_0x58, passing -1 as is. If nothing matches, the else branch falls
                // back to ValidateIllegalPacketsTermination.
                List<List<QIMsg>> lstentry_samples = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, lstillegal, -1);
                QIMsg qIMsg_PRE_ILL_CFG_sent_PktId = null;
                if (lstentry_samples.Count > 0)
                {
                    // Keeps the first sequence that contains an ILL_CFG_Phase_Sent message and
                    // stops. If none contains it, the marker ends null and lstIllegalpktSequence
                    // stays empty.
                    foreach (List<QIMsg> qImsg in lstentry_samples)
                    {
                        qIMsg_PRE_ILL_CFG_sent_PktId = qImsg.Find(x => x.msgType == MsgType.ILL_CFG_Phase_Sent);
                        if (qIMsg_PRE_ILL_CFG_sent_PktId != null)
                        {
                            lstIllegalpktSequence.AddRange(qImsg);
                            break;
                        }
                    }
                    // The packet must start strictly after the marker; for example, marker at
                    // 1.200 s and packet at 1.215 s match, while a packet at 1.200 s does not. On
                    // an empty list Find never runs the predicate, so the null marker is not
                    // dereferenced and the result is null.
                    var lstIllegalPktPermitFound = lstIllegalpktSequence.Find(x => x.msgType == MsgType.Proprietary_0x58 && x.dStartTime > qIMsg_PRE_ILL_CFG_sent_PktId.dStartTime);
                    if (lstIllegalPktPermitFound != null)
                    {
                        // Records the packet's global index and start/stop times on sub-result 1,
                        // marked Info: it reports the tester's action, not a verdict on the
                        // device.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_ILL_Prop5, lstIllegalPktPermitFound.GlobalPktIndex, lstIllegalPktPermitFound.dStartTime, lstIllegalPktPermitFound.dStopTime);
                        qITest_ILL_Prop5.UpdateTestResult(TestResult.Info);
                        qITest_ILL_Prop5.UpdateTestDesc("Tester sent Prop/5 data packet at " + StaticHelpers.FormatTime(lstIllegalPktPermitFound.dStartTime, Units.SECONDS));
                        qITest.AddTest(qITest_ILL_Prop5);
                        //Ext bit check
                        ObjComm.objhelper.VerifyIdentificationPacket(qITest_ExtCheck, qIMsg_PRE_ILL_CFG_sent_PktId, 0x01, -1, -1, 0);
                        // The Ext bit check above reads the ILL_CFG_Phase_Sent marker, not the
                        // injected packet, passing 0x01.
                        qITest.AddTest(qITest_ExtCheck);
                        //T_termminate
                        AssersionMsg qIMsg_ACP_Stop_assersion_PktID = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.ASC_ACP_Stop_Asserted && x.dStartTime > lstIllegalPktPermitFound.dStartTime);
                        // A firmware ACP stop assertion after the packet's start is preferred.
                        // T_terminate is then computed by GetT_terminatefromCoilVtg against the
                        // injected packet.
                        if (qIMsg_ACP_Stop_assersion_PktID != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestTterminate, qIMsg_ACP_Stop_assersion_PktID, lstIllegalPktPermitFound, testCase.m_MeasurementObj);
                            qITest.AddTest(qITestTterminate);
                        }
                        else
                        {
                            // Without an assertion, the first BPP_Detach_Detected message after
                            // the packet's start becomes the end point for GetT_terminate.
                            QIMsg qIMsgIllBPPacketDetach = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.BPP_Detach_Detected && x.dStartTime > lstIllegalPktPermitFound.dStartTime);
                            if (qIMsgIllBPPacketDetach != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestTterminate, qIMsgIllBPPacketDetach, lstIllegalPktPermitFound, testCase.m_MeasurementObj);
                                qITest.AddTest(qITestTterminate);
                            }
                            else
                            {
                                // Neither an assertion nor a detach followed the packet, so
                                // sub-result 3 fails with the 28 ms text and no measurement is
                                // made.
                                qITestTterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestTterminate.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qITestTterminate);
                            }
                        }
                    }
                    else
                    {
                        // A sequence with the marker existed, but no Proprietary_0x58 packet
                        // started after it, so the result is NotTested with a setup hint.
                        qITest_ILL_Prop5.UpdateTestResult(TestResult.NotTested);
                        qITest_ILL_Prop5.UpdateTestDesc("Tester unable to send Prop/5 packet, Verify the setup and rerun");
                        qITest.AddTest(qITest_ILL_Prop5);
                    }
                }
                else
                {
                    // No matching sequence was found at all. ValidateIllegalPacketsTermination
                    // receives the Proprietary_0x58 message length from EnumHelper and fills
                    // sub-result 1 itself.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITest_ILL_Prop5, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary_0x58));
                    qITest.AddTest(qITest_ILL_Prop5);
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged; sub-results already added to qITest remain, and the
                // method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Execptions, testCase.TestId + " --> ValidateTest()" + e);
            }
            return testresult;
        }
        #endregion
        #region AddmemssgIds

        /// <summary>
        /// One watched element, Proprietary_0x58, with one text shown once it arrives and another
        /// while it is still missing; waitforvalidMsgs receives the wrapped list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst_StatusMsgs = new List<StatusMessageElement>();

            StatusMessageElement _lomeas = new StatusMessageElement(MsgType.Proprietary_0x58);
            _lomeas.strReceivedExpData = "Tester sent Prop/5 data packet.";
            _lomeas.strNotreceivedExpData = "Tester yet to send Prop/5 data packet, please adjust the coil!";
            lst_StatusMsgs.Add(_lomeas);
            return new StatusMessage(lst_StatusMsgs);
        }
        #endregion
    }
}
