/*
 * Runs one compliance test case through the tester and grades the messages it captures.
 * ExecuteTestcase opens the service. When the case is selected, it configures and starts the test,
 * drives the initiate and response interactions, waits for an end-power status message and stores
 * one QIvalidationhelper built from the updated messages; the service is closed either way.
 * ValidateTest() grades the first stored helper, or marks the whole case OTHER_FAILURE when none
 * was stored, so ExecuteTestcase has to run first. Grading adds up to three sub-results to the
 * case's result object: the end-power packet number, the gap between the last END_POWER message
 * and the next Configuration packet, and the time until the next ping.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.Linq;
using static AppFrameWork.StaticHelpers;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Each instance keeps its own tester connection and capture list, which carry one run's
    /// messages from ExecuteTestcase to ValidateTest.
    /// </summary>
    class TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_002 : iTestCase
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
            /// ExecuteTestcase adds at most one helper per call, and ValidateTest reads only index
            /// 0, so only the first helper ever added is graded.
            /// </summary>
            private List<QIvalidationhelper> _qivalidation = null;

            public List<QIvalidationhelper> qIvalidationhelpers
            {
                get { return _qivalidation; }
                set { _qivalidation = value; }
            }
        

        public TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnpass = false ;
            // Paired with Stop_Service below, which runs whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // When the case is not selected, nothing is added to qIvalidationhelpers, and
            // ValidateTest then records OTHER_FAILURE with the re-run hint.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AdditionalOps = new List<byte>();
                // The returned list replaces the empty one created above and is passed on to
                // StartTestCase_V_1_3.
                AdditionalOps = ObjComm.EnumDecodeV_1_3( AdditionalTestcasesEnum_V_1_3 .TEST_PTX_CPX_POW_SXF_EPT_002, -1);
                ObjComm.StartTestCase_V_1_3(44, CoilType.Secondary, SectionID.SIS, false, true, AdditionalOps, false, -1, true, 330);
                ObjComm.Pol_UserInteractions(TestAction.Initiate, CoilType.Secondary, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Response, CoilType.Secondary, true, true);
                // Waits on the status message built by AddStatusMsgs, counting from the tester's
                // current iFWmsupdateCount.
                ObjComm.waitforvalidMsgs(10, 360, ObjComm.iFWmsupdateCount, AddStatusMsgs());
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
                // Re-applies the result the object holds once the sub-tests have been added to it.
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
        /// Later steps depend on earlier lookups: test_3 and test_2 are reached only when a ZA
        /// phase with a POWER_TRANSMISSION message exists, and the ping search for test_2 also
        /// needs the PTX_ENTER_ATTACH phase found for test_3.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isATC_Passed = false;

            QITestResult test_1 = new QITestResult("TD_8_4_44 : Verify EPT/ot packet", 1);
            QITestResult test_2 = new QITestResult("TD_8_4_44 : Measure T_nextping", 2);
            QITestResult test_3 = new QITestResult("TD_8_4_44 : Measure Shutdown time", 3);
            // In either INBAND mode, the three sub-results are relabelled TD_8_4_45, while their
            // numbers and checks stay the same.
            if (QIHelper.QIAppmode == QIAppMode.INBAND || QIHelper.QIAppmode == QIAppMode.INBANDANDOUTBAND)
            {
                test_1 = new QITestResult("TD_8_4_45 : Verify EPT/ot packet", 1);
                test_2 = new QITestResult("TD_8_4_45 : Measure T_nextping", 2);
                test_3 = new QITestResult("TD_8_4_45 : Measure Shutdown time", 3);
            }

            // An exception is logged and the method still returns; sub-results already added stay
            // on qITest.
            try
            {
                double test_1_ret = 0;

                // Searches from phase index 0 for a ZA phase expected to hold a POWER_TRANSMISSION
                // message.
                QIPhaseControl zoneDetection = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ZA, 0,ExpectedmsginPhase : MsgType.POWER_TRANSMISSION);
                if (zoneDetection !=null)
                {
                    // The last POWER_TRANSMISSION message in the phase is the reference for
                    // test_1, for test_3's index and timing mapping, and for both T_nextping
                    // calculations.
                    var EPTpackets = zoneDetection.qIMsgs.FindAll(x => x.msgType == MsgType.POWER_TRANSMISSION).Last();
                    if (EPTpackets != null)
                    {
                        var EPT_OPT_ID = ObjComm.objhelper.GetQIdecodedElement(EPTpackets.iMsgElements, MsgDecodedEnum.END_POWER_MSG_PTNUMBER);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test_1, EPTpackets.GlobalPktIndex, EPTpackets.dStartTime, EPTpackets.dStopTime);
                        // Only a decoded packet number of 3 passes; any other value fails test_1,
                        // but grading continues with the same packet.
                        if (EPT_OPT_ID.ParamValue == 3)
                        {                            
                            test_1.UpdateTestResult(TestResult.PASS);
                            test_1.UpdateTestDesc("Tester sent EPT/ot data packet at "+StaticHelpers.FormatTime(EPTpackets.dStartTime));
                        }
                        else
                        {
                            test_1.UpdateTestResult(TestResult.OTHER_FAILURE);
                            test_1.UpdateTestDesc("Tester unable to send EPT/ot data packet");
                        }
                        qITest.AddTest(test_1, true);

                        // Searches for the PTX_ENTER_ATTACH phase starting at the ZA phase's
                        // index, expecting a Configuration message in it.
                        QIPhaseControl Phasea = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTX_ENTER_ATTACH, zoneDetection.index,0, MsgType.Configuration);
                        if (Phasea !=null)
                        {
                            var packet = Phasea.qIMsgs.Find(x => x.msgType == MsgType.Configuration);
                            // Finds the END_POWER PTx message that comes before the Configuration
                            // packet's message index.
                            var prevPacket = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.END_POWER, MsgCategory.PTx_MSG, 0, packet.iMsgInd);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test_3, EPTpackets.GlobalPktIndex, EPTpackets.dStartTime, EPTpackets.dStopTime);
                            // A missing previous end-power message makes time_elapsed null, and
                            // the test then fails.
                            var time_elapsed = packet.dStartTime - prevPacket?.dStartTime;
                            // Limit on the gap: a Configuration packet starting at 130.0 after an
                            // END_POWER at 100.0 gives 30, which passes.
                            double t_detach_end_EPT = 60;
                            if (time_elapsed == null || time_elapsed > t_detach_end_EPT)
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
                            // Without an attach phase, test_3 is NO_DATA, and test_2 below also
                            // ends as NO_DATA.
                            test_3.UpdateTestResult(TestResult.NO_DATA);
                            test_3.UpdateTestDesc("Power transmitter failed to detach");
                            qITest.AddTest(test_3, true);

                        }


                        //Measure_Test_Data
                        var pkt = Phasea != null ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, Phasea.qIMsgs.First().dStopTime) : null;
                        if (pkt != null)
                        {
                            // Measured from the end of the EPT packet: a ping starting at 420.0
                            // after an EPT stop of 100.0 gives 320, which meets the 300 limit.
                            test_1_ret = pkt.dStartTime - EPTpackets.dStopTime;
                            if (test_1_ret >= 300) test_2.UpdateTestResult(TestResult.PASS); else test_2.UpdateTestResult(TestResult.OTHER_FAILURE);
                            test_2.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(test_1_ret) +", Limit : >=300s");
                        }
                        else
                        {
                            if (Phasea != null)
                            {
                                test_1_ret = -1;
                                // With no ping captured, the last RTDataStore_Rect timestamp
                                // divided by 100000000.0 serves as the latest available time.
                                var timeavail = ((double)(FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 100000000.0));
                                var startTime = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.DETACHED);
                                if (startTime != null)
                                {
                                    // Algebraically this is startTime.dStartTime minus
                                    // EPTpackets.dStopTime, so timeavail cancels out; a DETACHED
                                    // assertion at 450.0 after an EPT stop of 100.0 gives 350, a
                                    // pass.
                                    test_1_ret = timeavail - (timeavail - startTime.dStartTime) - EPTpackets.dStopTime;
                                }
                                else
                                {
                                    // Without a DETACHED assertion, the whole span up to the
                                    // latest available time is used, so a long capture with no
                                    // ping can still pass.
                                    test_1_ret = timeavail - EPTpackets.dStopTime;
                                }
                                if (test_1_ret >= 300)
                                {
                                    test_2.UpdateTestResult(TestResult.PASS);
                                    test_2.UpdateTestDesc("T_nextping is > 300sec");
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
                        // test_2 is added on every path inside this branch, whether measured,
                        // estimated or NO_DATA.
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
                    // Without a ZA phase, only test_1 is added, and test_2 and test_3 do not
                    // appear in the results.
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
        /// message decoded as END_POWER_PACKET_TRANS, with the prompts shown before and after it
        /// arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsMsges = new List<StatusMessageElement>();
            StatusMessageElement st1 = new StatusMessageElement(MsgType.POWER_TRANSMISSION, false, 1, MsgDecodedEnum.END_POWER_PACKET_TRANS, null);
            st1.strReceivedExpData = "Tester sent EPT/ot data packet.";
            st1.strNotreceivedExpData = "Tester yet to send EPT/ot data packet, please adjust the coil!";
            stsMsges.Add(st1);
            StatusMessage sm = new StatusMessage(stsMsges,1);
            return sm;
        }
    }
}
