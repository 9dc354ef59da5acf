/*
 * Runs one power-transfer-phase timing test and grades the silent gap that follows each data
 * packet from the Power Receiver. ExecuteTestcase starts the tester service. It waits until a
 * Control Error packet marks entry into power transfer, then stores the captured messages as one
 * QIvalidationhelper. ValidateTest must run afterwards, because it reads that stored capture.
 * ValidateSubtest takes up to 40 RP8, Charge_Status and allPropMsgTypes packets, measures the gap
 * from each packet's stop to the next message's start, and adds per-check QITestResult entries to
 * the test's result object.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// The test's verdict lives in testCase.TestResultObject and its sub-results. Both iTestCase
    /// methods return false.
    /// </summary>
    public class TD_8_4_26_PRX_CPX_POW_S11_TIM_002 : iTestCase
    {
        #region Section - Properties

        /// <summary>
        /// Get / Set Test Case
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Get / Set ObjComm
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        #endregion Section - Properties

        #region Section - Local Variables

        /// <summary>
        /// qIvalidationhelpers is filled by ExecuteTestcase and read by ValidateTest. It stays
        /// empty when the test case is not selected.
        /// </summary>
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion Section - Local Variables

        #region Section - Constructor
        public TD_8_4_26_PRX_CPX_POW_S11_TIM_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets a flag on the shared static ModuleHelperTPT.testSpecificPhaseCheck as soon as
            // this test object is built.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #endregion Section - Constructor

        #region Section - Test Case Execution Methods

        public bool ExecuteTestcase()
        {
            bool bRetVal = false;

            // Stop_Service below runs whether or not the case is selected, so every Start_Service
            // is matched by a stop unless an exception escapes.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.CommunicationandControlphase, 0x05, 1, CoilType.PowerTransferCoil);

                // Waits up to the ten-minute timing parameter until the status list from
                // AddStatusMsgs is met, then snapshots the messages as Subtest_1 data.
                ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._10_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_1, this.testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }
        #endregion Section - Test Case Execution Methods

        #region Section - Test Result Validation Methods

        public bool ValidateTest()
        {
            bool bRetVal = false;

            try
            {
                // An empty list means ExecuteTestcase captured nothing, for example when the case
                // was not selected, so the case is marked NotTested.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the result object's own TestResult after ValidateSubtest has
                    // added its sub-results.
                    this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
                }
                else
                {
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }
            catch (Exception Exec)
            {
                // Any exception is only logged, so a failure part-way through leaves whatever
                // sub-results were already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, Exec));
            }
            return bRetVal;
        }
        #endregion Section - Test Result Validation Methods

        #region SubTests Validation Methods
        /// <summary>
        /// Subtest 1 : 
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;
            // Only one of result_Validation or the pair result_pwrtransfer/result_Packet is ever
            // added. result_Validation is used only when no power transfer phase is found.
            QITestResult result_Validation = new QITestResult("TD_8_4_26 : Verify Power Transfer Phase", 0);
            QITestResult result_Packet = new QITestResult("TD_8_4_26 : Verify that a Power Receiver does not send a next data packet too early", 1);
            QITestResult result_pwrtransfer = new QITestResult("TD_8_4_26 : Verify 40 received RP8,CHS and PROP packets", 2);
            try
            {
                #region Variable Declaration
                bool APIValidation = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.APIValidation);
                StringBuilder sb = new StringBuilder();
                double time = 0;
                bool flag = true;
                List<QIMsg> TmaxPkts = new List<QIMsg>();
                List<QIMsg> TminPkts = new List<QIMsg>();
                double TminValue = 0;
                double TmaxValue = 0;
                #endregion Variable Declaration

                QIPhaseControl powertransferPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase, 0);
                if (powertransferPhase != null)
                {
                    List<QIMsg> getPacketcounts = new List<QIMsg>();
                    // Keeps RP8, Charge_Status and any type in CommonHelper.allPropMsgTypes, in
                    // the phase's list order.
                    List<QIMsg> validatemsgs = powertransferPhase.qIMsgs.FindAll(x => x.msgType == MsgType.RP8_Received_power_Packet || x.msgType == MsgType.Charge_Status || CommonHelper.allPropMsgTypes.Contains(x.msgType)) ?? new List<QIMsg>();
                    if (validatemsgs.Count >= 40)
                    {
                        result_pwrtransfer.UpdateTestResult(TestResult.PASS);
                        // Only the first 40 matching packets are timed. With 55 logged, packets 0
                        // to 39 are used.
                        getPacketcounts = validatemsgs.GetRange(0, 40);
                        ObjComm.objhelper.UpdateTestResultswithMapping(result_pwrtransfer, validatemsgs.First().GlobalPktIndex, validatemsgs.First().dStartTime, validatemsgs.First().dStopTime, "TPT logged more than 40 (RP8, CHS, and/or PROP) data packets.");
                    }
                    else
                    {
                        // Fewer than 40 packets gives NotTested for the count check, but whatever
                        // packets exist are still timed below.
                        result_pwrtransfer.UpdateTestResult(TestResult.NotTested);
                        getPacketcounts.AddRange(validatemsgs);
                        if (validatemsgs.Count > 0)
                            ObjComm.objhelper.UpdateTestResultswithMapping(result_pwrtransfer, validatemsgs.First().GlobalPktIndex, validatemsgs.First().dStartTime, validatemsgs.First().dStopTime, String.Format("TPT logged {0} (RP8, CHS, and/or PROP) data packets.", validatemsgs.Count));
                        else
                            result_pwrtransfer.UpdateTestDesc(String.Format("TPT logged {0} (RP8, CHS, and/or PROP) data packets.", validatemsgs.Count));
                    }
                    testobj.AddTest(result_pwrtransfer);
                    if (getPacketcounts.Count > 0)
                    {

                        #region To get Treceived value

                        for (int i = 0; i < getPacketcounts.Count; i++)
                        {
                            // The next message is the first one in the whole phase list, of any
                            // type, whose start is later than this packet's stop. It is not
                            // limited to the filtered packets.
                            var nextMsg = powertransferPhase.qIMsgs.Find(x => x.dStartTime > getPacketcounts[i].dStopTime);
                            if (nextMsg != null)
                            {
                                time = nextMsg.dStartTime - getPacketcounts[i].dStopTime;
                                sb.Append(string.Format("{0},{1},{2}\n", getPacketcounts[i].dStopTime, nextMsg.dStartTime, time));
                                // The first interval seeds both min and max, so later comparisons
                                // have a real starting value instead of 0.
                                if (i == 0)
                                {
                                    TminValue = time;
                                    TmaxValue = time;
                                }
                                // Using <= and >= means ties move the recorded packet pair to the
                                // later interval.
                                if (time <= TminValue)
                                {
                                    TminValue = Math.Min(TminValue, time);
                                    TminPkts = new List<QIMsg>() {getPacketcounts[i], nextMsg };
                                }
                                if (time >= TmaxValue)
                                {
                                    TmaxValue = Math.Max(TmaxValue, time);
                                    TmaxPkts = new List<QIMsg>() {getPacketcounts[i], nextMsg };
                                }
                                // The threshold is in seconds. For example, a stop at 1.200 and a
                                // next start at 1.205 gives 0.005 < 0.006, so the check fails. The
                                // loop then breaks, and min/max cover only intervals up to that
                                // point.
                                if (time < 0.006)
                                {
                                    flag = false;
                                    result_Packet.UpdateTestResult(TestResult.FAIL);
                                    result_Packet.UpdateTestDesc("Measured time interval doesn't satisfy tsilent(" + time.FormatTime(Units.MILLI) + ") ≥ 6 ms");
                                    ModuleHelperTPT.Map_TestResult_Index_Timing(result_Packet, getPacketcounts[i].GlobalPktIndex, getPacketcounts[i].dStopTime, nextMsg.dStartTime);
                                    break;
                                }
                            }
                        }

                        // flag stays true when no interval is under 6 ms, including when no next
                        // message was found for any packet.
                        if (flag)
                        {
                            result_Packet.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPT.Map_TestResult_Timing(result_Packet, getPacketcounts.First().dStartTime, getPacketcounts.Last().dStopTime);
                            result_Packet.UpdateTestDesc("All measured time intervals satisfy tsilent ≥ 6 ms");
                        }
                        // Min/max are reported in both the pass and fail cases.
                        ObjComm.objhelper.Tsilent_MinMax(result_Packet, TminValue, TmaxValue, TminPkts, TmaxPkts);
                        #endregion To get Treceived value

                        #region Extraction of CSV files
                        if (APIValidation)
                        {
                            // Written only when the APIValidation property is set. The file under
                            // DirTempreport\ReferenceData is named from the test's short name and
                            // is overwritten on each run.
                            string path = FWAppObj.FWHost.DirTempreport + "\\ReferenceData\\" + EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum) + "_tsilent.csv";
                            using (System.IO.StreamWriter file = new System.IO.StreamWriter(path))
                            {
                                file.WriteLine("RP8_CHS_and/or PROP packet stop time (sec),next RP8_CHS_and/or PROP packet start time (sec), Tsilent (sec)");
                                // WriteLine writes the builder's text, where each row already ends
                                // in \n, so the file ends with an extra blank line.
                                file.WriteLine(sb);
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        // Reached only when no RP8, CHS or PROP packet exists in the phase.
                        result_Packet.UpdateTestResult(TestResult.NotTested);
                        result_Packet.UpdateTestDesc("TPT didn't logged any of the packet(RP8,CHS and/or PROP)");
                    }

                    testobj.AddTest(result_Packet);
                }
                else
                {
                    result_Validation.UpdateTestResult(TestResult.NotTested);
                    result_Validation.UpdateTestDesc("TPT didn't logged any Power Transfer Phase packets");
                    testobj.AddTest(result_Validation);
                }
            }
            catch (Exception Exec)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, Exec));
            }
            return bRetVal;
        }
        #endregion SubTests Validation Methods

        #region Section - Private Helpers
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> items = new List<StatusMessageElement>();
            // A single expected message: a Control_Error decoded as CEP_EnteringPT, which
            // waitforvalidMsgs uses to know the receiver has reached power transfer.
            items.Add(new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.CEP_EnteringPT, null)
            {
                strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase",
                strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!"
            });
            return new StatusMessage(items, 1);
        }
        #endregion Section - Private Helpers
    }
}
