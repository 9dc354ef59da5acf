/*
 * Runs one compliance test in which the tester repeats a single packet with payload 0x33 on a
 * timer, captures the session, and then grades it. ExecuteTestcase opens the service and stops
 * early if the test is not selected. Otherwise it arms the looped packet, starts the session on
 * Coil_6, waits for the checklist from AddStatusMsgs and stores the captured messages as one
 * QIvalidationhelper. ValidateTest later reads that first helper and adds sub-results for reaching
 * power transfer, for when the 0x33 control packet arrives after End_Power_Transfer, for the
 * spacing of control packets and for the responses to the first five of them.
 */
using System;

using System.Collections.Generic;
using LordeLix;
using QiDataResultsModel;
using AppFrameWork;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_40_TEST_PTX_CPX_POW_S15_DSR_001 : iTestCase
    {
        /// <summary>
        /// Starts null and is only assigned through this setter, so the caller must set it before
        /// ExecuteTestcase or ValidateTest, because both read TestId and TestResultObject from it.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase adds one helper per completed run, and ValidateTest only reads the entry
        /// at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_4_40_TEST_PTX_CPX_POW_S15_DSR_001()
        {
            // The comm object comes from GetTesterCommCfgObject rather than being built here. The
            // list starts empty so that ValidateTest can tell when nothing was captured.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool success = false;
            // The service is started before the selection check, so the unselected path below has
            // to stop it again before returning.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected == false)
            {
                ObjComm.Stop_Service(testCase.TestId);
                return success;
            }

            // One packet is looped. Its one-byte payload 0x33 is the same value that ValidateTest
            // later looks for as the ResponseCode of a control message.
            List<QiPacket> DC_RP_0 = new List<QiPacket>();
            QiPacket qiRP_0 = new QiPacket(3, 0, 0x15, 0, false, false);
            qiRP_0.payload = new List<byte>() { 0x33 };
            qiRP_0.PreambleCount = 0;
            DC_RP_0.Add(qiRP_0);

            // The previous test case state is cleared before the timed FFSK loop of DC_RP_0 is
            // armed, and both happen before StartTestCase_V_1_3.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
            ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.FFSK, DC_RP_0);


            // The session runs on Coil_6, while the communication check just below is given
            // Coil_1.
            CoilType reqcoil = CoilType.Coil_6;
            ObjComm.StartTestCase_V_1_3(40, reqcoil, SectionID.EMI_Test, true, false);

            ObjComm.Pol_UserInteractions(TestAction.Comm_Check, CoilType.Coil_1, true, true);
            ObjComm.Pol_UserInteractions(TestAction.Last_Minute_Instructions, reqcoil, true, true);

            // The wait is given iFWmsupdateCount and the checklist from AddStatusMsgs. Afterwards
            // Getupdatedmsgs supplies the messages, which are wrapped together with the subtest
            // and coil into the single helper that ValidateTest reads.
            ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount,AddStatusMsgs());
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Qi_V1_3_Extensions, reqcoil));

            ObjComm.Stop_Service(testCase.TestId);
            return success;
        }

        public bool ValidateTest()
        {
            bool success = false;
            // An empty list means ExecuteTestcase returned before storing a helper, for example
            // because the test was not selected, so the whole test is marked Aborted instead.
            if (qIvalidationhelpers.Count > 0)
            {
                success = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's current TestResult after the overload has added
                // its sub-results to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return success;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool success = false;


            try
            {
                // Sub-results are numbered 1 to 3. In the MULTIMPP modes the same checks are
                // relabelled TD_8_4_41 and keep the same numbers.
                QITestResult itest1 = new QITestResult("TD_8_4_40 : Verify Power Transfer Phase", 1);
                QITestResult itest2 = new QITestResult("TD_8_4_40 : Verify DSR/Poll packet", 2);
                QITestResult itest3 = new QITestResult("TD_8_4_40 : Verify Response of DSR/Poll packet", 3);

                if (QIHelper.QIAppmode == QIAppMode.MULTIMPP || QIHelper.QIAppmode == QIAppMode.MULTIMPP_Night)
                {
                    itest1 = new QITestResult("TD_8_4_41 : Verify Power Transfer Phase", 1);
                    itest2 = new QITestResult("TD_8_4_41 : Verify DSR/Poll packet", 2);
                    itest3 = new QITestResult("TD_8_4_41 : Verify Response of DSR/Poll packet", 3);
                }

                // A null phase means power transfer was never reached. In that case only
                // sub-result 1 is reported, as Aborted, and nothing else is checked.
                var qipc_powtransfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10);
                if (qipc_powtransfer != null)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(itest1, true);
                    var QI_EPT_0 = ObjComm.objhelper.GetExpectedQIMessage(qipc_powtransfer.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.Resaon, 0);
                    var qimsgg = ObjComm.objhelper.GetExpectedQIMessage(qipc_powtransfer.qIMsgs, MsgType.control, MsgDecodedEnum.ResponseCode, 0x033);
                    if (QI_EPT_0 != null)
                    {
                        if (qimsgg != null)
                        {
                            // Both bounds are exclusive, and a packet outside the window is marked
                            // Aborted rather than FAIL. Example: with End_Power_Transfer starting
                            // at 2.0, a packet at 4.5 passes, while packets at 3.0 or 7.0 are
                            // Aborted.
                            if (qimsgg.dStartTime < QI_EPT_0.dStartTime + 5 && 
                                qimsgg.dStartTime > QI_EPT_0.dStartTime + 1)
                                itest2.UpdateTestResult(TestResult.PASS);
                            else
                                itest2.UpdateTestResult(TestResult.Aborted);

                            itest2.UpdateTestDesc("DSR packet is observed at " + StaticHelpers.FormatTime(qimsgg.dStartTime, Units.MILLI) + " Limits[ " + StaticHelpers.FormatTime(QI_EPT_0.dStartTime + 1, Units.MILLI) + "~" + StaticHelpers.FormatTime(QI_EPT_0.dStartTime + 5, Units.MILLI) + " ]");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(itest2, qimsgg.GlobalPktIndex, qimsgg.dStartTime, qimsgg.dStopTime);

                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.Aborted);
                            itest2.UpdateTestDesc("Tester unable to send DSR/Poll data packet .");
                        }
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.Aborted);
                        itest2.UpdateTestDesc("Tester unable to send RP/0 data packet .");
                    }

                    // Every control message of the phase feeds both the spacing check on itest2
                    // and the per-packet response checks below. itest2 is only added after the
                    // spacing check, so that check also runs when the window check above ended
                    // Aborted.
                    var qimsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qipc_powtransfer.qIMsgs, MsgType.control);
                    ObjComm.objhelper.ValidateConsecutivePacketTiming(itest2, qimsgs, 3000, 2000);
                    qITest.AddTest(itest2, true);

                    // At least five control packets are needed. Exactly the first five are
                    // checked, and each one produces its own sub-result 3 entry.
                    if (qimsgs.Count >= 5)
                    {
                        for (int s = 0; s < 5; s++)
                        {
                            // A fresh result per packet keeps the five entries separate; reusing
                            // one object would add the same instance five times.
                            itest3 = new QITestResult("TD_8_4_40 : Verify Response of DSR/Poll packet", 3);

                            if (QIHelper.QIAppmode == QIAppMode.MULTIMPP || QIHelper.QIAppmode == QIAppMode.MULTIMPP_Night)
                                itest3 = new QITestResult("TD_8_4_41 : Verify Response of DSR/Poll packet", 3);

                            // The response is searched for among all messages of the power
                            // transfer phase.
                            var qiresponse = ObjComm.objhelper.GetQImessageResponse(qipc_powtransfer.qIMsgs, qimsgs[s], MsgDecodedEnum.Any);
                            if (qiresponse != null)
                            {
                                // A response of any of the four EHHO message types is a FAIL, and
                                // every other response type passes.
                                if (qiresponse != null && qiresponse.msgType == MsgType.EHHO_Start
                                    || qiresponse != null && qiresponse.msgType == MsgType.EHHO_End ||
                                    qiresponse != null && qiresponse.msgType == MsgType.EHHO_2 || qiresponse != null && qiresponse.msgType == MsgType.EHHO_1)
                                    itest3.UpdateTestResult(TestResult.FAIL);
                                else
                                    itest3.UpdateTestResult(TestResult.PASS);

                                itest3.UpdateTestDesc("Response generated for DSR/Poll data packet is "
                                    + qiresponse.msgType.ToString() + " at " + StaticHelpers.FormatTime(qiresponse.dStartTime,
                                    Units.MILLI));

                                ModuleHelperTPR.Map_TestResult_Index_Timing(itest3, qiresponse.GlobalPktIndex, qiresponse.dStartTime,
                                qiresponse.dStopTime);
                            }
                            else
                            {
                                // With no response, the entry is Aborted and mapped to the control
                                // packet's own index and timing instead.
                                itest3.UpdateTestResult(TestResult.Aborted);
                                itest3.UpdateTestDesc("No response is generated for DSR/Poll data packet at " + StaticHelpers.FormatTime(qimsgs[s].dStartTime,
                                    Units.MILLI));

                                ModuleHelperTPR.Map_TestResult_Index_Timing(itest3, qimsgs[s].GlobalPktIndex, qimsgs[s].dStartTime,
                                qimsgs[s].dStopTime);

                            }
                            qITest.AddTest(itest3, true);
                        }

                    }
                    else
                    {
                        // This is the itest3 created at the top, because the loop that replaces it
                        // did not run.
                        itest3.UpdateTestResult(TestResult.Aborted);
                        itest3.UpdateTestDesc("Tester failed to send atleast 5 DSR/Poll data packets");
                        qITest.AddTest(itest3, true);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.Aborted);
                    itest1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(itest1, true);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged. Sub-results already added stay in qITest, later
                // ones are never added, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FULL, testCase.TestId + "--> ValidateTest()" + ex);
            }






            return success;
        }

        /// <summary>
        /// Builds the checklist used by the wait in ExecuteTestcase: a Control_Error entry numbered
        /// 1 and a control packet entry numbered 2. The count 2 is passed along with the list and
        /// matches its length.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> temp = new List<StatusMessageElement>();
            temp.Add(new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Any)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!",
            });

            temp.Add(new StatusMessageElement(MsgType.control, false, 2, MsgDecodedEnum.Any)
            {
                strReceivedExpData = "Tester sent DSR/poll data packet.",
                strNotreceivedExpData = "Tester yet to send DSR/poll data packet, please adjust the coil!",
            });
            return new StatusMessage(temp, 2);
        }
    }


}
