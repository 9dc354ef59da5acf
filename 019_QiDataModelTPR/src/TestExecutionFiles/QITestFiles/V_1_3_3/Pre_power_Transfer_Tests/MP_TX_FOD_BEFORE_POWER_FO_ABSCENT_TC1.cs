/*
 * Runs and judges a Qi pre-power-transfer check in which the tester coil reports FOD status values
 * before power transfer starts. ExecuteTestcase sets up the TPR#1F tester coil with its reference
 * Q factor and resonance frequency, asks the operator to place it, waits for the status messages
 * built by AddStatusMsgs, and stores the capture as a QIvalidationhelper in qIvalidationhelpers.
 * ValidateTest hands the first stored helper to ValidateSubTest. ValidateSubTest finds the
 * identification and configuration phase, checks both FOD status packets against targets derived
 * from the coil's calibrated values, and records whether the transmitter answered each one with an
 * FOD response. Its findings are attached as subtests 1 to 3 of the test case's result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Pre_power_Transfer_Tests
{
    /// <summary>
    /// Uses testCase, ObjComm and qIvalidationhelpers from the base class, and ExecuteTestcase must
    /// run before ValidateTest so that the helper list holds this run's capture.
    /// </summary>
    public class MP_TX_FOD_BEFORE_POWER_FO_ABSCENT_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// Nothing to prepare here, because all setup happens in ExecuteTestcase.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Validation is never blocked by this check.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // The service starts before the selection check, so it is started and stopped even for
            // an unselected case, and the Stop_Service call at the end runs on every path.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // ValidateSubTest reads calibrated Q factor and resonance frequency for this same
                // coil type, so a change of coil must be made in both places.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_1F_1, true);
                
                // ValidateSubTest expects the reported Q value 10% above the calibrated one and
                // the resonance value 2% below it, which are the same figures passed to these two
                // calls.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(true, 2);
                // The dialog blocks until the operator answers, and StartTestCase_V_1_3 below runs
                // whatever the answer is, but the hardware action and the capture only follow OK.
                DialogResult GetVal = FWAppObj.FWHost.ShowMessage("Place the TPR#1F coil on the BSUT and click Ok", FWAppObj.FWHost.AppDisplayName);
                ObjComm.StartTestCase_V_1_3(1, CoilType.TPR_1F_1, SectionID.SectionID7_20_1);
                if (GetVal == DialogResult.OK)
                {
                    ObjComm.HwCoilAction(testCase.TestCaseEnum);
                    // Waits for the two expectations from AddStatusMsgs, whose texts guide the
                    // operator while the tester and BSUT connect.
                    ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // This is the only place that adds to qIvalidationhelpers, so a non-OK answer
                    // leaves this run without a captured helper.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.ComplianceEpp, CoilType.TPR_1F_1));
                }
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            
            // Only the first helper is validated, which matches the single Add in ExecuteTestcase.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own current TestResult after ValidateSubTest has
                // added its subtests, and QITestResult decides how that is summarised.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bRetVal;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                // These are three subtests with ids 1, 2 and 3, covering the negotiation phase,
                // the transmitter's responses and the reported FOD values.
                QiDataResultsModel.QITestResult subtestResult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QiDataResultsModel.QITestResult MostsigfolResult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID+ " : Verify Response of both FOD status packets", 2);
                QiDataResultsModel.QITestResult recvQF_RF_packets = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD packets", 3);
                // The calibrated values for the TPR#1F coil are the base of the expected FOD
                // targets below.
                double dcalQfVal = ObjComm.objhelper.updateCoilQFactor(CoilType.TPR_1F_1);
                double dcalResFreq = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.TPR_1F_1);
                QIPhaseControl _negoPhase = null;
                // First looks for an identification and configuration phase holding an
                // MSG_PROP_END_POWER_TX whose RSN element decodes to 1, then falls back to RSN 0,
                // and if neither is found the negotiation subtest fails.
                _negoPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, MsgType.MSG_PROP_END_POWER_TX, 1, MsgDecodedEnum.MSG_PROP_END_POWER_TX_RSN, true);
                if (_negoPhase == null)
                    _negoPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, MsgType.MSG_PROP_END_POWER_TX, 0, MsgDecodedEnum.MSG_PROP_END_POWER_TX_RSN, true);
                if (_negoPhase != null)
                {
                    subtestResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(subtestResult, true);
                    List<QIMsg> GetFODMessages = new List<QIMsg>();
                    //using messages from QI version 1.3 sec 7.20-1 
                    QIMsg fodqfMsg = ObjComm.objhelper.GetExpectedLastQIMessage(_negoPhase.qIMsgs, MsgType.MSG_PROP_END_POWER_TX, MsgDecodedEnum.MSG_PROP_END_POWER_TX_RSN, 0);
                    // RSN 0 marks the Q factor packet and RSN 1 marks the resonance packet, and
                    // one message is looked up for each value inside the phase.
                    QIMsg fodresFreqMsg = ObjComm.objhelper.GetExpectedLastQIMessage(_negoPhase.qIMsgs, MsgType.MSG_PROP_END_POWER_TX, MsgDecodedEnum.MSG_PROP_END_POWER_TX_RSN, 1);
                    
                    if (fodqfMsg != null)
                        GetFODMessages.Add(fodqfMsg);
                    if (fodresFreqMsg != null)
                        GetFODMessages.Add(fodresFreqMsg);

                    // The list holds at most two messages, so this branch runs only when both
                    // packets were found, and the QF packet is processed before the RF packet.
                    if (GetFODMessages.Count >= 2) // both Fod status packets usually q and Res 
                    {
                        foreach (QIMsg FodMsg in GetFODMessages)
                        {
                            string typeofpkt = "FOD"; //for Q
                            QIProtocolTimeParams qIProtocolTimeParams = new QIProtocolTimeParams();
                            QIMsgElement fodType = ObjComm.objhelper.GetQIdecodedElement(FodMsg.iMsgElements, MsgDecodedEnum.MSG_PROP_END_POWER_TX_RSN);
                            if (fodType?.DecodedVal == 0)//Look for Values to set the FOD Q and res in the FOD status packets
                            {
                                // The target is the calibrated Q raised by 10% and converted to
                                // int. For example, a calibrated Q of 50 gives 55, so with the
                                // inclusive ±1 window a reported 54 to 56 passes and anything else
                                // is marked not tested rather than failed.
                                int calqFod = ObjComm.objhelper.nearestNumberToDouble((double)dcalQfVal + ((double)dcalQfVal * 10) / 100);
                                typeofpkt = "FOD/QF";
                                QIMsgElement Nearestqval = ObjComm.objhelper.GetQIdecodedElement(FodMsg.iMsgElements, MsgDecodedEnum.MSG_PROP_END_POWER_TX_DATA);
                                // A missing data element leaves the check not tested.
                                if (Nearestqval == null || Nearestqval.ParamValue < calqFod - 1 || Nearestqval.ParamValue > calqFod + 1)
                                    recvQF_RF_packets.UpdateTestResult(TestResult.NotTested);
                                else
                                    recvQF_RF_packets.UpdateTestResult(TestResult.PASS);
                                // With no data element the null-conditional yields null, so the
                                // text ends after "to ".
                                recvQF_RF_packets.UpdateTestDesc("Tester set FOD/QF value to " + Nearestqval?.ParamValue.ToString("#0.##"));//Display the set value
                            }
                            else if (fodType?.DecodedVal == 1)
                            {
                                // The target is the calibrated resonance lowered by 2%. For
                                // example, 100 gives 98, so a reported 97 to 99 passes and a
                                // missing or out-of-window value is marked not tested.
                                int calRes = ObjComm.objhelper.nearestNumberToDouble(dcalResFreq - (dcalResFreq * 2) / 100);
                                typeofpkt = "FOD/RF";
                                QIMsgElement Nearestrval = ObjComm.objhelper.GetQIdecodedElement(FodMsg.iMsgElements, MsgDecodedEnum.MSG_PROP_END_POWER_TX_DATA);
                                if (Nearestrval == null || Nearestrval.ParamValue < calRes - 1 || Nearestrval.ParamValue > calRes + 1)
                                    recvQF_RF_packets.UpdateTestResult(TestResult.NotTested);
                                else
                                    recvQF_RF_packets.UpdateTestResult(TestResult.PASS);
                                // Only the RF branch stamps packet index and time onto the FOD
                                // values subtest.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(recvQF_RF_packets, FodMsg.GlobalPktIndex, FodMsg.dStartTime, FodMsg.dStartTime);
                                recvQF_RF_packets.UpdateTestDesc("Tester set FOD/RF value to " + Nearestrval?.ParamValue.ToString("#0.##"));//Display the set value
                            }
                            // Searches the whole capture, not just the negotiation phase, for the
                            // message that answers this FOD packet.
                            QIMsg SendFODResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, FodMsg, MsgDecodedEnum.MSG_PROP_END_POWER_TX);

                            if (SendFODResponse != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(MostsigfolResult, SendFODResponse.GlobalPktIndex, SendFODResponse.dStartTime, SendFODResponse.dStartTime);
                                // Any answer other than MSG_FOD_RESPONSE fails, while no answer at
                                // all leaves the subtest not tested.
                                if (SendFODResponse.msgType == MsgType.MSG_FOD_RESPONSE)
                                {
                                    MostsigfolResult.UpdateTestResult(TestResult.PASS);
                                    MostsigfolResult.UpdateTestDesc(typeofpkt +" packet observed at " + StaticHelpers.FormatTime(FodMsg.dStartTime) + ", Its response is " + SendFODResponse.msgType);
                                }
                                else
                                {
                                    MostsigfolResult.UpdateTestResult(TestResult.FAIL);
                                    MostsigfolResult.UpdateTestDesc(typeofpkt +" packet observed at " + StaticHelpers.FormatTime(FodMsg.dStartTime) + ", Its response is " + SendFODResponse.msgType);
                                }

                            }
                            else
                            {
                                MostsigfolResult.UpdateTestResult(TestResult.NotTested);
                                MostsigfolResult.UpdateTestDesc("No response observed for " + typeofpkt + " packet at " + StaticHelpers.FormatTime(FodMsg.dStartTime));
                            }
                            
                        }
                        // Both result objects are updated once per packet in turn, so they are
                        // added only once, after the loop.
                        qITest.AddTest(MostsigfolResult, true);
                        qITest.AddTest(recvQF_RF_packets, true);
                    }
                    else
                    {
                        // With zero or one FOD packet, only the response subtest is added, marked
                        // not tested together with the count, and the FOD values subtest is left
                        // out.
                        MostsigfolResult.UpdateTestDesc("Number of FOD status packets observed " + GetFODMessages.Count);
                        MostsigfolResult.UpdateTestResult(TestResult.NotTested);
                        qITest.AddTest(MostsigfolResult, true);
                    }
                }
                else
                {
                    // A missing negotiation phase is counted as a failure, not as not tested.
                    subtestResult.UpdateTestDesc("Power transmitter does not give response to FOD packets");
                    subtestResult.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(subtestResult, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id, subtests already added to qITest stay
                // there, and bRetVal is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TestCaseExecTrail, testCase.TestId + "-> ValidateTest()" + ex);
            }
            return bRetVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            // Defines two expectations: the tester's FOD data packet (id 1) and a signal strength
            // packet (id 2) that shows the link with the BSUT, and the strings are what the
            // operator sees while waiting.
            List<StatusMessageElement> AllMsgsCheck = new List<StatusMessageElement>();
            StatusMessageElement _recXRef = new StatusMessageElement(MsgType.MSG_PROP_END_POWER_TX, false, 1, MsgDecodedEnum.MSG_PROP_END_POWER_TX);
            _recXRef.strReceivedExpData = "Tester sent FOD data packet.";
            _recXRef.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil";
            AllMsgsCheck.Add(_recXRef);
            StatusMessageElement _logicalconnection = new StatusMessageElement(MsgType.MSG_SIG_STRENGTH, false, 2, MsgDecodedEnum.MSG_PROP_END_POWER_TX);
            _logicalconnection.strReceivedExpData = "Tester established Communication with BSUT.";
            _logicalconnection.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            AllMsgsCheck.Add(_logicalconnection);

            // The 2 equals the number of elements added above.
            return new StatusMessage(AllMsgsCheck, 2);
        }
        
    }
}
