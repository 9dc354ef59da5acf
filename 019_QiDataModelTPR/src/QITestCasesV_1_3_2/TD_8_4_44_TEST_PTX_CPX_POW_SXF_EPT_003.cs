/*
 * Runs an end-power compliance test case through the tester and grades the capture.
 * ExecuteTestcase opens the service. Only when the case is selected does it configure and start
 * the test, drive the initiate and response interactions, wait on the end-power status message and
 * store one QIvalidationhelper; the service is closed in both cases. ValidateTest() grades the
 * first stored helper, or marks the case OTHER_FAILURE when none exists, so ExecuteTestcase must
 * run first. Grading checks that the decoded end-power packet number is 4, that the attach phase's
 * Configuration packet starts within 60 of the preceding END_POWER message, and that the next ping
 * comes at least 1 after the EPT packet ends.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static AppFrameWork.StaticHelpers;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Each instance keeps its own tester connection and capture list between ExecuteTestcase and
    /// ValidateTest.
    /// </summary>
    class TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_003 : iTestCase
    {
        TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get => testObj;
            set => testObj = value;
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// ExecuteTestcase adds at most one helper per call, and only index 0 is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnpass = false;
            // Closed by Stop_Service at the end whether or not the case runs.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // An unselected case leaves the list empty, which ValidateTest reports as
            // OTHER_FAILURE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AdditionalOps = new List<byte>();
                // Selects this case's additional options; the result replaces the empty list
                // created above.
                AdditionalOps = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_POW_SXF_EPT_003, -1);
                ObjComm.StartTestCase_V_1_3(44, CoilType.Secondary, SectionID.SIS, false, true, AdditionalOps, false, -1, true, 5);
                ObjComm.Pol_UserInteractions(TestAction.Initiate, CoilType.Secondary, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Response, CoilType.Secondary, true, true);
                // Waits for the END_POWER_PACKET_TRANS status built by AddStatusMsgs before the
                // updated messages are collected.
                ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Secondary, CoilType.Secondary));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return blnpass;
        }

        public bool ValidateTest()
        {
            bool isATC_Passed = false;
            if (qIvalidationhelpers.Count > 0)
            {
                isATC_Passed = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the object holds after the sub-tests were added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.OTHER_FAILURE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return isATC_Passed;
        }

        /// <summary>
        /// Each step needs the lookup before it: without a ZA phase only test_1 is reported, and
        /// without the PTX_ENTER_ATTACH phase test_3 and test_2 are NO_DATA.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isATC_Passed = false;

            QITestResult test_1 = new QITestResult("TD_8_4_44 : Verify EPT/ov packet", 1);
            QITestResult test_2 = new QITestResult("TD_8_4_44 : Measure T_nextping", 2);
            QITestResult test_3 = new QITestResult("TD_8_4_44 : Measure Shutdown time", 3);
            // In either INBAND mode, the labels switch to TD_8_4_45; the checks are unchanged.
            if (QIHelper.QIAppmode == QIAppMode.INBAND || QIHelper.QIAppmode == QIAppMode.INBANDANDOUTBAND)
            {
                test_1 = new QITestResult("TD_8_4_45 : Verify EPT/ov packet", 1);
                test_2 = new QITestResult("TD_8_4_45 : Measure T_nextping", 2);
                test_3 = new QITestResult("TD_8_4_45 : Measure Shutdown time", 3);
            }
            // Exceptions are logged and the method returns; sub-results already added to qITest
            // are kept.
            try
            {
                double test_1_ret = 0;

                QIPhaseControl zoneDetection = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ZA, 0, ExpectedmsginPhase: MsgType.POWER_TRANSMISSION);
                if (zoneDetection != null)
                {
                    // The last POWER_TRANSMISSION message of the ZA phase is the reference for
                    // test_1 and for both T_nextping calculations.
                    var EPTpackets = zoneDetection.qIMsgs.FindAll(x => x.msgType == MsgType.POWER_TRANSMISSION).Last();
                    if (EPTpackets != null)
                    {
                        var EPT_OPT_ID = ObjComm.objhelper.GetQIdecodedElement(EPTpackets.iMsgElements, MsgDecodedEnum.END_POWER_MSG_PTNUMBER);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test_1, EPTpackets.GlobalPktIndex, EPTpackets.dStartTime, EPTpackets.dStopTime);
                        // Only a decoded packet number of 4 passes; any other value fails test_1,
                        // but the later checks still run.
                        if (EPT_OPT_ID.ParamValue == 4)
                        {
                            test_1.UpdateTestResult(TestResult.PASS);
                            test_1.UpdateTestDesc("Tester sent EPT/ov data packet at " + StaticHelpers.FormatTime(EPTpackets.dStartTime));
                        }
                        else
                        {
                            test_1.UpdateTestResult(TestResult.OTHER_FAILURE);
                            test_1.UpdateTestDesc("Tester unable to send EPT/ov data packet");
                        }
                        qITest.AddTest(test_1, true);

                        // The attach phase is searched from the ZA phase's index onward, expecting
                        // a Configuration message.
                        QIPhaseControl Phasea = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTX_ENTER_ATTACH, zoneDetection.index, 0, MsgType.Configuration);
                        if (Phasea != null)
                        {
                            var packet = Phasea.qIMsgs.Find(x => x.msgType == MsgType.Configuration);
                            // The END_POWER PTx message before the Configuration packet's index;
                            // its start time is the reference for the gap.
                            var prevPacket = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.END_POWER, MsgCategory.PTx_MSG, 0, packet.iMsgInd);
                            // test_3 is mapped to that END_POWER message's index and to the two
                            // start times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test_3, prevPacket.GlobalPktIndex, packet.dStartTime, prevPacket.dStartTime);
                            var time_elapsed = packet.dStartTime - prevPacket?.dStartTime;
                            // An END_POWER at 100.0 followed by a Configuration packet at 145.0
                            // gives 45, within 60, a pass; one at 175.0 gives 75, a failure.
                            double t_detach_end_EPT = 60;
                            if (time_elapsed > t_detach_end_EPT)
                            {
                                test_3.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                test_3.UpdateTestResult(TestResult.OTHER_FAILURE);
                            }
                            else
                            {
                                test_3.UpdateTestResult(TestResult.PASS);
                                test_3.UpdateTestDesc("BSUT detached within 1min after the start of CFG packet.");
                            }
                            qITest.AddTest(test_3, true);
                        }
                        else
                        {
                            test_3.UpdateTestResult(TestResult.NO_DATA);
                            test_3.UpdateTestDesc("Power transmitter failed to detach");
                            qITest.AddTest(test_3, true);

                        }

                        //Measure_Test_Data
                        var pkt = Phasea != null ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, Phasea.qIMsgs.First().dStopTime) : null;
                        if (pkt != null)
                        {
                            // With an EPT stop of 100.0 and a ping at 103.0 the result is 3, a
                            // pass; a value below 1 is recorded as NO_DATA here.
                            test_1_ret = pkt.dStartTime - EPTpackets.dStopTime;
                            if (test_1_ret >= 1) test_2.UpdateTestResult(TestResult.PASS); else test_2.UpdateTestResult(TestResult.NO_DATA);
                            test_2.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(test_1_ret) + ", Limit : >=1s");
                            // test_2 is mapped to the ping packet, with its start time used for
                            // both times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test_2, pkt.GlobalPktIndex, pkt.dStartTime, pkt.dStartTime);
                        }
                        else
                        {
                            if (Phasea != null)
                            {
                                test_1_ret = -1;
                                // With no ping, the last RTDataStore_Rect timestamp divided by
                                // 100000000.0 serves as the latest available time.
                                var timeavail = ((double)(FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 100000000.0));
                                var startTime = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.DETACHED);
                                if (startTime != null)
                                {
                                    // This reduces to the DETACHED assertion's start minus the EPT
                                    // stop, so a DETACHED at 103.0 after an EPT stop of 100.0
                                    // gives 3, a pass.
                                    test_1_ret = timeavail - (timeavail - startTime.dStartTime) - EPTpackets.dStopTime;
                                }
                                else
                                {
                                    // Without a DETACHED assertion, the full span up to the latest
                                    // available time is measured.
                                    test_1_ret = timeavail - EPTpackets.dStopTime;
                                }
                                if (test_1_ret >= 1)
                                {
                                    test_2.UpdateTestResult(TestResult.PASS);
                                    test_2.UpdateTestDesc("T_nextping is > 1sec");
                                }
                                else
                                {
                                    test_2.UpdateTestResult(TestResult.OTHER_FAILURE);
                                    test_2.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet");
                                }
                            }
                            else
                            {
                                test_2.UpdateTestResult(TestResult.NO_DATA);
                                test_2.UpdateTestDesc("Power transmitter failed to detach");
                            }
                        }
                        // test_2 is added on each path of this branch.
                        qITest.AddTest(test_2, true);

                    }
                    else
                    {
                        test_1.UpdateTestResult(TestResult.OTHER_FAILURE);
                        test_1.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                        qITest.AddTest(test_1, true);
                    }
                }
                else
                {
                    // Without a ZA phase, only test_1 is added to the results.
                    test_1.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                    test_1.UpdateTestResult(TestResult.OTHER_FAILURE);
                    qITest.AddTest(test_1, true);

                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return isATC_Passed;
        }

        /// <summary>
        /// Builds the single-element status that waitforvalidMsgs waits on: a POWER_TRANSMISSION
        /// message decoded as END_POWER_PACKET_TRANS, with the prompts for its arrival and absence.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsMsges = new List<StatusMessageElement>();
            StatusMessageElement st1 = new StatusMessageElement(MsgType.POWER_TRANSMISSION, false, 1, MsgDecodedEnum.END_POWER_PACKET_TRANS, null);
            st1.strReceivedExpData = "Tester sent EPT/ov data packet.";
            st1.strNotreceivedExpData = "Tester yet to send EPT/ov data packet, please adjust the coil!";
            stsMsges.Add(st1);
            StatusMessage sm = new StatusMessage(stsMsges, 1);
            return sm;
        }
    }
}
