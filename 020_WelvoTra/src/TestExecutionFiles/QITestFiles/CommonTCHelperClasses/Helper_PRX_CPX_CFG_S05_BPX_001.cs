/*
 * Validates a captured message log for a configuration test that fails when the Configuration
 * packet's negotiation bit decodes as 1. ValidateTest passes the first captured group to
 * ValidateSubtest. That method takes the phase GetMaxPhaseMsgs returns for Calibration_Phase and
 * RP8, then uses GetPreviousQIPhase to find a Negotiation_phase phase relative to that phase's
 * index. Sub-result 1 checks the bit, and sub-result 2 checks that only CE, RP8, Charge Status or
 * proprietary packets appear up to the second RP8. Outcomes are written onto result objects; the
 * boolean returns stay false.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace WelvoTra.TestExecutionFiles.QITestFiles.CommonTCHelperClasses
{
    public class Helper_PRX_CPX_CFG_S05_BPX_001
    {
        /// <summary>
        /// Tester connection whose objhelper supplies the phase lookups and result mapping;
        /// ValidateSubtest dereferences it without a check, so a null value ends in the logged
        /// exception.
        /// </summary>
        public QI_TesterCommCfg ObjComm = null;
        public Helper_PRX_CPX_CFG_S05_BPX_001(QI_TesterCommCfg objComm)
        {
            ObjComm = objComm;
        }
        public bool ValidateTest(TestCaseDetails testCase, List<QIvalidationhelper> qIvalidationhelpers)
        {
            bool flag = false;

            try
            {
                //Assual there will be one qi messages group, qi packet(s) log the data in table
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first captured group is validated; any further groups are ignored.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0], testCase);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // An empty capture list means nothing was recorded, so the test is marked
                    // Untested rather than failed.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Untested);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return flag;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData, TestCaseDetails testCase)
        {
            bool flag = false;
            // Both sub-results are created up front with indices 1 and 2; only those that reach
            // AddTest appear under the parent.
            QITestResult iTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify CFG data packet", 1);
            QITestResult iTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Log data packets upto second RP8 data packet", 2);
            try
            {
                QIPhaseControl qip = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Calibration_Phase, MsgType._8_bit_Received_Power);
                List<QIMsg> rep8msgcount = qip?.qIMsgs?.FindAll(x => x.msgType == MsgType._8_bit_Received_Power);
                // Needs at least two RP8 packets in the chosen phase. If the phase or its message
                // list is null, the lifted comparison is false and the test becomes Untested.
                if (rep8msgcount?.Count > 1)
                {
                    QIPhaseControl qip1 = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qip.index);
                    if (qip1 != null)
                    {
                        QIMsg cfg = qip1.qIMsgs.Find(x => x.msgType == MsgType.Configuration);
                        if (cfg != null)
                        {
                            QIMsgElement ele = cfg.iMsgElements.GetMsgElement(MsgDecodedEnum.CFG_BitEnNegotiation);
                            // Fails only on a decoded value of exactly 1; any other value passes.
                            if (ele.DecodedVal == 1)
                                iTest1.UpdateTestResult(TestResult.FAIL);
                            else
                                iTest1.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithMapping(iTest1, cfg.GlobalPktIndex, cfg.dStartTime, cfg.dStopTime, string.Format("Neg bit set to {0}", ele.DecodedVal));
                        }
                        else
                        {
                            iTest1.UpdateTestDesc("TPT didn't logged CFG packet", -1);
                            iTest1.UpdateTestResult(TestResult.Untested);
                        }
                        testobj.AddTest(iTest1, true);

                    }
                    else
                    {
                        iTest1.UpdateTestDesc("TPT didn't logged CFG packet", -1);
                        iTest1.UpdateTestResult(TestResult.Untested);
                        testobj.AddTest(iTest1, true);

                    }

                    int count = 0;
                    // Walks the phase's messages up to and including the second RP8, because the
                    // count check runs before the current message is counted: with RP8, CE, RP8, X
                    // the loop stops at X without checking it. The first packet outside CE, RP8,
                    // Charge Status and the proprietary types fails sub-result 2, is mapped to
                    // that packet and ends the walk.
                    foreach (QIMsg msg in qip.qIMsgs)
                    {
                        if (count > 1)
                            break;
                        if (msg.msgType == MsgType._8_bit_Received_Power)
                            count++;
                        if (msg.msgType != MsgType.Control_Error && msg.msgType != MsgType._8_bit_Received_Power && msg.msgType != MsgType.Charge_Status && !CommonHelper.allPropMsgTypes.Contains(msg.msgType))
                        {
                            iTest2.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(iTest2, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime, string.Format("TPT logged {0} at {1}", msg.msgType, msg.dStartTime.FormatTime(Units.MILLI)));
                            testobj.AddTest(iTest2, true);
                            break;
                        }
                        else
                            iTest2.UpdateTestResult(TestResult.PASS);


                    }
                    // PASS remains only when the walk met no disallowed packet. The pass is mapped
                    // from the phase's first start time to its last stop time, which covers the
                    // whole phase, not just the span up to the second RP8.
                    if (iTest2.TestResult == TestResult.PASS)
                    {
                        ObjComm.objhelper.UpdateTestResultswithTimeMapping(iTest2, qip.qIMsgs.First().dStartTime, qip.qIMsgs.Last().dStopTime, "TPT logged data packets in power transfer phase are in set of {CE, RP8, CHS, PROP}");

                        testobj.AddTest(iTest2, true);
                    }


                }
                else
                {
                    // The RP8 shortfall is reported on the parent result itself, and neither
                    // sub-result is added.
                    testobj.UpdateTestDesc("TPT didn't logged 2nd RP packet", -1);
                    testobj.UpdateTestResult(TestResult.Untested);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return flag;
        }
        /// <summary>
        /// Lists a Configuration element and an RP8 element with their received and
        /// not-yet-received texts, wrapped together with the value 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement temp;
            temp = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.CFG_Month, null);
            temp.strReceivedExpData = "TPT logged Configuration packet.";
            temp.strNotreceivedExpData = "TPT yet to log Configuration packet, please wait until PRx sends Configuration packet!";
            statusMessageElements.Add(temp);
            temp = new StatusMessageElement(MsgType._8_bit_Received_Power, false, 2, MsgDecodedEnum.CFG_Month, null);
            temp.strReceivedExpData = "TPT logged RP8 packet.";
            temp.strNotreceivedExpData = "TPT yet to log RP8 packet, please wait until PRx sends RP8 packet!";
            statusMessageElements.Add(temp);
            return new StatusMessage(statusMessageElements, 2);
        }

    }

}
