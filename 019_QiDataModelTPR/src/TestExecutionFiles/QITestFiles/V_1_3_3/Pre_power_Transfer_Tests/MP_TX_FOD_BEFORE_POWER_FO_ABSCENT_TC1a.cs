/*
 * Runs and judges the same pre-power-transfer FOD check as the TPR#1F class, here with the
 * TPR#MP1B tester coil. ExecuteTestcase sets up the coil with its reference Q factor and resonance
 * frequency, prompts the operator, waits for the status messages from AddStatusMsgs and stores the
 * capture in qIvalidationhelpers. ValidateTest passes the first stored helper to ValidateSubTest,
 * which finds the identification and configuration phase, compares both FOD status packets with
 * targets derived from the MP1B calibration, and checks for an FOD response to each. Unlike the
 * TPR#1F class, it stamps the negotiation subtest with the phase's first packet, keeps an earlier
 * PASS when nothing was captured, and adds the response and value subtests whenever the phase is
 * found.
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
    public class MP_TX_FOD_BEFORE_POWER_FO_ABSCENT_TC1a : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
           
            bool bRetVal = false;
            // Both the service start and the Stop_Service call sit inside the selection check, so
            // an unselected case touches neither of them.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The calibration that ValidateSubTest reads is taken for TPR_MP1B, so it must
                // stay the same coil as this selection.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_MP1B, true);

                // ValidateSubTest expects the reported Q value 10% above the calibrated one and
                // the resonance value 2% below it, which match the figures passed to these two
                // calls.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(true, 2);
                // StartTestCase_V_1_3 below runs whatever the operator answers, and only an OK
                // leads to the hardware action and the capture.
                DialogResult GetVal = FWAppObj.FWHost.ShowMessage("Place the TPR#MP1B coil on the BSUT and click Ok", FWAppObj.FWHost.AppDisplayName);
                ObjComm.StartTestCase_V_1_3(2, CoilType.TPR_MP1B, SectionID.SectionID7_20_1);
                if (GetVal == DialogResult.OK)
                {
                    ObjComm.HwCoilAction(testCase.TestCaseEnum);
                    // Waits for the two expectations from AddStatusMsgs, whose texts guide the
                    // operator until the tester and BSUT communicate.
                    ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // This is the only place that adds to qIvalidationhelpers, and Stop_Service
                    // follows whether or not the operator clicked OK.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.ComplianceEpp, CoilType.TPR_1F_1));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated, which matches the single Add in
                // ExecuteTestcase.
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                // This runs only when nothing was captured and the result is not already PASS, so
                // an earlier pass is never downgraded to not tested.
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
                QiDataResultsModel.QITestResult MostsigfolResult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of both FOD status packets", 2);
                QiDataResultsModel.QITestResult recvQF_RF_packets = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD packets", 3);

                // The calibrated values for the MP1B coil are the base of the expected FOD targets
                // below.
                double dcalQfVal = ObjComm.objhelper.updateCoilQFactor(CoilType.TPR_MP1B);
                double dcalResFreq = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.TPR_MP1B);

                // Tries a phase whose MSG_PROP_END_POWER_TX has RSN 1 first, then falls back to
                // RSN 0, and if neither is found the negotiation subtest fails.
                QIPhaseControl _NegoPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, MsgType.MSG_PROP_END_POWER_TX, 1, MsgDecodedEnum.MSG_PROP_END_POWER_TX_RSN, true);
                if (_NegoPhase == null)
                    _NegoPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, MsgType.MSG_PROP_END_POWER_TX, 0, MsgDecodedEnum.MSG_PROP_END_POWER_TX_RSN, true);
                if (_NegoPhase != null)
                {
                    // Stamps the negotiation subtest with the phase's first message. First()
                    // throws on an empty list, and the catch below logs that.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(subtestResult, _NegoPhase.qIMsgs.First().GlobalPktIndex,
                        _NegoPhase.qIMsgs.First().dStartTime, _NegoPhase.qIMsgs.First().dStartTime);
                    subtestResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(subtestResult, true);
                    List<QIMsg> GetFODMessages = new List<QIMsg>();
                    QIMsg fodqfMsg = ObjComm.objhelper.GetExpectedLastQIMessage(_NegoPhase.qIMsgs, MsgType.MSG_PROP_END_POWER_TX, MsgDecodedEnum.MSG_PROP_END_POWER_TX_RSN, 0);
                    // RSN 0 selects the Q factor packet and RSN 1 selects the resonance packet,
                    // with one message looked up for each value.
                    QIMsg fodresFreqMsg = ObjComm.objhelper.GetExpectedLastQIMessage(_NegoPhase.qIMsgs, MsgType.MSG_PROP_END_POWER_TX, MsgDecodedEnum.MSG_PROP_END_POWER_TX_RSN, 1);
                    
                    if (fodqfMsg != null)
                        GetFODMessages.Add(fodqfMsg);
                    if (fodresFreqMsg != null)
                        GetFODMessages.Add(fodresFreqMsg);

                    // At most two messages can be present, so this branch needs both packets, and
                    // the QF packet is handled first.
                    if (GetFODMessages.Count >= 2)
                    {
                        foreach (QIMsg FodMsg in GetFODMessages)
                        {
                            string typeofpkt = "FOD"; //for Q
                            QIProtocolTimeParams qIProtocolTimeParams = new QIProtocolTimeParams();
                            QIMsgElement fodType = ObjComm.objhelper.GetQIdecodedElement(FodMsg.iMsgElements, MsgDecodedEnum.MSG_PROP_END_POWER_TX_RSN);
                            if (fodType?.DecodedVal == 0)//Look for Values to set the FOD Q and res in the FOD status packets
                            {
                                // The target is the calibrated Q plus 10%, converted to int. For
                                // example, a calibrated Q of 80 gives 88, so a reported 87 to 89
                                // passes and anything else, or a missing value, is marked not
                                // tested.
                                int calqFod = ObjComm.objhelper.nearestNumberToDouble((double)dcalQfVal + ((double)dcalQfVal * 10) / 100);
                                typeofpkt = "FOD/QF";
                                QIMsgElement Nearestqval = ObjComm.objhelper.GetQIdecodedElement(FodMsg.iMsgElements, MsgDecodedEnum.MSG_PROP_END_POWER_TX_DATA);
                                // A missing data element leaves the check not tested.
                                if (Nearestqval == null || Nearestqval.ParamValue < calqFod - 1 || Nearestqval.ParamValue > calqFod + 1)
                                    recvQF_RF_packets.UpdateTestResult(TestResult.NotTested);
                                else
                                    recvQF_RF_packets.UpdateTestResult(TestResult.PASS);
                                // A missing data element leaves the text ending after "to ",
                                // because the null-conditional yields null.
                                recvQF_RF_packets.UpdateTestDesc("Tester set FOD/QF value to " + Nearestqval?.ParamValue.ToString("#0.##"));//Display the set value
                            }
                            else if (fodType?.DecodedVal == 1)
                            {
                                // The target is the calibrated resonance minus 2%. For example,
                                // 150 gives 147, so a reported 146 to 148 passes.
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
                                recvQF_RF_packets.UpdateTestDesc("Tester set FOD/RF value to " + Nearestrval?.ParamValue.ToString("#0.##"));
                            }
                            // The answer is searched for across the whole capture, not only within
                            // the negotiation phase.
                            QIMsg SendFODResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, FodMsg, MsgDecodedEnum.MSG_PROP_END_POWER_TX);

                            if (SendFODResponse != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(MostsigfolResult, SendFODResponse.GlobalPktIndex, SendFODResponse.dStartTime, SendFODResponse.dStartTime);
                                // Any response type other than MSG_FOD_RESPONSE fails, and the
                                // absence of any answer is marked not tested.
                                if (SendFODResponse.msgType == MsgType.MSG_FOD_RESPONSE)
                                {
                                    MostsigfolResult.UpdateTestResult(TestResult.PASS);
                                    MostsigfolResult.UpdateTestDesc(typeofpkt +" packet observed at " + StaticHelpers.FormatTime(FodMsg.dStartTime) + ", Its response is " + SendFODResponse.msgType);
                                }
                                else
                                {
                                    MostsigfolResult.UpdateTestResult(TestResult.FAIL);
                                    MostsigfolResult.UpdateTestDesc(typeofpkt + " packet observed at " + StaticHelpers.FormatTime(FodMsg.dStartTime) + ", Its response is " + SendFODResponse.msgType);
                                }

                            }
                            else
                            {
                                MostsigfolResult.UpdateTestResult(TestResult.NotTested);
                                MostsigfolResult.UpdateTestDesc("No response observed for "+ typeofpkt +" packet at " + StaticHelpers.FormatTime(FodMsg.dStartTime));
                            }
                            
                        }

                    }
                    else
                    {
                        // With fewer than two packets, the response subtest is marked not tested
                        // with the count, and the FOD values subtest still gets added below
                        // without any check having updated it.
                        MostsigfolResult.UpdateTestDesc("Number of FOD status packets observed " + GetFODMessages.Count);
                        MostsigfolResult.UpdateTestResult(TestResult.NotTested);
                    }
                    // Both subtests are added whenever the negotiation phase was found, whether or
                    // not both packets were.
                    qITest.AddTest(MostsigfolResult, true);
                    qITest.AddTest(recvQF_RF_packets, true);
                }
                else
                {
                    // A missing negotiation phase is counted as a failure, not as not tested.
                    subtestResult.UpdateTestDesc("Power transmitter does not give response to FOD packets, Verify the setup and rerun.");
                    subtestResult.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(subtestResult, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id, subtests already added stay on qITest,
                // and bRetVal is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TestCaseExecTrail, testCase.TestId + "-> ValidateTest()" + ex);
            }
            return bRetVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            // Defines two expectations: the FOD data packet (id 1) and a signal strength packet
            // (id 2) that shows communication with the BSUT, with operator-facing texts for each
            // state.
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
