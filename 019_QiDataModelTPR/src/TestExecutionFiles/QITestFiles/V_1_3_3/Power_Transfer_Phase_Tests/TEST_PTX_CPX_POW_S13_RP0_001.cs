/*
 * Runs one compliance test case that captures tester traffic and then checks the replies to the
 * first five RP packets with Mode_RP24 value 0 in the power transfer phase. ExecuteTestcase drives
 * the tester and stores one capture in qIvalidationhelpers, and ValidateTest grades the first
 * stored helper through ValidateSubTest. In ValidateSubTest, a summary entry is added first, then
 * one reply entry per examined packet, then the count entry. Each entry goes into the
 * TestResultObject tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S13_RP0_001 : TCExecutionAbstract
    {
       

        /// <summary>
        /// Must run before ValidateTest; it supplies the only helper that validation reads.
        /// </summary>
        public override bool ExecuteTestcase()
        {

            bool bResultExecution = false;
           

            // The service is started on every run and stopped on every path, whether or not the
            // case is selected.
            ObjComm.Start_Service(testCase.TestId,null);

            // An unselected case adds no helper, so ValidateTest falls to its INCOMPLETE branch.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                 // Uses the per-test value 28 with the same coil and section as the other classes
                 // in this folder.
                 ObjComm.StartTestCase_V_1_3(28, CoilType.WPC_DefinedCoil, SectionID.Section_10, true);

                this.ObjComm.Pol_UserInteractions(TestAction.NEGODONE, CoilType.Micro_A11,true);
                
                ObjComm.Pol_UserInteractions(TestAction.MOVE, CoilType.WPC_DefinedCoil, true);
                

                // Waits against the two AddStatusMsgs conditions before the capture is collected.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPLIANCE_BASE, CoilType.WPC_DefinedCoil));

            }

            ObjComm.Stop_Service(testCase.TestId);
            return bResultExecution;
        }

        public override bool ValidateTest()
        {

            bool bResult = false;

             // No stored helper means no capture, so the case is marked INCOMPLETE with a re-run
             // hint.
             if(this.qIvalidationhelpers.Count>0)
            {
          
                bResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the current TestResult once ValidateSubTest has added its entries.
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

            // Exceptions are logged below, and entries already added stay in the tree.
            try
            {
                
                QITestResult iTestSummary = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", QITestLevel.TestSummary);
                QITestResult iQITestResult_4_1_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 packets", QITestLevel.SubTest1);
                // This first object is replaced inside the loop before any entry is added, so only
                // the per-packet objects reach the tree.
                QITestResult iQITestResult_4_1_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Responses RP/0 packets", QITestLevel.SubTest2);
                // Unlike the sibling test, the phase lookup passes 16 as the fourth argument; a
                // null result leads to the INCOMPLETE summary.
                QIPhaseControl iQIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 16, MsgType.NA);

                if (iQIPhaseControl != null)
                {
                    // The summary is added as FAIL as soon as the phase is found and is not
                    // changed later here.
                    iTestSummary.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(iTestSummary, true);

                    List<QIMsg> ListRP_0 = new List<QIMsg>();

                    List<QIMsg> iRP_Msgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(iQIPhaseControl.qIMsgs, MsgType.RP_Packet_64561);

                    // Every mode-0 RP packet in the phase is collected, with no early stop on
                    // other modes.
                    foreach (QIMsg ieach in iRP_Msgs)
                    {
                        if(ObjComm.objhelper.GetQIdecodedElement(ieach.iMsgElements,MsgDecodedEnum.Mode_RP24).DecodedVal == 0)
                            ListRP_0.Add(ieach);
                    }

                    // Five or more mode-0 packets give FAIL and fewer give INCOMPLETE, so this
                    // entry never passes; 5 gives FAIL and 4 gives INCOMPLETE.
                    if (ListRP_0.Count >= 5)
                        iQITestResult_4_1_1.UpdateTestResult(TestResult.FAIL);
                    else
                        iQITestResult_4_1_1.UpdateTestResult(TestResult.INCOMPLETE);

                    iQITestResult_4_1_1.UpdateTestDesc("Tester sent " + ListRP_0.Count + " RP/0 packets", -1);
                    
                    // First() would throw on an empty list, so timing is mapped only when a packet
                    // exists.
                    if(ListRP_0.Count > 0)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(iQITestResult_4_1_1, ListRP_0.First().GlobalPktIndex, ListRP_0.First().dStartTime, ListRP_0.First().dStopTime);

                    // Counts the examined packets so that only the first five get a reply entry,
                    // numbered 1 to 5; with 7 packets the loop breaks at the sixth.
                    Int32 i = 0;
                    foreach (QIMsg iQIMsg in ListRP_0)
                    {
                        if (i < 5)
                        {
                            i++;
                            iQITestResult_4_1_2 = new QITestResult(String.Format("{0} : Verify Responses RP/0 packet - {1}", testCase.TestDetailsfromSpecVersion._testID, i), QITestLevel.SubTest2);

                            // The reply is looked up across all captured messages of the helper,
                            // not only the phase's messages.
                            QIMsg iQIMsg_Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, iQIMsg, MsgDecodedEnum.Communication);

                            if (iQIMsg_Response != null)
                            {
                                // CEP_Negotiation, ConfigurationComplete or CE_PowerControl give
                                // FAIL, and CR_EndCCPowerTransfer gives PASS. Any other type
                                // leaves the result unset but still records its text and timing.
                                if (iQIMsg_Response.msgType == MsgType.CEP_Negotiation || iQIMsg_Response.msgType == MsgType.ConfigurationComplete || iQIMsg_Response.msgType == MsgType.CE_PowerControl)
                                    iQITestResult_4_1_2.UpdateTestResult(TestResult.FAIL);
                                else if (iQIMsg_Response.msgType == MsgType.CR_EndCCPowerTransfer)
                                    iQITestResult_4_1_2.UpdateTestResult(TestResult.PASS);

                                iQITestResult_4_1_2.UpdateTestDesc("Response observed for RP packet at " + StaticHelpers.FormatTime(iQIMsg.dStartTime, Units.MILLI) + " is " + iQIMsg_Response.msgType, -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(iQITestResult_4_1_2, iQIMsg_Response.GlobalPktIndex, iQIMsg_Response.dStartTime, iQIMsg_Response.dStopTime);
                            }
                            else
                            {
                                // A missing reply gives INCOMPLETE with no timing.
                                iQITestResult_4_1_2.UpdateTestResult(TestResult.INCOMPLETE);
                                iQITestResult_4_1_2.UpdateTestDesc("No response observed for RP packet at " + StaticHelpers.FormatTime(iQIMsg.dStartTime, Units.MILLI), -1);
                            }
                            qITest.AddTest(iQITestResult_4_1_2, true);
                        }
                        else
                        {
                            break;
                        }

                    }

                    // The count entry is added after the reply entries, so it appears last under
                    // the summary.
                    qITest.AddTest(iQITestResult_4_1_1, true);
                }
                else
                {
                    // Reached when the phase lookup returns null; the summary is the only entry
                    // added.
                    iTestSummary.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase with atleast 5 RP packets..", -1);
                    iTestSummary.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.AddTest(iTestSummary, true);

                }



            }


            catch (Exception ex)
            {
                // The exception is only logged, and the method then returns as normal.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "--> ValidateTest()" + ex);

            }

            return bResult;

        }

       /// <summary>
       /// Defines the conditions waited on during execution: a DigitalPing decoded for
       /// Communication, then an RP_Packet_64561 with Mode_RP24 value 0, each with seen and
       /// not-yet-seen messages.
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

            return (new StatusMessage(iElements, 2));
        }

       /// <summary>
       /// Both pre-check overrides carry no logic: this one is empty and PreValidationCheck returns
       /// false.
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
