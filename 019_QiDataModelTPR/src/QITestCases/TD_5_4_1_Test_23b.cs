/*
 * Runs and grades the 23(b) check on coil B. ExecuteTestcase drives the tester through start, load
 * application and a wait for status steps, then stores the captured messages as a
 * QIvalidationhelper, which ValidateTest later grades. Grading first checks communication at a 7 V
 * target through ValidateBSUT_PTC. It then narrows the capture to the power transfer phase after
 * the 8.7 ohm load and checks the 16 and 8.7 ohm load steps. Last, it looks for a control error
 * packet with error -1, 0 or 1, more than 119.5 s into that phase, whose rectified voltage is
 * within 6.86–7.14 V. Sub-results are appended in numbered order, and ExecuteTestcase must run
 * before ValidateTest because validation reads only what execution stored.
 */
using AppFrameWork;
using PelvoTec;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// ExecuteTestcase and ValidateTest both dereference testCase, so it must be assigned before
    /// either is called.
    /// </summary>
    public class TD_5_4_1_Test_23b : iTestCase
    {
        #region Properties
        /// <summary>
        /// Filled in the constructor from QI_TesterCommCfg.GetTesterCommCfgObject. ExecuteTestcase
        /// reaches it through ObjComm and the validation methods read this field directly, so both
        /// use the same instance unless the property is reassigned.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Gets one entry per selected execution and is never cleared here, so ValidateTest only
        /// ever grades entry 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation=null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #endregion

        #region Methods
        public TD_5_4_1_Test_23b()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starts empty, so an execution that skips the selected branch leaves Count at 0,
            // which ValidateTest reports as a failed capture.
            _qivalidation= new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool breturn = false;
            // Stop_Service at the end runs on every call, selected or not, so each start here has
            // a matching stop.
            ObjComm.Start_Service(testObj.TestId, null, false, 223);

       CoilType CoilType = CoilType.A;
            // Only a selected case drives the hardware and stores a capture.
            if (testCase.TestResultObject.m_IsSelected)
            {
                string sInitialStatusMsg = "Monitor Picoscope application and verify BSUT entered into Power Transfer Phase," + Environment.NewLine;
                ObjComm.StartTestCase(27, 2, CoilType.B);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.A);
                ObjComm.WaitFor(500, iprevind: 0);
                // After the Start interaction and WaitFor(500), the load is applied for coil B.
                // waitforvalidMsgs then receives the five-minute delay parameter and the status
                // steps built by AddStatusMsgs_B.
                ObjComm.Pol_UserInteractions(TestAction.LoadApply, CoilType.B);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_B());
                // A skip marks the case SKIPPED but the capture is still stored below, so
                // ValidateTest finds a capture and turns SKIPPED into NA instead of grading it.
                if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", TestResultDescrptnPrefix.Message);
                }
                // The messages from Getupdatedmsgs for this run are wrapped with the
                // TestcaseExecution tag and coil B.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.TestcaseExecution,CoilType.B));

            }
            ObjComm.Stop_Service(testObj.TestId);
            return breturn;
        }
        /// <summary>
        /// Validate Testcase "TD 5_4_1_#23(b) Establish Communication with BSUT and Regulate Vr(7V)" result
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool breturn = false;
            try
            {
                // Zero captures means the selected branch never ran, and that is graded as FAIL
                // with a re-run hint.
                if (qIvalidationhelpers.Count>0)
                {
                    var testobj = testCase.TestResultObject;
                    // No sub-results are added for a skipped case; its result simply becomes NA.
                    if (testobj.TestResult == TestResult.SKIPPED)
                    {
                        testobj.TestResult = TestResult.NA;
                    }
                    else
                    {
                        ValidateSubtest2(testobj, qIvalidationhelpers[0]);
                    }
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", TestResultDescrptnPrefix.Comment);
                }
            }
            catch (Exception ex)
            {
            }
            // Exceptions in the try are caught and not rethrown, so sub-results appended before
            // the throw stay on TestResultObject. The return value is false on every path.
            return breturn;
        }
        /// <summary>
        /// Validate Testcase "TD 5_4_1_#23(b) Establish Communication with BSUT and Regulate Vr(7V)" 
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest2(QITestResult testobj, QIvalidationhelper QiPktData)
        {
             bool breturn = false;

            // Sub-results are numbered 1 to 4 in report order. The 120 s result is created up
            // front so the later failure branches can fill it.
            QITestResult ProtocolCompliance_7V = new QITestResult("TD 5_4_1_#23(b) : Establish_Communication_with_BSUT_and_Regulate_Vr(7V) ", 1);
            QITestResult ProtocolCompliance_16 = new QITestResult("TD 5_4_1_#23(b) : Set_TPR_to_16ohms_Load ", 2);
            QITestResult ProtocolCompliance_8_7 = new QITestResult("TD 5_4_1_#23(b) : Set_TPR_to 8.7ohms_Load", 3);
            QITestResult ProtocolCompliance_120s_RectifiedVolt = new QITestResult("TD 5_4_1_#23(b) : Measure rectified voltage Vr after 2 minutes of placing the coil ", 4);
            // ValidateBSUT_PTC checks the phase list against the 7 V target and fills
            // ProtocolCompliance_7V. On failure only that result is added, forced to FAIL, and the
            // method returns false.
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(ProtocolCompliance_7V, QiPktData.QIPhaseControl, 7, 2,false))
            {
                testobj.AddTest(ProtocolCompliance_7V);
                // An empty list means no power transfer phase past the 8.7 ohm load lasted at
                // least 108 s, and that is reported below as a detach.
                List<iMsg> iPackets = GetAppropiatePhasepackets(QiPktData, Endload: 8.7, dmonitortime: 120);
                if (iPackets.Count > 0)
                {

                    // Each ValidateLoad call receives the load under test and the one that follows
                    // it (8.7 after 16, -1 after the final load). It fills its QITestResult and
                    // returns the assertion packet whose start time is logged when the step
                    // passes.
                    var assertnPacket = m_ObjComm.objhelper.ValidateLoad(ProtocolCompliance_16, iPackets, 16, 8.7, CoilType.B);
                    if (ProtocolCompliance_16.TestResult == TestResult.PASS && assertnPacket!=null)
                    {
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assertnPacket.dStartTime.ToString(), "16", Measurement_Unit.Ohm, "None"));
                    }
                    testobj.AddTest(ProtocolCompliance_16);
                    assertnPacket = m_ObjComm.objhelper.ValidateLoad(ProtocolCompliance_8_7, iPackets, 8.7, -1, CoilType.B);
                    if (ProtocolCompliance_8_7.TestResult == TestResult.PASS && assertnPacket != null)
                    {
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assertnPacket.dStartTime.ToString(), "8.7", Measurement_Unit.Ohm, "None"));
                    }
                    testobj.AddTest(ProtocolCompliance_8_7);
                    // The 8.7 ohm apply message anchors the voltage search; without it no 120 s
                    // result is added.
                    var tAppmsg2 = m_ObjComm.objhelper.GetloadMessage(iPackets, 8.7, EloadMode.ApplyLoad);
                    var RectifiedV_Value = 0.0;
                    if (tAppmsg2 != null)
                    {
                        // The scan begins at the first packet starting at least 10 s after the
                        // load was applied.
                        List<QIMsg> iMsgs = GetGarenteedpowerCEpakets(iPackets, Getindexofmsgaftertime(iPackets, tAppmsg2.dStartTime + 10));
                        QIMsg QiMsg_RectifiedV = null;
                        for (int i = 0; i < iMsgs.Count; i++)
                        {
                            // Elapsed time is counted from the first packet of the phase, not from
                            // the load. With the phase starting at 50.0 s, a packet at 169.4 s
                            // (119.4 s in) is skipped and one at 169.6 s (119.6 s in) is measured.
                            if (iMsgs[i].dStartTime - iPackets.First().dStartTime > 119.5)
                            {

                                // The Rectified_Voltage average is read 0.1 s after the packet
                                // ends. The variable is overwritten on every candidate, so after
                                // the loop it holds the last reading, or 0.0 if no packet reached
                                // 119.5 s.
                                RectifiedV_Value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, iMsgs[i].dStopTime+0.1, 0.02, "");
                                // The window is 7 V ±2%: 7 × 0.98 = 6.86 and 7 × 1.02 = 7.14, and
                                // the first packet inside it wins.
                                if (RectifiedV_Value >= 6.86 && RectifiedV_Value <= 7.14)
                                {
                                    QiMsg_RectifiedV = iMsgs[i];
                                    break;
                                }
                            }
                        }
                        // With candidates but no in-window reading, a nonzero last reading is
                        // reported as out of limits. A 0.0 reading, which is also what remains
                        // when no candidate was late enough, is reported as unable to measure.
                        if (iMsgs?.Count > 0)
                        {
                            if (QiMsg_RectifiedV == null)
                            {
                                if (RectifiedV_Value != 0)
                                {
                                    ProtocolCompliance_120s_RectifiedVolt.UpdateTestResult(TestResult.FAIL);
                                    ProtocolCompliance_120s_RectifiedVolt.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 7V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(RectifiedV_Value) + " Limits [6.86V ~7.14V]", TestResultDescrptnPrefix.Comment);
                                }
                                else
                                {
                                    ProtocolCompliance_120s_RectifiedVolt.UpdateTestResult(TestResult.FAIL);
                                    ProtocolCompliance_120s_RectifiedVolt.UpdateTestDesc("Tester unable to measure rectified voltage after 2 minutes", TestResultDescrptnPrefix.Comment);
                                }

                            }
                            else
                            {

                                // The packet index and its stop time plus 0.01 s tie the result to
                                // the capture, and the same time labels the voltage measurement.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(ProtocolCompliance_120s_RectifiedVolt, QiMsg_RectifiedV.GlobalPktIndex, QiMsg_RectifiedV.dStopTime + 0.01, QiMsg_RectifiedV.dStopTime + 0.01);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", (QiMsg_RectifiedV.dStopTime + 0.01).ToString(), RectifiedV_Value.ToString(), Measurement_Unit.Volt, "None"));

                                ProtocolCompliance_120s_RectifiedVolt.UpdateTestResult(TestResult.PASS);
                                ProtocolCompliance_120s_RectifiedVolt.UpdateTestDesc("TPR regulated Rectified voltage Vr to 7V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(RectifiedV_Value) + " Limits [6.86V ~ 7.14V], Measured time is: " + StaticHelpers.FormatTime(QiMsg_RectifiedV.dStopTime + 0.01), TestResultDescrptnPrefix.Comment);

                            }
                        }
                        else
                        {
                            // This branch is reached when no control error packet with error -1, 0
                            // or 1 follows the 10 s offset.
                            ProtocolCompliance_120s_RectifiedVolt.UpdateTestDesc("BSUT could not regulate voltage and control error value were not in limits ", TestResultDescrptnPrefix.Comment);
                            ProtocolCompliance_120s_RectifiedVolt.UpdateTestResult(TestResult.FAIL);
                        }
                        testobj.AddTest(ProtocolCompliance_120s_RectifiedVolt);

                    }
                }
                else
                {
                    // Here the 120 s result is added as FAIL while the 16 and 8.7 ohm results are
                    // not added at all.
                    ProtocolCompliance_120s_RectifiedVolt.UpdateTestDesc("BSUT detacahed abruptly and tester unable to monitor for 2 minutes", TestResultDescrptnPrefix.Comment);
                    ProtocolCompliance_120s_RectifiedVolt.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(ProtocolCompliance_120s_RectifiedVolt);
                }
            }
            else
            {
                ProtocolCompliance_7V.UpdateTestResult(TestResult.FAIL);
                ProtocolCompliance_7V.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 7V ", TestResultDescrptnPrefix.Comment);
                testobj.AddTest(ProtocolCompliance_7V); return false;
            }

            return breturn;
        }
        /// <summary>
        /// Get list of packets which are garenteed power CE packets based on start index
        /// </summary>
        /// <param name="msgs"></param>
        /// <param name="istartind"></param>
        /// <returns></returns>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            // A start index equal to Count, which Getindexofmsgaftertime returns when nothing is
            // late enough, yields an empty list.
            List<QIMsg> qIMsgs = new List<QIMsg>();
            try
            {


                for (int i = istartind; i < msgs.Count; i++)
                {
                    QIMsg qIMsg = null;
                    // Only QiStd messages are cast to QIMsg, and only Control_Error ones carrying
                    // a Potential_Error_xi_n element count.
                    if (msgs[i].msgCategory == MsgCategory.QiStd)
                    {
                        qIMsg = (QIMsg)msgs[i];
                        if (qIMsg.msgType == MsgType.Control_Error)
                        {
                            var mElemet = m_ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Potential_Error_xi_n);
                            if (mElemet != null)
                            {
                                // The element value is cast to byte and converted with
                                // ConvertTwosComplementByteToInteger; the packet is kept only when
                                // the result is -1, 0 or 1.
                                int PowerCE = (StaticHelpers.ConvertTwosComplementByteToInteger((byte)mElemet.ParamValue));
                                if (PowerCE == 0 || PowerCE == 1 || PowerCE == -1)
                                {
                                    qIMsgs.Add(qIMsg);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception ends the scan and returns the packets kept so far.
                return qIMsgs;
            }
            return qIMsgs;
        }
        /// <summary>
        /// Get index of message after a specified time
        /// </summary>
        /// <param name="msgs"></param>
        /// <param name="dtime"></param>
        /// <returns></returns>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
             // Returns the first index whose start time is at or after dtime, msgs.Count when none
             // is, and 0 for an empty list. For start times 0, 5 and 12 with dtime 10 the result
             // is 2; with dtime 20 it is 3.
             int breturn = 0;
            if (msgs.Count > 0)
            {
                bool bflag = false;
                for (int i = 0; i < msgs.Count; i++)
                {
                    if (msgs[i].dStartTime >= dtime)
                    {
                        breturn = i;
                        bflag = true;
                        break;
                    }
                }
                if (!bflag)
                {
                    breturn = msgs.Count;
                }

                return breturn;
            }
            else
            return breturn;

        }
        /// <summary>
        /// Finds the apply message for Endload in FWassersionMsgs. It then takes the first power
        /// transfer phase holding a packet with a higher global index whose span, from first start
        /// to last stop, is at least 90% of dmonitortime. It returns every message in allmgs from
        /// that phase's first global index onward, or an empty list if any of these is missing.
        /// </summary>
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload,double dmonitortime)
        {
            List<iMsg> decodedmsgs = new List<iMsg>();
            int iMonitorStartIndex = 0;
            var assStartmsg = m_ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.ApplyLoad);

            if (assStartmsg != null)
            {
                for (int i = 0; i < QiPktData.QIPhaseControl.Count; i++)
                {
                    if (QiPktData.QIPhaseControl[i].PhaseType == Phase_Type.Power_transfer_Phase)
                    {
                        QIMsg qIMsg1 = QiPktData.QIPhaseControl[i].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);
                        if (qIMsg1 != null)
                        { 
                        double dtime = QiPktData.QIPhaseControl[i].qIMsgs.Last().dStopTime - QiPktData.QIPhaseControl[i].qIMsgs.First().dStartTime;
                        // With dmonitortime 120 the threshold is 120 − 12 = 108 s, so a phase
                        // spanning 107.9 s is passed over.
                        if (dtime >= (dmonitortime - (dmonitortime * 0.1)))
                        {
                            iMonitorStartIndex = QiPktData.QIPhaseControl[i].qIMsgs.First().GlobalPktIndex;

                            break;
                        }
                        }
                    }
                }
                // A phase whose first global index is 0 gives the same empty result as no phase
                // found.
                if (iMonitorStartIndex > 0)
                {
                    for (int i = 0; i < QiPktData.allmgs.Count; i++)
                    {
                        if (QiPktData.allmgs[i].GlobalPktIndex >= iMonitorStartIndex)
                            decodedmsgs.Add(QiPktData.allmgs[i]);
                    }
                }
            }
            

            return decodedmsgs;
        }

        /// <summary>
        /// Builds the steps waitforvalidMsgs watches during execution: communication seen through a
        /// control error packet, then the 16 and 8.7 ohm load assertions, numbered 1 to 3. Only the
        /// first step has text for the not-yet-received case.
        /// </summary>
        public StatusMessage AddStatusMsgs_B()
        {
            List<StatusMessageElement> lstStatusMsgsElement = new List<StatusMessageElement>();
            StatusMessageElement step_0 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Load_Modulation);
            step_0.strReceivedExpData = "Tester established Communication with BSUT.";
            step_0.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMsgsElement.Add(step_0);
            StatusMessageElement step_1 = new StatusMessageElement(MsgType.Eload_Assertion,true, 2, MsgDecodedEnum.Load_Modulation);
            step_1.EloadinOhms = 16; ;
            step_1.strReceivedExpData = $"Tester draws Load of 16 ohms.";
            lstStatusMsgsElement.Add(step_1);

            StatusMessageElement step_2 = new StatusMessageElement(MsgType.Eload_Assertion,true, 3, MsgDecodedEnum.Load_Modulation);
            step_2.EloadinOhms = 8.7; ;
            step_2.strReceivedExpData = $"Tester draws Load of 8.7 ohms, Monitor power signal for 120S.";
            lstStatusMsgsElement.Add(step_2);

            // The count given to StatusMessage equals the number of steps in the list, three here.
            StatusMessage StatusMsgs = new StatusMessage(lstStatusMsgsElement, 3);
            return StatusMsgs;
        }

        #endregion
    }
}
