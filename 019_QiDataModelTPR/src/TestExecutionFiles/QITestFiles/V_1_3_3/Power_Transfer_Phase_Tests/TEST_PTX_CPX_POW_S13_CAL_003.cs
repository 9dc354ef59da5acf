/*
 * Runs one compliance test case that captures tester traffic and then grades the RP packets sent
 * with Mode_RP24 value 2 in the calibration phase. ExecuteTestcase starts the service, drives the
 * tester steps, waits on the AddStatusMsgs conditions and stores the capture in
 * qIvalidationhelpers. ValidateTest passes the first stored helper to ValidateSubTest.
 * ValidateSubTest reports each mode-2 packet and its reply, stops at the first mode-1 packet and
 * ends with a count check. No summary entry is added, so every result sits at sub-test or
 * validation level under TestResultObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S13_CAL_003 : TCExecutionAbstract
    {

        /// <summary>
        /// Must run before ValidateTest, because the helper added here is the only input
        /// ValidateTest grades.
        /// </summary>
        public override bool ExecuteTestcase()
        {

            bool bResultExecution = false;
            
            

            // Start_Service is called on every run and Stop_Service on every path, including when
            // the case is not selected.
            ObjComm.Start_Service(testCase.TestId,null);

            // Only a selected case drives the tester and adds a helper; otherwise the empty list
            // later yields INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                 // Uses the per-test value 27 with the same coil and section as its sibling
                 // classes.
                 this.ObjComm.StartTestCase_V_1_3(27, CoilType.WPC_DefinedCoil, SectionID.Section_10, true);

                // The NEGODONE step uses the Micro_A11 coil before the MOVE step on
                // WPC_DefinedCoil.
                this.ObjComm.Pol_UserInteractions(TestAction.NEGODONE, CoilType.Micro_A11,true);
                
                this.ObjComm.Pol_UserInteractions(TestAction.MOVE, CoilType.WPC_DefinedCoil,true);


                // Waits against the conditions from AddStatusMsgs; the messages are then collected
                // by Getupdatedmsgs for the helper.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPLIANCE_BASE, CoilType.WPC_DefinedCoil));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return bResultExecution;
        }

        public override bool ValidateTest()
        {

            bool bResult = false;
            

            // With no stored helper, the case is marked INCOMPLETE with a re-run hint rather than
            // validated.
            if(this.qIvalidationhelpers.Count>0)
            {
                bResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the current TestResult after ValidateSubTest has filled in the child
                // entries.
                this.testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
                
            return bResult;
        }

         public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool bResult = false;

            // Exceptions from the lookups or packet checks are logged below, and entries already
            // added remain.
            try
            {

                QITestResult iQITestResult_4_1_1 = null;
                QITestResult iQITestResult_5_1_1 = null;
                
                // Looks up the calibration phase that contains an RP_Packet_64561, passing -1, the
                // Communication decode and false; a null result gives the INCOMPLETE entry at the
                // end.
                QIPhaseControl iQIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.RP_Packet_64561, -1, MsgDecodedEnum.Communication, false);

                if (iQIPhaseControl!=null)
                {
                    // Collects the mode-2 packets in scan order for the count check and its
                    // timing.
                    List<QIMsg> ListRP_2 = new List<QIMsg>();

                    // Only RP_Packet_64561 messages inside the located phase are scanned.
                    List<QIMsg> iRP_Msgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(iQIPhaseControl.qIMsgs, MsgType.RP_Packet_64561);

                    foreach (QIMsg iQIMsg in iRP_Msgs)
                    {
                        QIMsgElement iQIMsgElement = ObjComm.objhelper.GetQIdecodedElement(iQIMsg.iMsgElements, MsgDecodedEnum.Mode_RP24);
                        // Entries are made for every packet but reach the tree only for modes 2
                        // and 1; any other mode is skipped without an entry.
                        iQITestResult_4_1_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/2 packets", QITestLevel.SubTest1);
                        iQITestResult_5_1_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify responses of RP/2 packets", QITestLevel.Validation);

                        // A mode-2 packet gets its own FAIL entry timed to the packet and is kept
                        // in ListRP_2 before its reply is checked.
                        if (iQIMsgElement.DecodedVal == 2)
                        {
                            iQITestResult_4_1_1.UpdateTestResult(TestResult.FAIL);
                            iQITestResult_4_1_1.UpdateTestDesc("Tester sent RP packet with mode " + iQIMsgElement.DecodedVal + " at " + StaticHelpers.FormatTime(iQIMsg.dStartTime, Units.MILLI), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(iQITestResult_4_1_1, iQIMsg.GlobalPktIndex, iQIMsg.dStartTime, iQIMsg.dStopTime);
                            qITest.AddTest(iQITestResult_4_1_1, true);
                            ListRP_2.Add(iQIMsg);

                            // The reply is searched for among the phase's messages with the
                            // Communication decode.
                            QIMsg iQIMsgResponse = ObjComm.objhelper.GetQImessageResponse(iQIPhaseControl.qIMsgs, iQIMsg, MsgDecodedEnum.Communication);

                            // A reply passes only when it is CEP_Negotiation, CE_PowerControl,
                            // ConfigurationComplete or CR_EndCCPowerTransfer; a null reply or any
                            // other type is FAIL.
                            if (iQIMsgResponse != null && (iQIMsgResponse.msgType == MsgType.CEP_Negotiation || iQIMsgResponse.msgType == MsgType.CE_PowerControl || iQIMsgResponse.msgType == MsgType.ConfigurationComplete || iQIMsgResponse.msgType == MsgType.CR_EndCCPowerTransfer))
                            {
                                iQITestResult_5_1_1.UpdateTestResult(TestResult.PASS);
                                iQITestResult_5_1_1.UpdateTestDesc("Response received for RP/2 packet at " + StaticHelpers.FormatTime(iQIMsg.dStartTime, Units.MILLI) + " is " + iQIMsgResponse.msgType, -1);
                            }
                            else
                            {
                                iQITestResult_5_1_1.UpdateTestResult(TestResult.FAIL);
                                iQITestResult_5_1_1.UpdateTestDesc("No response received for RP/2 packet at " + StaticHelpers.FormatTime(iQIMsg.dStartTime, Units.MILLI), -1);
                            }
                            // Only an existing reply supplies index and timing for the reply
                            // entry.
                            if(iQIMsgResponse != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(iQITestResult_5_1_1, iQIMsgResponse.GlobalPktIndex, iQIMsgResponse.dStartTime, iQIMsgResponse.dStopTime);
                            qITest.AddTest(iQITestResult_5_1_1, true);
                            // Skips the mode-1 check below; since a packet has a single mode, this
                            // only saves the comparison.
                            continue;
                        }

                        // The first mode-1 packet is recorded as INCOMPLETE and ends the scan, so
                        // modes 2, 2, 1, 2 count 2 packets.
                        if (iQIMsgElement.DecodedVal == 1)
                        {
                            iQITestResult_4_1_1.UpdateTestResult(TestResult.INCOMPLETE);
                            iQITestResult_4_1_1.UpdateTestDesc("Tester sent RP packet with mode " + iQIMsgElement.DecodedVal + " at " + StaticHelpers.FormatTime(iQIMsg.dStartTime, Units.MILLI), -1);
                            qITest.AddTest(iQITestResult_4_1_1, true);
                            break;
                        }
                    }

                    // A new count entry passes only above five mode-2 packets: 6 gives PASS and 5
                    // or fewer gives FAIL.
                    iQITestResult_4_1_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/2 packets count", QITestLevel.SubTest1);
                    if (ListRP_2.Count > 5)
                        iQITestResult_4_1_1.UpdateTestResult(TestResult.PASS);
                    else
                        iQITestResult_4_1_1.UpdateTestResult(TestResult.FAIL);

                    // The text always uses the plural form, so one packet reads as 1 RP/2 packets.
                    iQITestResult_4_1_1.UpdateTestDesc("Tester sent " + ListRP_2.Count + " RP/2 packets", -1);

                    // An empty list leaves the count entry untimed, since First() throws on an
                    // empty sequence.
                    if (ListRP_2.Count > 0)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(iQITestResult_4_1_1, ListRP_2.First().GlobalPktIndex, ListRP_2.First().dStartTime, ListRP_2.First().dStopTime);
                    qITest.AddTest(iQITestResult_4_1_1, true);
                }
                else
                {
                    // When no matching calibration phase is found, a single INCOMPLETE entry
                    // stands in for all packet and count results.
                    iQITestResult_4_1_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/2 packets", QITestLevel.SubTest1);
                    iQITestResult_4_1_1.UpdateTestDesc("Tester unable to send RP/2 data packet..", -1);
                    iQITestResult_4_1_1.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.AddTest(iQITestResult_4_1_1, true);
                }

            }


            catch (Exception ex)
            {
                // The exception is only logged, and control then falls through to the return.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "--> ValidateTest()" + ex);

            }

            return bResult;

        }

       /// <summary>
       /// Defines the two conditions waited on during execution: a DigitalPing decoded for
       /// Communication, then an RP_Packet_64561 with Mode_RP24 value 2, each with messages for
       /// seen and not-yet-seen.
       /// </summary>
       public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> iElements = new List<StatusMessageElement>();

            StatusMessageElement iElement1 = new StatusMessageElement(MsgType.DigitalPing, false, 1, MsgDecodedEnum.Communication);
            iElement1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            iElement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            iElements.Add(iElement1);

            StatusMessageElement iElement2 = new StatusMessageElement(MsgType.RP_Packet_64561, false, 2, MsgDecodedEnum.Mode_RP24, 2);
            iElement2.strReceivedExpData = "Tester sent RP/2 data packet.";
            iElement2.strNotreceivedExpData = "Tester yet to send RP/2 data packet, please adjust the coil!";
            iElements.Add(iElement2);

            return new StatusMessage(iElements, 2);
        }

       
        /// <summary>
        /// Neither pre-check override does any work: this one is empty and PreValidationCheck
        /// returns false.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return false;
        }



    }

}
