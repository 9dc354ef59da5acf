/*
 * Checks that a receiver's power transfer phase holds enough packets and only permitted packet
 * types. ExecuteTestcase drives the tester, waits with a Control Error status entry, and stores
 * one message snapshot; ValidateTest passes that snapshot to ValidateSubtest. ValidateSubtest
 * picks the power transfer phase from GetMaxPhaseMsgs and notes whether the phase before it held a
 * Configuration packet. It then grades the packet count and hands the type check to
 * ValidateDataPackets.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_5_PRX_CPX_POW_S11_BPX_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }
        public TD_8_4_5_PRX_CPX_POW_S11_BPX_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets a static flag on ModuleHelperTPT shared by any test that sets it; it is raised
            // whenever this object is built.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Service start and stop bracket the run even when the result object is not selected.
            // In that case no snapshot is stored, and ValidateTest reports a capture failure.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 1, 1, CoilType.FullSizeCoil - 1);
                // Waits up to the ten-minute timing parameter, with AddStatusMsgs supplying the
                // single Control Error status entry.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return flag;
        }
        public bool ValidateTest()
        {
            bool flag = false;
            try
            {
                // Only the first snapshot is validated; the returned flag stays false, and
                // exceptions are logged.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return flag;
        }
        public void ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qiPktData)
        {
            try
            {
                QiDataResultsModel.QITestResult table = new QiDataResultsModel.QITestResult("TD_8_4_5 : Verify Power Transfer Phase Packets", 1);
                QiDataResultsModel.QITestResult table2 = new QiDataResultsModel.QITestResult("TD_8_4_5 : Verify minimum packets in Power Transfer Phase", 2);
                // A null phase from GetMaxPhaseMsgs fails the whole test, and neither row is
                // added.
                QIPhaseControl maxPhaseMsgs = ObjComm.objhelper.GetMaxPhaseMsgs(qiPktData, Phase_Type.Power_transfer_Phase);
                if (maxPhaseMsgs != null)
                {
                    // Looks up the phase for the Phase_Type value one below power transfer,
                    // relative to the chosen phase's index, so its Configuration packet can be
                    // checked.
                    QIPhaseControl previousQIPhase = ObjComm.objhelper.GetPreviousQIPhase(qiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase - 1, maxPhaseMsgs.index);
                    if (previousQIPhase != null)
                    {
                        // A missing Configuration packet, or a missing previous phase, changes
                        // only row 1's description; its result is set later by
                        // ValidateDataPackets.
                        QIMsg qImsg = previousQIPhase.qIMsgs.Find((QIMsg x) => x.msgType == MsgType.Configuration);
                        if (qImsg == null)
                        {
                            table.UpdateTestDesc("TPT unable to log CFG packet");
                        }
                    }
                    else
                    {
                        table.UpdateTestDesc("TPT unable to log CFG packet");
                    }
                    string value = "";
                    // 500 or more packets passes. 500 passes with the fixed text; 499 fails, and
                    // the text reports 499 logged packets.
                    table2.UpdateTestResult((maxPhaseMsgs.qIMsgs.Count >= 500) ? TestResult.PASS : TestResult.FAIL);
                    value = ((maxPhaseMsgs.qIMsgs.Count >= 500) ? "TPT logged more than 500 data packets in Power transfer Phase" : $"TPT logged {maxPhaseMsgs.qIMsgs.Count} data packets in Power transfer Phase");
                    // First and Last need a non-empty phase; an empty packet list throws into the
                    // catch before either row is added.
                    ObjComm.objhelper.UpdateTestResultswithTimeMapping(table2, maxPhaseMsgs.qIMsgs.First().dStartTime, maxPhaseMsgs.qIMsgs.Last().dStopTime, value);
                    testobj.AddTest(table2);
                    // Row 2 is added before row 1, and row 1 is graded before it is added.
                    ValidateDataPackets(table, maxPhaseMsgs);
                    testobj.AddTest(table);
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("TPT didn't logged any Power Transfer phase packets");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
        }
        /// <summary>
        /// Marks itest1 for debugging when the phase holds any packet outside the allowed set, and
        /// passes it otherwise; the row's timing always spans the whole phase.
        /// </summary>
        private void ValidateDataPackets(QiDataResultsModel.QITestResult itest1, QIPhaseControl pTPhase)
        {
            try
            {
                List<QIMsg> qIMsgs = new List<QIMsg>();
                qIMsgs = pTPhase.qIMsgs;
                ModuleHelperTPT.Map_TestResult_Timing(itest1, qIMsgs.First().dStartTime, qIMsgs.Last().dStopTime);
                List<QIMsg> packets = new List<QIMsg>();
                // Allowed types are Control Error, Charge Status, End Power Transfer, 8-bit
                // Received Power, the helper's null packet type and every proprietary type;
                // anything else is an offender. Example: Control Error, Configuration, Control
                // Error yields one offender, the Configuration packet.
                packets = qIMsgs.FindAll((QIMsg x) => x.msgType != MsgType.Control_Error && x.msgType != MsgType.Charge_Status && x.msgType != MsgType.End_Power_Transfer && x.msgType != MsgType._8_bit_Received_Power && x.msgType != ObjComm.objhelper.GetNullPkt() && !QiDataResultsModel.CommonHelper.allPropMsgTypes.Contains(x.msgType));
                if (packets.Count > 0)
                {
                    itest1.UpdateTestResult(TestResult.NEETODEBUG);
                    // Maps the row to the first offender only, even when there are several.
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, packets[0], "TPT logged packets which are not in the set of {CE, CHS, EPT, PROP, RP8}");
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc("TPT logged packet which are in the set of {CE, CHS, EPT, PROP, RP8}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
        }
        /// <summary>
        /// Builds a single Control Error status entry that carries the texts for the received and
        /// not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statmsgs = new List<StatusMessageElement>();
            StatusMessageElement item = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.FW_RESPONSE_VALUE)
            {
                strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase",
                strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!"
            };
            statmsgs.Add(item);
            StatusMessage result = new StatusMessage(statmsgs);
            return result;
        }
    }
}
