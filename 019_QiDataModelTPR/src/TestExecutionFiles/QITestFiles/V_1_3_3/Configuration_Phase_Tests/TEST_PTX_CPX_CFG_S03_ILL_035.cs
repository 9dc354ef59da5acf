/*
 * Runs one configuration-phase test in which the tester injects an ADT/6o data packet (header byte
 * 0x67), then judges how the device under test reacts. ExecuteTestcase captures traffic while the
 * service runs and, when the case is selected, stores it in qIvalidationhelpers. ValidateTest
 * hands the first stored helper to ValidateSubTest. ValidateSubTest finds the
 * Auxiliary_Data_Transport_6_Odd packet after the configuration-phase marker, checks the marker's
 * Ext bit, and measures T_terminate from the first stop assertion or detach that follows.
 * AddStatusMsgs supplies the prompts used while waiting for that packet.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_035 : TCExecutionAbstract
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
        /// Overwritten by UpdatePayload on each selected run; the list actually passed on is
        /// _testdata.
        /// </summary>
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Start_Service and Stop_Service run even when the case is unselected. Without a stored
        /// helper, ValidateTest then reports NotTested.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testresult = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Header byte 0x67 is given to UpdatePayload and placed first in _testdata, so the
                // sent data is [0x67, payload...].
                payload = ObjComm.objhelper.UpdatePayload(0x67);
                List<byte> _testdata = new List<byte> { 0x67 };
                _testdata.AddRange(payload); 
                ObjComm.StartTestCase_V_1_3(6, CoilType._1_Coil_0, SectionID.Sec_8_APTx, false, true, _testdata, false, -1, true, 0, false, FastFSK: false, SpecVer: QISpecVersion.v1_3_3);
                // Remove then place the coil before waiting. Validation looks for a
                // WPT_Link_Entry_Request, ILL_CFG_Phase_Sent, Auxiliary_Data_Transport_6_Odd
                // sequence in this capture.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType._1_Coil_0, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType._1_Coil_0, true, true, false);
                // Waits with the one-minute delay parameter for the single
                // Auxiliary_Data_Transport_6_Odd element built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay,
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Tagged Normal and _1_Coil_0; ValidateTest uses only index 0 of this list.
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
            // With no captured helper, such as after an unselected run, the case becomes NotTested
            // with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                testresult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies TestResultObject's own TestResult after ValidateSubTest attached its
                // sub-results, so the verdict is read from that object rather than from
                // testresult.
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
        /// Prepares sub-results 1 (packet), 2 (Ext bit) and 3 (T_terminate) and adds each only on
        /// the branch that evaluates it. A missing packet leaves only sub-result 1. The method
        /// returns false on every path; verdicts are carried by qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool testresult = false;
            try
            {
                var qITest_ILL_ADT6o = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/6o packet", 1);
                var qITest_ExtCheck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                var qITestTterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);

                List<QIMsg> lstIllegalpktSequence = new List<QIMsg>();
                //1. check Illegaly sent ADT/6o packet
                List<MsgType> lstillegal = new List<MsgType>() { MsgType.WPT_Link_Entry_Request, MsgType.ILL_CFG_Phase_Sent, MsgType.Auxiliary_Data_Transport_6_Odd };
                // Finds sequences of link entry request, ILL_CFG_Phase_Sent,
                // Auxiliary_Data_Transport_6_Odd, passing -1 through. With none, the else branch
                // delegates to ValidateIllegalPacketsTermination.
                List<List<QIMsg>> lstentry_samples = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, lstillegal, -1);
                QIMsg qIMsg_PRE_ILL_CFG_sent_PktId = null;
                if (lstentry_samples.Count > 0)
                {
                    // Stops at the first sequence containing an ILL_CFG_Phase_Sent marker. If none
                    // has it, the marker stays null and lstIllegalpktSequence stays empty.
                    foreach (List<QIMsg> qImsg in lstentry_samples)
                    {
                        qIMsg_PRE_ILL_CFG_sent_PktId = qImsg.Find(x => x.msgType == MsgType.ILL_CFG_Phase_Sent);
                        if (qIMsg_PRE_ILL_CFG_sent_PktId != null)
                        {
                            lstIllegalpktSequence.AddRange(qImsg);
                            break;
                        }
                    }
                    // Requires a start time strictly after the marker; for example, marker at
                    // 0.500 s and packet at 0.530 s match, the same instant does not. Find over an
                    // empty list returns null without calling the predicate, so a null marker
                    // causes no dereference.
                    var lstIllegalPktPermitFound = lstIllegalpktSequence.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_6_Odd && x.dStartTime > qIMsg_PRE_ILL_CFG_sent_PktId.dStartTime);
                    if (lstIllegalPktPermitFound != null)
                    {
                        // Maps the packet's global index and start/stop times onto sub-result 1
                        // and sets Info, since it records what the tester sent rather than a
                        // device verdict.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_ILL_ADT6o, lstIllegalPktPermitFound.GlobalPktIndex, lstIllegalPktPermitFound.dStartTime, lstIllegalPktPermitFound.dStopTime);
                        qITest_ILL_ADT6o.UpdateTestResult(TestResult.Info);
                        qITest_ILL_ADT6o.UpdateTestDesc("Tester sent ADT/6o data packet at " + StaticHelpers.FormatTime(lstIllegalPktPermitFound.dStartTime, Units.SECONDS));
                        qITest.AddTest(qITest_ILL_ADT6o);
                        //Ext bit check
                        ObjComm.objhelper.VerifyIdentificationPacket(qITest_ExtCheck, qIMsg_PRE_ILL_CFG_sent_PktId, 0x01, -1, -1, 0);
                        // The Ext bit check just before this uses the ILL_CFG_Phase_Sent marker
                        // and 0x01, not the injected packet.
                        qITest.AddTest(qITest_ExtCheck);
                        //T_termminate
                        AssersionMsg qIMsg_ACP_Stop_assersion_PktID = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.ASC_ACP_Stop_Asserted && x.dStartTime > lstIllegalPktPermitFound.dStartTime);
                        // An ACP stop assertion after the packet's start wins;
                        // GetT_terminatefromCoilVtg then measures against the injected packet.
                        if (qIMsg_ACP_Stop_assersion_PktID != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestTterminate, qIMsg_ACP_Stop_assersion_PktID, lstIllegalPktPermitFound, testCase.m_MeasurementObj);
                            qITest.AddTest(qITestTterminate);
                        }
                        else
                        {
                            // Failing that, the first BPP_Detach_Detected after the packet's start
                            // serves as the end point for GetT_terminate.
                            QIMsg qIMsgIllBPPacketDetach = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.BPP_Detach_Detected && x.dStartTime > lstIllegalPktPermitFound.dStartTime);
                            if (qIMsgIllBPPacketDetach != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestTterminate, qIMsgIllBPPacketDetach, lstIllegalPktPermitFound, testCase.m_MeasurementObj);
                                qITest.AddTest(qITestTterminate);
                            }
                            else
                            {
                                // No assertion or detach followed the packet, so sub-result 3 is
                                // FAIL with the 28 ms text and nothing is measured.
                                qITestTterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestTterminate.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qITestTterminate);
                            }
                        }
                    }
                    else
                    {
                        // The marker was present, but no Auxiliary_Data_Transport_6_Odd started
                        // after it, so sub-result 1 is NotTested with a setup hint.
                        qITest_ILL_ADT6o.UpdateTestResult(TestResult.NotTested);
                        qITest_ILL_ADT6o.UpdateTestDesc("Tester unable to send ADT/6o packet, Verify the setup and rerun");
                        qITest.AddTest(qITest_ILL_ADT6o);
                    }
                }
                else
                {
                    // No matching sequence exists. ValidateIllegalPacketsTermination receives the
                    // Auxiliary_Data_Transport_6_Odd length from EnumHelper and fills sub-result
                    // 1.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITest_ILL_ADT6o, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_6_Odd));
                    qITest.AddTest(qITest_ILL_ADT6o);
                }
            }
            catch (Exception e)
            {
                // Only logs the exception; sub-results already in qITest stay, and the method
                // returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Execptions, testCase.TestId + " --> ValidateTest()" + e);
            }
            return testresult;
        }
        #endregion
        #region AddmemssgIds

        /// <summary>
        /// Watches one element, Auxiliary_Data_Transport_6_Odd, with separate texts for the
        /// received and still-missing states, wrapped for waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst_StatusMsgs = new List<StatusMessageElement>();

            StatusMessageElement _lomeas = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_6_Odd);
            _lomeas.strReceivedExpData = "Tester sent ADT/6o data packet.";
            _lomeas.strNotreceivedExpData = "Tester yet to send ADT/6o data packet, please adjust the coil!";
            lst_StatusMsgs.Add(_lomeas);
            return new StatusMessage(lst_StatusMsgs);
        }
        #endregion
    }
}
