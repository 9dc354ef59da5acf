/*
 * Runs one configuration-phase test in which the tester injects an ADT/6e data packet (header byte
 * 0x66), then judges how the device under test reacts. ExecuteTestcase captures traffic while the
 * service runs and, for a selected case, stores it in qIvalidationhelpers. ValidateTest passes the
 * first stored helper to ValidateSubTest. ValidateSubTest finds the
 * Auxiliary_Data_Transport_6_Even packet after the configuration-phase marker, checks the marker's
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
    class TEST_PTX_CPX_CFG_S03_ILL_034 : TCExecutionAbstract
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
        /// Replaced on every selected run by the bytes from UpdatePayload; the data handed on is
        /// the separate _testdata list.
        /// </summary>
        List<byte> payload = new List<byte>();
        /// <summary>
        /// The service is started and stopped even for an unselected case. No helper is stored
        /// then, which makes ValidateTest report NotTested.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testresult = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Header byte 0x66 goes both to UpdatePayload and to the front of _testdata, so
                // the sent data is [0x66, payload...].
                payload = ObjComm.objhelper.UpdatePayload(0x66);
                List<byte> _testdata = new List<byte> { 0x66 };
                _testdata.AddRange(payload); 
                ObjComm.StartTestCase_V_1_3(6, CoilType._1_Coil_0, SectionID.Sec_8_APTx, false, true, _testdata, false, -1, true, 0, false, FastFSK: false, SpecVer: QISpecVersion.v1_3_3);
                // Removing and then placing the coil precedes the wait. Validation expects a
                // WPT_Link_Entry_Request, ILL_CFG_Phase_Sent, Auxiliary_Data_Transport_6_Even
                // sequence in the capture.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType._1_Coil_0, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType._1_Coil_0, true, true, false);
                // Waits with the one-minute delay parameter for the single
                // Auxiliary_Data_Transport_6_Even element from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay,
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only index 0 of qIvalidationhelpers is read later, tagged Normal and _1_Coil_0.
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
            // Nothing captured, for instance after an unselected run, gives NotTested with a
            // re-run hint and skips ValidateSubTest.
            if (qIvalidationhelpers.Count > 0)
            {
                testresult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult once the sub-results are attached,
                // so the overall verdict comes from that object, not from testresult.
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
        /// Creates sub-results 1 (packet), 2 (Ext bit) and 3 (T_terminate) and attaches each only
        /// where it is evaluated. When the packet is absent, only sub-result 1 is attached. The
        /// return value is always false; verdicts travel through qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool testresult = false;
            try
            {
                var qITest_ILL_ADT6E = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/6e packet", 1);
                var qITest_ExtCheck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                var qITestTterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);

                List<QIMsg> lstIllegalpktSequence = new List<QIMsg>();
                //1. check Illegaly sent ADT/6e packet
                List<MsgType> lstillegal = new List<MsgType>() { MsgType.WPT_Link_Entry_Request, MsgType.ILL_CFG_Phase_Sent, MsgType.Auxiliary_Data_Transport_6_Even };
                // Looks for the sequence link entry request, ILL_CFG_Phase_Sent,
                // Auxiliary_Data_Transport_6_Even, passing -1 unchanged. An empty result leads to
                // the ValidateIllegalPacketsTermination branch.
                List<List<QIMsg>> lstentry_samples = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, lstillegal, -1);
                QIMsg qIMsg_PRE_ILL_CFG_sent_PktId = null;
                if (lstentry_samples.Count > 0)
                {
                    // Takes the first sequence holding an ILL_CFG_Phase_Sent marker. If no
                    // sequence holds one, the marker is left null and lstIllegalpktSequence stays
                    // empty.
                    foreach (List<QIMsg> qImsg in lstentry_samples)
                    {
                        qIMsg_PRE_ILL_CFG_sent_PktId = qImsg.Find(x => x.msgType == MsgType.ILL_CFG_Phase_Sent);
                        if (qIMsg_PRE_ILL_CFG_sent_PktId != null)
                        {
                            lstIllegalpktSequence.AddRange(qImsg);
                            break;
                        }
                    }
                    // The packet must start strictly later than the marker; for example, marker at
                    // 2.000 s and packet at 2.012 s match, equal times do not. An empty list
                    // returns null without evaluating the predicate, so the null marker is never
                    // read.
                    var lstIllegalPktPermitFound = lstIllegalpktSequence.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_6_Even && x.dStartTime > qIMsg_PRE_ILL_CFG_sent_PktId.dStartTime);
                    if (lstIllegalPktPermitFound != null)
                    {
                        // Stores the packet's global index and start/stop times on sub-result 1
                        // and marks it Info, reporting the tester's action rather than judging the
                        // device.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_ILL_ADT6E, lstIllegalPktPermitFound.GlobalPktIndex, lstIllegalPktPermitFound.dStartTime, lstIllegalPktPermitFound.dStopTime);
                        qITest_ILL_ADT6E.UpdateTestResult(TestResult.Info);
                        qITest_ILL_ADT6E.UpdateTestDesc("Tester sent ADT/6e data packet at " + StaticHelpers.FormatTime(lstIllegalPktPermitFound.dStartTime, Units.SECONDS));
                        qITest.AddTest(qITest_ILL_ADT6E);
                        //Ext bit check
                        ObjComm.objhelper.VerifyIdentificationPacket(qITest_ExtCheck, qIMsg_PRE_ILL_CFG_sent_PktId, 0x01, -1, -1, 0);
                        // The preceding Ext bit check is run on the ILL_CFG_Phase_Sent marker with
                        // 0x01, not on the injected packet.
                        qITest.AddTest(qITest_ExtCheck);
                        //T_termminate
                        AssersionMsg qIMsg_ACP_Stop_assersion_PktID = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.ASC_ACP_Stop_Asserted && x.dStartTime > lstIllegalPktPermitFound.dStartTime);
                        // An ACP stop assertion after the packet's start takes priority;
                        // GetT_terminatefromCoilVtg then measures against the injected packet.
                        if (qIMsg_ACP_Stop_assersion_PktID != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestTterminate, qIMsg_ACP_Stop_assersion_PktID, lstIllegalPktPermitFound, testCase.m_MeasurementObj);
                            qITest.AddTest(qITestTterminate);
                        }
                        else
                        {
                            // Otherwise, the first BPP_Detach_Detected after the packet's start is
                            // the end point passed to GetT_terminate.
                            QIMsg qIMsgIllBPPacketDetach = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.BPP_Detach_Detected && x.dStartTime > lstIllegalPktPermitFound.dStartTime);
                            if (qIMsgIllBPPacketDetach != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestTterminate, qIMsgIllBPPacketDetach, lstIllegalPktPermitFound, testCase.m_MeasurementObj);
                                qITest.AddTest(qITestTterminate);
                            }
                            else
                            {
                                // With no assertion and no detach after the packet, sub-result 3
                                // fails with the 28 ms text and no time is measured.
                                qITestTterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestTterminate.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qITestTterminate);
                            }
                        }
                    }
                    else
                    {
                        // The marker was found, but no Auxiliary_Data_Transport_6_Even followed
                        // it, so sub-result 1 is NotTested with a setup hint.
                        qITest_ILL_ADT6E.UpdateTestResult(TestResult.NotTested);
                        qITest_ILL_ADT6E.UpdateTestDesc("Tester unable to send ADT/6e packet, Verify the setup and rerun");
                        qITest.AddTest(qITest_ILL_ADT6E);
                    }
                }
                else
                {
                    // No matching sequence existed. ValidateIllegalPacketsTermination gets the
                    // Auxiliary_Data_Transport_6_Even length from EnumHelper and fills sub-result
                    // 1.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITest_ILL_ADT6E, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_6_Even));
                    qITest.AddTest(qITest_ILL_ADT6E);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged only; sub-results attached before the failure remain in
                // qITest, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Execptions, testCase.TestId + " --> ValidateTest()" + e);
            }
            return testresult;
        }
        #endregion
        #region AddmemssgIds

        /// <summary>
        /// A single watched element, Auxiliary_Data_Transport_6_Even, with texts for the received
        /// and not-yet-received states, wrapped for waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst_StatusMsgs = new List<StatusMessageElement>();

            StatusMessageElement _lomeas = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_6_Even);
            _lomeas.strReceivedExpData = "Tester sent ADT/6e data packet.";
            _lomeas.strNotreceivedExpData = "Tester yet to send ADT/6e data packet, please adjust the coil!";
            lst_StatusMsgs.Add(_lomeas);
            return new StatusMessage(lst_StatusMsgs);
        }
        #endregion
    }
}
