/*
 * Checks that the receiver sent at least one SignaltoRXOn packet whose RequestingRXOn element
 * decodes to 2 before the anchor packet of the negotiation phase. It also checks that each such
 * packet carries an NGMParameterSRQRpr value of 49 (0x31). ExecuteTestcase starts and stops the
 * service around a single capture and stores it in a QIvalidationhelper, and the parameterless
 * ValidateTest validates the first stored helper. Two sub-results are built, itest1 for the
 * packet's presence and itest2 for its parameter, and itest2 is reached only after itest1 has
 * passed. Missing phase data marks the whole test Blocked instead.
 */
using AppFrameWork;
using static WelvoTra.ModuleHelperTPT;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PRX_CPX_NEG_S07_RPR_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Turns on negPhaseCheck in the inherited testSpecificPhaseCheck; nothing else is
        /// initialised.
        /// </summary>
        public PRX_CPX_NEG_S07_RPR_001()
        {
            testSpecificPhaseCheck.negPhaseCheck = true;
        }
        /// <summary>
        /// The capture is stored only for a selected test, while Stop_Service runs either way. An
        /// unselected test therefore reaches ValidateTest with no helpers and is reported
        /// NOT_EXECUTED. Returns false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            var ret = false;
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.PT_NP_PROT_9_1_1, 3, 1, CoilType.MP_Coil_Simulator_Config6_5W_Performance);
                ObjComm.waitforvalidMsgs(PHASE_MSG_COUNT_10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return ret;
        }

        /// <summary>
        /// Only the first helper is checked. The result object's current TestResult is then passed
        /// back through UpdateTestResult, so the overall verdict follows what the overload set.
        /// </summary>
        public override bool ValidateTest()
        {
            bool ret = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return ret;
        }

        /// <summary>
        /// Returns false on every path, including the early return on a wrong parameter and a
        /// caught exception; the verdicts are carried by itest1, itest2 and testobj.
        /// </summary>
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;


            #region Check for messages Between CFG and SRQ failure and vice versa are not part of FSK sequence

            // Both sub-results are created up front, but each is added to testobj only on the
            // branches that reach it.
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/rpr data packet with parameter 0x31 ", 2);
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/rpr data packet", 1);
            try
            {
                // A null phase means the receiver never reached negotiation, and the test is
                // Blocked.
                var currNegphase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, MsgType.Identification, false);

                if (currNegphase != null)
                {
                    // The anchor is the first SignaltoRXOn whose RequestingRXOn exists and decodes
                    // to 0; the search for the wanted packets is limited to what comes before it.
                    QIMsg calibPoint_per = currNegphase.qIMsgs.Find(x => x.msgType == MsgType.SignaltoRXOn && x.iMsgElements != null && x.iMsgElements.Count > 0 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.RequestingRXOn)!=null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.RequestingRXOn).DecodedVal == 0);

                    // The comparison is strict, so the anchor itself is excluded; with no anchor,
                    // every incoming packet of the phase is searched.
                    var preCalibMessages = calibPoint_per != null ? currNegphase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Incoming && x.dStartTime < calibPoint_per.dStartTime) : currNegphase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Incoming);


                    if (preCalibMessages.Count > 0)
                    {
                        // Collects every packet before the anchor whose RequestingRXOn decodes to
                        // 2; packets without decoded elements are skipped rather than throwing.
                        var SRQrpr = preCalibMessages.FindAll(x => x.msgType == MsgType.SignaltoRXOn && x.iMsgElements != null && x.iMsgElements.Count > 0 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.RequestingRXOn)!=null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.RequestingRXOn).DecodedVal == 2);

                        if (SRQrpr.Count > 0)
                        {
                            itest1.UpdateTestResult(TestResult.PASS);
                            // The mapping spans from the first to the last matching packet, and
                            // the text gives the count, for example "TPT logged 3 SRQ/rpr data
                            // packets".
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest1, SRQrpr.First().GlobalPktIndex, SRQrpr.First().dStartTime, SRQrpr.Last().dStopTime, "TPT logged " + SRQrpr.Count + " SRQ/rpr data packets");
                            testobj.AddTest(itest1, true);
                            // value is declared outside the loop. A packet without an
                            // NGMParameterSRQRpr element is therefore judged on the previous
                            // packet's value, or on 0 if it is the first. Example: 49 followed by
                            // a packet with no element passes both, while a first packet with no
                            // element gives 0 and fails.
                            double value = 0;
                            foreach (var msg in SRQrpr)
                            {
                                QIMsgElement i = msg.iMsgElements?.GetMsgElement(MsgDecodedEnum.NGMParameterSRQRpr);
                                if (i != null)
                                {
                                    value = i.DecodedVal;
                                }
                                // 49 is 0x31, the value named in the pass text, and the comparison
                                // is exact on the decoded double.
                                if (value == 49)
                                {
                                    itest2.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    itest2.UpdateTestResult(TestResult.FAIL);
                                    // The cast to long drops any fraction before hex formatting,
                                    // so a decoded 48 prints as 0x30. The first mismatch adds
                                    // itest2 and returns, leaving later packets unchecked.
                                    ObjComm.objhelper.UpdateTestResultswithMapping(itest2, msg, string.Format("TPT logged SRQ/rpr with parameter as 0x{0:X}", (long)value));
                                    testobj.AddTest(itest2, true);
                                    return ret;
                                }
                            }
                            // Reached only when no packet mismatched, so PASS here means every
                            // collected packet carried 0x31.
                            if (itest2.TestResult == TestResult.PASS)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest2, SRQrpr.First().GlobalPktIndex, SRQrpr.First().dStartTime, SRQrpr.Last().dStopTime, "TPT logged all SRQ/rpr with parameter as 0x31");
                                testobj.AddTest(itest2, true);
                            }
                        }
                        else
                        {
                            // With no matching packet, itest1 fails and itest2 is never added.
                            itest1.UpdateTestResult(TestResult.FAIL);
                            itest1.UpdateTestDesc("TPT failed to log SRQ/rpr data packet",-1);
                            testobj.AddTest(itest1, true);
                        }
                    }
                    else
                    {
                        // No incoming packets before the anchor blocks the whole test, and neither
                        // sub-result is added.
                        testobj.UpdateTestDesc("TPT failed to log data packets in Negotiation Phase",-1);
                        testobj.UpdateTestResult(TestResult.Blocked);
                    }
                }
                else
                {
                    testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun",-1);
                    testobj.UpdateTestResult(TestResult.Blocked);
                }
            }
            catch (Exception ex)
            {

                // The exception is only logged, and any sub-results already added stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Run, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return ret;
            #endregion

        }

        /// <summary>
        /// Returns a StatusMessage with no elements for waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> stmsg = new List<StatusMessageElement>();
            return new StatusMessage(stmsg, 1);
        }
        public override void PreExecutionCheck()
        {
           
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Returns true without checking anything; validation runs through the public two-argument
        /// ValidateTest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            
        }
    }
}
