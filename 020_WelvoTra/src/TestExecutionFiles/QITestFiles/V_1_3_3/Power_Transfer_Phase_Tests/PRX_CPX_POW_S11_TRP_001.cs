/*
 * Times how often the receiver repeats RP/1 Received Power packets after a reference Control
 * Error. It passes when no more than 20% of the measured intervals exceed 500 ms. ExecuteTestcase
 * starts compliance section 31 subtest 1 on the MP1 coil, waits using the two expected-message
 * elements from AddStatusMsgs, and stores the capture in qIvalidationhelpers. ValidateTest passes
 * the first stored capture to ValidateSubtest. That method finds the reference, collects later
 * RP/1 packets, times ten intervals, and records one sub-result plus a measurement on the test
 * case.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_TRP_001 : TCExecutionAbstract
    {
        private const CoilType ComplianceCoilType = CoilType.TPT_MP1;

        #region Construction
        public PRX_CPX_POW_S11_TRP_001()
        {
            // Constructing the case sets the static pTPhaseCheck flag on ModuleHelperTPT, which is
            // state shared beyond this instance.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #endregion

        #region Execution Function
        public override bool ExecuteTestcase()
        {
            bool IsexecStatus = false;
            // Start_Service and Stop_Service bracket the method whether or not the case is
            // selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Compliance_Section, 31, 1, ComplianceCoilType);
                // The wait is bounded by the 10-minute timing parameter and is given the Control
                // Error and Received Power elements built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only this single helper, at index 0, is validated later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Wait, testCase.TestResultObject.TestCoilType));
            }


            ObjComm.Stop_Service(testCase.TestId);

            // Never set, so false is returned; the verdict is held in TestResultObject.
            return IsexecStatus;
        }
        #endregion

        #region Validation function
        public override bool ValidateTest()
        {
            bool IsValStatus = false;
            try
            {
                // The list is empty when the case was not selected, and that is reported as Not
                // Tested with a rerun hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TR_Not_Tested);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return IsValStatus;
        }

        /// <summary>
        /// isvalidated is never set to true, so callers always get false. Each branch that
        /// completes without throwing writes the outcome to oTestResult and adds it to testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isvalidated = false;
            double temp_time = 0;
            int int_passcount = 0;
            // ltime and the pass/fail counters collect every interval, including the first one,
            // which runs from the Control Error to the first RP/1 packet.
            int int_failcount = 0;
            List<double> ltime = new List<double>();
            QITestResult oTestResult = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify the time interval satisfy treceived ≤ 500 ms", 0);

            try
            {
                // The reference is the first Control Error whose decoded control error code has
                // ParamValue 0; messages lacking that decoded element are skipped.
                QIMsg SRQEnQIMsg = QiPktData.qIMsgs.Where(x => x.msgType == MsgType.Control_Error)
                    .Select(x => new { Msg = x, Element = ObjComm.objhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.ControlErrorCode_2071_Decoded) })
                    .Where(x => x.Element != null && x.Element.ParamValue == 0).Select(x => x.Msg).FirstOrDefault();
                if (SRQEnQIMsg != null)
                    {
                    // Only Received Power packets with a higher iMsgInd than the reference are
                    // considered. Of those, only the ones whose decoded RP field equals 1 are
                    // kept, in logged order.
                    List<QIMsg> RP1QIMsgWORPx = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.ReceivedPower && x.iMsgInd > SRQEnQIMsg.iMsgInd);
                    List<QIMsg> firstRP1QIMsgs = RP1QIMsgWORPx?.Where(msg =>
                    {
                        QIMsgElement ele = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.RPPacketDecoded_2072_Decoded);
                        return ele == null ? false : ele.DecodedVal == 1;
                    }).ToList();
                    if (firstRP1QIMsgs != null && firstRP1QIMsgs.Count > 0)
                        {
                        List<QIMsg> ls_minTimeDif = new List<QIMsg>();
                        List<QIMsg> ls_maxTimeDif = new List<QIMsg>();
                        double lmin = 0, lmax = 0;
                        QIMsg Qi_Temp = firstRP1QIMsgs[0];
                        // The first interval runs from the reference's stop time to the first RP/1
                        // start time; later intervals run start to start. The 0.5 threshold
                        // matches the 500 ms in the description, so times are in seconds.
                        double timediff = Qi_Temp.dStartTime - SRQEnQIMsg.dStopTime;
                        ltime.Add(timediff);
                        if (timediff <= 0.5) { int_passcount++; } else { int_failcount++; }
                        // lmin and lmax both start at the first interval, so both checks below
                        // hold and both extreme pairs start as the reference plus the first RP/1.
                        lmin = timediff; lmax = timediff;
                        if (timediff <= lmin)
                        {
                            lmin = Math.Min(lmin, timediff);
                            ls_minTimeDif = new List<QIMsg>() { SRQEnQIMsg, Qi_Temp };
                        }
                        if (timediff >= lmax)
                        {
                            lmax = Math.Max(lmax, timediff);
                            ls_maxTimeDif = new List<QIMsg>() { SRQEnQIMsg, Qi_Temp };
                        }
                        var rp1tempcount = 10;
                        // Fewer than 10 RP/1 packets marks Not Tested and ends validation without
                        // a pass/fail verdict.
                        if (firstRP1QIMsgs.Count < 10)//less than 10 RP/1 shouldn't be validated
                                {
                            oTestResult.UpdateTestResult(TestResult.TR_Not_Tested);
                            oTestResult.UpdateTestDesc($"Received RP/1 packet count is {firstRP1QIMsgs.Count}");
                            
                            if(firstRP1QIMsgs.Count >0)
                                ModuleHelperTPT.Map_TestResult_Index_Timing(oTestResult, firstRP1QIMsgs.First().GlobalPktIndex, firstRP1QIMsgs.First().dStartTime, firstRP1QIMsgs.Last().dStopTime);

                            rp1tempcount = firstRP1QIMsgs.Count;
                            testobj.AddTest(oTestResult);
                            return isvalidated;
                        }
                        // rp1tempcount is still 10 here, so only the first ten RP/1 packets are
                        // timed. i runs from 0 to 8, giving nine start-to-start intervals, and
                        // breaks at i = 9; with the first interval that makes ten in all.
                        for (int i = 0; i < rp1tempcount; i++)
                        {
                            QIMsg Qi_QIMsg = firstRP1QIMsgs[i];
                            if (rp1tempcount <= (i + 1)) break;
                            QIMsg Qi_tempcompmsg = firstRP1QIMsgs[i + 1];
                            temp_time = Qi_tempcompmsg.dStartTime - Qi_QIMsg.dStartTime;
                            ltime.Add(temp_time);
                            if (temp_time <= 0.5) { int_passcount++; } else { int_failcount++; }
                            // Ties replace the stored pair because the checks use <= and >=, so
                            // the latest interval holding an extreme value is the one reported.
                            if (temp_time <= lmin)
                            {
                                lmin = Math.Min(lmin, temp_time);
                                ls_minTimeDif = new List<QIMsg>() { Qi_QIMsg, Qi_tempcompmsg };
                            }
                            if (temp_time >= lmax)
                            {
                                lmax = Math.Max(lmax, temp_time);
                                ls_maxTimeDif = new List<QIMsg>() { Qi_QIMsg, Qi_tempcompmsg };
                            }
                        }
                        double totknt = int_passcount + int_failcount;
                        // Both percentages are truncated to int. With ten intervals, 8 passing and
                        // 2 failing give failval 20, which is not above 20 and passes; 7 and 3
                        // give 30 and fail.
                        int passval = (int)(100 * int_passcount / totknt);
                        int failval = (int)(100 * int_failcount / totknt);
                        // criteriaval holds the failing percentage on Fail and the passing
                        // percentage on Pass, so the recorded measurement means different things
                        // depending on the verdict.
                        double criteriaval = 0;
                        // Fails only when more than 20% of intervals exceed 0.5 s, so exactly 20%
                        // still passes.
                        if (failval > 20)
                        {
                            criteriaval = failval;
                            oTestResult.UpdateTestResult(TestResult.TR_FAIL);
                            oTestResult.UpdateTestDesc("More than 20% of the measured time intervals satisfy treceived > 500 ms.");
                        }
                        else
                        {
                            criteriaval = passval;
                            oTestResult.UpdateTestResult(TestResult.TR_PASS);
                            oTestResult.UpdateTestDesc("More than 80% of the measured time intervals satisfy  treceived ≤ 500 ms.");
                        }
                        //MEASURMENT
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.MT_PRX_CPX_POW_treceived_Msmnt, 0, criteriaval, Measurement_Unit.Unit_Less, Measurement_Unit_Prefix.Unit_Prefix_Empty));
                        // Hands all collected intervals, passval and the minimum and maximum pairs
                        // to the helper for reporting.
                        ObjComm.objhelper.Treceived_MinMax(oTestResult, ltime, passval, ls_minTimeDif, ls_maxTimeDif);
                        // The mapped range runs from the first to the last RP/1 packet found,
                        // which can extend past the ten used for timing.
                        ModuleHelperTPT.Map_TestResult_Index_Timing(oTestResult, firstRP1QIMsgs.First().GlobalPktIndex, firstRP1QIMsgs.First().dStartTime, firstRP1QIMsgs.Last().dStopTime);
                        testobj.AddTest(oTestResult);
                        }
                        else
                        {
                        // Reached when no Received Power packet after the reference decodes to 1.
                        oTestResult.UpdateTestResult(TestResult.TR_Not_Tested);
                        oTestResult.UpdateTestDesc(@"RP/1 data packet is missing");
                        testobj.AddTest(oTestResult);
                        }
                   }
                else
                {
                    // No Control Error with a code value of 0 was found in the capture.
                    oTestResult.UpdateTestResult(TestResult.TR_Not_Tested);
                    oTestResult.UpdateTestDesc(@"SRQ/en data packet is missing");
                    testobj.AddTest(oTestResult);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return isvalidated;
        }

        /// <summary>
        /// Builds two expected-message elements, a Control Error and then a Received Power, each
        /// with text for the logged and not-yet-logged states. The StatusMessage is built with 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Control_Error, false, 1)
            {
                strReceivedExpData = $"TPT logged Control error packet, PRx entered PT phase",
                strNotreceivedExpData = $"TPT yet to log Control error packet, please wait until PRx sends Control error packet!"
            };
            statusMessageElements.Add(statusMessageElement);

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.ReceivedPower, false, 2)
            {
                strReceivedExpData = $"TPT logged RP8 packet",
                strNotreceivedExpData = $"TPT yet to log RP8 packet, please wait until PRx sends RP8 packet!"
            };
            statusMessageElements.Add(statusMessageElement1);

            return new StatusMessage(statusMessageElements, 2);
        }
        #endregion

        #region Other functions 
        /// <summary>
        /// These overrides either do nothing or return true; ValidateTest uses the lower-case
        /// ValidateSubtest rather than the ValidateSubTest override.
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
        #endregion
    }
}
