/*
 * Runs and grades a negotiation-phase test that applies only when the project configuration
 * reports Wireless Power ID support. ExecuteTestcase starts the tester service, captures messages
 * and stores them as one QIvalidationhelper in qIvalidationhelpers. ValidateTest then passes the
 * first stored helper to ValidateSubtest, so ExecuteTestcase must run first on the same instance.
 * ValidateSubtest keeps the negotiation-phase messages up to the Specific_Request with token value
 * 0 and judges three steps: the WPID value in the transmitter capability packet, the presence of
 * both WPID/hi and WPID/lo packets, and an ACK reply to each of them. Each step result is added to
 * the test case's result object.
 */
using AppFrameWork;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Math.EC.Multiplier;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using static System.Net.Mime.MediaTypeNames;
using QiDataResultsModel;

namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    /// <summary>
    /// Instances are built with the parameterless constructor and driven through the iTestCase
    /// members; captured data stays in instance fields between execution and validation.
    /// </summary>
    public class TD_8_3_15_TEST_PRX_CPX_NEG_S07_WID_001 : iTestCase
    {
        #region "Test case Definitions"

        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest runs, since both read TestId and
        /// TestResultObject through it.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        #endregion "Test case Definitions"

        #region "Public Properties"

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// ExecuteTestcase adds at most one helper per run, and ValidateTest reads only the element
        /// at index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion "Public  Properties"

        #region "Declarations"

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion "Declarationss"

        /// <summary>
        /// Gets the tester communication object with GetTesterCommCfgObject(false), starts with an
        /// empty helper list, and turns on the negotiation-phase check flag held by
        /// ModuleHelperTPT, which lives outside this instance.
        /// </summary>
        public TD_8_3_15_TEST_PRX_CPX_NEG_S07_WID_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }

        #region "Test Execution"

        /// <summary>
        /// WELNELOR_QI_V2_1 Section 8.3.15 Test #1 Execution.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            bool IsChargeStatusEnabled = false;
            // The capture runs only when the WIRELESS_POWER_ID value can be read and is true; a
            // failed read or a false value takes the else branch and records an Ignore result
            // instead.
            if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<Boolean>(ESDFElement.WIRELESS_POWER_ID, out IsChargeStatusEnabled) && IsChargeStatusEnabled)
            {
                ObjComm.Start_Service(testCase.TestId);
                // The service is started and stopped even for an unselected test, but only a
                // selected test captures messages, so an unselected run leaves qIvalidationhelpers
                // empty.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.startTestCase_V201(SectionID_V201.Section_8_3_15, 15);
                    // Waits for messages using the five-minute delay from QITimingParameters and
                    // the status message from AddStatusMsgs, before the next line reads the
                    // updated messages.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Wraps the captured messages with the FW subtest kind and the coil type so
                    // that ValidateSubtest can find the negotiation phase in them.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FW, testCase.TestResultObject.TestCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                QITestResult testresult = new QiDataResultsModel.QITestResult("Testcase is applicable to PRx, which supports Wireless Power ID functionality");
                testresult.UpdateTestResult(TestResult.Ignore);
                testCase.TestResultObject.AddTest(testresult);
            }

            return retval;
        }

        /// <summary>
        /// WELNELOR_QI_V2_1 Section 8.3.15  Test #1 Validation.
        /// </summary>
        public bool ValidateTest()
        {
            bool retval = false;

            try
            {
                bool IsChargeStatusEnabled = false;
                // Repeats the configuration check, so for a PRx without Wireless Power ID
                // validation changes nothing and the Ignore entry added during execution stands.
                if(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<Boolean>(ESDFElement.WIRELESS_POWER_ID, out IsChargeStatusEnabled) && IsChargeStatusEnabled)
                {
                    // An empty list means no capture was stored, for example because the test was
                    // not selected; this is reported as FAIL with a rerun hint.
                    if (qIvalidationhelpers.Count > 0)
                    {
                        ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                        // Writes the object's current result back through UpdateTestResult after
                        // ValidateSubtest has added its step results.
                        testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                    }

                }


            }
            catch (Exception exp)
            {
                // Any exception is logged with the method name and swallowed, so step results
                // added before the fault remain in the result object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, exp));
            }
            return retval;
        }

        /// <summary>
        /// WELNELOR_QI_V2_1 Section 8.3.15  Test # 1-stp #1 Validation
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Steps are judged in order; step 1 is added on every path once the window has
            // messages, step 2 always after it, and step 3 only when both WPID kinds are present.
            bool retval = false;
            QITestResult step1Result = new QITestResult("TD_8_3_15 : Verify WPID bit in CAP data packet");
            QITestResult step2Result = new QITestResult("TD_8_3_15 : Verify WPID/hi and WPID/lo data packet in logged sequence");
            QITestResult step3Result = new QITestResult("TD_8_3_15 : Respond with ACK for all WPID data packets", 2);
            try
            {
                // Takes the negotiation-phase block chosen by GetMaxPhaseMsgs; null means the PRx
                // never reached negotiation, which fails the whole test object and adds no step
                // results.
                QIPhaseControl enPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Phase_4_Negotiation);
                if (enPhase != null)
                {
                    // The first Specific_Request whose token value is 0 marks the end of the
                    // window checked here.
                    QIMsg srq_en = enPhase.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Value_of_Token).DecodedVal == 0);
                    // Keeps messages that start no later than that packet, itself included; with
                    // srq_en starting at 2.0 s, messages at 0.5 s and 2.0 s stay and one at 2.5 s
                    // is dropped. Without such a packet the whole phase is used.
                    List<QIMsg> sequence = srq_en != null ? enPhase.qIMsgs.FindAll(x => x.dStartTime <= srq_en.dStartTime) : enPhase.qIMsgs;

                    // An empty window fails the test object directly and skips all three steps;
                    // the check also gives the First() and Last() calls below an element to
                    // return.
                    if (sequence.Count > 0)
                    {
                        // Finds the first General_Request with token value 0x31 in the window;
                        // step 1 expects its reply to be the transmitter capability packet.
                        QIMsg msg = sequence.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Value_of_Token).DecodedVal == 0x31);
                        if (msg != null)
                        {
                            // The reply is looked up with the windowed list, not the whole phase.
                            QIMsg Respmsg = ObjComm.objhelper.GetQImessageResponse(sequence, msg);
                            if (Respmsg != null)
                            {
                                if (Respmsg.msgType == MsgType.Power_Transmitter_Capability)
                                {
                                    QIMsgElement ptxCapBit5 = Respmsg.iMsgElements.GetMsgElement(MsgDecodedEnum.WPID);
                                    // Step 1 passes only when the decoded WPID element equals
                                    // 0x01; any other value fails it, and both outcomes are mapped
                                    // to the capability packet with the same description.
                                    if (ptxCapBit5.DecodedVal == 0x01)
                                    {
                                        step1Result.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        step1Result.UpdateTestResult(TestResult.FAIL);

                                    }
                                    ObjComm.objhelper.UpdateTestResultswithMapping(step1Result, Respmsg, "TPT logged CAP data packet with WPID bit set to 0x01");
                                    testobj.AddTest(step1Result);
                                }
                                else
                                {
                                    // A reply of another type fails step 1 and names that type in
                                    // the mapped description.
                                    step1Result.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(step1Result, Respmsg, "TPT responded with " + Respmsg.msgType.GetEnumDescription() + " for GRQ/PTxCAP data packet");
                                    testobj.AddTest(step1Result);
                                }

                            }
                            else
                            {
                                // With no reply at all, step 1 fails and is mapped to the request
                                // packet instead.
                                step1Result.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(step1Result, msg, "CAP data packet was not found");
                                testobj.AddTest(step1Result);
                            }
                        }
                        else
                        {
                            step1Result.UpdateTestResult(TestResult.FAIL);
                            step1Result.UpdateTestDesc("TPT failed to log GRQ/PTxcap packet");
                            // With no request to point at, the failure is mapped to the whole
                            // window, from the first message's index and start time to the last
                            // message's stop time.
                            ObjComm.objhelper.UpdateTestResultswithMapping(step1Result, sequence.First().GlobalPktIndex, sequence.First().dStartTime, sequence.Last().dStopTime);
                            testobj.AddTest(step1Result);
                        }

                        // Steps 2 and 3 run whatever the step 1 outcome was, scanning the same
                        // window.
                        List<QIMsg> WPID_hi_data = sequence.FindAll(y => y.msgType == MsgType.WPID_hi);
                        List<QIMsg> WPID_lo_data = sequence.FindAll(y => y.msgType == MsgType.WPID_lo);

                        // Step 2 passes only when at least one packet of each kind is present, and
                        // only then is step 3 judged and added.
                        if (WPID_hi_data.Count > 0)
                        {
                            if (WPID_lo_data.Count > 0)
                            {
                                step2Result.UpdateTestResult(TestResult.PASS);
                                step2Result.UpdateTestDesc(string.Format("TPT logged {0} WPID/hi data packets and {1} WPID/lo data packets", WPID_hi_data.Count, WPID_lo_data.Count));
                                // The list holds all WPID/hi packets followed by all WPID/lo
                                // packets, with no sorting, so the mapping below runs from the
                                // first WPID/hi packet to the last WPID/lo packet.
                                var sortedWIDpackets = WPID_hi_data.Concat(WPID_lo_data).ToList();
                                
                                // Both counts are above zero here, so First() and Last() always
                                // have an element to return.
                                ObjComm.objhelper.UpdateTestResultswithMapping(step3Result, sortedWIDpackets.First().GlobalPktIndex, sortedWIDpackets.First().dStartTime, sortedWIDpackets.Last().dStopTime);
                                
                                // The first non-ACK response stops the loop and leaves step 3
                                // failed. A missing response also fails step 3; the loop carries on,
                                // but FAIL is sticky, so a later ACK cannot set it back to Pass.
                                foreach (var WIDpacket in sortedWIDpackets)
                                {
                                    QIMsg WIDpktResponse = ObjComm.objhelper.GetQImessageResponse(sequence, WIDpacket);
                                    if (WIDpktResponse != null)
                                    {
                                        if (WIDpktResponse.msgType == MsgType.ACK)
                                        {
                                            step3Result.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            step3Result.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(step3Result, WIDpktResponse, "TPT responded with " + WIDpktResponse.msgType.GetEnumDescription() + " for WPID packet");
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        step3Result.UpdateTestResult(TestResult.FAIL);
                                        step3Result.UpdateTestDesc("TPT didn't respond for WPID data packet at logged at " + StaticHelpers.FormatTime(WIDpacket.dStartTime));

                                    }
                                    
                                }
                                // Only a PASS after the loop gets the all-ACK description;
                                // failures keep the text set inside the loop.
                                if(step3Result.TestResult == TestResult.PASS)
                                {
                                    step3Result.UpdateTestDesc("TPT responded with ACK response for all WPID data packets");

                                }
                                testobj.AddTest(step3Result);
                            }
                            else
                            {
                                // A missing WPID/lo packet gives step 2 the enum's default value
                                // rather than an explicit FAIL, and step 3 is left out of the
                                // results.
                                step2Result.UpdateTestResult(default(TestResult));
                                step2Result.UpdateTestDesc("TPT failed to log a WPID/lo data packet");
                            }
                        }
                        else
                        {
                            step2Result.UpdateTestResult(default(TestResult));
                            step2Result.UpdateTestDesc("TPT failed to log a WPID/hi data packet");
                        }
                        // When step 3 exists it was added first, so step 2 follows it in testobj.
                        testobj.AddTest(step2Result);
                    }
                    else
                    {
                        testobj.UpdateTestDesc("TPT failed to log data packets between the CFG and SRQ/en data packet");
                        testobj.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    testobj.UpdateTestResult(TestResult.FAIL);
                }


            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + exp);
            }


            return retval;
        }

        /// <summary>
        ///This method is to define the status messages which will be displayed while waiting for the incoming msg
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Builds a StatusMessage from an empty element list; each call creates a new one.
            List<StatusMessageElement> Statuslist = new List<StatusMessageElement>();
            return new StatusMessage(Statuslist);
        }
        #endregion "Test Execution"
    }
}
