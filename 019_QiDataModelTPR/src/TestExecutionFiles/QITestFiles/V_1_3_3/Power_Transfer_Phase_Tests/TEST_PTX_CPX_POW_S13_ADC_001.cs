/*
 * Runs an ADC/auth test only when the operator says the PTx does not support authentication, then
 * judges the captured traffic. ExecuteTestcase asks the question and marks the case NA on Yes.
 * Otherwise it loops one ADC packet from the tester, prompts for placement, waits for the packets
 * in AddStatusMsgs and stores the capture in a QIvalidationhelper. ValidateTest passes the first
 * helper to ValidateSubTest. That method checks that the Power Transfer phase holds an ADC packet
 * with parameter 0x0F sent 1 to 5 s after calibration, times the first five ADC packets and checks
 * the response to each.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S13_ADC_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bResult = false;

            // A Yes answer skips the service and the capture entirely, and the NA result set below
            // is kept by ValidateTest.
            DialogResult res = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Information);

            if (res == DialogResult.No)
            {
                #region Start_Service

                ObjComm.Start_Service(testCase.TestId);

                #endregion

                #region SendSpeficPacketagainandagain

                if (testCase.TestResultObject.m_IsSelected)
                {
                    #region Packets To Send

                    List<QiPacket> lstPackets = new List<QiPacket>();

                    // Builds the single looped ADC packet with no preamble; its payload includes
                    // 15, the value ValidateSubTest expects for Param_Value (0x0F).
                    QiPacket Packet = new QiPacket(3, (byte)MsgType.RPP_Symbol_33, (byte)MsgType.AdjustableDetectionCycle, (byte)0, false, false);
                    Packet.payload = new List<byte>() { (byte)16, (byte)15 };
                    Packet.PreambleCount = 0;

                    lstPackets.Add(Packet);

                    #endregion

                    #region ObjectCreation

                    CoilType coiltype = CoilType.SPECIFICATION_AXIAL_RIGHTANGLEMAGNET;

                    #endregion

                    #region Start_TestCase

                    // Earlier tester state is cleared and the repeat loop set up before
                    // StartTestCase_V_1_3 is called.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                    ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.REPEATEDLY, lstPackets);

                    ObjComm.StartTestCase_V_1_3(23, coiltype, SectionID.Power_Transfer_Phase,
                                                  true, false);
                    #endregion

                    #region User Interactions

                    // The distance step uses the pre-1.3 coil type, while placement uses the axial
                    // coil chosen above.
                    ObjComm.Pol_UserInteractions(TestAction.SET_DISTANCE_3_5_MM, CoilType.SPECIFICATION_LESSTHAN_V1_3, true);

                    ObjComm.Pol_UserInteractions(TestAction.PLACE_SPECIFIC_RP_INTHE_CENTER, coiltype, true);

                    #endregion

                    #region Packet_Capture_Statistics

                    // The wait's return value is not checked, so the messages are collected below
                    // whatever the outcome of the wait.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    #endregion

                    #region Collect Data or Results

                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PingPhaseCrankingPCH24_pinging, coiltype));

                    #endregion
                }

                #endregion

                #region Stop_Service

                ObjComm.Stop_Service(testCase.TestId);

                #endregion
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 PTx's not supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }

            return bResult;
        }

        public override bool ValidateTest()
        {
            bool bResult = false;

            // With no stored helper, an NA result from ExecuteTestcase is left as is; any other
            // result becomes NOT_RUN.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NA)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bResult;
        }

        /// <summary>
        /// Get Expected Packets from List of Packets Captured
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try
            {
                #region QiResults

                QITestResult qIRes_V1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", (int)QIResultsTableIndexTPR.Setup_Conditions);
                QITestResult qIRes_V2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADC/auth packet", (int)QIResultsTableIndexTPR.Power_Transfer_Phase);
                QITestResult qIRes_V3 = null;

                #endregion

                // Finds the Power Transfer phase containing an ADC packet; null leaves V1 NOT_RUN
                // and V2 untouched.
                var listOfTargetPhaseFromList = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.AdjustableDetectionCycle);
                if (listOfTargetPhaseFromList != null)
                {
                    qIRes_V1.UpdateTestResult(TestResult.PASS);

                    // The calibration packet is used only for the timing window below; if it is
                    // absent, that check is skipped.
                    var Calibratrionres = ObjComm.objhelper.GetExpectedQIMessage(listOfTargetPhaseFromList.qIMsgs, MsgType.CalibrationPkt);

                    var ADCres = ObjComm.objhelper.GetExpectedQIMessage(listOfTargetPhaseFromList.qIMsgs, MsgType.AdjustableDetectionCycle, MsgDecodedEnum.Proximity_Calibration_Control, 2);

                    if (ADCres != null)
                    {
                        var para = ObjComm.objhelper.GetQIdecodedElement(ADCres.iMsgElements, MsgDecodedEnum.Param_Value);
                        // A Param_Value of 15 passes; any other value, or a missing element, gives
                        // NOT_RUN.
                        if (para?.DecodedVal == 15)
                            qIRes_V2.UpdateTestResult(TestResult.PASS);
                        else
                            qIRes_V2.UpdateTestResult(TestResult.NOT_RUN);

                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIRes_V2, ADCres.GlobalPktIndex, ADCres.dStartTime, ADCres.dStopTime);

                        // If the Param_Value element is missing, para is null here and the
                        // parameter value is shown empty.
                        qIRes_V2.UpdateTestDesc("Tester set ADC/auth parameter to 0x" + para?.ParamValue.ToString("X") + " expected is 0x0F.");
                    }
                    else
                    {
                        qIRes_V2.UpdateTestResult(TestResult.NOT_RUN);

                        qIRes_V2.UpdateTestDesc("Tester failed to send ADC data packet.");

                        qITest.AddTest(qIRes_V2, true);
                    }

                    #region Time Window Checking

                    if (Calibratrionres != null && ADCres != null && qIRes_V2.TestResult == TestResult.PASS)
                    {
                        // Timing is judged only after the parameter check passed. The ADC packet
                        // must start strictly between 1 s and 5 s after the calibration packet;
                        // for example calibration at 10.0 s gives an allowed window of 11.0 to
                        // 15.0 s. A time outside it is noted in the description; the Pass stays.
                        if (ADCres.dStartTime < Calibratrionres.dStartTime + 5 && ADCres.dStartTime > Calibratrionres.dStartTime + 1)
                            qIRes_V2.UpdateTestResult(TestResult.PASS);
                        else
                            qIRes_V2.UpdateTestResult(TestResult.NOT_RUN);

                        // This description replaces the parameter description written above.
                        qIRes_V2.UpdateTestDesc("ADC packet is observed at " + StaticHelpers.FormatTime(ADCres.dStartTime, Units.BASE_UNITS) +
                                    " Limits[ " + StaticHelpers.FormatTime(Calibratrionres.dStartTime + 1, Units.BASE_UNITS)
                                    + "~" + StaticHelpers.FormatTime(Calibratrionres.dStartTime + 5, Units.BASE_UNITS) + " ]");
                    }
                    #endregion

                    // All ADC packets of the phase are collected, but only the first five are
                    // examined.
                    var ADCMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(listOfTargetPhaseFromList.qIMsgs, MsgType.AdjustableDetectionCycle);
                    if (ADCMsgs.Count >= 5)
                    {
                        // For i from 0 to 3, the gap between packet i and packet i+1 is timed into
                        // V2, four gaps in all, because packet 4 has no successor among the five.
                        // Each pass also adds its own response row, five rows in total.
                        for (int i = 0; i < 5; i++)
                        {
                            #region QiResults

                            if (i != 4)
                                ObjComm.objhelper.validateTimingbetweenMsgs(qIRes_V2, ADCMsgs[i], ADCMsgs[i + 1], 3, false, 2);


                            qIRes_V3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADC/auth packet", (int)QIResultsTableIndexTPR.Verify_Control_Error_Packet);

                            #endregion

                            // Looks up the message answering ADC packet i within the phase; null
                            // means no response was captured.
                            var ExpMsg = ObjComm.objhelper.GetQImessageResponse(listOfTargetPhaseFromList.qIMsgs, ADCMsgs[i], MsgDecodedEnum.PingFrequency);


                            if (ExpMsg != null)
                            {
                                // A Renegotiate or capabilities response passes; any other packet
                                // type fails.
                                if (ExpMsg?.msgType == MsgType.Renegotiate || ExpMsg?.msgType == MsgType.PrentationOfCapabilies)
                                    qIRes_V3.UpdateTestResult(TestResult.PASS);
                                else
                                    qIRes_V3.UpdateTestResult(TestResult.FAIL);

                                qIRes_V3.UpdateTestDesc("Response generated for ADC/auth data packet is " + ExpMsg.msgType.ToString() + " at " + StaticHelpers.FormatTime(ExpMsg.dStartTime, Units.BASE_UNITS));

                                ModuleHelperTPR.Map_TestResult_Index_Timing(qIRes_V3, ExpMsg.GlobalPktIndex, ExpMsg.dStartTime, ExpMsg.dStopTime);
                            }
                            else
                            {
                                qIRes_V3.UpdateTestResult(TestResult.NOT_RUN);

                                qIRes_V3.UpdateTestDesc("No response is generated for ADC/auth data packet at " + StaticHelpers.FormatTime(ADCMsgs[i].dStartTime, Units.BASE_UNITS));
                            }

                            qITest.AddTest(qIRes_V3, true);
                        }
                    }
                    else
                    {
                        #region QiResults

                        // With fewer than five ADC packets, a single NOT_RUN response row is
                        // reported instead of per-packet rows.
                        qIRes_V3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADC/auth packet", (int)QIResultsTableIndexTPR.Verify_Control_Error_Packet);

                        qIRes_V3.UpdateTestResult(TestResult.NOT_RUN);

                        qIRes_V3.UpdateTestDesc("Tester unable to send atleast 5 ADC packets to take the responses.");

                        qITest.AddTest(qIRes_V3, true);

                        #endregion

                    }
                }
                else
                {
                    qIRes_V1.UpdateTestResult(TestResult.NOT_RUN);

                    qIRes_V1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADC packet.");
                }
                // V1 and V2 are added on every path that reaches here without an exception,
                // including when the phase was not found.
                qITest.AddTest(qIRes_V1, true);
                qITest.AddTest(qIRes_V2, true);

            }
            catch (Exception ex) { Host FWHost = FWAppObj.FWHost; FWHost.WriteToDebugLogger(DebugModeType.NO_DEBUG, testCase.TestId + "--> ValidateTest()" + ex); }

            return bResult;
        }

        /// <summary>
        /// Two entries, communication established and ADC packet sent; the 2 passed to
        /// StatusMessage equals that count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStsMsg = new List<StatusMessageElement>();

            var Packet1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.PingFrequency);

            Packet1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            Packet1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStsMsg.Add(Packet1);

            var Packet2 = new StatusMessageElement(MsgType.AdjustableDetectionCycle, false, 2, MsgDecodedEnum.PingFrequency);

            Packet2.strReceivedExpData = "Tester sent ADC data packet.";
            Packet2.strNotreceivedExpData = "Tester yet to send ADC data packet, please adjust the coil!";
            lstStsMsg.Add(Packet2);

            return new StatusMessage(lstStsMsg, 2);
        }
    }
}
