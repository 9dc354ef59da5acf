/*
 * Two Qi power-transfer-phase test cases run through the same cycle. ExecuteTestcase starts the
 * background service, launches its test section if the case is ticked in the GUI, waits for
 * messages, stores the captured packets as one QIvalidationhelper and stops the service.
 * ValidateTest then passes the first stored helper to the class's own ValidateSubtest, which takes
 * the power-transfer-phase messages and adds two subtests to the case's result object. The first
 * class checks Charge Status values; the second checks 40 ATN response patterns and the delay to
 * the next Data Stream Response. ExecuteTestcase must run first, since validation reads only what
 * it stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Checks that every Charge Status packet the receiver sends in the power transfer phase,
    /// within the first 500 logged packets, carries a value from 0 to 100 or exactly 0xFF.
    /// </summary>
    public class PRX_CPX_POW_S11_CHS_001 : TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_CHS_001()
        {
            // Set in the constructor so the flag on the shared ModuleHelperTPT object is already
            // true before ExecuteTestcase starts the service.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        /// <summary>
        /// The returned flag stays false. The captured packets reach validation only through the
        /// qIvalidationhelpers list, which gets one entry when the case is selected and none
        /// otherwise.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bExecuteStatus = false;
            //Start the background service operations
            ObjComm.Start_Service(testCase.TestId);
            //Check if user has selected the GUI check box?

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the power transfer section's test with a BPP coil, then blocks in
                // waitforvalidMsgs until the status messages from AddStatusMsgs are seen or the
                // ten-minute delay passes.
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 2, 1, CoilType.BPP);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Whatever was captured is stored, even after a timeout, and ValidateTest only
                // checks that an entry exists.
                qIvalidationhelpers.Add(new QIvalidationhelper(
                    ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.kNone, testCase.TestResultObject.TestCoilType));

            }
            //Stopping the Background service
            ObjComm.Stop_Service(testCase.TestId);
            //Return 
            return bExecuteStatus;
        }
        /// <summary>
        /// This function will validate the test case qictrl packets
        /// </summary>
        public override bool ValidateTest()
        {
            //Return variable
            bool bValidateStatus = false;
            try
            {
                // An empty list means ExecuteTestcase skipped an unselected case, so the result
                // falls back to ManualVerify below.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Passes the result object's current result back into UpdateTestResult once
                    // ValidateSubtest has added its subtests through AddTest.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.ManualVerify);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are only logged, so the case keeps whatever result it had when the
                // exception was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                                $"{MethodBase.GetCurrentMethod().Name} {Ex}");

            }
            //Return bool
            return bValidateStatus;
        }
        
        /// <summary>
        /// Called by ValidateTest, not by the ValidateSubTest override further down, which only
        /// returns true. It records subtest 1 (enough phase packets) and, when phase messages
        /// exist, subtest 2 (CHS value range) on testobj.
        /// </summary>
        public void ValidateSubtest(QITestResult  testobj,QIvalidationhelper qiPktData)
        {
            QITestResult subTestresult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Power Transfer Phase", 1);
            QITestResult subTestresult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify CHS packet in Power Transfer Phase", 2);
            
            try
            {
                // A null result means no power transfer phase was found; that case is handled at
                // the bottom with a ManualVerify on subtest 1 only.
                QIPhaseControl PowerTrnsfrctrl = ObjComm.objhelper.GetMaxPhaseMsgs(qiPktData, Phase_Type.kPower_Transfer, MsgType.CRX_ATN, true);

                if (!(PowerTrnsfrctrl is null))
                {
                    List<QIMsg> CHSPkts = new List<QIMsg>();
                    // Only the first 500 phase packets are checked for CHS. For example, with 650
                    // logged packets, entries 0 to 499 are kept and subtest 1 passes; with 320,
                    // all 320 are kept and subtest 1 needs manual verification.
                    if(PowerTrnsfrctrl.qIMsgs.Count >= 500)
                    {
                        CHSPkts = PowerTrnsfrctrl.qIMsgs.GetRange(0, 500);
                        subTestresult1.UpdateTestResult(TestResult.PASS);
                        subTestresult1.UpdateTestDesc("TPT logged more than 500 data packets in Power Transfer phase");
                    }
                    else
                    {
                        CHSPkts.AddRange(PowerTrnsfrctrl.qIMsgs);
                        subTestresult1.UpdateTestResult(TestResult.ManualVerify);
                        subTestresult1.UpdateTestDesc(string.Format("TPT logged {0} data packets in Power Transfer phase",
                            PowerTrnsfrctrl.qIMsgs.Count));
                    }

                    // The timing covers the whole phase list, not the 500-packet window. If that
                    // list is empty, First() throws, the catch logs it, and no subtest is added.
                    ModuleHelperTPT.Map_TestResult_Timing(subTestresult1, PowerTrnsfrctrl.qIMsgs.First().dStartTime, PowerTrnsfrctrl.qIMsgs.Last().dStopTime);
                    testobj.AddTest(subTestresult1, true);

                    List<QIMsg> CHSmsg = CHSPkts.Where(x => x.msgType == MsgType.Charge_Status).ToList();

                    if (CHSmsg.Count > 0)
                    {
                        // Despite its name, this flag makes only the first in-range packet get
                        // mapped to subtest 2, so the report points at one example packet rather
                        // than all of them.
                        bool firstfail = true;
                        for (int i = 0; i < CHSmsg.Count; i++)
                        {
                            QIMsgElement ChargeStatus = ObjComm.objhelper.GetQIdecodedElement(CHSmsg[i].iMsgElements, MsgDecodedEnum.Charge_Status);
                            // For example, 85 and 0xFF both pass, while 101 or 200 falls through
                            // to the FAIL branch.
                            if ((ChargeStatus.ParamValue >= 0 && ChargeStatus.ParamValue <= 100) || ChargeStatus.ParamValue == 0xFF)
                            {
                                subTestresult2.UpdateTestResult(TestResult.PASS);
                                if (firstfail)
                                {
                                    firstfail = false;
                                    ObjComm.objhelper.UpdateTestResultswithMapping(subTestresult2, CHSmsg[i]);
                                }
                                continue;
                            }
                            else if (ChargeStatus.ParamValue != 0xFF)
                            {
                                // The first out-of-range value sets FAIL and ends the loop, so
                                // later packets cannot reset the result to PASS.
                                subTestresult2.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(subTestresult2, CHSmsg[i],
                                    $"Logged Charge Status value {ChargeStatus.ParamValue}, limit is 0 to 100 (inclusive) or is equal to 0xFF");
                                break;
                            }
                        }
                        // The summary text is written only when no packet failed; a failure keeps
                        // the message attached by the mapping call above.
                        if (subTestresult2.TestResult == TestResult.PASS)
                        {
                            subTestresult2.UpdateTestDesc("All Logged CHS values are in range of 0 to 100 (inclusive) or is equal to 0xFF.");
                        }
                        testobj.AddTest(subTestresult2, true);
                    }
                    else
                    {
                        // No CHS packets in the window counts as a pass, mapped to the span of the
                        // checked packets.
                        subTestresult2.UpdateTestResult(TestResult.PASS);
                        subTestresult2.UpdateTestDesc("TPT has not logged CHS data packets in Power transfer phase");
                        ObjComm.objhelper.UpdateTestResultswithMapping(subTestresult2,
                            CHSPkts?.FirstOrDefault()?.GlobalPktIndex ?? 0,
                            CHSPkts?.FirstOrDefault()?.dStartTime ?? 0,
                            CHSPkts?.LastOrDefault()?.dStopTime ?? 0
                            );
                        testobj.AddTest(subTestresult2, true);
                    }
                }
                else
                {
                    // Without a power transfer phase, subtest 2 is never created on testobj.
                    subTestresult1.UpdateTestResult(TestResult.ManualVerify);
                    subTestresult1.UpdateTestDesc("TPT didn't logged any Power transfer phase packets");
                    testobj.AddTest(subTestresult1, true);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                        $"{MethodBase.GetCurrentMethod().Name} {Ex}");
            }
        }
        /// <summary>
        /// Builds the progress messages that waitforvalidMsgs shows while waiting: one for the
        /// Control Error packet, as subtest 1, and one for the CHS packet, as subtest 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusElements = new List<StatusMessageElement>();

            StatusMessageElement element1 = new StatusMessageElement(MsgType.CET, false, (int)ComplianceSubtestEnum.kSubtestNumber_1, MsgDecodedEnum.PING, null);
            element1.strReceivedExpData = $"TPT logged Control error packet, PRx entered PT phase";
            element1.strNotreceivedExpData = $"TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            StatusElements.Add(element1);

            StatusMessageElement element2 = new StatusMessageElement(MsgType.Charge_Status, false, 2, MsgDecodedEnum.PING, null);
            element2.strReceivedExpData = $"TPT logged CHS packet";
            element2.strNotreceivedExpData = $"TPT yet to log CHS packet, please wait until PRx sends CHS packet!";
            StatusElements.Add(element2);

            StatusMessage Statusmsgs = new StatusMessage(StatusElements, 2);

            return Statusmsgs;
        }

        /// <summary>
        /// The remaining overrides are empty or return true, so they add no checks for this case.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {

            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
    }

    /// <summary>
    /// Checks that the tester sends at least 40 ATN response patterns for RP/0 in the power
    /// transfer phase, and that the receiver's Data Stream Response follows each one within 500
    /// (tatn).
    /// </summary>
    public class PRX_CPX_POW_S11_DSR_001 : TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_DSR_001()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool bExecuteStatus = false;
            //Start the background service operations
            ObjComm.Start_Service(testCase.TestId);
            //Check if user has selected the GUI check box?

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Same flow as the CHS case, but with a different test number in the section and
                // an EPP coil.
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 13, 1, CoilType.EPP);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(
                    ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.kNone, testCase.TestResultObject.TestCoilType));

            }
            //Stopping the Background service
            ObjComm.Stop_Service(testCase.TestId);
            //Return 
            return bExecuteStatus;
        }
        /// <summary>
        /// This function will validate the test case qictrl packets
        /// </summary>
        public override bool ValidateTest()
        {
            //Return variable
            bool bValidateStatus = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.ManualVerify);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                                $"{MethodBase.GetCurrentMethod().Name} {Ex}");

            }
            //Return bool
            return bValidateStatus;
        }
        /// <summary>
        /// Subtest 1 counts the ATN responses, capped at 40. Subtest 2 measures, for each response,
        /// the gap to the next Data Stream Response packet before the following response starts.
        /// </summary>
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper qiPktData)
        {
            QITestResult subTestresult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify 40 ATN response for RP/0", 1);
            QITestResult subTestresult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure tatn", 2);
            
            try
            {
                QIPhaseControl PowerTrnsfrctrl = ObjComm.objhelper.GetMaxPhaseMsgs(qiPktData, Phase_Type.kPower_Transfer, MsgType.CRX_ATN, false);

                if (!(PowerTrnsfrctrl is null))
                {
                    List<QIMsg> AllATNrespones = new List<QIMsg>();
                    
                    int passpercentage = 0;
                    int failpercentage = 0;

                    // FilterRP0ResponsePattern gets subtest 1 as well as the phase messages, so it
                    // may also write to that result.
                    List<QIMsg> AllInitialATNRespones = ObjComm.objhelper.FilterRP0ResponsePattern(PowerTrnsfrctrl.qIMsgs, subTestresult1);

                    // For example, 55 matches keep the first 40 and pass; 12 matches keep all 12
                    // and need manual verification.
                    if (AllInitialATNRespones.Count >= 40)
                    {
                        subTestresult1.UpdateTestResult(TestResult.PASS);
                        AllATNrespones = AllInitialATNRespones.Take(40).ToList();

                        ObjComm.objhelper.UpdateTestResultswithMapping(subTestresult1,
                            AllATNrespones?.FirstOrDefault()?.GlobalPktIndex ?? 0,
                            AllATNrespones?.FirstOrDefault()?.dStartTime ?? 0,
                            AllATNrespones?.LastOrDefault()?.dStopTime ?? 0,
                            "TPT transmitted 40 ATN response patterns");
                    }
                    else
                    {
                        subTestresult1.UpdateTestResult(TestResult.ManualVerify);
                        AllATNrespones = AllInitialATNRespones;
                        string dyn_msg = $"TPT transmitted {AllATNrespones.Count} ATN resposne packets";
                        // With zero responses there is nothing to map, so only the description is
                        // set.
                        if (AllATNrespones.Count>0)
                        {
                            ObjComm.objhelper.UpdateTestResultswithMapping(subTestresult1,
                            AllATNrespones?.FirstOrDefault()?.GlobalPktIndex ?? 0,
                            AllATNrespones?.FirstOrDefault()?.dStartTime ?? 0,
                            AllATNrespones?.LastOrDefault()?.dStopTime ?? 0,
                            dyn_msg);
                        }
                        else
                            subTestresult1.UpdateTestDesc(dyn_msg);
                    }
                    testobj.AddTest(subTestresult1, true);

                    // Holds the most recent measured gap; it stays -1 if no Data Stream Response
                    // is found.
                    double tdsr = -1.0D;
                    bool bsentatn = false;

                    
                    // At least two responses are needed before subtest 2 is measured; otherwise it
                    // is set to ManualVerify below.
                    if (AllATNrespones.Count > 1)
                    {
                        for (int j = 0; j < AllATNrespones.Count; j++)
                        {
                            double endMsgStartTime = 0;
                            // For the last response there is no next response, so the search
                            // window ends at the first INCORRECT_PACKET after it or, if none
                            // exists, at the start of the last phase message.
                            if (j == AllATNrespones.Count - 1)
                            {
                                var lstMessages = PowerTrnsfrctrl.qIMsgs.Find(x => x.msgType == MsgType.INCORRECT_PACKET && x.dStartTime > AllATNrespones.Last().dStartTime);
                                if (!(lstMessages is null))
                                    endMsgStartTime = lstMessages.dStartTime;
                                else
                                    endMsgStartTime = PowerTrnsfrctrl.qIMsgs.Last().dStartTime;
                            }
                            else
                                endMsgStartTime = AllATNrespones[j + 1].dStartTime;

                            // The search runs over every captured message, not only the phase
                            // list, but only within the gap between this response's end and
                            // endMsgStartTime.
                            var iATN = qiPktData.qIMsgs.Find(x => x.msgType == MsgType.Data_Stream_Response &&
                                                                x.dStartTime > AllATNrespones[j].dStopTime &&
                                                                x.dStopTime < endMsgStartTime);
                            if (!(iATN is null))
                            {
                                // For example, a response that stops at 1000.0 and a Data Stream
                                // Response that starts at 1320.0 give tdsr = 320, which counts as
                                // a pass.
                                tdsr = iATN.dStartTime - AllATNrespones[j].dStopTime;
                                if (tdsr <= 500.0D)
                                {
                                    passpercentage++;
                                }
                                else if (tdsr > 500.0D)
                                {
                                    failpercentage++;
                                }
                                
                            }
                            else
                            {
                                // A single missing Data Stream Response fails subtest 2 at once
                                // and skips the percentage evaluation below.
                                bsentatn = true;
                                subTestresult2.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(subTestresult2,AllATNrespones[j], $"PRx failed to send DSR packet after ATN message, tdsr = -1ms");
                                break;
                            }
                           
                        }
                        // With 40 responses and 2 gaps over 500, failindicator is 5.0 and the
                        // subtest passes; with 3 gaps it is 7.5 and fails, since the limit is
                        // strictly greater than 5.
                        var totalDSPkts = passpercentage + failpercentage;
                        double passindicator = ((double)passpercentage / totalDSPkts) * 100;
                        double failindicator = ((double)failpercentage / totalDSPkts) * 100;


                        if (!bsentatn)
                        {
                            double passtestpercentage = 0.0;
                            ObjComm.objhelper.UpdateTestResultswithMapping(subTestresult2,
                                                        AllATNrespones.Last().GlobalPktIndex,
                                                        AllATNrespones.First().dStartTime,
                                                        AllATNrespones.Last().dStartTime,
                                                        $"Pass percentage: {passindicator}%");
                                
                            if (failindicator>5)
                            {
                                // passtestpercentage holds the fail share when the test fails
                                // and the pass share when it passes. The tatn measurement
                                // records the last measured interval in milliseconds.
                                passtestpercentage = failindicator;
                                subTestresult2.UpdateTestResult(TestResult.FAIL);
                                subTestresult2.UpdateTestDesc(
                                        $"More than 5% of the measured time intervals satisfy tatn > 500ms");
                            }
                            else
                            {
                                passtestpercentage = passindicator;
                                subTestresult2.UpdateTestResult(TestResult.PASS);
                                subTestresult2.UpdateTestDesc(
                                        $"Measured time intervals satisfy 0 < tatn ≤ 500 ms");
                            }
                                

                            // Only added when every response had a Data Stream Response; it
                            // records the tdsr from the final loop iteration.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tatn, 0, tdsr * 1000, Measurement_Unit.time, Measurement_Unit_Prefix.milli));
                            
                        }
                        testobj.AddTest(subTestresult2, true);
                    }
                    else
                    {
                        subTestresult2.UpdateTestResult(TestResult.ManualVerify);
                        subTestresult2.UpdateTestDesc("TPT failed to transmit ATN response pattern");
                        testobj.AddTest(subTestresult2, true);
                    }

                }
                else
                {
                    // Here subtest 2 is not created, so the case reports only the missing power
                    // transfer phase.
                    subTestresult1.UpdateTestResult(TestResult.ManualVerify);
                    subTestresult1.UpdateTestDesc("Tester failed to enter power transfer, verify the setup and rerun");
                    testobj.AddTest(subTestresult1, true);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                        $"{MethodBase.GetCurrentMethod().Name} {Ex}");
            }
        }
        /// <summary>
        /// Supplies an empty status list, so waitforvalidMsgs gets no per-packet progress elements
        /// for this case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusElements = new List<StatusMessageElement>();

            StatusMessage Statusmsgs = new StatusMessage(StatusElements, 1);

            return Statusmsgs;
        }

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {

            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
    }
}
