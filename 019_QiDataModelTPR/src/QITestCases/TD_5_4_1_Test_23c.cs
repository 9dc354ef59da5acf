/*
 * Runs and grades the 23(c) check on coil C, walking the load down from 64 through 32 and 16 to 10
 * ohms and checking regulation at a 4.2 V target. ExecuteTestcase starts the tester, applies load,
 * waits for the status steps from AddStatusMsgs_C and stores the capture. ValidateTest grades the
 * first stored capture through ValidateSubtest3. Validation checks communication at 4.2 V, narrows
 * the capture to the power transfer phase after the 10 ohm load, grades four load steps, and then
 * searches control error packets with error -1, 0 or 1 past 119.5 s for a rectified voltage within
 * 4.12–4.28 V. The six sub-results are appended in numbered order, so ExecuteTestcase must run
 * first.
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
    /// testCase must be set before ExecuteTestcase or ValidateTest, since both read it without a
    /// null check.
    /// </summary>
    public class TD_5_4_1_Test_23c : iTestCase
    {
        #region Properties
        /// <summary>
        /// Assigned once in the constructor from GetTesterCommCfgObject. The ObjComm property and
        /// the validation methods' direct reads of this field refer to the same object unless the
        /// property is replaced.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Each selected execution appends one capture and nothing here removes any, so repeated
        /// runs leave later captures that ValidateTest never grades.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #endregion

        #region Methods
        public TD_5_4_1_Test_23c()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // An empty list lets ValidateTest tell that no capture was taken.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool breturn = false;
            // Paired with Stop_Service at the end of the method, which runs whether or not the
            // case is selected.
            ObjComm.Start_Service(testObj.TestId, null, false, 223);
            CoilType CoilType = CoilType.A;
            // An unselected case only starts and stops the service and stores no capture.
            if (testCase.TestResultObject.m_IsSelected)
            {
                string sInitialStatusMsg = "Monitor Picoscope application and verify BSUT entered into Power Transfer Phase," + Environment.NewLine;
                ObjComm.StartTestCase(27, 3, CoilType.C);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.A);
                ObjComm.WaitFor(500, iprevind: 0);
                // Load is applied for coil C after the Start interaction and WaitFor(500). The
                // wait then receives the five-minute delay parameter and the five steps from
                // AddStatusMsgs_C.
                ObjComm.Pol_UserInteractions(TestAction.LoadApply, CoilType.C);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_C());
                // The capture is stored even when the case is skipped; ValidateTest relies on the
                // SKIPPED mark to map it to NA.
                if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", TestResultDescrptnPrefix.Message);
                }
                // The capture is tagged with coil C, matching the coil passed to every
                // ValidateLoad call.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestcaseExecution, CoilType.C));
            }
            ObjComm.Stop_Service(testObj.TestId);
            return breturn;
        }
        /// <summary>
        /// Validate Testcase "TD 5_4_1_#23(c) Establish Communication with BSUT and Regulate Vr(4.2V)" result
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool breturn = false;
            try
            {
                // Zero captures fails the case with a prompt to verify setup and re-run.
                if (qIvalidationhelpers.Count > 0)
                {
                    var testobj = testCase.TestResultObject;
                    // A skipped case becomes NA and gets no sub-results.
                    if (testobj.TestResult == TestResult.SKIPPED)
                    {
                        testobj.TestResult = TestResult.NA;
                    }
                    else
                    {
                        ValidateSubtest3(testobj, qIvalidationhelpers[0]);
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
            // Errors thrown during grading are caught and ignored, leaving sub-results appended up
            // to that point. The return value stays false regardless.
            return breturn;
        }
        /// <summary>
        /// Validate Testcase "TD 5_4_1_#23(c) Establish Communication with BSUT and Regulate Vr(4.2V)" 
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest3(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool breturn = false;

            // Six sub-results are numbered 1 to 6 in report order, and the 120 s result is created
            // first so failure branches can fill it.
            QITestResult ProtocolCompliance_4_2V = new QITestResult("TD 5_4_1_#23(c) : Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V) ", 1);
            QITestResult ProtocolCompliance_64 = new QITestResult("TD 5_4_1_#23(c) : Set_TPR_to_64ohms_Load ", 2);
            QITestResult ProtocolCompliance_32 = new QITestResult("TD 5_4_1_#23(c) : Set_TPR_to 32ohms_Load", 3);
            QITestResult ProtocolCompliance_16 = new QITestResult("TD 5_4_1_#23(c) : Set_TPR_to 16ohms_Load", 4);
            QITestResult ProtocolCompliance_10 = new QITestResult("TD 5_4_1_#23(c) : Set_TPR_to 10ohms_Load", 5);

            QITestResult ProtocolCompliance_120s_RectifiedVolt = new QITestResult("TD 5_4_1_#23(c) : Measure rectified voltage Vr after 2 minutes of placing the coil ", 6);
            // ValidateBSUT_PTC checks the captured phases against the 4.2 V target and fills
            // ProtocolCompliance_4_2V.
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(ProtocolCompliance_4_2V, QiPktData.QIPhaseControl, 4.2, 2, false))
            {
                testobj.AddTest(ProtocolCompliance_4_2V);
                // Endload is 10 because it is the last load applied. An empty list means no power
                // transfer phase past that load lasted at least 108 s (120 minus 10%).
                List<iMsg> iPackets = GetAppropiatePhasepackets(QiPktData, Endload: 10, dmonitortime: 120);
                if (iPackets.Count > 0)
                {

                    // ValidateLoad receives each load with its successor: 64 then 32, 32 then 16,
                    // 16 then 10. A passing step logs the start time of the returned assertion
                    // packet as a load resistance measurement.
                    var assertnPacket = m_ObjComm.objhelper.ValidateLoad(ProtocolCompliance_64, iPackets, 64, 32, CoilType.C);
                    if (ProtocolCompliance_64.TestResult == TestResult.PASS && assertnPacket != null)
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assertnPacket.dStartTime.ToString(), "64", Measurement_Unit.Ohm, "None"));

                    testobj.AddTest(ProtocolCompliance_64);
                    assertnPacket = m_ObjComm.objhelper.ValidateLoad(ProtocolCompliance_32, iPackets, 32, 16, CoilType.C);
                    if (ProtocolCompliance_32.TestResult == TestResult.PASS && assertnPacket != null)
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assertnPacket.dStartTime.ToString(), "32", Measurement_Unit.Ohm, "None"));

                    testobj.AddTest(ProtocolCompliance_32);
                    assertnPacket = m_ObjComm.objhelper.ValidateLoad(ProtocolCompliance_16, iPackets, 16, 10, CoilType.C);
                    if (ProtocolCompliance_16.TestResult == TestResult.PASS && assertnPacket != null)
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assertnPacket.dStartTime.ToString(), "16", Measurement_Unit.Ohm, "None"));

                    testobj.AddTest(ProtocolCompliance_16);
                    // The final load gets -1 as its successor, the same pattern as the last step
                    // in 23(b).
                    assertnPacket = m_ObjComm.objhelper.ValidateLoad(ProtocolCompliance_10, iPackets, 10, -1, CoilType.C);
                    if (ProtocolCompliance_10.TestResult == TestResult.PASS && assertnPacket != null)
                    {
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assertnPacket.dStartTime.ToString(), "10", Measurement_Unit.Ohm, "None"));
                    }
                    testobj.AddTest(ProtocolCompliance_10);
                    // The 10 ohm apply message sets the search start; if it is missing, no 120 s
                    // result is added.
                    var t10ohnsAppmsg = m_ObjComm.objhelper.GetloadMessage(iPackets, 10, EloadMode.ApplyLoad);
                    var RectifiedV_Value = 0.0;
                    if (t10ohnsAppmsg != null)
                    {
                        // Scanning starts at the first packet beginning at least 10 s after the 10
                        // ohm load, and keeps only control error packets with error -1, 0 or 1.
                        List<QIMsg> iMsgs = GetGarenteedpowerCEpakets(iPackets, Getindexofmsgaftertime(iPackets, t10ohnsAppmsg.dStartTime + 10));
                        QIMsg QiMsg_RectifiedV = null;
                        for (int i = 0; i < iMsgs.Count; i++)
                        {
                            // The 119.5 s is counted from the first packet of the phase. With the
                            // phase starting at 30.0 s, a packet at 149.4 s is skipped and one at
                            // 149.6 s is measured.
                            if (iMsgs[i].dStartTime - iPackets.First().dStartTime > 119.5)
                            {

                                // The reading is an average on the Rectified_Voltage channel taken
                                // 0.1 s after the packet ends. Each candidate overwrites it, so
                                // the value left after the loop is the last one tried, or 0.0 if
                                // none qualified.
                                RectifiedV_Value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, iMsgs[i].dStopTime + 0.1, 0.02, "");
                                // The window is 4.2 V ±2%: 4.2 × 0.98 = 4.116 and 4.2 × 1.02 =
                                // 4.284, rounded to 4.12 and 4.28. The first candidate inside it
                                // is kept.
                                if (RectifiedV_Value >= 4.12 && RectifiedV_Value <= 4.28)
                                {
                                    QiMsg_RectifiedV = iMsgs[i];
                                    break;
                                }
                            }
                        }
                        // This branch needs at least one control error packet with error -1, 0 or
                        // 1 after the 10 s offset.
                        if (iMsgs?.Count > 0)
                        {
                            if (QiMsg_RectifiedV == null)
                            {
                                // A nonzero last reading is reported with its value as out of
                                // limits. 0.0 means no candidate reached 119.5 s, or the reading
                                // itself was 0, and is reported as unable to measure.
                                if (RectifiedV_Value != 0)
                                {
                                    ProtocolCompliance_120s_RectifiedVolt.UpdateTestResult(TestResult.FAIL);
                                    ProtocolCompliance_120s_RectifiedVolt.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 4.2V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(RectifiedV_Value) + " Limits [4.12V ~ 4.28]", TestResultDescrptnPrefix.Comment);
                                }
                                else
                                {
                                    ProtocolCompliance_120s_RectifiedVolt.UpdateTestResult(TestResult.FAIL);
                                    ProtocolCompliance_120s_RectifiedVolt.UpdateTestDesc("Tester unable to measure rectified voltage after 2 minutes", TestResultDescrptnPrefix.Comment);
                                }

                            }
                            else
                            {
                                // The result is tied to the passing packet's index and to its stop
                                // time plus 0.01 s. Only the load steps add measurement entries in
                                // this method.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(ProtocolCompliance_120s_RectifiedVolt, QiMsg_RectifiedV.GlobalPktIndex, QiMsg_RectifiedV.dStopTime + 0.01, QiMsg_RectifiedV.dStopTime + 0.01);

                                ProtocolCompliance_120s_RectifiedVolt.UpdateTestResult(TestResult.PASS);
                                ProtocolCompliance_120s_RectifiedVolt.UpdateTestDesc("TPR regulated Rectified voltage Vr to 4.2V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(RectifiedV_Value) + " Limits [4.12V ~ 4.28V], Measured at: " + StaticHelpers.FormatTime(QiMsg_RectifiedV.dStopTime + 0.01), TestResultDescrptnPrefix.Comment);

                            }
                        }
                        else
                        {
                            // There is no voltage reading to report here because no packet
                            // qualified for measurement.
                            ProtocolCompliance_120s_RectifiedVolt.UpdateTestDesc("BSUT could not regulate voltage and control error value were not in limits", TestResultDescrptnPrefix.Comment);
                            ProtocolCompliance_120s_RectifiedVolt.UpdateTestResult(TestResult.FAIL);
                        }
                        testobj.AddTest(ProtocolCompliance_120s_RectifiedVolt);

                    }
                }
                else
                {
                    // When the phase packets are empty, the four load results are not added and
                    // only the 120 s result is recorded as FAIL.
                    ProtocolCompliance_120s_RectifiedVolt.UpdateTestDesc("BSUT detacahed abruptly and tester unable to monitor for 2 minutes", TestResultDescrptnPrefix.Comment);
                    ProtocolCompliance_120s_RectifiedVolt.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(ProtocolCompliance_120s_RectifiedVolt);
                }
            }
            else
            {
                // Failed communication adds the 4.2 V result as ValidateBSUT_PTC left it, followed
                // by a FAIL 120 s result. The method then returns false without grading any load.
                testobj.AddTest(ProtocolCompliance_4_2V);
                ProtocolCompliance_120s_RectifiedVolt.UpdateTestResult(TestResult.FAIL);
                ProtocolCompliance_120s_RectifiedVolt.UpdateTestDesc("Tester Could not establish Communication after full load.verify setup and re-run.", TestResultDescrptnPrefix.Comment);
                testobj.AddTest(ProtocolCompliance_120s_RectifiedVolt);
                return false;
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
            List<QIMsg> qIMsgs = new List<QIMsg>();
            try
            {


                // Scanning runs from istartind to the end. A start index equal to Count, which
                // Getindexofmsgaftertime gives when nothing is late enough, returns an empty list.
                for (int i = istartind; i < msgs.Count; i++)
                {
                    QIMsg qIMsg = null;
                    // Non-QiStd messages are skipped before the cast to QIMsg, and only
                    // Control_Error packets with a Potential_Error_xi_n element go further.
                    if (msgs[i].msgCategory == MsgCategory.QiStd)
                    {
                        qIMsg = (QIMsg)msgs[i];
                        if (qIMsg.msgType == MsgType.Control_Error)
                        {
                            var mElemet = m_ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Potential_Error_xi_n);
                            if (mElemet != null)
                            {
                                // The decoded value is cast to byte and converted with
                                // ConvertTwosComplementByteToInteger; only results of -1, 0 or 1
                                // are kept.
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
                // Any exception ends the scan early and returns the packets found so far.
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
            // Returns 0 for an empty list and otherwise the index of the first message whose start
            // time is at or after dtime. For start times 2, 8 and 15 with dtime 8 it returns 1.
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
                // When no message is late enough the result is msgs.Count, so a scan starting
                // there finds nothing. For start times 2, 8 and 15 with dtime 16 it returns 3.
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
        /// Returns every message in allmgs from the first global index of a qualifying power
        /// transfer phase onward. A phase qualifies when it holds a packet after the Endload apply
        /// message and spans at least 90% of dmonitortime. Otherwise the list is empty.
        /// </summary>
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {
            List<iMsg> decodedmsgs = new List<iMsg>();
            int iMonitorStartIndex = 0;
            // The apply message is searched among FWassersionMsgs, and its GlobalPktIndex marks
            // where a qualifying phase must extend past.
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
                            // The span runs from the phase's first start to its last stop. For 120
                            // the limit is 108 s, so the first phase meeting it ends the search.
                            if (dtime >= (dmonitortime - (dmonitortime * 0.1)))
                            {
                                iMonitorStartIndex = QiPktData.QIPhaseControl[i].qIMsgs.First().GlobalPktIndex;

                                break;
                            }
                        }
                    }
                }
                // A start index of 0 is indistinguishable from no match and yields an empty list.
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
        /// Lists the five steps waitforvalidMsgs follows during execution: communication through a
        /// control error packet, then load assertions at 64, 32, 16 and 10 ohms, numbered 1 to 5.
        /// Only the first step carries text for the not-yet-received case.
        /// </summary>
        public StatusMessage AddStatusMsgs_C()
        {
            List<StatusMessageElement> lstStatusMsgsElement = new List<StatusMessageElement>();
            StatusMessageElement step_0 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Load_Modulation);
            step_0.strReceivedExpData = "Tester established Communication with BSUT.";
            step_0.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMsgsElement.Add(step_0);
            StatusMessageElement step_1 = new StatusMessageElement(MsgType.Eload_Assertion, true, 2, MsgDecodedEnum.Load_Modulation);
            step_1.EloadinOhms = 64; ;
            step_1.strReceivedExpData = $"Tester draws Load of 64 ohms.";
            lstStatusMsgsElement.Add(step_1);

            StatusMessageElement step_2 = new StatusMessageElement(MsgType.Eload_Assertion, true, 3, MsgDecodedEnum.Load_Modulation);  
            step_2.EloadinOhms = 32; ;
            step_2.strReceivedExpData = $"Tester draws Load of 32 ohms.";
            lstStatusMsgsElement.Add(step_2);

            StatusMessageElement step_3 = new StatusMessageElement(MsgType.Eload_Assertion, true, 4, MsgDecodedEnum.Load_Modulation);
            step_3.EloadinOhms = 16; ;
            step_3.strReceivedExpData = $"Tester draws Load of 16 ohms.";
            lstStatusMsgsElement.Add(step_3);

            StatusMessageElement step_4 = new StatusMessageElement(MsgType.Eload_Assertion, true, 5, MsgDecodedEnum.Load_Modulation);
            step_4.EloadinOhms = 10; 
            step_4.strReceivedExpData = $"Tester draws Load of 10 ohms, Monitor power signal for 120S.";
            lstStatusMsgsElement.Add(step_4);

            // The count passed to StatusMessage equals the five steps in the list.
            StatusMessage StatusMsgs = new StatusMessage(lstStatusMsgsElement, 5);
            return StatusMsgs;
        }
        #endregion
    }
}
