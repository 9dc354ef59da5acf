/*
 * Runs one compliance test case in two stages that share the qIvalidationhelpers list.
 * ExecuteTestcase starts the service, drives the scripted tester steps, waits on the status
 * conditions from AddStatusMsgs and stores the captured messages as a helper. ValidateTest later
 * passes the first stored helper to ValidateSubTest. ValidateSubTest finds the power transfer
 * phase, reports each RP packet whose Mode_RP24 value decodes to 0 together with the message that
 * answers it, and ends with a count check. Results go into the test case's TestResultObject tree,
 * so ExecuteTestcase must run before ValidateTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S13_CAL_002 : TCExecutionAbstract
    {
       

        /// <summary>
        /// Fills qIvalidationhelpers, which ValidateTest reads afterwards, so this must run first;
        /// its return value is not set from the capture.
        /// </summary>
        public override bool ExecuteTestcase()
        {

            bool bResultExecution = false;

         
            // Start_Service runs even for an unselected case, and Stop_Service at the end runs on
            // both paths, so the two calls stay paired.
            ObjComm.Start_Service(testCase.TestId, null);

            // Only a selected case drives the tester and adds a helper; an unselected case adds
            // nothing, which ValidateTest reports as INCOMPLETE when the list is empty.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                 // StartTestCase_V_1_3 takes the per-test value 26 here; the sibling classes in
                 // this folder pass 27 and 28 with the same coil and section.
                 ObjComm.StartTestCase_V_1_3(26, CoilType.WPC_DefinedCoil, SectionID.Section_10, true);

                // The NEGODONE step is issued with the Micro_A11 coil before the MOVE step, while
                // the stored helper is tagged WPC_DefinedCoil.
                this.ObjComm.Pol_UserInteractions(TestAction.NEGODONE, CoilType.Micro_A11,true);
                
                ObjComm.Pol_UserInteractions(TestAction.MOVE, CoilType.WPC_DefinedCoil,true);
                

                // Waits with 10, the two-minute delay parameter and the current update count
                // against the conditions from AddStatusMsgs; Getupdatedmsgs below then collects
                // what was captured.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // ValidateTest reads only qIvalidationhelpers[0], so the helper added here is the
                // one that gets graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPLIANCE_BASE, CoilType.WPC_DefinedCoil));

            }

            ObjComm.Stop_Service(testCase.TestId);
            return bResultExecution;
        }

        public override bool ValidateTest()
        {

            bool bResult = false;

             // An empty list means no capture was stored, so the case is marked INCOMPLETE with a
             // re-run hint instead of being validated.
             if(this.qIvalidationhelpers.Count>0)
            {
                bResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's current TestResult after ValidateSubTest has
                // added its child entries.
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

            // Any exception while locating the phase or checking packets is only logged below, and
            // entries already added stay in the tree.
            try
            {
                
                // The summary is added once on either branch: as FAIL when the phase is found, as
                // INCOMPLETE when it is not.
                QITestResult iTestSummary = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", QITestLevel.TestSummary);
                
                QITestResult iQITestResult_4_1_1 = null;
                QITestResult iQITestResult_5_1_1 = null;

                // A null phase sends control to the INCOMPLETE branch at the end; the 0, 1 and
                // MsgType.NA arguments are passed unchanged to the lookup.
                QIPhaseControl iQIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 1, MsgType.NA);

                if (iQIPhaseControl != null)
                {
                    // The summary is set to FAIL before any packet is checked, and nothing later
                    // in this method changes it.
                    iTestSummary.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(iTestSummary, true);

                    // Holds the mode-0 packets in scan order; it feeds the count check and the
                    // timing of that check's entry.
                    List<QIMsg> ListRP_0 = new List<QIMsg>();

                    // Only RP_Packet_64561 messages inside the located phase are scanned, in the
                    // order the helper returns them.
                    List<QIMsg> iRP_Msgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(iQIPhaseControl.qIMsgs, MsgType.RP_Packet_64561);

                    foreach (QIMsg iQIMsg in iRP_Msgs)
                    {
                        QIMsgElement iQIMsgElement = ObjComm.objhelper.GetQIdecodedElement(iQIMsg.iMsgElements, MsgDecodedEnum.Mode_RP24);
                        // New entries are made for every packet, but they reach the tree only when
                        // the mode is 0 or 2; packets with any other mode leave no entry.
                        iQITestResult_4_1_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 packets", QITestLevel.SubTest1);
                        iQITestResult_5_1_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify responses of RP/0 packets", QITestLevel.Validation);

                        // A mode-0 packet gets its own FAIL entry timed to the packet and is kept
                        // in ListRP_0 before its reply is checked.
                        if (iQIMsgElement.DecodedVal == 0)
                        {
                            iQITestResult_4_1_1.UpdateTestResult(TestResult.FAIL);
                            iQITestResult_4_1_1.UpdateTestDesc("Tester sent RP packet with mode " + iQIMsgElement.DecodedVal + " at " + StaticHelpers.FormatTime(iQIMsg.dStartTime, Units.MILLI), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(iQITestResult_4_1_1, iQIMsg.GlobalPktIndex, iQIMsg.dStartTime, iQIMsg.dStopTime);
                            qITest.AddTest(iQITestResult_4_1_1, true);
                            ListRP_0.Add(iQIMsg);

                            // The reply is looked up among the phase's messages only, using the
                            // Communication decode.
                            QIMsg iQIMsgResponse = ObjComm.objhelper.GetQImessageResponse(iQIPhaseControl.qIMsgs, iQIMsg, MsgDecodedEnum.Communication);

                            // A reply passes only if it is CEP_Negotiation, CE_PowerControl,
                            // ConfigurationComplete or CR_EndCCPowerTransfer. A null reply or any
                            // other type fails; for example, a CE_PowerControl reply gives PASS
                            // with that type in the text.
                            if (iQIMsgResponse != null && (iQIMsgResponse.msgType == MsgType.CEP_Negotiation || iQIMsgResponse.msgType == MsgType.CE_PowerControl || iQIMsgResponse.msgType == MsgType.ConfigurationComplete || iQIMsgResponse.msgType == MsgType.CR_EndCCPowerTransfer))
                            {
                                iQITestResult_5_1_1.UpdateTestResult(TestResult.PASS);
                                iQITestResult_5_1_1.UpdateTestDesc("Response received for RP/0 packet at " + StaticHelpers.FormatTime(iQIMsg.dStartTime, Units.MILLI) + " is " + iQIMsgResponse.msgType, -1);
                            }
                            else
                            {
                                iQITestResult_5_1_1.UpdateTestResult(TestResult.FAIL);
                                iQITestResult_5_1_1.UpdateTestDesc("No response received for RP/0 packet at " + StaticHelpers.FormatTime(iQIMsg.dStartTime, Units.MILLI), -1);
                            }
                            // Timing is mapped only when a reply exists, so a FAIL with no reply
                            // carries no packet index.
                            if(iQIMsgResponse != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(iQITestResult_5_1_1, iQIMsgResponse.GlobalPktIndex, iQIMsgResponse.dStartTime, iQIMsgResponse.dStopTime);
                            qITest.AddTest(iQITestResult_5_1_1, true);
                        }

                        // A mode-2 packet marks its entry INCOMPLETE and stops the scan, so later
                        // packets are neither reported nor counted; modes 0, 0, 2, 0 give a count
                        // of 2.
                        if (iQIMsgElement.DecodedVal == 2)
                        {
                            iQITestResult_4_1_1.UpdateTestResult(TestResult.INCOMPLETE);
                            iQITestResult_4_1_1.UpdateTestDesc("Tester sent RP packet with mode " + iQIMsgElement.DecodedVal, -1);
                            qITest.AddTest(iQITestResult_4_1_1, true);
                            break;
                        }
                    }

                    // A new count entry reuses the variable; it passes only with more than five
                    // mode-0 packets, so 6 gives PASS and 5 gives FAIL.
                    iQITestResult_4_1_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 packet count", QITestLevel.SubTest1);
                    if (ListRP_0.Count > 5)
                        iQITestResult_4_1_1.UpdateTestResult(TestResult.PASS);
                    else
                        iQITestResult_4_1_1.UpdateTestResult(TestResult.FAIL);

                    // Exactly one packet gets the singular text; any other count, including 0,
                    // uses the plural form.
                    if (ListRP_0.Count == 1)
                        iQITestResult_4_1_1.UpdateTestDesc("Tester sent 1 RP/0 packet", -1);
                    else
                        iQITestResult_4_1_1.UpdateTestDesc("Tester sent " + ListRP_0.Count + "RP/0 packets", -1);

                    // With no mode-0 packets the count entry gets no timing, since First() throws
                    // on an empty list.
                    if (ListRP_0.Count > 0)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(iQITestResult_4_1_1, ListRP_0.First().GlobalPktIndex, ListRP_0.First().dStartTime, ListRP_0.First().dStopTime);
                    qITest.AddTest(iQITestResult_4_1_1, true);
                }
                else
                {
                    // Reached when the phase lookup returns null, and the summary is the only
                    // entry added.
                    iTestSummary.UpdateTestDesc("Tester unable to replace RP/0 packet in place of RP/2 packet..", -1);
                    iTestSummary.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.AddTest(iTestSummary, true);

                }



            }


            catch (Exception ex)
            {
                // The exception is logged with the test id, and control returns normally, so
                // ValidateTest still re-applies the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "--> ValidateTest()" + ex);

            }

            return bResult;

        }

       /// <summary>
       /// Builds the two conditions that waitforvalidMsgs checks during execution: a DigitalPing
       /// decoded for Communication, then an RP_Packet_64561 whose Mode_RP24 value is 0. Each
       /// condition carries the text to show when it has or has not been seen.
       /// </summary>
       public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> iElements = new List<StatusMessageElement>();
            
            StatusMessageElement iElement1 = new StatusMessageElement(MsgType.DigitalPing, false, 1, MsgDecodedEnum.Communication);
            iElement1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            iElement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            iElements.Add(iElement1);

            StatusMessageElement iElement2 = new StatusMessageElement(MsgType.RP_Packet_64561, false, 2, MsgDecodedEnum.Mode_RP24, 0);
            iElement2.strReceivedExpData = "Tester sent RP/0 data packet.";
            iElement2.strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!";
            iElements.Add(iElement2);

            return new StatusMessage(iElements, 2);
        }

       
        /// <summary>
        /// Both pre-check overrides carry no logic: this one is empty, and PreValidationCheck
        /// returns false without inspecting any state.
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
