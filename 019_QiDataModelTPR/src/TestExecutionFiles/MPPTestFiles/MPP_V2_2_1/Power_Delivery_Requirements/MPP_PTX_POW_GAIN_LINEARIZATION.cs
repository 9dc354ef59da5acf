/*
 * Checks the transmitter's power-gain linearization over two sequences using the 15W
 * gain-linearization coil. ExecuteTestcase configures the PowerDelivery15W phase with case number
 * 2, places the coil through _25wCTSPlaceCoilPTX_Popup, waits, and stores the captured messages in
 * a validation helper. ValidateSubTest finds where each sequence stabilises, then
 * validate_Equation walks the firmware assertion messages after that point. It reads the target,
 * before and after Vrect values and compares |∆Vrect/(Vrect_target − Vrect) − g_target| with 0.4.
 * Both subtest results are attached to the case result even if validation throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_GAIN_LINEARIZATION : TCExecutionAbstract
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
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);

            // Only a selected case is configured and captured. Otherwise ValidateTest sees no
            // helper and reports QiLidFod.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region MPP 15 Testcase
                // This coil type, unlike the 25W headroom cases, is passed to setup, to the
                // placement popup and to the helper.
                CoilType Ctype = CoilType.PTx_GainLinearization15Watt;
                //To configure WPC test app execution                
                //To set 25W power for base, if coil send RX power request
                //To update testcase coil type at subtest, from Normative table
                //To update testcase msg predicate                

                ObjComm.startTestCase_MPP_25W(2, Ctype,
                    MPP_TestCase_Phase_25W.PowerDelivery15W, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoils);

                // Placement goes through this popup call instead of the PlaceCoil interaction used
                // in the 25W headroom cases.
                ObjComm._25wCTSPlaceCoilPTX_Popup(Ctype);
                //To wait for all required xids to capture all rx msgs
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx, Ctype));
                #endregion
            }

            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }

        public override bool ValidateTest()
        {
            bool status = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Here ValidateSubTest adds two subtest results to the result object. The overall
                // result is then re-applied from TestResult.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //For overal testCase result                    
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.QiLidFod);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }


            return status;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;

            // Both subtest results are created up front with indexes 1 and 2, so the finally block
            // can attach them even when a later step throws. validate_Equation fills in their
            // outcome.
            var wtest_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :  Verify |∆Vrect_1 / (Vrect_target_1- Vrect_1)- g_target_1| " , 1);
            var wtest_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :  Verify |∆Vrect_2 / (Vrect_target_2- Vrect_2)- g_target_2| " , 2);


            try
            {

                int stopImsIndex = QiPktData.FWassersionMsgs.LastOrDefault().iMsgInd;

                // Item2 of the returned tuple is used as the "stable" flag and Item3 as the
                // message where sequence 1 stabilised. Both are consumed by validate_Equation.
                var xce_stable_1 = ObjComm.obj_MPPhelper.PowerStabilisesOrNotInPhase(wtest_1, QiPktData.qIMsgs, QiPktData.FWassersionMsgs,
                    XceIdealOrTimeoutSequence.Ideal_XCE_Sequence1
                    , false, ElectricalMetrics.TransmitWindowStability, true);

                // Sequence 2 is evaluated before either equation check because its stable message
                // marks where the search for sequence 1 must end.
                var xce_stable_2 = ObjComm.obj_MPPhelper.PowerStabilisesOrNotInPhase(wtest_2, QiPktData.qIMsgs, QiPktData.FWassersionMsgs,
                    XceIdealOrTimeoutSequence.Ideal_XCE_Sequence2,
                    false, ElectricalMetrics.TransmitWindowStability, true);

                // Sequence 1 uses g_target 0.5, and its message window is bounded above by
                // sequence 2's stable message when that one was found.
                validate_Equation(QiPktData, wtest_1, xce_stable_1, xce_stable_2,true);
                // The default tuple has Item2 false, so sequence 2 is bounded by the last
                // assertion message and uses g_target 0.25.
                validate_Equation(QiPktData, wtest_2, xce_stable_2, new ValueTuple<bool, bool, QIMsg>(), false);
              
            }
            catch (Exception e)
            {
                // An exception here is only logged. The finally block still attaches both subtests
                // with whatever state they reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e);

            }
            finally
            {
                //For each subtest result
                testobj.AddTest(new List<QITestResult>() { wtest_1,wtest_2});
            }

            return status;
        }

        /// <summary>
        /// Judges one sequence and writes the outcome to itest. is1stSeq selects the label and
        /// g_target. xce_stable_1 gives the start message, and xce_stable_2, when its Item2 is
        /// true, gives the exclusive end of the search. Each missing message ends the method with a
        /// QiLidFod description. When xce_stable_1.Item2 is false, itest is left as created.
        /// Exceptions are logged, not rethrown.
        /// </summary>
        private void validate_Equation(QIvalidationhelper QiPktData, QITestResult itest, ValueTuple<bool, bool, QIMsg> xce_stable_1, ValueTuple<bool, bool, QIMsg> xce_stable_2,bool is1stSeq)
        {
            try
            {
                double g_target_compare=0;
                string Seq_str= "";
                
                // The default upper bound is the index of the last assertion message. If the list
                // is empty, this access throws and the catch logs it.
                int stopImsIndex = QiPktData.FWassersionMsgs.LastOrDefault().iMsgInd;

                // Sequence 1 compares against 0.5 and sequence 2 against 0.25. The same 0.4
                // threshold applies to both.
                if (is1stSeq)
                {
                    Seq_str = "1";
                    g_target_compare = 0.5f;
                }
                else if(!is1stSeq)
                {
                    Seq_str = "2";
                    g_target_compare = 0.25f;
                }
                

                // Narrowing the window to the next sequence's stable message stops sequence 1 from
                // picking up messages that belong to sequence 2.
                if (xce_stable_2.Item2) stopImsIndex = xce_stable_2.Item3.iMsgInd;
                double vreect_target, vreect_before1;
                double thresholdto_compare = 0.4;
                if (xce_stable_1.Item2)
                {
                    // Find returns the first message in list order whose index lies strictly
                    // between the stable message and stopImsIndex and whose type matches. All
                    // later searches start after this message.
                    var Setloaddone = QiPktData.FWassersionMsgs.Find(x => (x.iMsgInd > xce_stable_1.Item3.iMsgInd) && (int)x.msgType == (int)MSGHDRMSGIDS.MSGHDRMSGID_0xFFF && x.iMsgInd < stopImsIndex);
                    if (Setloaddone == null)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.QiLidFod, "Load dump not completed", xce_stable_1.Item3, -1, -1);
                        return;
                    }


                    // The first matching message after the load step supplies both Vrect_target
                    // (element 0217) and the Vrect before the change (element 02C7).
                    var Vreect_Vrectset = QiPktData.FWassersionMsgs.Find(x => (x.iMsgInd > Setloaddone.iMsgInd) && (int)x.msgType == (int)MsgDecodedEnum.MSGHDRMSGID_0217 && x.iMsgInd < stopImsIndex);

                    if (Vreect_Vrectset != null)
                    {
                         vreect_target = Vreect_Vrectset.assertionMsgElements.GetMsgElement((MsgDecodedEnum)MSGHDRMSGIDS.MSGHDRMSGID_0217).DecodedVal;
                         vreect_before1 = Vreect_Vrectset.assertionMsgElements.GetMsgElement((MsgDecodedEnum)MSGHDRMSGIDS.MSGHDRMSGID_02C7).DecodedVal;


                        // The next message of the same type after that one supplies Vrect_after
                        // from its 02C7 element. The target is not re-read from it.
                        var Vreect_vrect_after1_target = QiPktData.FWassersionMsgs.Find(x => (x.iMsgInd > Vreect_Vrectset.iMsgInd) && (int)x.msgType == (int)MsgDecodedEnum.MSGHDRMSGID_0217 && x.iMsgInd < stopImsIndex);
                        if (Vreect_vrect_after1_target != null)
                        {
                            double vreect_after1 = Vreect_vrect_after1_target.assertionMsgElements.GetMsgElement((MsgDecodedEnum)MSGHDRMSGIDS.MSGHDRMSGID_02C7).DecodedVal;
                            // Example: target 9 V, before 5 V, after 7 V gives ∆ = 2 V. Then
                            // 2/(9−5) = 0.5, and |0.5 − 0.5| = 0, which passes for sequence 1. For
                            // sequence 2, |0.5 − 0.25| = 0.25 ≤ 0.4 also passes. If the after
                            // value is 9 V, |1 − 0.5| = 0.5 fails sequence 1.
                            double vreect_target_vreect_after1 = vreect_after1 - vreect_before1;
                            //|∆Vrect_1/(Vrect_target_1 - Vrect_1)-g_target_1 | <= Threshold
                            double actualvalue_to_compare = Math.Abs(vreect_target_vreect_after1 / (vreect_target - vreect_before1) - g_target_compare);
                            // The check is inclusive, so a deviation of exactly 0.4 passes. If the
                            // target equals the before value, the double division gives infinity
                            // or NaN, the comparison is false, and the subtest fails.
                            bool testsignal_value = actualvalue_to_compare <= thresholdto_compare;
                            // The raw values are written first. UpdateTestResultDescWithMapping
                            // then sets PASS or FAIL, with the formula and the deviation, mapped
                            // to the message that supplied the target.
                            itest.UpdateTestDesc("Vrect_target_" + Seq_str + ": " + vreect_target + "V" +
                                "\r\nVrect_" + Seq_str + ": " + vreect_before1 + "V" +
                                "\r\nVrect_after" + Seq_str + ": " + vreect_after1 + "V" +
                                "\r\n∆Vrect_" + Seq_str + ": " +  vreect_target_vreect_after1 + "V" +
                                "\r\ng_target_" + Seq_str + ": " + g_target_compare
                                );
                            if (testsignal_value)
                                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.PASS, "|∆Vrect_" + Seq_str + " / " + "(Vrect_target_" + Seq_str + "- Vrect_" + Seq_str + ")- g_target_" + Seq_str + "|: " + actualvalue_to_compare + " <= " + thresholdto_compare, Vreect_Vrectset);
                            else
                                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, "|∆Vrect_" + Seq_str + " / " + "(Vrect_target_" + Seq_str + "- Vrect_" + Seq_str + ")- g_target_" + Seq_str + "|; " + actualvalue_to_compare + " > " + thresholdto_compare, Vreect_Vrectset);

                            // The stored measurement is the deviation value, not a Vrect reading,
                            // timestamped with the start time of the message that supplied
                            // Vrect_after.
                            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.VRect_mv, Vreect_vrect_after1_target.dStartTime.ToString(), actualvalue_to_compare, Measurement_Unit.Volt, Measurement_Unit_Prefix.milli));
                        }
                        else
                        {
                            // The target was found but no later message supplied Vrect_after, so
                            // the result is mapped to the load-step message.
                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.QiLidFod, "Unable to measure Vrect_after1 in sequence-" + Seq_str + ". Verify setup and rerun", Setloaddone);

                        }
                    }
                    else
                    {
                        // No message after the load step supplied the target, so neither Vrect
                        // value for this sequence can be read.
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.QiLidFod, "Unable to measure Vrect_target_" + Seq_str + " and Vrect_" + Seq_str + " in sequence-" + Seq_str + ". Verify setup and rerun", Setloaddone);

                    }
                    
                }
               


            }

            catch (Exception e)
            {
                // Only the exception message is logged. itest keeps whatever description and
                // result were set before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + e.Message);

            }

        }
    }
}
