/*
 * Drives the tester to send an End Power Transfer packet, then times how the BSUT reacts.
 * ExecuteTestcase applies test 44 settings on a BPC coil with single-power-limit read-back values,
 * steps through 2 V and 5 V, and waits for messages. It stores the capture as a
 * QIvalidationhelper. ValidateTest grades the first stored helper. It checks that the EPT packet
 * carries the expected code, measures the time from the last ping to the configuration packet in
 * the following selection phase, and measures T_nextping from the EPT packet to the next valid
 * ping, using a framework assertion time when no ping is found.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_001 : iTestCase
    {
        #region Properties

        /// <summary>
        /// To hold the TestCase Details
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// ExecuteTestcase adds the capture here only for a selected test; ValidateTest uses
        /// element 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        private QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Properties

        #region Ctor
        /// <summary>
        /// The helper list starts empty, so ValidateTest before a selected ExecuteTestcase reports
        /// the "Could not capture" FAIL.
        /// </summary>
        public TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Ctor

        /// <summary>
        /// Execute the TestCase
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blnTest = false;

            //start the test case
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // Only a selected test talks to the tester; the service is started and stopped either
            // way.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Enumerate Read Back Values for End Packet
                List<byte> enumsEPT = new List<byte>();
                // The read-back list is passed to StartTestCase_V_1_3 unchanged as the sixth
                // positional argument, after test number 44, BPC, the section and two flags.
                enumsEPT = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.READ_BACK_SINGLE_POWER_LIMIT);

                //apply settings
                ObjComm.StartTestCase_V_1_3(44, CoilType.BPC, SectionID.PTX_SECTION, false, true, enumsEPT, false, -1, true, 5, false, false, -1);


                //Plase 2V
                ObjComm.Pol_UserInteractions(TestAction.VOUT_2VDC, CoilType.BPC);

                //Please 5V to Start test case
                ObjComm.Pol_UserInteractions(TestAction.VOUT_5VDC, CoilType.BPC);
                //wait for 60 sec with status messages
                ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Add the Updated msgs
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.POWER_TRANSFER_PHASE, CoilType.BPC));
            }

            // stop the service
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return blnTest;
        }

        /// <summary>
        /// Validate the TestCase
        /// </summary>
        public bool ValidateTest()
        {
            bool blntest = false;

            if (qIvalidationhelpers.Count > 0)
            {
                blntest = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Applied after ValidateTest has added the sub-results, so the parent's own
                // TestResult is set again as its final state.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return blntest;
        }

        /// <summary>
        /// Validate the TestCase
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnTest = false;

            try
            {

                QITestResult measureResult = new QITestResult("TD_8_4_44 : Verify EPT/cc packet", (int)MeasureResultID.ResultID1);
                QITestResult measureResult_2 = new QITestResult("TD_8_4_44 : Measure T_nextping", (int)MeasureResultID.ResultID2);
                QITestResult measureResult_3 = new QITestResult("TD_8_4_44 : Measure Shutdown time", (int)MeasureResultID.ResultID3);

                // Under either of these two app modes the three results are recreated with
                // TD_8_4_45 titles; the IDs stay the same.
                if (QIHelper.QIAppmode == QIAppMode.WPC150mWToDisabledTRX || QIHelper.QIAppmode == QIAppMode.WPC150mWToHighPowerTRX)
                {
                    measureResult = new QITestResult("TD_8_4_45 : Verify EPT/cc packet", (int)MeasureResultID.ResultID1);
                    measureResult_2 = new QITestResult("TD_8_4_45 : Measure T_nextping", (int)MeasureResultID.ResultID2);
                    measureResult_3 = new QITestResult("TD_8_4_45 : Measure Shutdown time", (int)MeasureResultID.ResultID3);
                }

                double dTNextPing = 0.0;
                // Finds the power transfer phase that contains an End_Power_Transfer packet;
                // without it the EPT check fails and nothing else is measured.
                QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.End_Power_Transfer);

                if (phase != null)
                {
                    // Of several EPT packets in the phase, the last one is both the checked packet
                    // and the reference time for T_nextping.
                    QIMsg reqPT = phase.qIMsgs.Last(x => x.msgType == MsgType.End_Power_Transfer);
                    if (reqPT != null)
                    {
                        QIMsgElement reqPTElement = ObjComm.objhelper.GetQIdecodedElement(reqPT.iMsgElements, MsgDecodedEnum.EndPower);

                        ModuleHelperTPR.Map_TestResult_Index_Timing(measureResult, reqPT.GlobalPktIndex, reqPT.dStartTime, reqPT.dStopTime);

                        // The EPT check passes only when the EndPower element's ParamValue is 1.
                        if (reqPTElement.ParamValue == 1)
                        {
                            measureResult.UpdateTestResult(TestResult.PASS);
                            measureResult.UpdateTestDesc("Tester sent EPT/cc data packet at " + StaticHelpers.FormatTime(reqPT.dStartTime, Units.MilliSeconds));
                        }
                        else
                        {
                            measureResult.UpdateTestResult(TestResult.FAIL);
                            measureResult.UpdateTestDesc("Tester unable to send EPT/cc data packet");
                        }

                        qITest.AddTest(measureResult);

                        // The BSUT's detach is looked for as a selection phase located by the EPT
                        // phase's index.
                        QIPhaseControl detachPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Selection_Phase, phase.index, 0, MsgType.NOTDEF);
                        if (detachPhase != null)
                        {
                            QIMsg otherPkt = detachPhase.qIMsgs.Find(x => x.msgType == MsgType.Configuration);
                            // Searches back from the first Configuration packet of that phase for
                            // the nearest earlier host message of type OTHER, which serves as the
                            // ping start.
                            QIMsg prevPingPacket = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.OTHER, MsgCategory.HOST_MESSAGES, 0, otherPkt.iMsgInd);

                            //Measure time taken to detach from digitalping start
                            double endTimeStamp = otherPkt.dStartTime;

                            // If no earlier ping is found the value is null, and the shutdown
                            // check does not pass.
                            double? measuredWidth = endTimeStamp - prevPingPacket?.dStartTime;
                            // Limit in the same unit as the packet times. For example, a ping at
                            // 100.0 and a Configuration packet at 130.5 give 30.5, which passes;
                            // 61.0 would fail.
                            double limit = 60;

                            if (measuredWidth == null || measuredWidth > limit)
                            {
                                measureResult_3.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                measureResult_3.UpdateTestResult(TestResult.FAIL);
                            }
                            else
                            {
                                measureResult_3.UpdateTestResult(TestResult.PASS);
                                measureResult_3.UpdateTestDesc("BSUT detached within 1min after the start of CFG packet.");
                            }
                            // Timing is attached only when a ping was found, so a null ping leaves
                            // the shutdown result without an index.
                            if (prevPingPacket != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(measureResult_3, prevPingPacket.GlobalPktIndex, prevPingPacket.dStartTime, prevPingPacket.dStopTime);
                            qITest.AddTest(measureResult_3);
                        }
                        else
                        {
                            // No following selection phase gives NA, not FAIL.
                            measureResult_3.UpdateTestResult(TestResult.NA);
                            measureResult_3.UpdateTestDesc("BSUT failed to detach");
                            qITest.AddTest(measureResult_3);
                        }
                        // Searched only when a detach phase exists, starting at the stop time of
                        // that phase's first packet, on TX_POWER_LEVEL_0 with 0.07 passed as the
                        // last argument.
                        QIMsg FirstNextPing = detachPhase != null
                            ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, detachPhase.qIMsgs.First().dStopTime, MeasurementChannels.TX_POWER_LEVEL_0, 0.07)
                            : null;

                        if (FirstNextPing != null)
                        {
                            // Measured from the stop of the last EPT packet. For example, EPT stop
                            // 12.0 and ping start 19.4 give 7.4, which passes; 5.0 gives NA.
                            dTNextPing = FirstNextPing.dStartTime - reqPT.dStopTime;

                            if (dTNextPing >= 7) measureResult_2.UpdateTestResult(TestResult.PASS);
                            else measureResult_2.UpdateTestResult(TestResult.NA);

                            measureResult_2.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(dTNextPing, Units.MilliSeconds) + ", Limit : >=7sec");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(measureResult_2, reqPT.GlobalPktIndex, FirstNextPing.dStartTime, reqPT.dStopTime);
                        }
                        else
                        {
                            // Without a measured ping, the time is estimated only when a detach
                            // phase exists; otherwise T_nextping is NA.
                            if (detachPhase != null)
                            {
                                double dTimestamp = -1;
                                // The newest time stamp in RTDataStore_Rect, after the division
                                // shown, stands for the current time.
                                double dCurrentTimestamp = AppFrameWork.FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 1e8;
                                AssersionMsg TNextPingStart = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.TNextPingStart);

                                if (TNextPingStart != null)
                                {
                                    // The current time cancels out, leaving
                                    // TNextPingStart.dStartTime minus the EPT stop time. For
                                    // example, 20.0 minus 12.5 gives 7.5 and passes.
                                    dTimestamp = dCurrentTimestamp - (dCurrentTimestamp - TNextPingStart.dStartTime) - reqPT.dStopTime;
                                }
                                else
                                {
                                    // With no TNextPingStart assertion, the time elapsed from the
                                    // EPT stop up to now is used.
                                    dTimestamp = dCurrentTimestamp - reqPT.dStopTime;
                                }

                                // Unlike the measured case, an estimate under 7 is a FAIL rather
                                // than NA.
                                if (dTimestamp >= 7)
                                {
                                    measureResult_2.UpdateTestResult(TestResult.PASS);
                                    measureResult_2.UpdateTestDesc("T_nextping is > 7sec");
                                }
                                else
                                {
                                    measureResult_2.UpdateTestResult(TestResult.FAIL);
                                    measureResult_2.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet");
                                }
                            }
                            else
                            {
                                measureResult_2.UpdateTestResult(TestResult.NA);
                                measureResult_2.UpdateTestDesc("Power transmitter failed to detach");
                            }
                        }
                        // T_nextping is added once, after whichever branch set it.
                        qITest.AddTest(measureResult_2);
                    }
                    else
                    {
                        measureResult.UpdateTestResult(TestResult.FAIL);
                        measureResult.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                        qITest.AddTest(measureResult);
                    }

                }
                else
                {
                    // No EPT phase means only the EPT result is added; the shutdown and T_nextping
                    // checks are skipped.
                    measureResult.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                    measureResult.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(measureResult);
                }
            }
            catch (Exception ex)
            {
                // An exception is logged with the test ID, and results already added to qITest
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errors, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnTest;
        }

        /// <summary>
        /// This method Add list of status messages to be dispalyed on Testerbox during validation
        /// </summary>
        ///
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> smeList = new List<StatusMessageElement>();
            // Shown while waitforvalidMsgs waits: the display reports whether an
            // End_Power_Transfer packet has been sent yet.
            StatusMessageElement EPTpacket = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.QI_1_2_COMPLIANCE);
            EPTpacket.strReceivedExpData = "Tester sent EPT/cc data packet.";
            EPTpacket.strNotreceivedExpData = "Tester yet to send EPT/cc data packet, please adjust the coil!";
            smeList.Add(EPTpacket);

            return new StatusMessage(smeList, 1);
        }
    }
}
