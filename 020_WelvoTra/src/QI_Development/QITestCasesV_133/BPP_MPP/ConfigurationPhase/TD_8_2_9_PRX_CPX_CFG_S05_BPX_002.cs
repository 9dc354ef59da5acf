/*
 * Checks a receiver in the BPP/MPP configuration phase for two things. The Configuration packet
 * from the selection phase before power transfer must have its negotiable bit set. The power
 * transfer phase, up to the second RP8 packet, may contain only CE, RP8, CHS or proprietary
 * packets. ExecuteTestcase starts the tester service, runs the test section, waits for the
 * Configuration and RP8 packets listed by AddStatusMsgs, stores the capture in qIvalidationhelpers
 * and stops the service. ValidateTest then passes the first stored capture to ValidateSubtest,
 * which adds both subresults to the test's result object. ExecuteTestcase must therefore run
 * before ValidateTest.
 */
using WelvoTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using DorvoNor;
using static WelvoTra.ModuleHelperTPT;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase
{
    public class TD_8_2_9_PRX_CPX_CFG_S05_BPX_002 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_9_PRX_CPX_CFG_S05_BPX_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // The flag is reached through the type ModuleHelperTPT, so it is shared rather than
            // held per instance.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool IsStartTx = false;
            // The service is stopped after the selection check whether or not the test ran, so
            // every start has a matching stop.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.BPP_MPP, 9, 1, CoilType.MPP_Position_4);
                // The wait uses both entries from AddStatusMsgs (Configuration and RP8); the
                // numeric arguments are passed as given.
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One capture is added per run, and ValidateTest uses only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testObj.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return IsStartTx;
        }
        public bool ValidateTest()
        {
            bool testResult = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }

                else
                {
                    // No capture at all (for example, the test was not selected) marks the whole
                    // test Error.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Informative, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }

            return testResult;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool testResult = false;



            QiDataResultsModel.QITestResult subtest = new QITestResult("TD_8_2_9 : Verify CFG data packet", 1);
            QiDataResultsModel.QITestResult subtest2 = new QITestResult("TD_8_2_9 : Log data packets upto second RP8 data packet", 2);
            try
            {
                // Selects a power transfer phase from the capture, keyed on RP8 packets, which
                // both checks below work from.
                var logRP8Qiphase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase, MsgType.ReceivedPowerSeg8);
                // The null-conditional chain gives null when no phase or message list was found.
                // In that case null?.Count > 1 is false and the Error branch runs.
                List<QIMsg> allRP8Pkts = logRP8Qiphase?.qIMsgs?.FindAll(x => x.msgType == MsgType.ReceivedPowerSeg8);
                // At least two RP8 packets are needed, because the packet-set check runs up to the
                // second one.
                if (allRP8Pkts?.Count > 1)
                {
                    //TO check the CFG packet
                    QIPhaseControl PingPhase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Selection_Phase, logRP8Qiphase.index);
                    if (PingPhase != null)
                    {
                        QIMsg cfgpkt = PingPhase.qIMsgs.Find(x => x.msgType == MsgType.Configuration);
                        if (cfgpkt != null)
                        {
                            var negBitStatus = cfgpkt.iMsgElements.GetMsgElement(MsgDecodedEnum.Negotiable_Bit_Set);
                            // Only a decoded value of exactly 0 fails; 1 or any other value
                            // passes.
                            if (negBitStatus.DecodedVal == 0)
                                subtest.UpdateTestResult(TestResult.FAIL);
                            else
                                subtest.UpdateTestResult(TestResult.PASS);

                            ObjComm.objhelper.UpdateTestResultswithMapping(subtest, cfgpkt.GlobalPktIndex, cfgpkt.dStartTime, cfgpkt.dStopTime, $"Neg bit set to {negBitStatus.DecodedVal}");
                        }
                        else
                        {
                            subtest.UpdateTestDesc("TPT didn't logged CFG packet");
                            subtest.UpdateTestResult(TestResult.Error);
                        }
                        // The subtest is added whether it holds a verdict or the missing-CFG
                        // error.
                        testobj.AddTest(subtest);
                    }
                    else
                    {

                        subtest.UpdateTestDesc("TPT didn't logged CFG packet");
                        subtest.UpdateTestResult(TestResult.Error);
                        testobj.AddTest(subtest);
                    }

                    // Counts RP8 packets seen. For the sequence CE, RP8, CE, RP8, CE: the RP8
                    // packets raise the count to 1 and then 2, all four packets are checked, and
                    // the loop breaks before the final CE.
                    int msgindex = 0;
                    foreach (var msg in logRP8Qiphase.qIMsgs)
                    {
                        if (msgindex > 1) break; //TO handle until second RP8 typeN packet is logged
                        if (msg.msgType == MsgType.ReceivedPowerSeg8)
                            msgindex++;

                        // Any type outside CE, RP8, CHS and the proprietary set fails subtest2 at
                        // the first offending packet. That packet is mapped, the subtest is added,
                        // and the scan stops.
                        if (!(msg.msgType == MsgType.CommunicationsandControl || msg.msgType == MsgType.ReceivedPowerSeg8 || msg.msgType == MsgType.Charge_Status || CommonHelper.allPropMsgTypes.Contains(msg.msgType)))
                        {
                            subtest2.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(subtest2, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime, $"TPT logged {msg.msgType} at {StaticHelpers.FormatTime(msg.dStartTime, Units.SECONDS)}");
                            testobj.AddTest(subtest2);
                            break;
                        }
                        else
                            subtest2.UpdateTestResult(TestResult.PASS);
                    }

                    // A failed subtest2 was already added inside the loop, so it is added here
                    // only on PASS. The time span runs from the first to the last packet of the
                    // whole phase.
                    if (subtest2.TestResult == TestResult.PASS)  //Add mapping results on pass case, to avoid visibility issue
                    {
                        ObjComm.objhelper.UpdateTestResultswithTimeMapping(subtest2, logRP8Qiphase.qIMsgs.First().dStartTime, logRP8Qiphase.qIMsgs.Last().dStopTime, "TPT logged data packets in power transfer phase are in set of {CE, RP8, CHS, PROP}");
                        testobj.AddTest(subtest2);
                    }

                }
                else
                {

                    // With fewer than two RP8 packets, neither subtest is added and the whole test
                    // is marked Error.
                    testobj.UpdateTestDesc("TPT didn't logged 2nd RP packet");
                    testobj.UpdateTestResult(TestResult.Error);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Informative, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }

            return testResult;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();
            // The list has two entries in the order Configuration then RP8, matching the packets
            // the validation needs.
            StatusMessageElement Msg5 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.Unrecognised_Data_Packet);
            Msg5.strReceivedExpData = "TPT logged Configuration packet.";
            Msg5.strNotreceivedExpData = "TPT yet to log Configuration packet, please wait until PRx sends Configuration packet!";
            msgs.Add(Msg5);
            StatusMessageElement Msg6 = new StatusMessageElement(MsgType.ReceivedPowerSeg8, false, 2, MsgDecodedEnum.Unrecognised_Data_Packet);
            Msg6.strReceivedExpData = "TPT logged RP8 packet.";
            Msg6.strNotreceivedExpData = "TPT yet to log RP8 packet, please wait until PRx sends RP8 packet!";
            msgs.Add(Msg6);
            StatusMessage sts = new StatusMessage(msgs, 2);
            return sts;
        }


    }
}
