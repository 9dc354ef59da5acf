/*
 * Runs one Charge Status compliance check for the MPP_S11 coil. ExecuteTestcase calls
 * startTestCase_V201 with COMPLIANCE_TR, 2, 1, waits for messages and stores the capture as a
 * QIvalidationhelper. ValidateTest later hands the first stored capture to ValidateSubtest.
 * ValidateSubtest takes the power phase messages from that capture and caps them at 500. It then
 * checks the decoded CHS value of each Charge_Status packet against 0 to 100 or 0xFF and adds a
 * phase result and a CHS result to the test case's result object. ExecuteTestcase must run first,
 * because qIvalidationhelpers starts empty and ValidateTest reports Error while it is empty.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Reflection;
using System.Linq;
using WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// /// <summary>
    /// TD_8_4_7: Verify CHS packet in Power Transfer Phase
    /// </summary>
    /// </summary>
    public class TD_8_4_7_PRX_CPX_POW_S11_CHS_001 : iTestCase
    {
        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest runs, since both read TestId and
        /// TestResultObject through it.
        /// </summary>
        public TestCaseDetails testCase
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

        /// <summary>
        /// Tester communication object fetched in the constructor; it starts and stops the service,
        /// drives the test, returns the captured messages and exposes objhelper, which filters,
        /// decodes and maps packets.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Gets one QIvalidationhelper per capture made by ExecuteTestcase; ValidateTest reads only
        /// index 0, so repeated runs on one instance keep validating the first capture.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_4_7_PRX_CPX_POW_S11_CHS_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets a flag on an object shared through ModuleHelperTPT, so it stays on for any code
            // that reads that shared object after this test case is constructed.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool bRetValue = false;
            // Start_Service and Stop_Service bracket the run with the same TestId whether or not
            // the test case is selected.
            ObjComm.Start_Service(testCase.TestId);

            #region Running Baseline
            // A deselected test case captures nothing, which leaves qIvalidationhelpers empty so
            // ValidateTest reports Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.COMPLIANCE_TR, 2, 1, CoilType.MPP_S11);
                // Waits for messages using the ten-minute timing parameter, the firmware update
                // count and the status list from AddStatusMsgs, which names the Control_Error and
                // Charge_Status packets with texts for received and not yet received.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the messages from Getupdatedmsgs with no compliance subtest and the result
                // object's coil type, for ValidateSubtest to read later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            #endregion

            ObjComm.Stop_Service(testCase.TestId);
            return bRetValue;
        }

        /// <summary>
        /// Perform the validation logic for the current testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool RetValue = false;
            try
            {
                // An empty list means ExecuteTestcase captured nothing, so the whole test case is
                // marked Error instead of validated.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // After ValidateSubtest has added its subtest results, the result object's
                    // current TestResult is passed back through UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return RetValue;
        }

        /// <summary>
        /// Perform df validation logic on the captured valid messages received from the PPP/UUT
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="qiPktData"></param>
        /// 
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper qiPktData)
        {
            // Record 1 grades the power phase capture and record 2 grades the CHS values; when no
            // power phase is found only record 1 is added to testobj.
            QITestResult P_1_Obj = new QITestResult($"TD_8_4_7 : Verify Power Transfer Phase", 1);
            QITestResult SubTest_1_Obj = new QITestResult($"TD_8_4_7 : Verify CHS packet in Power Transfer Phase", 2);

            try
            {
                // A null return means no power phase was logged and leads to the Error branch at
                // the end.
                QIPhaseControl powerPhaseMsgs = ObjComm.objhelper.GetMaxPhaseMsgs(qiPktData, Phase_Type.POWER, MsgType.AllMsgType, true);
                if (powerPhaseMsgs != null)
                {

                    List<QIMsg> powerPhaseData = new List<QIMsg>();
                    // The CHS check covers at most the first 500 power phase packets. Example: 620
                    // logged gives PASS and checks packets 0 to 499; 320 logged gives Error but
                    // still checks all 320.
                    if (powerPhaseMsgs.qIMsgs.Count >= 500)
                    {
                        powerPhaseData = powerPhaseMsgs.qIMsgs.GetRange(0, 500);
                        P_1_Obj.UpdateTestResult(TestResult.PASS);
                        P_1_Obj.UpdateTestDesc($"TPT logged more than 500 data packets in Power Transfer phase");
                    }
                    else
                    {
                        powerPhaseData.AddRange(powerPhaseMsgs.qIMsgs);
                        P_1_Obj.UpdateTestResult(TestResult.Error);
                        P_1_Obj.UpdateTestDesc($"TPT logged {powerPhaseMsgs.qIMsgs.Count} data packets in Power Transfer phase");
                    }

                    #region update results with exact logged message index and logs times

                    // The timing mapping spans the whole power phase, from the first start to the
                    // last stop, even when only 500 packets are checked.
                    ModuleHelperTPT.Map_TestResult_Timing(P_1_Obj, powerPhaseMsgs.qIMsgs.First().dStartTime, powerPhaseMsgs.qIMsgs.Last().dStopTime);
                    testobj.AddTest(P_1_Obj);

                    #endregion

                    #region Check For CHS Packets
                    // Only Charge_Status packets from the capped list are checked; other message
                    // types are ignored.
                    List<QIMsg> Reqpackets = powerPhaseData.Where(x => x.msgType == MsgType.Charge_Status).ToList();
                    if (Reqpackets.Count > 0)
                    {
                        // FirstFailure stays true until the first in-range packet is seen, so only
                        // that first passing packet is mapped to the result; each later in-range
                        // packet just sets PASS again.
                        bool FirstFailure = true;
                        for (int i = 0; i < Reqpackets.Count; i++)
                        {
                            QIMsg pkt = Reqpackets[i];
                            // The decoded CHS element is accepted when it is 0 through 100 or
                            // exactly 0xFF. Example: 100 passes, 101 fails, 0xFF passes, 254
                            // fails.
                            QIMsgElement Element1 = ObjComm.objhelper.GetQIdecodedElement(pkt.iMsgElements, MsgDecodedEnum.CHS);
                            // check for 0 to 100 values or 255
                            if ((Element1.ParamValue >= 0 && Element1.ParamValue <= 100) || Element1.ParamValue == 0xFF)
                            {
                                SubTest_1_Obj.UpdateTestResult(TestResult.PASS);
                                if (FirstFailure)
                                {
                                    FirstFailure = false;
                                    ObjComm.objhelper.UpdateTestResultswithMapping(SubTest_1_Obj, Reqpackets[i]);
                                }
                            }
                            else
                            {
                                // The first out-of-range value sets FAIL, maps that packet with
                                // the value in the text and ends the loop, so later packets are
                                // not checked and the result stays FAIL.
                                SubTest_1_Obj.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(SubTest_1_Obj, Reqpackets[i],
                                    $"Logged Charge Status value {Element1.ParamValue}, limit is 0 to 100 (inclusive) or is equal to 0xFF");
                                break;
                            }
                        }
                        // The description is set here only on PASS; on FAIL the mapping call in
                        // the loop supplies the text.
                        if (SubTest_1_Obj.TestResult == TestResult.PASS)
                        {
                            SubTest_1_Obj.UpdateTestDesc($"All Logged CHS values are in range of 0 to 100 (inclusive) or is equal to 0xFF.");
                        }
                        testobj.AddTest(SubTest_1_Obj);
                    }
                    else
                    {
                        // A power phase with no Charge_Status packet among those checked counts as
                        // PASS, not Error.
                        SubTest_1_Obj.UpdateTestResult(TestResult.PASS);
                        SubTest_1_Obj.UpdateTestDesc($"TPT has not logged CHS data packets in Power transfer phase");
                        testobj.AddTest(SubTest_1_Obj);
                    }
                    #endregion
                }
                else
                {
                    // Only P_1_Obj is added on this path; SubTest_1_Obj is not recorded when the
                    // power phase is missing.
                    P_1_Obj.UpdateTestResult(TestResult.Error);
                    P_1_Obj.UpdateTestDesc($"TPT didn't logged any Power transfer phase packets");
                    testobj.AddTest(P_1_Obj);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the method name, and results already added to testobj
                // stay there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
        }

        public StatusMessage AddStatusMsgs()
        {
            // Builds the status list handed to waitforvalidMsgs in ExecuteTestcase, with one
            // element per tracked packet type and a message for received and for not yet received.
            List<StatusMessageElement> slist = new List<StatusMessageElement>();
            StatusMessageElement sme2 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.PTA);
            sme2.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            sme2.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            slist.Add(sme2);

            // The second element tracks Charge_Status, the packet type ValidateSubtest checks.
            StatusMessageElement sme3 = new StatusMessageElement(MsgType.Charge_Status, false, 2, MsgDecodedEnum.PTA);
            sme3.strReceivedExpData = "TPT logged CHS packet";
            sme3.strNotreceivedExpData = "TPT yet to log CHS packet, please wait until PRx sends CHS packet!";
            slist.Add(sme3);

            return new StatusMessage(slist, 2);
        }

    }
}
