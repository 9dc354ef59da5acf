/*
 * Runs a power-transfer compliance test and scores it from the captured messages. It checks that
 * the session reaches the target load, that the offset carried by the last MPP_FOD_PacketReceived
 * assertion equals 669, and that each PowerBasedAlignmentData (PLA) packet's reported RMS voltage
 * matches the measured one within 100. ExecuteTestcase captures one QIvalidationhelper into
 * qIvalidationhelpers, and ValidateTest passes the first one to ValidateSubTest, which adds
 * sub-results to the test object. The checks are nested searches, each starting after the index or
 * time of the previous find, so the first missing step ends the chain with a FAIL on the
 * sub-result tied to that step.
 */
using AppFrameWork;
using TelbeTix;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using TelroTra;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    public class MPP_PTX_CPX_POW_PLA_HANDLING_TC1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            bool bRetVal = true;
            return bRetVal;
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // The service is started before the selection check, and Stop_Service below runs in
            // both cases, so every start has a matching stop.
            ObjComm.Start_Service(testCase.TestId);

            // When the test is not selected, no helper is added here, so ValidateTest takes its
            // FAIL branch unless qIvalidationhelpers already holds an entry.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coiltype = Global.DUTList;
                ObjComm.startTestCase_MPP(5, coiltype, MPP_TestCase_Phase.MPP);

                ObjComm.Pol_UserInteractions(TestAction.ColdPing);
                ObjComm.Pol_UserInteractions(TestAction.WarmPing, coiltype);

                // The message snapshot on the next line is taken only after this wait has
                // returned.
                ObjComm.waitforvalidMsgs(10, Host.ucWaittimeforvalidmsg, ObjComm.iFWmsupdateCount);

                // One helper is added per run, tagged ComplianceSubtestEnum.Empty, and it carries
                // the coil type used for the capture.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Empty, coiltype));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }


        public override bool ValidateTest()
        {
            bool bRetVal = false;

            // Only the first captured helper is validated, even if more than one is present.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the object holds once ValidateSubTest has added its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }

            return bRetVal;

        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;
            // Sub-results STC1, STC2, STC3 and STC5 are created up front but added only on the
            // branches that use them. STC4 is created per PLA packet inside the loop below.
            QITestResult testResPowTrans = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", (int)ComplianceSubtestEnum.STC1);
            QITestResult testResTargetLoad = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Target load", (int)ComplianceSubtestEnum.STC2);
            QITestResult testResRecPLA = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PLA Packet", (int)ComplianceSubtestEnum.STC3);
            QITestResult testResAppliedOffset = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Preceived application after Control is stabilized", (int)ComplianceSubtestEnum.STC5);

            try
            {
                // A null result means no power-transfer phase carrying Extended_Control_Error
                // packets was found, which is reported as an STC1 FAIL at the bottom.
                QIPhaseControl PT_QIPhase_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Extended_Control_Error, 0);
                if (PT_QIPhase_360 != null)
                {
                    // First() throws on an empty phase message list, and the exception is logged
                    // by the catch block below.
                    var LoadRamp = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > PT_QIPhase_360.qIMsgs.First().iMsgInd && x.msgType == MsgType.Load_Ramp_End);
                    if (LoadRamp != null)
                    {
                        var PtxModeXceIdeal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > LoadRamp.iMsgInd && x.msgType == MsgType.XCE_IDEAL);
                        if (PtxModeXceIdeal != null)
                        {
                            double vrectmin = 0, vrectmax = 0, _Temp_measured_vrect_min = 0, _Temp_measured_vrect_max = 0;
                            double _Temp_measured_vrect_timestamp = 0;
                            // The packet picked here is the XCE packet before the XCE_IDEAL
                            // assertion. Its start time sets where the stable rectified values are
                            // read.
                            QIMsg ce_stablePacket = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(PT_QIPhase_360.qIMsgs, PtxModeXceIdeal);

                            if (ce_stablePacket != null)
                            {
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(ce_stablePacket.dStartTime, out vrectmin, out vrectmax, out _Temp_measured_vrect_min, out _Temp_measured_vrect_max, out _Temp_measured_vrect_timestamp);
                                double MinTolerance = 0, MaxTolerance = 0;

                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(10, 5, out MinTolerance, out MaxTolerance);
                                // The check is strict, so a minimum equal to MinTolerance fails.
                                testResTargetLoad.UpdateTestResult(_Temp_measured_vrect_min > MinTolerance ? TestResult.PASS : TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResTargetLoad, ce_stablePacket.GlobalPktIndex, _Temp_measured_vrect_max, _Temp_measured_vrect_max + _Temp_measured_vrect_timestamp, (testResTargetLoad.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(_Temp_measured_vrect_max, Units.SECONDS));
                                testobj.AddTest(testResTargetLoad, true);

                                List<AssersionMsg> MppFod = new List<AssersionMsg>();
                                // This uses the same predicate as the search for PtxModeXceIdeal,
                                // so it returns that same first XCE_IDEAL assertion after the ramp
                                // end.
                                var xceivalLast = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > LoadRamp.iMsgInd && x.msgType == MsgType.XCE_IDEAL);
                                if (xceivalLast != null)
                                {
                                    // Collects every FOD packet-received assertion that starts
                                    // strictly after that XCE_IDEAL assertion, in list order.
                                    MppFod = QiPktData.FWassersionMsgs.FindAll(x => x.dStartTime > xceivalLast.dStartTime && x.msgType == MsgType.MPP_FOD_PacketReceived);
                                    List<QIMsg> PLApackets = new List<QIMsg>();
                                    // PLA packets are gathered only from phase messages after the
                                    // first FOD assertion. With no FOD assertion the list stays
                                    // empty, the loop is skipped, and STC3 fails below.
                                    if (MppFod.Count > 0)
                                        PLApackets = PT_QIPhase_360.qIMsgs.FindAll(x => x.dStartTime > MppFod.First().dStartTime && x.msgType == MsgType.PowerBasedAlignmentData);

                                    double res = 0;
                                    // The expected offset is the literal 669, compared by exact
                                    // equality.
                                    int referencetimeStamp = 669;

                                    // The last FOD assertion is the one whose offset is checked.
                                    AssersionMsg assersion = MppFod.LastOrDefault();
                                    if (MppFod.Count > 0)
                                    {
                                        if (assersion != null)
                                        {
                                            double receivedPLAValue = 0, Receivedtimestamp = 0;
                                            ObjComm.obj_MPPhelper.getOffsetValue(assersion, out receivedPLAValue, out Receivedtimestamp);
                                            // The comparison is exact on doubles. A parsed 669.0
                                            // passes and 668.9 fails.
                                            testResAppliedOffset.UpdateTestResult(receivedPLAValue == referencetimeStamp ? TestResult.PASS : TestResult.FAIL);
                                            testResAppliedOffset.UpdateTestDesc("TPR sent PLA Received power " + receivedPLAValue + "mw offset, Expected offset " + referencetimeStamp + "mw");
                                            // The result is mapped to the first message after the
                                            // assertion. If no such message exists, the result
                                            // keeps its description but is not mapped.
                                            QIMsg nextQiMsgs = QiPktData.qIMsgs.Find(x => x.iMsgInd > assersion.iMsgInd);
                                            if (nextQiMsgs != null)
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResAppliedOffset, nextQiMsgs);
                                        }
                                        else
                                        {
                                            testResAppliedOffset.UpdateTestDesc("TPR not applied " + referencetimeStamp + " mw offset");
                                        }
                                    }
                                    else
                                    {
                                        testResAppliedOffset.UpdateTestResult(TestResult.FAIL);
                                        // PLApackets is filled only when MppFod has entries, so on
                                        // this branch FirstOrDefault() passes null.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResAppliedOffset, PLApackets.FirstOrDefault(), "TPR offset not applied after target load");
                                    }
                                    // STC5 is added whichever branch above ran.
                                    testobj.AddTest(testResAppliedOffset, true);

                                    // TCount counts NAK responses across all PLA packets. A PLA
                                    // result fails on a NAK only once TCount exceeds maxcount,
                                    // which is the fourth NAK.
                                    int TCount = 0, maxcount = 3;

                                    if (PLApackets.Count > 0)
                                    {
                                        double receivedRmsVoltage = 0, rmsDataMeasEndTime = 0;
                                        QIMsg response = null;
                                        QIMsg qiMsg = null;
                                        QITestResult testResurodata1 = null;
                                        int lastindex = 0;
                                        for (int i = 0; i < PLApackets.Count; i++)
                                        {
                                            qiMsg = PLApackets[i];
                                            // Each PLA packet gets its own STC4 result, numbered
                                            // from 1.
                                            testResurodata1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Uro1 - Uro2 for " + (i + 1) + " PLA", (int)ComplianceSubtestEnum.STC4);

                                            // FindLast picks the latest voltage-data assertion
                                            // after lastindex that ended no later than the PLA
                                            // packet's start, which is the reading nearest before
                                            // the packet.
                                            var recRms = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > lastindex && x.msgType == MsgType.MPP_FOD_VoltageData && x.dStopTime <= PLApackets[i].dStartTime);
                                            if (recRms != null)
                                            {
                                                receivedRmsVoltage = recRms.rmsVoltage;
                                                response = ObjComm.obj_MPPhelper.GetQImessageResponse(PT_QIPhase_360.qIMsgs, qiMsg, MsgDecodedEnum.HeadParityError);
                                                // A response that exists and is not a NAK leads to
                                                // comparing the reported voltage with the measured
                                                // one.
                                                if (response != null && response.msgType != MsgType.NegativeAcknowledgement)
                                                {
                                                    lastindex = response.iMsgInd;
                                                    // The window arguments are in seconds, 0.026 and
                                                    // 0.0005. The failure text below reports the 0.026
                                                    // offset from the packet's stop time.
                                                    AssersionMsg rmsMeasEndAssertion = ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, qiMsg, (double)26 / 1000, 500.0 / 1000000, false);

                                                    if (rmsMeasEndAssertion != null)
                                                    {
                                                        rmsDataMeasEndTime = rmsMeasEndAssertion.rmsVoltage;
                                                        rmsDataMeasEndTime = Math.Round(rmsDataMeasEndTime, 3);
                                                        // Worked example: reported 1500.0 and measured
                                                        // 1420.25 give res 79.75, which is within 100 and
                                                        // passes.
                                                        res = Math.Round(Math.Abs(receivedRmsVoltage - rmsDataMeasEndTime), 3);
                                                        testResurodata1.UpdateTestResult(res <= 100 ? TestResult.PASS : TestResult.FAIL);
                                                        // Zero is written as "0" directly rather than
                                                        // through the ##.### pattern.
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResurodata1, PLApackets[i].GlobalPktIndex, recRms.dStopTime, rmsMeasEndAssertion.dStartTime, "Measured Uro1 - Uro2 is " + (res != 0 ? res.ToString("##.###") : "0") + "mV, Limit [≤ 100 mV(rms)].");
                                                        lastindex = rmsMeasEndAssertion.iMsgInd;
                                                        // The measurement is keyed by the voltage
                                                        // assertion's stop time, and stores res with a milli
                                                        // prefix.
                                                        this.testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.UROREC_VRECT_PLAPREAM_TIME, recRms.dStopTime.ToString(), res, Measurement_Unit.Volt, Measurement_Unit_Prefix.M));
                                                    }
                                                    else
                                                    {
                                                        testResurodata1.UpdateTestDesc("RMS data was not found at " + StaticHelpers.FormatTime(qiMsg.dStopTime + (double)26 / 1000, Units.SECONDS) + " after NAK response packet");
                                                        testResurodata1.UpdateTestResult(TestResult.FAIL);
                                                    }

                                                }
                                                else if (response != null && response.msgType == MsgType.NegativeAcknowledgement)
                                                {
                                                    TCount += 1;
                                                    lastindex = response.iMsgInd;
                                                    if (TCount > maxcount)
                                                    {
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResurodata1, response, "NAK response is not observed for PLA Packet at " + StaticHelpers.FormatTime(response.dStartTime, Units.SECONDS));
                                                        testResurodata1.UpdateTestResult(TestResult.FAIL);
                                                    }
                                                }
                                                else if (response == null)
                                                {
                                                    // With no response, the result becomes PASS only if
                                                    // nothing has set it yet.
                                                    if (testResurodata1.TestResult == TestResult.NotSelected)
                                                    {
                                                        testResurodata1.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResurodata1, response, "Response is not observed for PLA Packet at " + StaticHelpers.FormatTime(qiMsg.dStartTime, Units.SECONDS));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                testResurodata1.UpdateTestDesc("RMS data was not found before PLA packet");
                                                testResurodata1.UpdateTestResult(TestResult.FAIL);
                                            }
                                            // Only results changed from NotSelected are added, so
                                            // NAKs under the limit produce no entry.
                                            if (testResurodata1.TestResult != TestResult.NotSelected)
                                                testobj.AddTest(testResurodata1, true);
                                            lastindex = qiMsg.iMsgInd;
                                        }

                                        // If the loop ends on a NAK under the limit, response
                                        // still holds that NAK. Example: two PLA packets both
                                        // NAKed give TCount 2, and the last result is failed here
                                        // with the second NAK's time.
                                        if (TCount > 0 && testResurodata1?.TestResult == TestResult.NotSelected)
                                        {
                                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(testResurodata1, TestResult.FAIL, "NAK response is not observed for PLA Packet at " + StaticHelpers.FormatTime(response.dStartTime, Units.SECONDS));
                                            testobj.AddTest(testResurodata1, true);
                                        }
                                    }
                                    else
                                    {
                                        // Reached when no PLA packet followed the first FOD
                                        // assertion, including when there was no FOD assertion at
                                        // all.
                                        testResRecPLA.UpdateTestResult(TestResult.FAIL);
                                        testResRecPLA.UpdateTestDesc("PLA packet was not found after applying target load, Verify setup and rerun");
                                        testobj.AddTest(testResRecPLA, true);
                                    }

                                }
                                else
                                {
                                    // Reported when the repeated XCE_IDEAL search returns null.
                                    testResRecPLA.UpdateTestResult(TestResult.FAIL);
                                    testResRecPLA.UpdateTestDesc("Power transfer not stabilized, Verify setup and rerun");
                                    testobj.AddTest(testResRecPLA, true);
                                }
                            }
                            else
                            {
                                // Reported when no XCE packet was found before the XCE_IDEAL
                                // assertion.
                                testResRecPLA.UpdateTestResult(TestResult.FAIL);
                                testResRecPLA.UpdateTestDesc("Power transfer not stabilized, Verify setup and rerun");
                                testobj.AddTest(testResRecPLA, true);
                            }
                        }
                        else
                        {
                            // Reported when no XCE_IDEAL assertion follows the load ramp end.
                            testResTargetLoad.UpdateTestDesc("Load ramp not complete, verify setup and rerun");
                            testResTargetLoad.UpdateTestResult(TestResult.FAIL);
                            testobj.AddTest(testResTargetLoad, true);
                        }
                    }
                    else
                    {
                        // Reported when no Load_Ramp_End assertion follows the start of the
                        // power-transfer phase.
                        testResTargetLoad.UpdateTestResult(TestResult.FAIL);
                        testResTargetLoad.UpdateTestDesc("Tester failed to apply Target load, Verify setup and rerun");
                        testobj.AddTest(testResTargetLoad, true);
                    }
                }
                else
                {
                    testResPowTrans.UpdateTestResult(TestResult.FAIL);
                    testResPowTrans.UpdateTestDesc("PTx failed to enter Power transfer phase in 360khz, verify setup and rerun");
                    testobj.AddTest(testResPowTrans, true);
                }
            }
            catch (Exception e)
            {
                // Any exception is only logged. Sub-results added before the throw stay on
                // testobj, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, (testCase.TestId + " --> ValidateSubtest()" + e));
            }
            return bRetVal;
        }

    }
}
