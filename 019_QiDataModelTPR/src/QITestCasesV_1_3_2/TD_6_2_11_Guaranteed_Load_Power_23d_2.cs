/*
 * Runs one guaranteed-load-power check against an extended-power BSUT and then judges the captured
 * traffic. ExecuteTestcase starts the tester service, drives a single subtest on coil set D with
 * user prompts to change Vr to 7.5 V and to move the BSUT away, waits for messages and stores them
 * as one QIvalidationhelper. ValidateTest must run afterwards: it reads that stored helper and
 * lets ValidateSubtest4 append up to three child results (communication, rectified voltage,
 * control error sequence) to the test result. For base-power profiles the run is marked PASS as
 * not applicable, and ValidateTest then leaves that result in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TelroTraTPR;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using TelroTra;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_6_2_11_Guaranteed_Load_Power_23d_2 : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_6_2_11_Guaranteed_Load_Power_23d_2()
        {
            #region Initilize_All_objects
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            
            #endregion
            // The list starts empty so ValidateTest can tell from its Count whether any capture
            // took place.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #region iTestCase Implemented interface Methods
        /// <summary>
        /// Runs the test case: starts the service, performs the user interactions and collects the messages for validation.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool RetVal = false;
            // Only the extended-power profile runs the subtest; any other profile is reported as
            // PASS with a not-applicable description.
            if (LordeLix.QIHelper._dutProfile == DutProfile.ExtendedPower)
            {
                #region Start the Testcase
                // Clears the previous test case before the service is started for this test's id,
                // so the capture holds only this run's messages.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.Start_Service(testObj.TestId, null, false, 223);
                // When the test is not selected, the service is still started and stopped but
                // nothing is captured, so ValidateTest later reports FailedToMeasure unless the
                // result is already PASS.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    #region Subtest 4 Execute
                    m_ObjComm.StartTestCase_V_1_3(11, CoilType.COIL_SET_D, SectionID.SectionA, false, true, null, false, -1, true);
                    m_ObjComm.Pol_UserInteractions(TestAction.Vr_Change_to_7_5Volt, CoilType.COIL_SET_B);
                    m_ObjComm.Pol_UserInteractions(TestAction.Place_BSUT_D_CoilSet_Away_From_Tester, CoilType.COIL_SET_D);
                    // Waits for messages using the expectation built by AddStatusMsgs_D, which
                    // supplies the prompt texts shown while communication is or is not yet
                    // established.
                    m_ObjComm.waitforvalidMsgs(60, m_ObjComm.QITimingParameters._3_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs_D());
                    // The captured messages are stored under the default subtest with coil set D;
                    // this becomes index 0, which ValidateTest reads.
                    qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DefaultSubtestEnum, CoilType.COIL_SET_D));

                    #endregion
                }
                // Stops the service whether or not the subtest was selected.
                ObjComm.Stop_Service(testObj.TestId, null, false);
                #endregion
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }
            return RetVal;
        }
        public bool ValidateTest()
        {
            bool RetVal = false;
            // Only the first stored helper is validated.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest4(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Applies the result the test object already holds once the child results have
                // been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FailedToMeasure);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return RetVal;
        }
        #endregion
        #region Validate Testcase subtests
        //Function to validate subtest 4
        public bool ValidateSubtest4(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool RetVal = false;
            // The three child results are numbered 1 to 3, and each is added to the parent only
            // when its path is reached.
            QITestResult subtestobj1 = new QITestResult("TD 6_2_11_23(d) : Establish Communication with BSUT and Regulate Vr(7.5V) ", 1);
            QITestResult subtestobj2 = new QITestResult("TD 6_2_11_23(d) : Measure rectified voltage Vr", 2);
            QITestResult subtestobj3 = new QITestResult("TD 6_2_11_23(d) : Verify control error packets", 3);

            // If this check fails, only subtest 1 is reported, as FailedToMeasure, and no later
            // checks run.
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(subtestobj1, QiPktData.QIPhaseControl, 7.5, 2, false) == true)
            {
                #region Validation 
                testobj.AddTest(subtestobj1);
                // All later checks work on the messages of hold-off phase 3 only.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.HoldOff_Phase_3, 0, 0, MsgType.NONE);
                //Verify packets count
                List<QIMsg> CEPackets = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.CEData);
                // This threshold of 10 is checked against every message in the phase, while the
                // sequence search below uses only the CE data packets.
                if (qIPhaseControl.qIMsgs.Count < 10)
                {
                    subtestobj3.UpdateTestDesc("Unable to measure Load voltage UL,TPR failed to send atleast 10 CE data packet");
                    subtestobj3.UpdateTestResult(TestResult.FailedToMeasure);
                    testobj.AddTest(subtestobj3);
                }
                else
                {
                    //Check sequence of control errors
                    List<QIMsg> controlerror = m_ObjComm.objhelper.GetMaxConsitiveCEVal(CEPackets, 10, new List<double> { -1, 0, 1 });
                    // A null result or a run shorter than 10 both end as FailedToMeasure, and in
                    // those cases subtest 2 is not added.
                    if (controlerror != null)
                    {
                        if (controlerror.Count >= 10)
                        {
                            subtestobj3.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 ");
                            // Maps the result to the last packet's index and to the span from the
                            // first packet's start to the last packet's stop.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(subtestobj3, controlerror.Last().GlobalPktIndex, controlerror.First().dStartTime, controlerror.Last().dStopTime);
                            subtestobj3.UpdateTestResult(TestResult.PASS);
                            //Verify rectified voltage Ur regulated to 7.5V 
                            //7.5*0.98 = 7.35, 7.5*1.02 = 7.65
                            double vrect = 0;
                            // Candidates are the phase messages that start after the last packet
                            // of the control error run has started.
                            List<QIMsg> regualtedrectifiedmsg = qIPhaseControl.qIMsgs.FindAll(x => x.dStartTime > controlerror.Last().dStartTime);
                            QIMsg matchedmsg = null;
                            for (int i = 0; i < regualtedrectifiedmsg.Count; i++)
                            {
                                // Samples the rectified-voltage channel 0.1 after each candidate's
                                // stop time, with a window argument of 0.02. For example, a
                                // message stopping at 12.40 is sampled at 12.50, and the first
                                // sample inside the limits ends the search.
                                vrect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, regualtedrectifiedmsg[i].dStopTime + 0.1, 0.02, "");
                                if (vrect >= 7.35 && vrect <= 7.65)
                                {
                                    matchedmsg = regualtedrectifiedmsg[i];
                                    break;
                                }
                            }
                            if (regualtedrectifiedmsg?.Count > 0)
                            {
                                // When nothing matched, vrect holds the last sample taken. A value
                                // of 0 is treated as no measurement; any other value, such as 7.20
                                // V, is a FAIL against the 7.35 to 7.65 V limits.
                                if (matchedmsg == null)
                                {
                                    if (vrect != 0)
                                    {
                                        subtestobj2.UpdateTestResult(TestResult.FAIL);
                                        subtestobj2.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 7.5V, " +
                                            "Measured regulated Voltage is " + StaticHelpers.FormatVolt(vrect) + " Limits [7.35V ~ 7.65V]");

                                        // With no matching message, the start time of the last
                                        // candidate is recorded as the measurement time.
                                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", regualtedrectifiedmsg.Last().dStartTime.ToString(),
                                               vrect.ToString(), Measurement_Unit.VRect, "None"));
                                    }
                                    else
                                    {
                                        subtestobj2.UpdateTestResult(TestResult.FailedToMeasure);
                                        subtestobj2.UpdateTestDesc("Tester unable to measure rectified voltage");
                                    }
                                }
                                else
                                {
                                    subtestobj2.UpdateTestResult(TestResult.PASS);
                                    subtestobj2.UpdateTestDesc("TPR regulated Rectified voltage Vr to 7.5V, " +
                                           "Measured regulated Voltage is " + StaticHelpers.FormatVolt(vrect) + " Limits [7.35V ~ 7.65V], Measured time is: " + StaticHelpers.FormatTime(matchedmsg.dStopTime + 0.1));
                                    //Mapping the test result to Graph and digital trace as theres no msgs present in the Test log
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(subtestobj2, matchedmsg.GlobalPktIndex, matchedmsg.dStartTime, matchedmsg.dStopTime);

                                    // Records the in-range sample at the start time of the
                                    // matching message.
                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", matchedmsg.dStartTime.ToString(),
                                     vrect.ToString(), Measurement_Unit.VRect, "None"));
                                }
                            }
                            // Subtest 2 is added before subtest 3, so the voltage result comes
                            // ahead of the control error result in the parent's list.
                            testobj.AddTest(subtestobj2);
                        }
                        else
                        {
                            // A run shorter than 10 packets is reported the same way as when too
                            // few packets arrive.
                            subtestobj3.UpdateTestDesc("Unable to measure Load voltage UL,TPR failed to send atleast 10 CE data packet");
                            subtestobj3.UpdateTestResult(TestResult.FailedToMeasure);
                        }
                    }
                    else
                    {
                        subtestobj3.UpdateTestDesc("Unable to measure Load voltage UL,TPR failed to send atleast 10 CE data packet");
                        subtestobj3.UpdateTestResult(TestResult.FailedToMeasure);
                    }
                    testobj.AddTest(subtestobj3);
                }
                #endregion
            }
            else
            {
                subtestobj1.UpdateTestResult(TestResult.FailedToMeasure);
                subtestobj1.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 7.5V ");
                testobj.AddTest(subtestobj1);
            }
            return RetVal;
        }

        #endregion
        #region BSUT Setting Load Message updates
        /// <summary>
        /// Builds the expectation passed to waitforvalidMsgs: a single CE data element, with the
        /// texts shown once it is received and while it has not yet been received.
        /// </summary>
        public StatusMessage AddStatusMsgs_D()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement msg;
            msg = new StatusMessageElement(MsgType.CEData, false, 1, MsgDecodedEnum.QIByteValue, null)
            { strReceivedExpData = "Tester established Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" };
            statusMessageElements.Add(msg);
            return new StatusMessage(statusMessageElements, 1);
        }
        #endregion
        #region User Defined Methods
        /// <summary>
        /// Scans msgs from istartind and keeps the CE data QI messages whose one-octet two's
        /// complement value is -1, 0 or +1. For example, a byte of 0xFF decodes to -1 and is kept,
        /// while 0x02 decodes to 2 and is dropped. Any exception ends the scan and returns the
        /// matches found so far.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            List<QIMsg> matchedmsgs = new List<QIMsg>();
            try
            {
                for (int val = istartind; val < msgs.Count; val++)
                {
                    QIMsg testmsg = null;
                    if (msgs[val].msgCategory == MsgCategory.QIMsg)
                    {
                        testmsg = (QIMsg)msgs[val];
                        if (testmsg.msgType == MsgType.CEData)
                        {
                            QIMsgElement qIMsg = ObjComm.objhelper.GetQIdecodedElement(testmsg.iMsgElements, MsgDecodedEnum.TwosComplementIntegerValue1Octet);
                            if (qIMsg != null)
                            {
                                int value = StaticHelpers.ConvertTwosComplementByteToInteger((Byte)qIMsg.ParamValue);
                                if (value == 0 || value == 1 || value == -1)
                                {
                                    matchedmsgs.Add(testmsg);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return matchedmsgs;
        }
        /// <summary>
        /// Returns the index of the first message whose start time is at or after dtime, msgs.Count
        /// if none qualifies, and 0 for an empty list. For start times 1.0, 2.5 and 4.0, a dtime of
        /// 2.0 gives 1 and a dtime of 5.0 gives 3.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
            int retindex = 0;
            if (msgs.Count > 0)
            {
                bool bIsmsgval = false;
                for (int i = 0; i < msgs.Count; i++)
                {
                    if (msgs[i].dStartTime >= dtime)
                    {
                        retindex = i;
                        bIsmsgval = true;
                        break;
                    }
                }
                if (!bIsmsgval)
                    retindex = msgs.Count;
            }
            return retindex;
        }
        #endregion
    }
}
