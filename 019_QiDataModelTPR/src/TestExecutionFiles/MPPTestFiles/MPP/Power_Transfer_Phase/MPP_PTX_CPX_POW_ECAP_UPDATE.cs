/*
 * Runs and judges a power-transfer test on coil OV4. ExecuteTestcase starts the bench service,
 * runs the capture through the start, SSP/poll and load steps, and stores one QIvalidationhelper
 * before stopping the service. ValidateTest passes the first stored helper to ValidateSubTest, or
 * marks the case Error when the list is empty. ValidateSubTest checks the captured power-transfer
 * phase in a fixed chain: load reached, then received-power offset, then ATN replies to PLA
 * packets, then the time from each reply to the DSR response. When a prerequisite message is
 * missing it adds a FAIL entry and skips the stages after it. The qIvalidationhelpers list carries
 * the capture from execution to validation, so ExecuteTestcase must run first.
 */
using System;
using System.Collections.Generic;
using static AppFrameWork.StaticHelpers;
using System.Linq;
using Newtonsoft.Json.Bson;
using AppFrameWork;
using QiDataResultsModel;

// The execution file for the testcase is written in this file, defines the testcase to be executed. 
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    /// <summary>
    /// The framework drives this class through the overrides below, and each stage's verdict is
    /// attached to testCase.TestResultObject as a sub-result.
    /// </summary>
    public class MPP_PTX_CPX_POW_ECAP_UPDATE : TCExecutionAbstract
    {
        /// <summary>
        /// The body is empty, so no setup happens before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Always reports the precondition as met.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bExitFlow = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected case still opens and closes the service without capturing anything.
            ObjComm.Start_Service(testCase.TestId, null); //Make a COM request to internal TestBench function.

            // When the case is not selected, no helper is added here, and ValidateTest reports
            // Error if the list is empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil = CoilType.OV4;
                // The capture steps run in this order: start the MPP case in the QiPower phase,
                // send SSP and poll, apply the load, then wait. ValidateSubTest later anchors its
                // searches on the load assertion these steps produce.
                ObjComm.startTestCase_MPP(15, coil, MPP_TestCase_Phase.QiPower, true, true, null, 0,0, false,true);
                ObjComm.Pol_UserInteractions(TestAction.SendSSPandPol, coil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ApplyLoad, coil, true, true, false);
                // The wait must finish before Getupdatedmsgs is read into the helper below, or the
                // helper holds an incomplete capture.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // perform validations
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coil));
            }

            ObjComm.Stop_Service(testCase.TestId);
            // bExitFlow is never changed in this class, so every method here returns false.
            return bExitFlow;
        }

        public override bool ValidateTest()
        {
            bool bExitFlow = false;

            // Only the first helper is validated; any further entries are ignored.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the overall result after ValidateSubTest has added its sub-results
                // through AddTest.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }

            return bExitFlow;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bExitFlow = false;

            // All five sub-results are built up front and labelled with the spec test ID. Only the
            // ones reached on the path taken are added to testobj, and the power-transfer-phase
            // one is added only when the phase is missing.
            QITestResult resultforPPTxPowerTransferPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", (int)TestResultEnumExt.PPTxPowerTransfer_Phase);
            QITestResult resultLoadAppliedTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify target load", (int)TestResultEnumExt.pttx_loadapplied);
            QITestResult resultofoffsetTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Offset value", (int)TestResultEnumExt.pttx_loadapplied);
            QITestResult resultforpttxxidupdate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ATN response for PLA packet", (int)TestResultEnumExt.pttx_loadapplied);
            QITestResult resultforECAPmaxtimingvalidation = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tcapupdate timing", (int)TestResultEnumExt.pttx_loadapplied);

            try
            {
                //get expiexted QI phase
                QIPhaseControl qIPhase_360_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Transfer, 0, 0, MsgType.CEPsusxcevId, 0);
                // The transfer phase is looked up by its CEPsusxcevId messages. A null phase means
                // the PTx never reached power transfer, and no other check runs.
                if (qIPhase_360_PT != null)
                {
                    // load 10W
                    AssersionMsg load10WMsg = QiPktData.FWassersionMsgs.Find(x => x.pheripheralSet == HW_PheripheralSet.CEE && x.eloadMode == EloadMode.ResistiveConstantResistance && x.EloadValue == (double)10000);
                    // The load step is the CEE assertion in constant-resistance mode with
                    // EloadValue exactly 10000. Every later search is anchored to its iMsgInd, so
                    // without it only a FAIL for the target load is recorded.
                    if (load10WMsg != null)
                    {

                        // ideal power stability xceV_ideal
                        AssersionMsg xceVideal_Assertion = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.xceV && x.iMsgInd > load10WMsg.iMsgInd);
                        // The first xceV assertion after the load step marks the point where power
                        // counts as stable.
                        if (xceVideal_Assertion != null)
                        {
                            double dstablePower = 0;
                            double dStableTime = 0;
                            double dStableperiod = 0;

                            // get the XCE packet before last XCE (stable packet)
                            QIMsg XCEpkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(qIPhase_360_PT.qIMsgs, xceVideal_Assertion);
                            // The XCE packet found just before that assertion supplies the start
                            // time used to read the stable rectified values.
                            if (XCEpkt != null)
                            {
                                // Only the stable power, its time and its period are used; the
                                // rectified voltage and current are discarded.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(XCEpkt.dStartTime, out double dVRect, out double dIrect, out dstablePower, out dStableTime, out dStableperiod);
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(10, 5, out double min, out double max);
                                // The pass window is open, so a power equal to min or max fails.
                                resultLoadAppliedTestResult.UpdateTestResult(dstablePower > min && dstablePower < max ? TestResult.PASS : TestResult.FAIL);
                                // The mapped span runs from dStableTime to dStableTime +
                                // dStableperiod.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resultLoadAppliedTestResult, XCEpkt.GlobalPktIndex, dStableTime, (dStableTime + dStableperiod), (resultLoadAppliedTestResult.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(dStableTime, Units.SECONDS));
                            }
                            else
                            {
                                resultLoadAppliedTestResult.UpdateTestDesc("Stable XCE packet was not found after applying load, verify setup and rerun");
                                resultLoadAppliedTestResult.UpdateTestResult(TestResult.FAIL);
                            }
                        }

                        else { resultLoadAppliedTestResult.UpdateTestDesc("Power not stabilize, verify setup and rerun"); resultLoadAppliedTestResult.UpdateTestResult(TestResult.FAIL); }
                        // The load result is added whether it passed or failed. The offset check
                        // below still runs when no stable XCE packet or xceV assertion was found.
                        testobj.AddTest(resultLoadAppliedTestResult, true);

                        // The expected offset is in mW, as the description below shows. It is
                        // compared for exact equality with the measured value.
                        double dExpectedOffset = 669;

                        //found offset assertion
                        List<AssersionMsg> fod_offset = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > load10WMsg.iMsgInd && x.msgType == MsgType.RecPwr);
                        // Only the first RecPwr assertion after the load step is used. If none
                        // exists, the offset result fails and the ATN and timing checks are
                        // skipped.
                        if (fod_offset.Count > 0)
                        {
                            ObjComm.obj_MPPhelper.getOffsetValue(fod_offset[0], out double MeasOffset, out double expectedPowerAfterOffsetApplication);
                            resultofoffsetTestResult.UpdateTestResult(MeasOffset == dExpectedOffset ? TestResult.PASS : TestResult.FAIL);
                            resultofoffsetTestResult.UpdateTestDesc(String.Format("TPR sent PLA Received power {0}mw offset, expected offset {1}mw", MeasOffset, dExpectedOffset));

                            // The packet mapped to the offset result is the first message after
                            // the RecPwr assertion. It is searched in the whole capture, not just
                            // the phase.
                            QIMsg plaPkt = QiPktData.qIMsgs.Find(x => x.iMsgInd > fod_offset.First().iMsgInd);
                            // When no later message exists, the offset result is still added, but
                            // without a mapping.
                            if (plaPkt != null) ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resultofoffsetTestResult, plaPkt, "");
                            testobj.AddTest(resultofoffsetTestResult, true);

                            //pla response
                            List<QIMsg> pla_Response = qIPhase_360_PT.qIMsgs.FindAll(x => x.iMsgInd > fod_offset[0].iMsgInd && x.msgType == MsgType.plaId);

                            // PLA packets are searched only inside the transfer phase and only
                            // after the RecPwr assertion. If none are found, the ATN result fails
                            // in the else branch.
                            if (pla_Response.Count > 0)
                            {
                                // bresult starts true and is cleared only by a late reply.
                                // response records whether any reply was timed. ackfound keeps the
                                // mapping to the first ATN.
                                bool bresult = true;
                                bool response = false;
                                QIMsg ackmsg = null;
                                bool ackfound = false;
                                List<QIMsg> ack = new List<QIMsg>();
                                foreach (QIMsg qq in pla_Response)
                                {

                                    // Each PLA packet's reply is matched by xidFlag, and only
                                    // replies of type aciId count as an ATN.
                                    ackmsg = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_360_PT.qIMsgs, qq, MsgDecodedEnum.xidFlag);

                                    if (ackmsg != null && ackmsg.msgType == MsgType.aciId)
                                    {
                                        if (!ackfound)
                                        {
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resultforpttxxidupdate, ackmsg, "ATN response received from PTx at " + StaticHelpers.FormatTime(ackmsg.dStartTime, Units.SECONDS) + ".");
                                            ackfound = true;
                                        }
                                        // The result is set to PASS for each ATN found. FAIL is
                                        // written only when no PLA packet gets an ATN.
                                        resultforpttxxidupdate.UpdateTestResult(TestResult.PASS);
                                        ack.Add(ackmsg);
                                    }
                                }
                                if (ack.Count > 0)
                                {
                                    bool validPoll = false;
                                    testobj.AddTest(resultforpttxxidupdate, true);
                                    // Reversing makes the timing loop handle the latest ATN first.
                                    // The flags set in the loop do not depend on order; only the
                                    // sequence of mappings and measurements changes.
                                    ack.Reverse();

                                    foreach (QIMsg PLAREspValidationPKT in ack)
                                    {
                                        // A DSR poll counts only if a Ping falls within the next
                                        // three message indices after the ATN. For example, an ATN
                                        // at index 40 accepts a Ping at 41, 42 or 43.
                                        QIMsg dsrpoll = QiPktData.qIMsgs.Find(x => x.iMsgInd > PLAREspValidationPKT.iMsgInd && x.msgType == MsgType.Ping && x.iMsgInd <= PLAREspValidationPKT.iMsgInd + 3);
                                        if (dsrpoll != null)
                                        {
                                            // A CEPsusxcevId packet between the ATN and the Ping
                                            // rules that poll out, so that ATN gets no timing.
                                            QIMsg invalidpkt = QiPktData.qIMsgs.Find(x => x.iMsgInd > PLAREspValidationPKT.iMsgInd && x.iMsgInd < dsrpoll.iMsgInd && x.msgType == MsgType.CEPsusxcevId);
                                            if (invalidpkt == null)
                                            {
                                                // validPoll records that a usable poll existed. It
                                                // later decides FAIL versus Error when no reply was
                                                // timed.
                                                validPoll = true;
                                                QIMsg DSRresponce = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_360_PT.qIMsgs, dsrpoll, MsgDecodedEnum.xidFlag);
                                                // Only a pteAciId reply to the poll is timed.
                                                if (DSRresponce != null && DSRresponce.msgType == MsgType.pteAciId)
                                                {
                                                    // dt is in seconds, measured from the end of the ATN
                                                    // to the start of the reply. For example, 12.40 −
                                                    // 11.85 = 0.55 keeps bresult true, while a dt of 1.2
                                                    // clears it for the whole check.
                                                    double dt = DSRresponce.dStartTime - PLAREspValidationPKT.dStopTime;
                                                    response = true;
                                                    if(dt > 1)
                                                    {
                                                        bresult = false;
                                                    }
                                                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.error, string.Format("{0} - {1}= {2}", DSRresponce.dStartTime, PLAREspValidationPKT.dStopTime, dt));
                                                    // Each timed reply is mapped here and also appended
                                                    // to the measurement object in milliseconds (dt *
                                                    // 1000).
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resultforECAPmaxtimingvalidation, PLAREspValidationPKT.GlobalPktIndex, PLAREspValidationPKT.dStopTime, DSRresponce.dStartTime, string.Format("Measured TCapupdate timing from {0} TO {1} is {2}; Limit Tcapupdate ≤ 1000 ms.", (Object)PLAREspValidationPKT.dStopTime, (Object)DSRresponce.dStartTime, (object)StaticHelpers.FormatTime(dt, Units.SECONDS)));
                                                    //append to measurement xml
                                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.ECAPNoResponseTiming, PLAREspValidationPKT.dStopTime.ToString(), dt * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                                                }
                                            }
                                        }
                                    }
                                    if (response)
                                    {
                                        // Once any reply is timed, the verdict is PASS only if
                                        // every measured dt was at most 1 s.
                                        resultforECAPmaxtimingvalidation.UpdateTestResult(bresult ? TestResult.PASS : TestResult.FAIL);
                                    }
                                    else if (resultforECAPmaxtimingvalidation.TestResult == TestResult.NoResult)
                                    {
                                        // With no timed reply and no result yet, FAIL means a
                                        // usable poll was seen but no pteAciId reply followed it.
                                        // Error means no usable DSR poll was found. The
                                        // description wording is chosen from that result.
                                        resultforECAPmaxtimingvalidation.UpdateTestResult(validPoll ? TestResult.FAIL : TestResult.Error);
                                        resultforECAPmaxtimingvalidation.UpdateTestDesc((resultforECAPmaxtimingvalidation.TestResult == TestResult.Error ? "DSR packet" : "PTx ECAP") + " packet was not found, verify setup and rerun");
                                    }
                                 
                                    // The timing result is added whenever at least one ATN exists.
                                    testobj.AddTest(resultforECAPmaxtimingvalidation, true);
                                }
                                else
                                {
                                    resultforpttxxidupdate.UpdateTestResult(TestResult.FAIL);
                                    resultforpttxxidupdate.UpdateTestDesc("PTx did not respond with ATN for PLA packet, verify setup and rerun.");
                                    testobj.AddTest(resultforpttxxidupdate, true);
                                }
                            }
                            else
                            {
                                // This branch is reached when no PLA packet follows the RecPwr
                                // assertion.
                                resultforpttxxidupdate.UpdateTestResult(TestResult.FAIL);
                                resultforpttxxidupdate.UpdateTestDesc("ATN response was not found after applying offset, verify setup and rerun.");
                                testobj.AddTest(resultforpttxxidupdate, true);
                            }
                        }
                        else { resultofoffsetTestResult.UpdateTestResult(TestResult.FAIL); resultofoffsetTestResult.UpdateTestDesc("Offset was not applied, verify setup and rerun."); testobj.AddTest(resultofoffsetTestResult, true); }

                    }
                    else { resultLoadAppliedTestResult.UpdateTestResult(TestResult.FAIL); resultLoadAppliedTestResult.UpdateTestDesc("Target load was not applied, verify setup and rerun."); testobj.AddTest(resultLoadAppliedTestResult, true); }

                }
                else
                {
                    resultforPPTxPowerTransferPhase.UpdateTestResult(TestResult.FAIL);
                    resultforPPTxPowerTransferPhase.UpdateTestDesc("PTx did not enter power transfer phase at 360kHz operating frequency, verify setup and rerun.");
                    testobj.AddTest(resultforPPTxPowerTransferPhase, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Sub-results already added stay on testobj, and the
                // overall result is not changed here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.error, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }



            return bExitFlow;

        }

    }
}
