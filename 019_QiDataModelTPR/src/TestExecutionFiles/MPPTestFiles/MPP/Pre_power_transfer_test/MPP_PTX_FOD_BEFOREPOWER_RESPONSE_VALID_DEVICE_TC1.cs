/*
 * Runs one MPP pre-power-transfer test: the operator is guided through placing and powering the
 * PTx, the tester applies a load at a percentage of potential power, and the captured Qi traffic
 * is then graded. ExecuteTestcase drives the hardware and stores one validation helper with the
 * captured messages, ValidateTest hands that helper to ValidateSubTest, and ValidateSubTest builds
 * seven numbered sub-results and adds those it reaches to the test result object. The percentOfPP
 * field is written during execution and read during validation, so both must run on the same
 * instance and in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using static QiDataModelTPR.ModuleHelperTPR;
using System.Runtime.Remoting;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Pre_power_transfer_test
{
  
    #region "LISTEN FOR MPP DEVICE WITH ALL CC CHANGES --TC1"
    /// <summary>
    /// Verdicts are reported through testCase.TestResultObject and its added sub-tests; the boolean
    /// returns of the overrides stay at their initial false in every path shown here.
    /// </summary>
    public class MPP_PTX_FOD_BEFOREPOWER_RESPONSE_VALID_DEVICE_TC1 : QiDataModelTPR.TestExecutionFiles.TCExecutionAbstract
    {
        /// <summary>
        /// Percentage of potential power taken from the sub-test ID of the test case enum; zero
        /// makes ValidateSubTest skip the measured PRECT check and treat test4 as passed without
        /// adding it.
        /// </summary>
        int percentOfPP = 0;
        /// <summary>
        /// No pre-execution steps are needed for this case.
        /// </summary>
        public override void PreExecutionCheck()
        {
            return;
        }

        /// <summary>
        /// Always lets execution proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {           

            bool isTrue = false;
            #region "Execute Test Case"
            // The service is started for every run and stopped at the end, even when the test case
            // is not selected, so capture work is bracketed by Start_Service and Stop_Service.
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType PSU_Coil = CoilType._360KHz;
                // Position text shown to the operator in the placement prompt, looked up from the
                // test case enum.
                string strpos = CommonHelper.GetPositionInfo_MPP(testCase.TestCaseEnum);

                // Both prompts are modal, so the PTx is unpowered and placed before the tester
                // load and MPP sequence are configured.
                FWAppObj.FWHost.ShowMessage("Ensure PTx is powered off and click OK", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                FWAppObj.FWHost.ShowMessage($"Place the PTx on the TPR at position {strpos} and click OK", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                // Must be set before validation runs, because ValidateSubTest uses it to derive
                // the expected PRECT.
                percentOfPP =  EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(percentOfPP);               
                // Starts the MPP sequence on the 360 kHz coil in the phase named for a PTx that
                // does not enter the power profile level 1 state.
                ObjComm.startTestCase_MPP(3, PSU_Coil, MPP_TestCase_Phase.PTX_DOES_NOT_ENTER_POWER_PROFILE_LEVEL1_STATE);
                // Saves the popup setting and disables popups around the power cycle so it runs
                // without operator dialogs; the saved value is restored right after, so the global
                // setting is unchanged once this block ends.
                bool entryMode = CommonHelper.Enable_Popup;
                CommonHelper.Enable_Popup = false;
                ObjComm.Pol_UserInteractions(TestAction.PowerOFF, PSU_Coil);
                ObjComm.Pol_UserInteractions(TestAction.PowerON, PSU_Coil);
                CommonHelper.Enable_Popup = entryMode;
                // The PTx is only powered after the tester side has been power cycled, so its
                // first ping is captured from the start.
                FWAppObj.FWHost.ShowMessage("Power on the PTx and click OK", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount);
                // Only one helper is added per run; ValidateTest reads index 0, so the captured
                // messages are graded against the Class0Primary subtest on the 360 kHz coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Class0Primary,PSU_Coil));

            }
            ObjComm.Stop_Service(testCase.TestId, null);
            #endregion
            return isTrue;
        }

        public override bool ValidateTest()
        {
           
            bool isTrue = false;
            #region "Validate Test Case"
            // An empty helper list means ExecuteTestcase either was not selected or did not store
            // a capture, so the whole case fails with a setup message.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Fail1);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            #endregion
            return isTrue;
        }

        /// <summary>
        /// Grading is a chain of lookups, each depending on the previous one: power transfer phase,
        /// the ping phase before it, the ECAP packet, absence of an EPT phase, load-end and
        /// stabilization assertions, PRECT, then the PLA and offset checks. The first missing link
        /// adds a failing sub-result and skips everything after it.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool isTrue = false;
            #region "Validate SubTest Case"
            try
            {

                #region "TEST OBJECT VARIABLES"
                // The second constructor argument numbers the sub-results 1 to 7; test0 to test6
                // map to these numbers in order.
                QITestResult test0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID
                                    + " : Establish communication with PTx", 1);

                QITestResult test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID
                                                    + " : Verify Control Stabilized", 2);

                QITestResult test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID
                                + " : Verify power signal maintained", 3);

                QITestResult test3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID
                                                    + " : Verify PLA response", 4);

                QITestResult test4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID
                                                    + " : Verify PRECT", 5);

                QITestResult test5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID
                                               + " : Verify Preceived application after Control is stabilized", 6);

                QITestResult test6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID
                                                    + " : Monitor PLA responses for atleast 1 minute", 7);

                #endregion

                {

                    // Looks for the power transfer phase identified by an Extended Identification
                    // message; without it no later check can run and only test0 is reported.
                    QIPhaseControl iphase_360Khz_PowerTransfer1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Extended_Identification, 0);

                    if (iphase_360Khz_PowerTransfer1 != null)
                    {
                        // The ping phase preceding the power transfer phase, searched back from
                        // its index, is where the ECAP packet is expected.
                        QIPhaseControl iphase_modkCollection = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, iphase_360Khz_PowerTransfer1.index);
                        if (iphase_modkCollection != null)
                        {
                            QIMsg msgECAP = iphase_modkCollection.qIMsgs.Find(x => x.msgType == MsgType.Extended_Power_Receiver_Capabilities);
                            if (msgECAP != null)
                            {
                                // The ECAP received-power field is the reference for the dynamic
                                // PRECT limit below.
                                double Expected_received_power = msgECAP.iMsgElements.GetMsgElement(MsgDecodedEnum.ECAP_ReceivedPower).DecodedVal;

                                // An EPT phase with End Power Transfer after the power transfer
                                // phase means the PTx removed the power signal; finding none is
                                // what passes test2.
                                QIPhaseControl iphase_ppp = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.EPT, iphase_360Khz_PowerTransfer1.index, 0, MsgType.End_Power_Transfer, 0);

                                if(iphase_ppp==null)
                                {
                                    test2.UpdateTestResult(TestResult.Pass1);
                                    test2.UpdateTestDesc("PTx does not remove the power signal");
                                    testobj.AddTest(test2, TestAddOptions.UseTestResultVal);
                                    // MPP_LOAD_END marks the end of the tester's load ramp;
                                    // stabilization is only searched after it.
                                    AssersionMsg msgLOadEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MPP_LOAD_END);                                    

                                    if (msgLOadEnd != null)
                                    {
                                        // Find control Stabilize
                                        QIMsg QIMsg_Stabilize = null;

                                        // Takes the first rectifier-voltage-stable assertion whose
                                        // start time is later than the load end; earlier stable
                                        // assertions are ignored.
                                        AssersionMsg msg_Stabilize = QIPktData.FWassersionMsgs.Find(x => x.dStartTime>msgLOadEnd.dStartTime &&  (x.msgType == MsgType.Protocol_RxVoltageStable) );
                                        if(msg_Stabilize==null)
                                        {
                                            test1.UpdateTestResult(TestResult.Fail1);
                                            test1.UpdateTestDesc("Control not stabilized after Load ramp, Verify setup and rerun");
                                            testobj.AddTest(test1, TestAddOptions.UseTestResultVal);
                                            return isTrue;
                                        }

                                        test1.UpdateTestResult(TestResult.Pass1);
                                        
                                        // The stabilization time is tied to the XCE packet that
                                        // precedes the stable assertion within the power transfer
                                        // phase; its start time anchors the PRECT sampling and the
                                        // K offset search.
                                        QIMsg_Stabilize = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(iphase_360Khz_PowerTransfer1.qIMsgs,msg_Stabilize);

                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test1, QIMsg_Stabilize.GlobalPktIndex, QIMsg_Stabilize.dStartTime, QIMsg_Stabilize.dStopTime,"Control Stabilized at "+ StaticHelpers.FormatTime( QIMsg_Stabilize.dStartTime));
                                        testobj.AddTest(test1, TestAddOptions.UseTestResultVal);
                                        
                                        double vRectavg = 0, vInputAVg = 0, vRect = 0, vIn = 0, tref = 0;
                                        // Only vRect, vIn and tref are used below; vRect is the
                                        // value compared against the limit and vIn and tref are
                                        // passed as the mapping span.
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(QIMsg_Stabilize.dStartTime, out vRectavg, out vInputAVg, out vRect, out vIn, out tref);

                                        if (percentOfPP != 0)
                                        {
                                            //Dynamic PRECT Calculation
                                            double expectedPrectVal = Expected_received_power * percentOfPP / 100;
                                            // Passes when measured PRECT is at least 95 percent of
                                            // the expected value. Example: ECAP received power 15
                                            // with percentOfPP 50 gives expected 7.5, so the limit
                                            // is 7.5 - 0.375 = 7.125 and vRect 7.2 passes while
                                            // 7.0 fails.
                                            if (vRect >= expectedPrectVal - expectedPrectVal * 0.05)
                                                test4.UpdateTestResult(TestResult.Pass1);
                                            else
                                                test4.UpdateTestResult(TestResult.Fail1);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test4, QIMsg_Stabilize.GlobalPktIndex, vIn, vIn + tref, " Measured Prect is " + vRect.ToString("##.###")+"W");
                                            testobj.AddTest(test4, TestAddOptions.UseTestResultVal);
                                        }
                                        else
                                            test4.TestResult= TestResult.Pass1;

                                        // The PLA and offset checks only run when test4 passed,
                                        // either measured or set directly for a zero percentage.
                                        if (test4.TestResult == TestResult.Pass1)
                                        {
                                            List<QIMsg> _PLA_QIMsgs = new List<QIMsg>();

                                            // The first K offset assertion after stabilization
                                            // sets the start of the PLA window; without it the
                                            // offset check fails and validation stops.
                                            AssersionMsg msg_ExpectedOffset = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > QIMsg_Stabilize.dStartTime && x.msgType == MsgType.MPP_MODULATION_SET_K_OFFSET);
                                            if (msg_ExpectedOffset == null)
                                            {
                                                test5.UpdateTestResult(TestResult.Fail1);
                                                test5.UpdateTestDesc("Tester unable to apply offsets");
                                                testobj.AddTest(test5, TestAddOptions.UseTestResultVal);
                                                return isTrue;
                                            }
                                            // PLA packets are the PPP_PTHL messages in the power
                                            // transfer phase that start after that first offset.
                                            _PLA_QIMsgs = iphase_360Khz_PowerTransfer1.qIMsgs.FindAll(x => x.msgType == MsgType.PPP_PTHL && x.dStartTime > msg_ExpectedOffset.dStartTime);
                                            QIMsg _qimsg_responce = null;
                                            List<AssersionMsg> _recentOffsetAssersionMsgs = new List<AssersionMsg>();
                                            bool isPLAResponseOBserved = false;                                            
                                            double SentPLA_ReceivedPoweroffset = 0;
                                            double PLAreplyTime = 0;

                                            // Get the max and min throttling period and Measurement period
                                            double Max_Throttlingperiod, Min_Throttlingperiod, MeasurementPeriod;
                                            // The throttling and measurement periods are read here
                                            // but are not used by the checks that follow.
                                            ObjComm.obj_MPPhelper.getThrottleMeasuringTiming(out Max_Throttlingperiod, out Min_Throttlingperiod, out MeasurementPeriod);


                                            // Each PLA packet in time order is checked for an
                                            // offset before it and for a PTx reply; the loop stops
                                            // at the first NAK.
                                            for (int i = 0; i < _PLA_QIMsgs.Count; i++)
                                            {
                                                //Finding the last K offset before PLA packet here 
                                                if (test5.TestResult == TestResult.NA)
                                                {
                                                    // The search only runs while test5 still reports NA,
                                                    // so the list holds the offsets preceding the latest
                                                    // PLA packet examined; the offset validation below
                                                    // reads its last entry.
                                                    _recentOffsetAssersionMsgs = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < _PLA_QIMsgs[i].dStartTime && x.msgType == MsgType.MPP_MODULATION_SET_K_OFFSET);
                                                    if (_recentOffsetAssersionMsgs.Count == 0)
                                                    {
                                                        test5.UpdateTestResult(TestResult.Fail1);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test5, _PLA_QIMsgs[i], "TPR failed to apply offset");
                                                        testobj.AddTest(test5, TestAddOptions.UseTestResultVal);
                                                    }
                                                }
                                                // finding response for each message
                                                _qimsg_responce = ObjComm.obj_MPPhelper.GetQImessageResponse(iphase_360Khz_PowerTransfer1.qIMsgs, _PLA_QIMsgs[i], MsgDecodedEnum.Optional_Power_Profile_Level);

                                                // ACK replies leave test3 untouched; any reply at
                                                // all marks that the PTx responded, and a NAK
                                                // records test3 as Disabled and ends the scan.
                                                if (_qimsg_responce != null)
                                                {
                                                    isPLAResponseOBserved = true;
                                                    if (_qimsg_responce.msgType == MsgType.PLA_ACK)
                                                    { }  // All ACK good case 
                                                    else if (_qimsg_responce.msgType == MsgType.PLA_NAK)
                                                    {
                                                        test3.UpdateTestResult(TestResult.Disabled);
                                                        ModuleHelperTPR.Map_TestResult_Timing(test3, _qimsg_responce.dStartTime, _qimsg_responce.dStopTime);
                                                        test3.UpdateTestDesc("NAK response observed for PLA packet");
                                                        break; // bad case, Not checking futher once hit
                                                    }
                                                }
                                            }
                                            // The span is from the first PLA start to the last PLA
                                            // stop and must reach 60 to count as one minute of
                                            // monitoring. Example: first start 12.0 and last stop
                                            // 65.5 give 53.5, so test6 fails.
                                            if (_PLA_QIMsgs.Count > 0)
                                            {                                               
                                                if (Math.Abs(_PLA_QIMsgs.Last().dStopTime - _PLA_QIMsgs.First().dStartTime) <60)
                                                {
                                                    test6.UpdateTestResult(TestResult.Fail1);
                                                    test6.UpdateTestDesc("TPR unable to monitor PLA packets for at least 1 minute after stabilizing.");
                                                    // The mapped packet index is the last reply found in
                                                    // the loop, or the first PLA packet when no reply
                                                    // was found.
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test6, (_qimsg_responce ?? _PLA_QIMsgs.First()).GlobalPktIndex,  _PLA_QIMsgs.First().dStartTime,  _PLA_QIMsgs.Last().dStopTime, "");
                                                
                                                }
                                                else
                                                {
                                                    test6.UpdateTestResult(TestResult.Pass1);
                                                    ModuleHelperTPR.Map_TestResult_Timing(test6, _PLA_QIMsgs.First().dStartTime, _PLA_QIMsgs.Last().dStopTime);
                                                    test6.UpdateTestDesc("TPR monitored PLA packets for at least 1 minute after stabilizing.");
                                                }
                                            }
                                            else
                                            {
                                                test6.UpdateTestResult(TestResult.Fail1);
                                                test6.UpdateTestDesc("TPR unable to monitor PLA packets for at least 1 minute.");
                                            }
                                            // A Fail1 or Disabled test3 from the loop is kept;
                                            // otherwise the verdict comes from whether any reply
                                            // was observed.
                                            if ((test3.TestResult != TestResult.Fail1) && (test3.TestResult != TestResult.Disabled))
                                            {
                                                if (isPLAResponseOBserved == false)
                                                {
                                                    test3.UpdateTestResult(TestResult.Fail1);
                                                    test3.UpdateTestDesc("PTx response not observed for PLA packets");
                                                }
                                                else if (_PLA_QIMsgs.Count > 0)
                                                {
                                                    test3.UpdateTestResult(TestResult.Pass1);
                                                    test3.UpdateTestDesc("PTx responded with ACK or ATN for all PLA packets without Throttling");
                                                }
                                                else
                                                {
                                                    test3.UpdateTestResult(TestResult.Fail1);
                                                    test3.UpdateTestDesc("PLA packet not found after applying offset");
                                                }
                                            }                                          

                                            // Expected received-power offset value; the
                                            // description reports the sent and expected values in
                                            // mW.
                                            int _MppModulationsetKOffset = 72;
                                            // Validate Offset values
                                            if (test5.TestResult != TestResult.Fail1)
                                            {
                                                // Uses the offset list left by the loop, so an empty
                                                // list leaves test5 unreported.
                                                if (_recentOffsetAssersionMsgs.Count > 0)
                                                {
                                                    // Reads the most recent offset in the list built during
                                                    // the PLA scan. The matching reply time is returned
                                                    // but not used for the verdict.
                                                    ObjComm.obj_MPPhelper.getOffsetValue(_recentOffsetAssersionMsgs.Last(), out SentPLA_ReceivedPoweroffset, out PLAreplyTime);
                                                    // An exact match with 72 passes; any other value
                                                    // records test5 as Disabled instead of Fail1.
                                                    if (SentPLA_ReceivedPoweroffset == _MppModulationsetKOffset)
                                                    {
                                                        test5.UpdateTestResult(TestResult.Pass1);
                                                    }
                                                    else
                                                    {
                                                        test5.UpdateTestResult(TestResult.Disabled);
                                                    }
                                                    // Maps test5 to the first PPP_PTHL message whose
                                                    // message index follows the offset assertion used
                                                    // above.
                                                    QIMsg recvdpkt_with_test3Timing = QIPktData.qIMsgs.Find(x => x.iMsgInd > _recentOffsetAssersionMsgs.Last().iMsgInd && x.msgType == MsgType.PPP_PTHL);
                                                    if (recvdpkt_with_test3Timing != null)
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test5, recvdpkt_with_test3Timing, "");
                                                    test5.UpdateTestDesc(string.Format("TPR sent PLA Received power {0}mW offset, Expected offset {1}mw", SentPLA_ReceivedPoweroffset, _MppModulationsetKOffset));
                                                    testobj.AddTest(test5, TestAddOptions.UseTestResultVal);

                                                }
                                            }
                                            // test6 is added whenever its verdict was set by the
                                            // span check above; test3 is added in every path that
                                            // reaches this point.
                                            if (test6.TestResult != TestResult.NA)
                                                testobj.AddTest(test6, TestAddOptions.UseTestResultVal);

                                            testobj.AddTest(test3, TestAddOptions.UseTestResultVal);
                                        }
                                    }
                                    else
                                    {
                                        // Without the load-end assertion the stabilization and
                                        // later checks cannot be placed in time, so only test1 is
                                        // reported.
                                        test1.UpdateTestResult(TestResult.Fail1);
                                        test1.UpdateTestDesc("Load ramp was not complete, verify setup and rerun");
                                        testobj.AddTest(test1, TestAddOptions.UseTestResultVal);
                                    }
                                }
                                else
                                {
                                    test2.UpdateTestResult(TestResult.Disabled);
                                    // Maps test2 to the first message of the EPT phase and reports
                                    // its start time as when power was removed.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test2, iphase_ppp.qIMsgs.First() , "DUT removed the power signal at "+ StaticHelpers.FormatTime(iphase_ppp.qIMsgs.First().dStartTime));
                                    testobj.AddTest(test2, TestAddOptions.UseTestResultVal);
                                }

                            }
                            else
                            {
                                // Without ECAP there is no received-power reference, so validation
                                // stops with test4 failed.
                                test4.UpdateTestResult(TestResult.Fail1);
                                test4.UpdateTestDesc("PTx failed to send ECAP packet");
                                testobj.AddTest(test4, TestAddOptions.UseTestResultVal);
                            }

                        }
                        else
                        {
                            // A missing ping phase before power transfer is reported under test4
                            // as a failed 360 kHz negotiation phase entry.
                            test4.UpdateTestResult(TestResult.Fail1);
                            test4.UpdateTestDesc("PTx failed to enter 360kHz Negotiation phase");
                            testobj.AddTest(test4, TestAddOptions.UseTestResultVal);
                        }
                    }
                    else
                    {
                        // test0 is only added when it fails; a found power transfer phase adds no
                        // test0 result.
                        test0.UpdateTestResult(TestResult.Fail1);
                        test0.UpdateTestDesc("PTx failed to enter 360kHz Power transfer phase");
                        testobj.AddTest(test0, TestAddOptions.UseTestResultVal);
                    }
                }
            }
            #endregion
            catch (Exception ex)
            {
                // Exceptions are only logged; sub-results already added to testobj stay, and the
                // rest are not reported.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return isTrue;
        }

        #endregion
    }
}
