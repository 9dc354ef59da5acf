/*
 * Runs a power transfer phase test that measures tdelay and counts control error packets.
 * ExecuteTestcase starts section QEN_PT_MIN subsection 29 on the SRC_LSMPT coil, waits using the
 * RP3 status message from AddStatusMsgs, and stores one helper. ValidateTest, which must run
 * afterwards, passes that helper to ValidateSubtest. ValidateSubtest takes the attach/detach
 * message range from the full capture and measures tdelay from the command messages. It then caps
 * the RP3 packets at 200 and hands them to UpdateTdelay_MinMAx for the timing result. It can also
 * write a CSV file.
 */
using AppFrameWork;
using Newtonsoft.Json;
using WelvoTra.TestExecutionFiles.QITestFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Diagnostics.PerformanceData;
using System.Linq;
using System.Text;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_TIM_003 : TCExecutionAbstract
    {
        /// <summary>
        /// Sets the same static phase-check flag on construction, before any capture runs.
        /// </summary>
        public PRX_CPX_POW_S11_TIM_003()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRes = false;

            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.QEN_PT_MIN, 29, 1, CoilType.SRC_LSMPT);
                // Messages are read only after waitforvalidMsgs returns, either when the RP3
                // status is met or after the ten-minute delay.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only index 0 of this list is read later. If nothing is stored here, ValidateTest
                // reports TDSK.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return bRes;
        }//ExecuteTestcase()

        public override bool ValidateTest()
        {
            bool bRes = false;

            try
            {
                // An empty list means nothing was captured, and the test is reported as TDSK with
                // a rerun hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    //Validate each subtest
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    // Update Test Results here
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }

                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TDSK);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the method name and swallowed, so results set
                // before the throw are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Aggregate, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return bRes;
        }//ValidateTest()

        /// <summary>
        /// ValidateTest calls this method directly. It adds result_CEPack and result_RPPack when
        /// RP3 commands are found, and otherwise adds only result_PT as TDSK.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRes = false;

            QITestResult result_PT = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", 0);
            QITestResult result_RPPack = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify that a Power Receiver does not send a next data packet too early", 1);
            QITestResult result_Tdelay = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure tdelay", 2);
            QITestResult result_CEPack = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify minimum CE data packets", 3);

            try
            {
                // When the Is_LS_MPP property is true, the CSV file is written. The cast throws if
                // the value is not a boxed bool.
                bool bSubTestRes = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Is_LS_MPP);
                StringBuilder sb_values = new StringBuilder();
                double dTdelay = 0;
                // The maximum number of control error packets passed on to the timing check.
                int iMaxCECount = 200;
                bool MinDelayFailed = true;

                // Works from QiPktData.allmgs rather than from one phase's messages. A null result
                // goes to the TDSK branch at the end.
                List<iMsg> attachDetachPairMaxMsgs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (attachDetachPairMaxMsgs != null)
                {
                    // Only Command-category messages are used for the tdelay measurement and the
                    // RP3 search.
                    List<iMsg> Attach_Detach_Objects_L = attachDetachPairMaxMsgs.FindAll(v => v.msgCategory == MsgCategory.Command);

                    _ = Attach_Detach_Objects_L.Count;
                    // Passes result_Tdelay, the command messages, the helper's qIMsgs, the
                    // starting value 0 and the shared measurement list. The value it returns is
                    // later passed to UpdateTdelay_MinMAx.
                    dTdelay = ModuleHelperTPT.MeasureTdelay(result_Tdelay, Attach_Detach_Objects_L, QiPktData.qIMsgs, dTdelay, testCase.m_MeasurementObj);

                    List<iMsg> controlError_L = (Attach_Detach_Objects_L.FindAll(x => x.msgType == MsgType.RP3)) ?? new List<iMsg>();
                    if (controlError_L != null && controlError_L.Count > 0)
                    {
                        List<iMsg> considerablePkts = new List<iMsg>();
                        string text = "";
                        // With 250 RP3 packets, the first 200 are kept and the result is FR. With
                        // 120, all are kept and the result is TDSK. In both cases the mapping
                        // spans from the first to the last of all logged RP3 packets.
                        if (controlError_L.Count >= iMaxCECount)
                        {
                            considerablePkts = controlError_L.Take(iMaxCECount).ToList();
                            result_CEPack.UpdateTestResult(TestResult.FR);
                            text = $"TPT logged more than {iMaxCECount} CE data packets";
                        }
                        else
                        {
                            considerablePkts.AddRange(controlError_L);
                            result_CEPack.UpdateTestResult(TestResult.TDSK);
                            text = $"TPT logged {controlError_L.Count} CE data packets";
                        }
                        // First and Last cannot throw here, because the enclosing check requires
                        // at least one RP3 packet.
                        ObjComm.objhelper.UpdateTestResultswithMapping(result_CEPack, controlError_L.First().GlobalPktIndex, controlError_L.First().dStartTime, controlError_L.Last().dStopTime, text);
                        testobj.AddTest(result_CEPack);

                        // Receives the capped packet list, the full command list, the measured
                        // tdelay, MinDelayFailed (still true at this point) and the shared
                        // measurement list.
                        ObjComm.objhelper.UpdateTdelay_MinMAx(result_RPPack, considerablePkts, Attach_Detach_Objects_L, dTdelay, MinDelayFailed, testCase.m_MeasurementObj);
                        testobj.AddTest(result_RPPack);

                        if (bSubTestRes)
                        {
                            // The file is the test case short name plus _tdelay_tcontrol.csv under
                            // ReferenceData. Any existing file at that path is overwritten.
                            var path = $"{FWAppObj.FWHost.DirTempreport}\\ReferenceData\\{testCase.TestCaseEnum.GetTestCaseShortNameFromEnum()}_tdelay_tcontrol.csv";

                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(path))
                            {
                                sw.WriteLine($"Control Error Stop time (sec), Next Data packet Start time (sec), tdelay_tcontrol (sec)");
                                sw.WriteLine(sb_values);
                            }
                        }
                    }
                    else
                    {
                        // The commands contain no RP3 packet, which is reported the same way as a
                        // missing attach/detach range.
                        result_PT.UpdateTestResult(TestResult.TDSK);
                        result_PT.UpdateTestDesc("TPT didn't logged Control error packet");
                        testobj.AddTest(result_PT);
                    }
                }
                else
                {
                    // No attach/detach range was found, so tdelay is not measured and only the
                    // TDSK phase result is added.
                    result_PT.UpdateTestResult(TestResult.TDSK);
                    result_PT.UpdateTestDesc("TPT didn't logged Control error packet");
                    testobj.AddTest(result_PT);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Aggregate, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }

            return bRes;
        }//ValidateSubtest()

        /// <summary>
        /// Builds the single RP3 control error status element used during the capture, with the
        /// texts for the logged and not-yet-logged states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement sc_Statusmessage_PowerTransferPhase = new StatusMessageElement(MsgType.RP3, false, 1, MsgDecodedEnum.logging_mppPTControlErrorPacket);
            sc_Statusmessage_PowerTransferPhase.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            sc_Statusmessage_PowerTransferPhase.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            StatusMsgs.Add(sc_Statusmessage_PowerTransferPhase);


            return new StatusMessage(StatusMsgs, 1);
        }

        #region "Non implemented methods"
        public override void PreExecutionCheck()
        {
            // Not Needed for this test.
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// ValidateTest does not call this override; ValidateSubtest above does the work.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        { }
        #endregion
    }
}
