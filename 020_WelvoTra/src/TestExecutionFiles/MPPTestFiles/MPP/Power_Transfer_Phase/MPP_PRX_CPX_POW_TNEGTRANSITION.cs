/*
 * Grades the tnegtransition compliance subtest in the MPP power transfer phase, but only when the
 * PRx reports Restricted support; otherwise ExecuteTestcase and ValidateTest do nothing. The
 * constructor registers the expected ID configuration packet list and 128 kHz phase parameters on
 * the shared MPP helper. ValidateSubTest checks the 128 kHz assertion, the 360 kHz assertion and
 * the XID packet, each of which can advance one start index. It then branches. An EPT packet
 * carrying the reset stop code passes the EPT/rst result. Otherwise the negotiation path finds a
 * renegotiate packet, checks the negotiation packets after it and times the PTx response to the
 * following SRQ against 1700 ms. Results are collected in a list and posted in a finally block.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using System;
using System.Collections.Generic;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    public class MPP_PRX_CPX_POW_TNEGTRANSITION : TCExecutionAbstract
    {
        /// <summary>
        /// Set once in the constructor and checked before execution and validation. When false,
        /// nothing is captured and the test result object is left untouched.
        /// </summary>
        readonly bool IsRestrictedSupp = false;
        public MPP_PRX_CPX_POW_TNEGTRANSITION()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            
            // Builds the expected packet list for the ID configuration phase around
            // MsgType.MPP_0xFF75. It then registers that list with the shared helper at 128 kHz
            // for the PTX phase, before any capture starts.
            List<PacketDataModel> i_exppkts = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.MPP_0xFF75);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Khz128, Phase_Type.PTX, i_exppkts, true);
            
            IsRestrictedSupp = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.Restricted);
        }

        public override void PreExecutionCheck()
        {

        }

        public override bool ExecuteTestcase()
        {
            bool prevalidpassed = false;

            // Prevalidation check
            if (IsRestrictedSupp)
            {
                // Start_Service and Stop_Service are paired inside the Restricted branch, so a PRx
                // without Restricted support never opens the tester service.
                ObjComm.Start_Service(testCase.TestId);
                int waitime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

                //execute each test case
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType Drvcoil = CoilType.NotSelected;
                    ObjComm.startTestCase_MPP((int)ComplianceSubtestEnum.Tnegtransition_MPP, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.power_transfer_phase, true);
                    ObjComm.waitforvalidMsgs(10, waitime, ObjComm.iFWmsupdateCount, new StatusMessage());
                    // Only one helper is stored per run, and ValidateTest reads index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Tnegtransition_MPP, Drvcoil));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }

            return prevalidpassed;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool validtestpass = false;
            if (IsRestrictedSupp)
            {
                // With Restricted support but no stored helper, the result becomes RUN_ERR. This
                // happens when the case was unselected or no capture was stored.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.RUN_ERR);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return validtestpass;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool validtestPassed = false;
            List<QiDataResultsModel.QITestResult> Testresults = new List<QiDataResultsModel.QITestResult>();
            try
            {
                //Test Results
                QiDataResultsModel.QITestResult ChkttnegtransitionRes = new QiDataResultsModel.QITestResult("Verify PRx is operating in Restricted Mode", 1);
                // ChkEPTRstRes is created up front but added to Testresults only when an EPT/rst
                // packet is found. A full run therefore reports either results 1 and 4 or results
                // 1, 2 and 3.
                QiDataResultsModel.QITestResult ChkEPTRstRes = new QiDataResultsModel.QITestResult("Verify EPT/rst", 4);
                Testresults.Add(ChkttnegtransitionRes);

                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                int StIndex = 0;
                int SpIndex = QiPktData.tcParams.TestStopInd;
                bool IsTestSucc = false;

                // Each check can advance StIndex through ref. A failing check returns at once, and
                // the finally block then reports only the first result.
                IsTestSucc = ObjComm.obj_MPPhelper.CheckForAssertionStatus(ChkttnegtransitionRes, _128kHzAssertion, ref StIndex, "128kHz", true);

                if (!IsTestSucc) return validtestPassed;

                IsTestSucc = ObjComm.obj_MPPhelper.CheckForAssertionStatus(ChkttnegtransitionRes, _360kHzAssertion, ref StIndex, "360kHz", true);
                if (!IsTestSucc) return validtestPassed;

                // PhyTC_ValidateMPPXIDPacket also takes StIndex by ref, so the EPT search below
                // starts from whatever index it leaves.
                IsTestSucc = ObjComm.obj_MPPhelper.PhyTC_ValidateMPPXIDPacket(QiPktData, ChkttnegtransitionRes, ref StIndex, SpIndex, 1);
                if (IsTestSucc)
                {
                    QIMsgElement elementdecoded;
                    // Looks for an End_Power_Transfer packet between StIndex and SpIndex, matched
                    // on its stop code element.
                    QIMsg _360kHzEPCCap = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.End_Power_Transfer, MsgDecodedEnum.OK_STOP_CODE, out elementdecoded, StIndex, SpIndex, false);
                    bool IsValidSTopPkt = false;
                    if (_360kHzEPCCap != null)
                    {
                        QIMsgElement element = ObjComm.obj_MPPhelper.GetQIdecodedElement(_360kHzEPCCap.iMsgElements, MsgDecodedEnum.OK_STOP_CODE);
                        // A packet counts only when its decoded stop code equals
                        // StopCode.RST_CODE. A missing packet, a missing element or any other code
                        // sends validation down the negotiation path.
                        IsValidSTopPkt = element == null ? false : element.DecodedVal == (long)StopCode.RST_CODE;
                    }
                    if (IsValidSTopPkt)
                    {
                        ChkEPTRstRes.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ChkEPTRstRes, _360kHzEPCCap, $"PRx sent EPT/rst packet at {_360kHzEPCCap.dStartTime.FormatValue(Measurement_Unit.Second)}");
                        Testresults.Add(ChkEPTRstRes);
                    }
                    else
                    {
                        QiDataResultsModel.QITestResult ChkFOPRestrictedNegSeq = new QiDataResultsModel.QITestResult("Verify Negotiation Sequence", 2);
                        QiDataResultsModel.QITestResult ChkTneg = new QiDataResultsModel.QITestResult("Verify Tnegtransitiontimeout [<= 1700 ms]", 3);
                        // StIndex and SpIndex are passed by value, so index changes inside the
                        // negotiation checks do not reach this method.
                        WithOutPowerInterrup(QiPktData, ChkFOPRestrictedNegSeq, ChkTneg, StIndex, SpIndex);
                        Testresults.Add(ChkFOPRestrictedNegSeq);
                        Testresults.Add(ChkTneg);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally { ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, Testresults); }
            return validtestPassed;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

        #region Ordered negotiation
        /// <summary>
        /// Finds the first PPP Renegotiate packet with an index in [StInd, SpInd). Without one, the
        /// sequence result becomes RUN_ERR and the timing result stays as created. With one, the
        /// timing check runs only when the sequence check returns a PLAP index, and that index
        /// becomes the start of the SRQ search.
        /// </summary>
        private void WithOutPowerInterrup(QIvalidationhelper QiPktData, QiDataResultsModel.QITestResult itest2, QiDataResultsModel.QITestResult itest3, int StInd, int SpInd)
        {
            try
            {
                QIMsg NEGOPkt = (QIMsg)QiPktData.allmgs.Find(x => x.msgType == MsgType.Renegotiate && x.iMsgInd >= StInd && x.iMsgInd < SpInd && x.msgCategory == MsgCategory.PPP);
                if (NEGOPkt != null)
                {
                    StInd = VerifyNegSequenceNotInOrder(QiPktData, itest2, SpInd, NEGOPkt);
                    if (StInd != -1)
                    {
                        Validatetnegtransition(QiPktData, itest3, StInd, SpInd, NEGOPkt);
                    }

                }
                else
                {
                    itest2.UpdateTestResult(TestResult.RUN_ERR);
                    itest2.UpdateTestDesc("[INC] PRx failed to send NEGO packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }


        private void Validatetnegtransition(QIvalidationhelper QiPktData, QiDataResultsModel.QITestResult itest3, int StInd, int SpInd, QIMsg NEGOPkt)
        {
            try
            {
                // Searches from the PLAP index up to SpInd for a Specific_Request packet, matched
                // on its SRC_CODE element.
                QIMsg SRQ_or_el = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Specific_Request, MsgDecodedEnum.SRC_CODE, 0, out QIMsgElement srqen, StInd, SpInd, false);
                if (SRQ_or_el != null)
                {
                    // The PTx response to the SRQ packet is looked up in qIMsgs rather than
                    // allmgs.
                    QIMsg resONSRQ = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, SRQ_or_el, MsgDecodedEnum.TestCase_MPP, MsgDecodedEnum.TestCase_MPP, -1, MsgType.iMsgtype_OEM);
                    if (resONSRQ != null)
                    {
                        // Stop times are in seconds and are converted here to milliseconds. A NEGO
                        // stop at 12.40 s and a response stop at 13.85 s give 1450 ms, which
                        // passes. Exactly 1700 ms still passes, and 1701 ms fails.
                        double diffTtonegTransiton = (resONSRQ.dStopTime - NEGOPkt.dStopTime) * 1000;
                        if (diffTtonegTransiton <= 1700)
                            itest3.UpdateTestResult(TestResult.PASS);
                        else
                            itest3.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, NEGOPkt.GlobalPktIndex, NEGOPkt.dStopTime, resONSRQ.dStopTime, "Measured tnegtransition: " + diffTtonegTransiton.FormatValue(Measurement_Unit.ms));
                        // The measured value is also appended to the test case's measurement list,
                        // stamped with the NEGO stop time.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tnegtransition, NEGOPkt.dStopTime, diffTtonegTransiton, Measurement_Unit.Second));
                    }
                    else
                    {
                        // A missing response and a missing SRQ both fail the timing result, and
                        // each description names the packet that was absent.
                        itest3.UpdateTestResult(TestResult.FAIL);
                        itest3.UpdateTestDesc("[FAIL] PTx failed to response for SRQ/en");
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    itest3.UpdateTestDesc("[FAIL] PRx failed to send SRQ/en packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        #endregion

        #region  NotOrdered negotiation
        /// <summary>
        /// Ordered negotiation
        /// PRx ECAP → PRx XID → PRx PLAP
        /// </summary>
        private int VerifyNegSequence(QIvalidationhelper QiPktData, QiDataResultsModel.QITestResult itest2, int SpInd, QIMsg NEGOPkt)
        {
            // returns PLAP packet index 
            int StIndex_SRQ_PKT = -1;
            // Checks the packets in a fixed order. ECAP is searched from the NEGO packet, XID from
            // the ECAP index, the occupancy-3 packet from the XID index and PLAP from that
            // packet's index, so each must follow the one before it. Returns the PLAP index on
            // success and -1 otherwise.
            try
            {
                // PRx ECAP
                QIMsg msgecap = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MPP_0xFF71, MsgDecodedEnum.Negotiated_power_class, out QIMsgElement qIMsgElement, NEGOPkt.iMsgInd, SpInd, false, MsgCategory.PPP);
                if (msgecap != null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, msgecap, $"PRx ECAP packet found at {msgecap.dStartTime.FormatTime()}");
                    // ValidatePacket receives itest2 as its result object and reports through
                    // prevalidpasses. The chain continues only when that flag is true and a packet
                    // is returned.
                    QIMsg XIDMsg = ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.Extended_Identification, MsgDecodedEnum.FC_Protection, ocupancy: 4, testobj: itest2,
                        stIndex: msgecap.iMsgInd, endIndex: SpInd, out bool prevalidpasses);
                    if (prevalidpasses && XIDMsg != null)
                    {
                        prevalidpasses = false;
                        QIMsg PLAMsg = ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.Extended_Identification, MsgDecodedEnum.FC_Protection, ocupancy: 3, testobj: itest2, stIndex: XIDMsg.iMsgInd, endIndex: SpInd, out prevalidpasses);
                        if (prevalidpasses && PLAMsg != null)                                                  // PRx PLAP
                        {
                            QIMsg msgPlap = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MPP_0xC000, MsgDecodedEnum.Associated_power_class, out qIMsgElement, PLAMsg.iMsgInd, SpInd, false, MsgCategory.PPP);
                            if (msgPlap != null)
                            {
                                StIndex_SRQ_PKT = msgPlap.iMsgInd;
                                itest2.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, NEGOPkt.GlobalPktIndex, NEGOPkt.dStartTime, msgPlap.dStartTime, $"PRx PLAP packet found at {msgPlap.dStartTime.FormatTime()} \nMandatory negotiation sequence is Success");
                            }
                            else
                            {
                                itest2.UpdateTestResult(TestResult.FAIL);
                                itest2.UpdateTestDesc("[FAIL] PRx failed to send PLAP packet");
                            }
                        }
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("[FAIL] PRx failed to send ECAP packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return StIndex_SRQ_PKT;
        }

        /// <summary>
        /// Not Ordered negotiation
        /// Packet Typs: PRx ECAP, PRx PLAP, PRx XID
        /// </summary>
        /// <returns>PLAP packet index</returns>
        private int VerifyNegSequenceNotInOrder(QIvalidationhelper QiPktData, QiDataResultsModel.QITestResult itest2, int SpInd, QIMsg NEGOPkt)
        {
            // Unlike the ordered check, every search here starts at the NEGO packet's index. ECAP,
            // XID, the occupancy-3 packet and PLAP may therefore appear in any order before SpInd.
            // Returns the PLAP index or -1.
            int StIndex_SRQ_PKT = -1;
            try
            {
                // PRx ECAP
                QIMsg msgecap = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MPP_0xFF71, MsgDecodedEnum.Negotiated_power_class, out QIMsgElement qIMsgElement, NEGOPkt.iMsgInd, SpInd, false, MsgCategory.PPP);
                if (msgecap != null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, msgecap, $"PRx ECAP packet found at {msgecap.dStartTime.FormatValue(Measurement_Unit.Second)}");
                }
                else
                {
                    // A missing ECAP marks FAIL, but the checks continue, and the PLAP branch
                    // below writes the result again.
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("[FAIL] PRx failed to send ECAP packet");
                }

                bool prevalidpasses = false;
                // Both ValidatePacket calls receive itest2 as their result object and search from
                // the NEGO packet to SpInd.
                QIMsg XIDMsg = ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.Extended_Identification, MsgDecodedEnum.FC_Protection, ocupancy: 4, testobj: itest2,
                    stIndex: NEGOPkt.iMsgInd, endIndex: SpInd, out prevalidpasses);

                prevalidpasses = false;
                QIMsg PLAMsg = ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.Extended_Identification, MsgDecodedEnum.FC_Protection, ocupancy: 3, testobj: itest2, stIndex: NEGOPkt.iMsgInd, endIndex: SpInd, out prevalidpasses);

                // The return value and the PASS or FAIL written below depend only on this PLAP
                // search.
                QIMsg msgPlap = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MPP_0xC000, MsgDecodedEnum.Associated_power_class, out qIMsgElement, NEGOPkt.iMsgInd, SpInd, false, MsgCategory.PPP);                             // PRx PLAP
                if (msgPlap != null)
                {
                    // The PLAP index becomes the start of the SRQ search in
                    // Validatetnegtransition. The mapping spans from the NEGO start time to the
                    // PLAP start time.
                    StIndex_SRQ_PKT = msgPlap.iMsgInd;
                    itest2.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, NEGOPkt.GlobalPktIndex, NEGOPkt.dStartTime, msgPlap.dStartTime, $"PRx PLAP packet found at {msgPlap.dStartTime.FormatValue(Measurement_Unit.Second)} \nMandatory negotiation sequence is Success");
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("[FAIL] PRx failed to send PLAP packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return StIndex_SRQ_PKT;
        }
        #endregion
    }

}
