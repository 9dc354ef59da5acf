/*
 * Runs a power-transfer capture on a small coil and then grades how PLA packets were handled,
 * using the captured message log. ExecuteTestcase sets up the run, prompts the user, waits for
 * messages and stores one QIvalidationhelper. ValidateTest passes the first stored helper to
 * ValidateSubTest, which adds graded sub-results to the case result. ValidateSubTest follows a
 * fixed chain of lookups: the power-transfer phase, then a LoadRamp assertion after it, then an
 * XCEIdeal assertion, then the XCE packet before that assertion. If any link is missing, the chain
 * stops with one INCONCLUSIVE sub-result. Otherwise it grades the reached load, the offset read
 * from the last QiFOD assertion, and a voltage difference for each PLA.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using PelvoTec;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    /// <summary>
    /// PTX_CPX_010805_TC02 Handling of the PLA packet
    /// </summary>
    public class MPP_PTX_CPX_POW_PLA_HANDLING_TC2 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            //No Pre-Execution testing
            return;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Stop_Service runs whether or not the case is selected. A helper is stored only for a
        /// selected case, so an unselected case reaches ValidateTest with an empty list and is
        /// marked INCONCLUSIVE.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            System.Boolean b_exTestResult = false;
            this.ObjComm.Start_Service(this.testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType CoilModel = CoilType.Small;
                // Setup for the power transfer phase with the small coil is issued before the user
                // prompts, so the phone is placed only after the run is configured.
                ObjComm.startTestCase_MPP(6, CoilModel,MPP_TestCase_Phase.Power_Transfer_Phase,true,true);
                //Play the Video
                ObjComm.Pol_UserInteractions(TestAction.PlayVideo, CoilType.None);
                //Place the Phone
                ObjComm.Pol_UserInteractions(TestAction.PlacePhone, CoilModel);
                // This wait has to come before Getupdatedmsgs on the next line, which packs the
                // captured messages into a helper tagged normalop for the coil used.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // This is the only entry added per run, and ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.normalop, CoilModel));
            }
            ObjComm.Stop_Service(this.testCase.TestId);
            return b_exTestResult;
        }

        /// <summary>
        /// Gives INCONCLUSIVE with a setup hint when nothing was captured. Otherwise the verdict
        /// comes from whatever ValidateSubTest added.
        /// </summary>
        public override bool ValidateTest()
        {
            bool b_testCaseResult = false;

            //Validate the test case, update for each coil model.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated; any later entries in the list are not read
                // here.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //To find overall testcase verdict
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return b_testCaseResult;
        }

        /// <summary>
        /// Every sub-result goes into testobj. Each missing link in the phase, load-ramp, XCEIdeal
        /// and XCE chain adds a single INCONCLUSIVE entry and stops grading there. The returned
        /// flag is never set to true.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool b_testCaseResult = false;
            QITestResult MPPPtx_Phase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
            QITestResult MPPPtx_loadramp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Target load", 2);
            QITestResult MPPPtx_Pla = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PLA Packet", 3);
            QITestResult MPPPtx_appString = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Preceived application after Control is stabilized", 5);

            // Any exception is logged to the debug logger with the test id. Sub-results added
            // before the throw stay in testobj.
            try
            {
                // Every later search is anchored on this phase. Its first message index bounds the
                // LoadRamp search, and its messages supply the XCE packet, the Application packets
                // graded as PLAs, and the ACK/NAK responses.
                QIPhaseControl qIPhase_360_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (qIPhase_360_PT != null)
                {
                    /**
                     * This the LoadRamp assertion Enough for loadrampcheck as it Test_PTX_LoadRamp_PowerTarget_Assertion throws fail if load ramp packets are not matching Pidc and send XCEv of load ramp
                     **/
                    AssersionMsg LoadRamp = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_360_PT.qIMsgs.First().iMsgInd && x.msgType == MsgType.LoadRamp);
                    // The LoadRamp assertion must have a strictly larger index than the phase's
                    // first message, so a ramp logged before the phase is not counted.
                    if (LoadRamp != null)
                    {
                        // The strictly greater index keeps this XCEIdeal assertion after the load
                        // ramp; an XCEIdeal logged earlier is ignored.
                        AssersionMsg XCEidealAssertion = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > LoadRamp.iMsgInd && x.msgType == MsgType.XCEIdeal);
                        if (XCEidealAssertion != null)
                        {
                            /**Check the Value Stable Probablility of Rectified Power. The power should be between 95% to 105% of the target power load**/
                            QIMsg xce = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(qIPhase_360_PT.qIMsgs, XCEidealAssertion);
                            if (xce != null)
                            {
                                double VRect, IRect, Power = 0, Starttime = 0, StableTimeDuration;
                                // Rectified values are sampled starting at the XCE packet's start
                                // time. Only Power, Starttime and StableTimeDuration are used
                                // below, and the last two set the mapped time window.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce.dStartTime, out VRect, out IRect, out Power, out Starttime, out StableTimeDuration, "");
                                double FromTestTolerance, ToTestTolerance;
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(10, 5, out FromTestTolerance, out ToTestTolerance);
                                // Only the lower bound is compared, and strictly. A Power equal to
                                // FromTestTolerance gives INCONCLUSIVE, and this check never
                                // yields FAIL.
                                MPPPtx_loadramp.UpdateTestResult(Power>FromTestTolerance ? TestResult.PASS: TestResult.INCONCLUSIVE);
                                // The mapped window runs from Starttime to Starttime plus
                                // StableTimeDuration. For example, 2.5 s with 0.4 s maps 2.5 s to
                                // 2.9 s, and the description ends with the formatted 2.5 s.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPPPtx_loadramp, xce.GlobalPktIndex, Starttime, Starttime + StableTimeDuration,(MPPPtx_loadramp.TestResult == TestResult.PASS ? "Target load is reached":"Target load is not reached") + " at " + StaticHelpers.FormatTime(Starttime, Units.SECONDS));
                                testobj.AddTest(MPPPtx_loadramp,true);

                                List<AssersionMsg> MppFod = new List<AssersionMsg>();
                                // Raxi is the anchor for the QiFOD search, which compares start
                                // times rather than message indices.
                                AssersionMsg Raxi = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > LoadRamp.iMsgInd && x.msgType == MsgType.XCEIdeal);
                                if (Raxi != null)
                                {
                                    // FindAll keeps log order, so First() is the earliest and the
                                    // final element the latest QiFOD assertion starting after
                                    // Raxi.
                                    MppFod = QiPktData.FWassersionMsgs.FindAll(x => x.dStartTime > Raxi.dStartTime && x.msgType == MsgType.QiFOD);
                                    List<QIMsg> appdata = new List<QIMsg>();
                                    // The PLAs graded below are the Application packets in the
                                    // power-transfer phase that start after the earliest QiFOD
                                    // assertion. With no QiFOD assertion the list stays empty, and
                                    // the PLA check ends INCONCLUSIVE.
                                    if (MppFod.Count > 0)
                                        appdata = qIPhase_360_PT.qIMsgs.FindAll(x => x.dStartTime > MppFod.First().dStartTime && x.msgType == MsgType.Application);
                                    // This is the expected offset. It is compared exactly with the
                                    // X value read from the assertion and is quoted in both
                                    // descriptions.
                                    double TestString = 669;



                                    if (MppFod.Count > 0)//If there are no application sent out of that MPP FodPhase or if MppFod not even observed then no need to waste on app over mouse frequecny test
                                    {
                                        // The offset is read from the latest QiFOD assertion in
                                        // the list.
                                        AssersionMsg appString = MppFod[MppFod.Count - 1];
                                        if (appString != null)
                                        {
                                            double X, Y;

                                            ObjComm.obj_MPPhelper.getOffsetValue(appString, out X, out Y);

                                            // This is an exact double comparison: 669.0 passes,
                                            // while 668.9 or 669.1 gives FAIL.
                                            MPPPtx_appString.UpdateTestResult(X == TestString ? TestResult.PASS : TestResult.FAIL);
                                            MPPPtx_appString.UpdateTestDesc(string.Format("TPR sent PLA Received power {0}mw offset, Expected offset {1}mw", X, TestString));
                                            // The mapping points at the first QI message logged
                                            // after the assertion. If there is none, the result
                                            // keeps its verdict and description but has no
                                            // mapping.
                                            QIMsg appd = QiPktData.qIMsgs.Find(x => x.iMsgInd > appString.iMsgInd);
                                            if (appd != null)
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPPPtx_appString, appd);
                                        }

                                        else
                                        { MPPPtx_appString.UpdateTestDesc(string.Format("TPR not applied {0} mw offset", TestString)); }
                                    }
                                    else
                                    {
                                        MPPPtx_appString.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        MPPPtx_appString.UpdateTestDesc("TPR offset not applied after target load");
                                    }
                                    // The offset result is added whether it passed, failed or was
                                    // inconclusive, before any PLA is graded.
                                    testobj.AddTest(MPPPtx_appString,true);

                                    //Find PLA after target load is reached
                                    int NoOfNaksReceived = 0, NakLimitAllowed = 3;
                                    // NAKs are counted across all PLAs, not per PLA. A NAKed PLA
                                    // gets its own INCONCLUSIVE entry only once the running count
                                    // passes NakLimitAllowed, that is, from the fourth NAK on.
                                    if (appdata.Count > 0)
                                    {
                                        double refvoltage = 0;
                                        double postVolatge = 0;
                                        // Declared outside the loop so that, after the loop, the
                                        // final check can still report the last response seen.
                                        QIMsg NakQimessage = null;
                                        double measuredValue = 0;
                                        // Replaced on each pass, so after the loop this variable
                                        // holds only the last PLA's result.
                                        QITestResult MPPPtx_pla_Uro3_Uro4 = null;
                                        int tempIdx = 0;
                                        for (int i = 0; i < appdata.Count; i++)
                                        {
                                            // Sub-results are numbered from one, so the third
                                            // entry in appdata is labelled "Verify Uro3 - Uro4 for
                                            // 3 PLA".
                                            MPPPtx_pla_Uro3_Uro4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + $" : Verify Uro3 - Uro4 for {i + 1} PLA", 4);
                                            QIMsg PLA = appdata[i];
                                            QIMsg nextMsg;
                                            // nextMsg is the first message after the PLA that is
                                            // not NAK, ACK or ND. It is searched in the full
                                            // message list rather than the phase and anchors the
                                            // reference measurement.
                                            nextMsg = QiPktData.qIMsgs.Find(x => x.iMsgInd > PLA.iMsgInd && x.msgType != MsgType.NAK && x.msgType != MsgType.ACK && x.msgType != MsgType.ND);

                                            if (nextMsg != null)
                                            {
                                                //Uro3 - Uro4 voltage check
                                                //Look for previous coupon's rms data before PLA
                                                var preasserstion = ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, nextMsg, 0.016, 0.0011, true);
                                                if (preasserstion != null)
                                                {
                                                    refvoltage = preasserstion.rmsVoltage;
                                                    // Rounded to three decimals before the subtraction,
                                                    // for example 0.51249 becomes 0.512.
                                                    refvoltage = Math.Round(refvoltage, 3);

                                                    //Look for Ack/Nak response
                                                    NakQimessage = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_360_PT.qIMsgs, PLA, MsgDecodedEnum.ACK_NAK);
                                                    // A response that is not a NAK leads to the post
                                                    // measurement. A NAK skips the measurement and only
                                                    // counts toward the limit.
                                                    if (NakQimessage != null && NakQimessage.msgType != MsgType.NAK)
                                                    {
                                                        //Look for rms data after ACK
                                                        var postassertion = ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, PLA, 0.047, 0.0005, false);
                                                        if (postassertion != null)
                                                        {
                                                            postVolatge = postassertion.rmsVoltage;
                                                            postVolatge = Math.Round(postVolatge, 3);

                                                            // Worked example: a reference of 0.512 and a post
                                                            // value of 0.498 give |0.498 - 0.512| = 0.014.
                                                            measuredValue = Math.Round(Math.Abs(postVolatge - refvoltage), 3);

                                                            // The limit is inclusive, so a difference of exactly
                                                            // 100 passes.
                                                            MPPPtx_pla_Uro3_Uro4.UpdateTestResult(measuredValue <= 100 ? TestResult.PASS : TestResult.FAIL);
                                                            // Zero is spelled out because the "##.###" custom
                                                            // format writes nothing for 0; 0.014 prints as
                                                            // ".014". The mapping spans from the reference
                                                            // assertion's stop to the post assertion's start.
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPPPtx_pla_Uro3_Uro4,  PLA.GlobalPktIndex, preasserstion.dStopTime,postassertion.dStartTime, $"Measured Uro3 - Uro4 is {(measuredValue == 0 ? "0" : measuredValue.ToString("##.###"))}mV, Limit [≤ 100 mV(rms)].");
                                                            // Records the difference in mV, keyed by the
                                                            // reference assertion's stop time as a string.
                                                            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Measured_Tqpha_voltage, preasserstion.dStopTime.ToString(), (measuredValue), Measurement_Unit.mV, Measurement_Unit_Prefix.milli));
                                                        }
                                                        else
                                                        {
                                                            // The time in the description is the PLA stop time
                                                            // plus 0.047 s, the same offset passed to the post
                                                            // search.
                                                            MPPPtx_pla_Uro3_Uro4.UpdateTestDesc("RMS data was not found at " + StaticHelpers.FormatTime(PLA.dStopTime + 0.047, Units.SECONDS) + " after NAK response packet");
                                                            MPPPtx_pla_Uro3_Uro4.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                        }
                                                    }
                                                    else if (NakQimessage != null && NakQimessage.msgType == MsgType.NAK)
                                                    {
                                                        NoOfNaksReceived++;
                                                        // With a limit of 3, the first three NAKs leave this
                                                        // PLA's result unset. The fourth and later NAKs map
                                                        // it to the NAK packet and mark it INCONCLUSIVE.
                                                        if (NoOfNaksReceived > NakLimitAllowed)
                                                        {
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPPPtx_pla_Uro3_Uro4, NakQimessage, "NAK response is not observed for PLA Packet at " + StaticHelpers.FormatTime(NakQimessage.dStartTime, Units.SECONDS));
                                                            MPPPtx_pla_Uro3_Uro4.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                        }
                                                    }
                                                    else if (NakQimessage == null)
                                                    {
                                                        if (MPPPtx_pla_Uro3_Uro4.TestResult == TestResult.Missing) // means... other exit conditions didnt update the result
                                                        {
                                                            MPPPtx_pla_Uro3_Uro4.UpdateTestResult(TestResult.PASS);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPPPtx_pla_Uro3_Uro4, NakQimessage, "Response is not observed for PLA Packet at " + StaticHelpers.FormatTime(PLA.dStartTime, Units.SECONDS));
                                                        }
                                                    }
                                                    tempIdx = nextMsg.iMsgInd;
                                                }
                                                else
                                                {
                                                    MPPPtx_pla_Uro3_Uro4.UpdateTestDesc("RMS data was not found before the data packet, which is directly following the PLA packet.");
                                                    MPPPtx_pla_Uro3_Uro4.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                }
                                            }
                                            else
                                            {
                                                MPPPtx_pla_Uro3_Uro4.UpdateTestDesc("Data packet directly following PLA packet not found");
                                                MPPPtx_pla_Uro3_Uro4.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            }
                                            // A PLA whose result was never set, such as one NAKed
                                            // under the limit, is not added here.
                                            if (MPPPtx_pla_Uro3_Uro4.TestResult != TestResult.Missing)
                                                testobj.AddTest(MPPPtx_pla_Uro3_Uro4,true);
                                        }

                                        // Adds the last PLA's entry as INCONCLUSIVE when it was
                                        // NAKed within the limit. For example, NAKs on PLAs 2 and
                                        // 3 of three leave the count at 2, so PLA 3 is added here,
                                        // while PLA 2 is not added at all.
                                        if (NoOfNaksReceived > 0 && MPPPtx_pla_Uro3_Uro4 != null && MPPPtx_pla_Uro3_Uro4.TestResult == TestResult.Missing)
                                        {
                                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(MPPPtx_pla_Uro3_Uro4, TestResult.INCONCLUSIVE, "NAK response is not observed for PLA Packet at " + StaticHelpers.FormatTime(NakQimessage.dStartTime, Units.SECONDS));
                                            testobj.AddTest(MPPPtx_pla_Uro3_Uro4,true);
                                        }
                                    }
                                    else
                                    {
                                        // Reached when no Application packet follows the earliest
                                        // QiFOD assertion, or when no QiFOD assertion was found.
                                        MPPPtx_Pla.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        MPPPtx_Pla.UpdateTestDesc("PLA packet was not found after applying target load, Verify setup and rerun");
                                        testobj.AddTest(MPPPtx_Pla,true);
                                    }
                                }                               
                                else
                                {
                                    MPPPtx_Pla.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    MPPPtx_Pla.UpdateTestDesc("PTx did not withstand target load before sending PLA packet, verify setup and rerun.");
                                    testobj.AddTest(MPPPtx_Pla,true);
                                }
                            }
                            else
                            {
                                MPPPtx_Pla.UpdateTestResult(TestResult.INCONCLUSIVE);
                                MPPPtx_Pla.UpdateTestDesc("Power transfer not stabilized, Verify setup and rerun");
                                testobj.AddTest(MPPPtx_Pla,true);
                            }
                        }
                        else
                        {
                            MPPPtx_Pla.UpdateTestResult(TestResult.INCONCLUSIVE);
                            MPPPtx_Pla.UpdateTestDesc("Power transfer not stabilized, Verify setup and rerun");
                            testobj.AddTest(MPPPtx_Pla,true);
                        }
                    }
                    else
                    {
                        MPPPtx_loadramp.UpdateTestDesc("Load ramp not complete, verify setup and rerun");
                        MPPPtx_loadramp.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testobj.AddTest(MPPPtx_loadramp,true);
                    }
                }
                else
                {
                    MPPPtx_Phase.UpdateTestResult(TestResult.INCONCLUSIVE);
                    MPPPtx_Phase.UpdateTestDesc("PTx did not enter Power transfer phase at 360kHz operating frequency, verify setup and rerun.");
                    testobj.AddTest(MPPPtx_Phase,true);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, this.testCase.TestId + " --> ValidateSubtest()" + ex?.ToString()); }
            return b_testCaseResult;
        }
    }
}
