/*
 * Runs a Qi compliance test in which the tester sends an nfc-type encapsulated packet during power
 * transfer, then grades the captured traffic. ExecuteTestcase starts the service, starts the
 * tester through StartTestCase_V_1_3, sends two user interactions, waits for the packet described
 * by AddStatusMsgs, and stores the captured messages as a QIvalidationhelper. ValidateTest later
 * passes the first stored helper to ValidateSubTest. ValidateSubTest adds up to three sub-results:
 * the reason code of the last nfc packet, T_nextping from that packet to the next valid ping, and
 * the time from a charge-complete packet to the CFG packet of the following ping phase.
 * ExecuteTestcase must run first, or ValidateTest finds no helper and marks the test NotTested.
 */
using PacketModuleLib;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using System.Drawing.Text;
using Newtonsoft.Json;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    #region TEST_PTX_CPX_POW_SXF_EPT_011
    /// <summary>
    /// The purpose of this test is to verify that the BSUT reponds to an Encapsulated Packet (EPT) with the reason code field (EPT/nfc)
    /// </summary>
    internal class TEST_PTX_CPX_POW_SXF_EPT_011 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool blnret = false;
            // The service is started before the selection check and stopped at the end either way,
            // so an unselected test still opens and closes it without driving the tester.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected) // execute only when the testcase is selected
            {
                List<byte> lstAddTestParameters = new List<byte>();
                // Encodes the EPT_NFC choice as the extra parameter bytes passed to
                // StartTestCase_V_1_3; the empty list created on the line above is replaced by
                // this result.
                lstAddTestParameters = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EPT_NFC, -1);
                ObjComm.StartTestCase_V_1_3(44, CoilType.SMALL, SectionID.COMPLIANCE_POWER_TRANSFER_PHASE, false, true, lstAddTestParameters, false, -1, true, 5);
                // Continue and then Passed are sent in this order right after the test starts,
                // before the capture wait begins.
                ObjComm.Pol_UserInteractions(TestAction.Continue, CoilType.SMALL);
                ObjComm.Pol_UserInteractions(TestAction.Passed, CoilType.SMALL);
                // Waits on the status message built by AddStatusMsgs; the messages are read
                // afterwards whether or not the packet arrived, so a missing packet shows up later
                // during validation.
                ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only this one helper is added, and ValidateTest reads index 0 of the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.SMALL));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            // Left false; the outcome is carried by the helper stored above, not by this return
            // value.
            return blnret;
        }
        /// <summary>
        /// Validate the Test case points
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool blnret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded; ValidateSubTest adds its sub-results to the
                // test's own result object, whose current result is then passed back through
                // UpdateTestResult.
                blnret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // Reached when ExecuteTestcase captured nothing, for example because the test was
                // not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return blnret;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnret = false;
            try
            {
                // The sub-results are numbered 1 to 3, but when the EPT packet is found, check 3
                // is added before check 2.
                QITestResult qITestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/nfc packet", 1);
                QITestResult qITestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_nextping", 2);
                QITestResult qITestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure Shutdown time", 3);
                double T_Next_Ping = 0;
                // Looks for the SXF power phase that holds an nfc-type packet; if there is none,
                // only check 1 is recorded, as NotTested.
                QIPhaseControl eptPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTX_POWER_SXF, 0, 0, MsgType.TPT_TPR_POWER_PACKET_NFC);
                if (eptPhase != null)
                {
                    // Takes the last nfc packet of that phase. Last() throws when nothing matches;
                    // that lands in the catch below before any sub-result is added.
                    QIMsg eptMsg = eptPhase.qIMsgs.FindAll(x => x.msgType == MsgType.TPT_TPR_POWER_PACKET_NFC).Last();
                    if (eptMsg != null)
                    {

                        QIMsgElement eptElement = ObjComm.objhelper.GetQIdecodedElement(eptMsg.iMsgElements, MsgDecodedEnum.EPT_PACKET_RC);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult1, eptMsg.GlobalPktIndex, eptMsg.dStartTime, eptMsg.dStartTime);
                        // Reason code 13 passes. Any other value gives NotTested rather than FAIL,
                        // and the timing checks still run.
                        if (eptElement.ParamValue == 13)// 0x0D
                        {
                            qITestResult1.UpdateTestResult(TestResult.PASS);
                            qITestResult1.UpdateTestDesc("Tester sent EPT/nfc data packet at " + StaticHelpers.FormatTime(eptMsg.dStartTime), -1);
                        }
                        else
                        {
                            qITestResult1.UpdateTestResult(TestResult.NotTested);
                            qITestResult1.UpdateTestDesc("Tester unable to send EPT/nfc data packet", -1);
                        }
                        qITest.AddTest(qITestResult1, true);

                        // The ping phase is located from the EPT phase's index. If it is missing,
                        // check 3 fails here and check 2 fails further down.
                        QIPhaseControl EPTPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, eptPhase.index);
                        if (EPTPhase != null)
                        {
                            // Find returns null if this ping phase has no CFG packet; the next
                            // line then throws into the catch, after check 1 has already been
                            // added.
                            QIMsg messagesatpingphase = EPTPhase.qIMsgs.Find(x => x.msgType == MsgType.PTX_POWER_CFG_SIG_STRENGTH_PACKET);
                            QIMsg powerstopmessage = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.QiEPT_CHARGE_COMPLETE, MsgCategory.TPT_TYPE, 0, messagesatpingphase.iMsgInd);
                            double messagestarttimecfg = messagesatpingphase.dStartTime;
                            double? messagestarttimeept = powerstopmessage?.dStartTime;
                            // If powerstopmessage is null this becomes null, and check 3 is
                            // NotTested. Example: CFG at 45.2 s and EPT at 12.0 s give 33.2 s,
                            // which passes.
                            double? detatchtime = messagestarttimecfg - messagestarttimeept;
                            // The limit is 60 seconds, matching the 1min in the descriptions; a
                            // zero or negative difference also passes.
                            double twoMinutes = 60;
                            if (detatchtime == null || detatchtime > twoMinutes)
                            {
                                qITestResult3.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet", -1);
                                qITestResult3.UpdateTestResult(TestResult.NotTested);
                            }
                            else
                            {
                                qITestResult3.UpdateTestResult(TestResult.PASS);
                                qITestResult3.UpdateTestDesc("BSUT detached within 1min after the start of CFG packet.", -1);
                            }
                            // Timing is mapped only when a charge-complete packet was found, so a
                            // NotTested result caused by a null time carries no packet index.
                            if (powerstopmessage != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, powerstopmessage.GlobalPktIndex, powerstopmessage.dStartTime, powerstopmessage.dStartTime);
                            qITest.AddTest(qITestResult3, true);
                        }
                        else
                        {
                            qITestResult3.UpdateTestResult(TestResult.FAIL);
                            qITestResult3.UpdateTestDesc("Power transmitter failed to detach", -1);
                            qITest.AddTest(qITestResult3, true);
                        }

                        // Searches for the next valid ping from the stop time of the ping phase's
                        // first message; no search is made when that phase is missing.
                        QIMsg nextping = EPTPhase != null ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, EPTPhase.qIMsgs.First().dStopTime) : null;
                        if (nextping != null)
                        {
                            // The span runs from the stop of the EPT packet to the start of the
                            // next ping, in seconds. Example: a stop at 10.000 and a ping at
                            // 10.050 give 0.050, which meets the 0.032 limit.
                            T_Next_Ping = (nextping.dStartTime - eptMsg.dStopTime);

                            if (T_Next_Ping>= 0.032) // PRU0 T_NEXTPING >= 32ms
                                qITestResult2.UpdateTestResult(TestResult.PASS);
                            else
                                qITestResult2.UpdateTestResult(TestResult.FAIL);

                            qITestResult2.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(T_Next_Ping) + ", Limit : >=32ms", -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, nextping.GlobalPktIndex, eptMsg.dStopTime, nextping.dStartTime);

                            // Records the value in milliseconds, so 0.050 becomes 50, keyed by the
                            // EPT stop time as a string.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.USB2, eptMsg?.dStopTime.ToString(), T_Next_Ping * 1000, Measurement_Unit.ms, Measurement_Unit_Prefix.NOTAPPLICABLE));
                        }
                        else
                        {
                            if (EPTPhase != null)
                            {
                                double T_nextping = -1;
                                // With no next ping, the timestamp of the last RTDataStore_Rect
                                // sample, divided by 1e8, stands in for it. Last() throws if that
                                // store is empty.
                                double LastMesurmnt = FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 1e8;
                                AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.TEST_MEASUREMENT_STOPPED);
                                if (assersionMsg != null)
                                {
                                    // LastMesurmnt cancels out, leaving the assertion start minus
                                    // the EPT stop: an assertion at 12.5 and an EPT stop at 12.0
                                    // give 0.5.
                                    T_nextping = LastMesurmnt - (LastMesurmnt - assersionMsg.dStartTime) - eptMsg.dStopTime;
                                }
                                else
                                {
                                    // Without a measurement-stopped assertion, the span runs to
                                    // the last sample.
                                    T_nextping = LastMesurmnt - eptMsg.dStopTime;
                                }
                                if (T_nextping >= 0.032)
                                {
                                    qITestResult2.UpdateTestResult(TestResult.PASS);
                                    qITestResult2.UpdateTestDesc("T_nextping is > 32ms", -1);
                                }
                                else
                                {
                                    // In this fallback, a span under the limit gives NotTested,
                                    // not FAIL.
                                    qITestResult2.UpdateTestResult(TestResult.NotTested);
                                    qITestResult2.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet", -1);
                                }
                                // With no ping packet to point to, the result is mapped to the EPT
                                // packet itself.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, eptMsg.GlobalPktIndex, eptMsg.dStartTime, eptMsg.dStartTime);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.USB2, eptMsg?.dStopTime.ToString(), T_nextping * 1000, Measurement_Unit.ms, Measurement_Unit_Prefix.NOTAPPLICABLE));
                            }
                            else
                            {
                                // Reached only when the ping phase is missing, matching the FAIL
                                // already given to check 3.
                                qITestResult2.UpdateTestResult(TestResult.FAIL);
                                qITestResult2.UpdateTestDesc("Power transmitter failed to detach", -1);
                            }
                        }
                        qITest.AddTest(qITestResult2, true);
                    }
                    else
                    {
                        qITestResult1.UpdateTestResult(TestResult.NotTested);
                        qITestResult1.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.", -1);
                        qITest.AddTest(qITestResult1, true);
                    }
                }
                else
                {
                    qITestResult1.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.", -1);
                    qITestResult1.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(qITestResult1, true);
                }
 
                
            }
            catch (Exception err)
            {

                // Logs the exception; sub-results added before the throw stay in qITest, and the
                // method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + err);
            }
            return blnret;
        }

        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: one element that watches for the header
        /// of an nfc-type power packet, with the texts shown when it has or has not been received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement objelement = new StatusMessageElement(MsgType.TPT_TPR_POWER_PACKET_NFC, false, 1, MsgDecodedEnum.HEADER, null);
            objelement.strReceivedExpData = "Tester sent EPT/nfc data packet.";
            objelement.strNotreceivedExpData = "Tester yet to send EPT/nfc data packet, please adjust the coil!";
            lstStatusMsgs.Add(objelement);
            StatusMessage objStatusmsg = new StatusMessage(lstStatusMsgs, 1);
            return objStatusmsg;

        }
    }
    #endregion
}
