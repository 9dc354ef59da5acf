/*
 * Runs one test against a TPR coil: the tester is powered on and a session is started. The status
 * messages step the load through 16, 8 and 5 ohms, and the captured traffic is then checked.
 * ExecuteTestcase drives the hardware through ObjComm and stores a snapshot of the received
 * messages in qIvalidationhelpers. ValidateTest must run afterwards, because it reads the first
 * entry of that list. ValidateSubtest6 grades communication, each load change and, finally,
 * whether the rectified voltage stays within 4.9–5.1 V once the monitor window has passed. The
 * remaining public methods locate the long power transfer phase, find a start index by time and
 * keep near-zero control error packets.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using QiDataModelTPR;
using System.Runtime.CompilerServices;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_1_Test_23f : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Takes the comm configuration from QI_TesterCommCfg.GetTesterCommCfgObject(false) and
        /// starts with an empty validation list, so ValidateTest reports ProcedureFailure if no
        /// capture was ever added.
        /// </summary>
        public TD_5_4_1_Test_23f()
        {
            
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            
        }
        #region Base class implements
       
        /// <summary>
        /// Summary method for executing the sub tests and validating post the run
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bSts = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected test still opens and closes the service but adds nothing to
            // qIvalidationhelpers.
            ObjComm.Start_Service(testObj.TestId, null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
              
                ObjComm.StartTestCase(27, 6, CoilType.TPR);
                // Start the test by turning on the power supply
                ObjComm.Pol_UserInteractions(TestAction.PowerOn, CoilType.HP, true);

                // Establish the comm first step is first step
                ObjComm.WaitFor(500, null, false, 0, null);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.TPR, true);
                // Blocks while the status elements from AddStatusMsgs_6 are matched; the timeout
                // is the sum of the five-minute and one-minute delays, which spans the 300 s
                // monitor period plus margin.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay + ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_6());
               
                // The skip flag is read only after the wait, and the helper is still added below,
                // so ValidateTest sees a non-empty list and can turn SKIPPED into NoTestExecuted.
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                // Snapshots the messages received so far together with the phase control data that
                // ValidateSubtest6 reads through QiPktData.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.TPR));


            }
            ObjComm.Stop_Service(testObj.TestId,null,false);
            return bSts;
        }

        /// <summary>
        /// Method to Validate 
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bSts = false;
            // Any exception thrown during validation is caught and dropped, so the result keeps
            // whatever sub-results were added before the throw.
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {

                    QITestResult qITestResult = testCase.TestResultObject;
                    // A skipped run is recorded as NoTestExecuted and no sub-test is graded;
                    // otherwise only the first captured helper is validated.
                    if (qITestResult.TestResult == TestResult.SKIPPED)
                        qITestResult.TestResult = TestResult.NoTestExecuted;
                    else
                        ValidateSubtest6(qITestResult, qIvalidationhelpers[0]);
                }
                else
                {
                    // An empty list means ExecuteTestcase never captured anything, for example
                    // because the test was not selected.
                    testCase.TestResultObject.UpdateTestResult(TestResult.ProcedureFailure);

                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }


            }
            catch (Exception)
            { }
            return bSts;
        }
        #endregion
        /// <summary>
        /// Adds sub-results 1–5 in order to testobj; when communication or the phase packets are
        /// missing, it returns early after adding result 5 with ProcedureFailure, and the load
        /// results are then never added.
        /// </summary>
        public bool ValidateSubtest6(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            bool bSts = false;
            QITestResult established_comm = new QITestResult("TD 5_4_1_#23(f) : Establish_Communication_with_BSUT_and_Regulate_Vr(5V) ", 1);
            QITestResult loadchng16ohms = new QITestResult("TD 5_4_1_#23(f) : Set_TPR_to_16ohms_Load ", 2);
            QITestResult loadchng8ohms = new QITestResult("TD 5_4_1_#23(f) : Set_TPR_to 8ohms_Load", 3);
            QITestResult loadchng5ohms = new QITestResult("TD 5_4_1_#23(f) : Set_TPR_to 5ohms_Load", 4);
            QITestResult Rectifiedvoltage = new QITestResult("TD 5_4_1_#23(f) : Measure rectified voltage Vr(5V) after 5 minutes of placing the coil ", 5);

            // If this check fails, only the communication result and a ProcedureFailure for result
            // 5 are added, and sub-results 2–4 never appear.
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(established_comm, QiPktData.QIPhaseControl, 5, 2, false, false) == true)
            {
                testobj.AddTest(established_comm,true);

                // Extract the vaild messages on the basis of start stop msgs sent.
                List<iMsg> QiPackets = GetAppropiatePhasepackets(QiPktData, 5, 300);
                
                // QiPackets is empty when there is no 5-ohm load message, or when no later power
                // transfer phase lasted at least 270 s (90% of 300).
                if (QiPackets.Count > 0)
                {

                    // The load arguments pair each resistance with the following one in the
                    // sequence (16 with 8, 8 with 5), and the last step passes -1. A load
                    // measurement is recorded only on PASS with a returned message, and it is
                    // stamped with that message's start time.
                    AssersionMsg assStartmsg = m_ObjComm.objhelper.ValidateLoad(loadchng16ohms, QiPackets, 16, 8, CoilType.TPR);
                    if (loadchng16ohms.TestResult == TestResult.PASS && assStartmsg != null)
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assStartmsg.dStartTime.ToString(), "16", Measurement_Unit.Ohms, "None"));

                    // Each load result is added whatever its outcome, so a failed 16-ohm step does
                    // not stop the 8- and 5-ohm checks.
                    testobj.AddTest(loadchng16ohms, true);

                    assStartmsg = m_ObjComm.objhelper.ValidateLoad(loadchng8ohms, QiPackets, 8, 5, CoilType.TPR);
                    if (loadchng8ohms.TestResult == TestResult.PASS && assStartmsg != null)
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assStartmsg.dStartTime.ToString(), "8", Measurement_Unit.Ohms, "None"));

                    testobj.AddTest(loadchng8ohms, true);

                    assStartmsg = m_ObjComm.objhelper.ValidateLoad(loadchng5ohms, QiPackets, 5, -1, CoilType.TPR);
                    if (loadchng5ohms.TestResult == TestResult.PASS && assStartmsg != null)
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assStartmsg.dStartTime.ToString(), "5", Measurement_Unit.Ohms, "None"));

                    testobj.AddTest(loadchng5ohms, true);

                    /// Here the Start time and End time of the Load is considered 
                    assStartmsg = m_ObjComm.objhelper.GetloadMessage(QiPackets, 5, EloadMode.LoadRinging, -1);
                    // To fetch monitor time for the test case.
                    double monitortime = 300;
                    // A missing 5-ohm load message inside QiPackets is reported as a communication
                    // failure for result 5, followed by an early return.
                    if (assStartmsg != null)
                    {
                        // The search begins 10 s after the 5-ohm load message starts; if no packet
                        // starts that late, the start index equals Count and the list comes back
                        // empty.
                        List<QIMsg> iMsgs_GarenteedPower = GetGarenteedpowerCEpakets(QiPackets, Getindexofmsgaftertime(QiPackets, assStartmsg.dStartTime + 10));

                        double regulatedvoltage = 0;
                        QIMsg matchitem = null;
                        for (int i = 0; i < iMsgs_GarenteedPower.Count; i++)
                        {
                            // Only packets starting more than 299.5 s after the first packet of
                            // QiPackets are measured. For example, with the first packet at 12.0
                            // s, one starting at 311.6 s qualifies (299.6 > 299.5). The voltage is
                            // read 0.1 s after that packet's stop time.
                            if (iMsgs_GarenteedPower[i].dStartTime - QiPackets.First().dStartTime > (monitortime - 0.5))
                            {
                                regulatedvoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, iMsgs_GarenteedPower[i].dStopTime + 0.1, 0.02, "");
                                // The first reading inside the limits ends the search. If none
                                // match, regulatedvoltage keeps the last reading taken, so a last
                                // value of 5.2 V is what the FAIL text reports.
                                if ( regulatedvoltage>= 4.9 && regulatedvoltage <= 5.1)
                                {
                                    matchitem = iMsgs_GarenteedPower[i];
                                    break;
                                }
                            }
                        }
                        if (iMsgs_GarenteedPower?.Count > 0)
                        {
                            // to check the values
                            if(matchitem == null)
                            {

                                // A zero means no packet reached the 299.5 s point (or the reading
                                // itself was 0), so it is treated as a tester problem and not as a
                                // device failure.
                                if (regulatedvoltage != 0)
                                {
                                    Rectifiedvoltage.UpdateTestResult(TestResult.FAIL);
                                    Rectifiedvoltage.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 5V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(regulatedvoltage, Units.None, 3) + " Limits [4.9V ~5.1V]", -1);
                                }
                                else
                                {
                                    Rectifiedvoltage.UpdateTestResult(TestResult.ProcedureFailure);
                                    Rectifiedvoltage.UpdateTestDesc("Tester unable to measure rectified voltage after 5 minutes", -1);
                                }
                                // The failing measurement is logged with an empty time because no
                                // packet was matched.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage","",regulatedvoltage.ToString(), Measurement_Unit.Volt, ""));


                            }
                            else
                            {
                                Rectifiedvoltage.UpdateTestResult(TestResult.PASS);
                                Rectifiedvoltage.UpdateTestDesc("TPR regulated Rectified voltage Vr to 5V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(regulatedvoltage, Units.None, 3) + " Limits [4.9V ~ 5.1V], measured at" + StaticHelpers.FormatTime(matchitem.dStopTime + 0.01, Units.None), -1);
                                // Links the pass result to the matched packet's global index and
                                // to a time 0.01 s after that packet ends.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Rectifiedvoltage, matchitem.GlobalPktIndex, matchitem.dStopTime + 0.01, matchitem.dStopTime + 0.01);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", (matchitem.dStopTime + 0.01).ToString(),regulatedvoltage.ToString(), Measurement_Unit.Volt,""));
                            }
                        }
                        else
                        {
                            // Reached when no control error packet with value -1, 0 or 1 follows
                            // the load start by 10 s.
                            Rectifiedvoltage.UpdateTestDesc("BSUT could not regulate voltage and control error value were not in limits", -1);
                            Rectifiedvoltage.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        Rectifiedvoltage.UpdateTestResult(TestResult.ProcedureFailure);
                        Rectifiedvoltage.UpdateTestDesc("Tester Could not establish Communication.verify setup and re-run.", -1);
                        testobj.AddTest(Rectifiedvoltage, true);
                        return bSts;
                    }
                    // Result 5 is added once here for every branch that did not return early.
                    testobj.AddTest(Rectifiedvoltage, true);
                }
                else
                {
                    // Without phase packets, sub-results 2–4 are skipped and only result 5 is
                    // recorded.
                    Rectifiedvoltage.UpdateTestDesc("BSUT detacahed abruptly and tester unable to monitor for 5 minutes", -1);
                    Rectifiedvoltage.UpdateTestResult(TestResult.ProcedureFailure);
                    testobj.AddTest(Rectifiedvoltage, true);
                }
            }
            else
            {
                testobj.AddTest(established_comm, true);
                Rectifiedvoltage.UpdateTestResult(TestResult.ProcedureFailure);
                Rectifiedvoltage.UpdateTestDesc("Tester Could not establish Communication.verify setup and re-run.", -1);
                testobj.AddTest(Rectifiedvoltage, true);
                return bSts;
            }
            return bSts;
        }
        /// <summary>
        /// Walks from istartind to the end and keeps QI Control_Error packets whose PowerControl
        /// element, read as a signed byte, is -1, 0 or 1. For example, 0xFF decodes to -1 and is
        /// kept, while 0x02 decodes to 2 and is dropped. An exception stops the scan and the
        /// packets gathered so far are returned.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            List<QIMsg> res = new List<QIMsg>();
            try
            {
                for (int i = istartind; i < msgs.Count; i++)
                {
                    QIMsg qimsg = null;
                    if (msgs[i].msgCategory == MsgCategory.QI)
                    {
                        qimsg = (QIMsg)msgs[i];
                        if (qimsg.msgType == MsgType.Control_Error)
                        {
                            QIMsgElement element = m_ObjComm.objhelper.GetQIdecodedElement(qimsg.iMsgElements, MsgDecodedEnum.PowerControl);
                            if (element != null)
                            {
                                // Casting to byte keeps only the low eight bits before the two's
                                // complement conversion.
                                int item = StaticHelpers.ConvertTwosComplementByteToInteger((byte)element.ParamValue);
                                if (item == 0 || item == 1 || item == -1)
                                {
                                    res.Add(qimsg);
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
            return res;
        }

        /// <summary>
        /// Returns the index of the first message starting at or after dtime, Count if none do, and
        /// 0 for an empty list. For example, with starts 1.0, 4.0 and 9.0 and dtime 5.0, the result
        /// is 2.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
            int res = 0;
            if (msgs.Count > 0)
            {
                bool istrue = false;
                for (int i = 0; i < msgs.Count; i++)
                {
                    if (msgs[i].dStartTime >= dtime)
                    {
                        res = i;
                        istrue = true;
                        break;
                    }
                }
                if (istrue == false)
                    res = msgs.Count;
            }
            return res;
        }
        /// <summary>
        /// Method to extract the validity of messages.
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="Endload"></param>
        /// <param name="dmonitortime"></param>
        /// <returns></returns>
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {
            
            // Selects the first power transfer phase that follows the load message and lasts at
            // least 90% of dmonitortime, then returns every captured message from that phase's
            // first packet to the end of allmgs.
            List<iMsg> all_qimsgs = new List<iMsg>();
            int idel_index = 0;
            // extract the index of the 300 secs monitor message and fetch the all qi messages from that index till the detach message or ping
            AssersionMsg assStartmsg = m_ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.LoadRinging, -1);
            // The load message is searched among the firmware assertion messages, not the QI
            // packets, using Endload as the resistance.
            if (assStartmsg != null)
            {
                for (int i = 0; i < QiPktData.QIPhaseControl.Count; i++)
                {
                    if (QiPktData.QIPhaseControl[i].PhaseType == Phase_Type.Power_transfer_Phase)
                    {
                        // A phase counts as following the load message only if it contains a
                        // packet whose global index is greater than the load message's index.
                        QIMsg item = QiPktData.QIPhaseControl[i].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);
                        if (item != null)
                        {
                            double powertransferphase_min = QiPktData.QIPhaseControl[i].qIMsgs.Last().dStopTime - QiPktData.QIPhaseControl[i].qIMsgs.First().dStartTime;
                            // The duration runs from the first packet's start to the last packet's
                            // stop. With dmonitortime 300 the threshold is 270 s, so a phase from
                            // 20.0 s to 295.0 s (275 s) qualifies.
                            if (powertransferphase_min >= dmonitortime - dmonitortime * 0.1)
                            {
                                // The first qualifying phase wins, even if a later phase also
                                // qualifies.
                                idel_index = QiPktData.QIPhaseControl[i].qIMsgs.First().GlobalPktIndex;
                                break;
                            }
                        }
                    }
                }
                // A qualifying phase whose first packet has global index 0 is handled the same as
                // no phase found, and the list stays empty.
                if (idel_index > 0)
                {
                    for (int i = 0; i < QiPktData.allmgs.Count; i++)
                    {
                        // Messages after the phase ends, such as later pings or detaches, are
                        // included as well, since only the lower bound is checked.
                        if (QiPktData.allmgs[i].GlobalPktIndex >= idel_index)
                        {
                            all_qimsgs.Add(QiPktData.allmgs[i]);
                        }
                            
                    }
                }
            }

            return all_qimsgs;
        }
        /// <summary>
        /// Method to return all the status messages required for the TD'23F
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs_6()
        {
            // Builds four status elements numbered 1–4 in order: a control error wait with the
            // prompts shown while waiting for communication, then three GetXID elements carrying
            // loads of 16, 8 and 5 ohms.
            List<StatusMessageElement> statMsgs = new List<StatusMessageElement>();
            #region Create StatusMessage

            StatusMessageElement ndummy_Port = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.ControlError);
            ndummy_Port.strReceivedExpData = "Tester established Communication with BSUT.";
            ndummy_Port.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statMsgs.Add(ndummy_Port);

            StatusMessageElement nsetload = new StatusMessageElement(MsgType.GetXID, true, 2, MsgDecodedEnum.ControlError);
            nsetload.EloadinOhms = 16;
            nsetload.strReceivedExpData = "Tester draws Load of 16 ohms.";
            statMsgs.Add(nsetload);

            StatusMessageElement nsetload8 = new StatusMessageElement(MsgType.GetXID, true, 3, MsgDecodedEnum.ControlError);
            nsetload8.EloadinOhms = 8;
            nsetload8.strReceivedExpData = "Tester draws Load of 8 ohms.";
            statMsgs.Add(nsetload8);


            StatusMessageElement nsetload5 = new StatusMessageElement(MsgType.GetXID, true, 4, MsgDecodedEnum.ControlError);
            nsetload5.EloadinOhms = 5;
            nsetload5.strReceivedExpData = "Tester draws Load of 5 ohms, Monitor power signal for 300S.";
            statMsgs.Add(nsetload5);

            // The count passed here matches the four elements added above.
            StatusMessage statusmessages = new StatusMessage(statMsgs, 4);
            #endregion
            return statusmessages;
        }
    }
}
