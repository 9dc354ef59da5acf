/*
 * Runs and grades a negotiation-phase test for a PRx whose configuration reports Wireless Power ID
 * as not supported. ExecuteTestcase captures messages only when the WIRELESS_POWER_ID value is
 * read and is false, and stores one QIvalidationhelper. ValidateTest passes the first stored
 * helper to ValidateSubtest, so execution must come first on the same instance. ValidateSubtest
 * keeps messages up to the Specific_Request with token value 0 and checks the WPID value in the
 * capability reply. Step 2 passes only when no WPID/hi or WPID/lo packet is logged, and step 3
 * checks the replies whenever any WPID packet is present.
 */
using AppFrameWork;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X509;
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
    public class TD_8_3_16_TEST_PRX_CPX_NEG_S07_WID_002 : iTestCase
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
        /// <summary>
        /// Return the TesterCommCfg Object
        /// </summary>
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
        public TD_8_3_16_TEST_PRX_CPX_NEG_S07_WID_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }

        #region "Test Execution"

        /// <summary>
        /// WELNELOR_QI_V2_1 Section 8.3.16 Test #1 Execution.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            bool IsChargeStatusEnabled = false;
            // The capture runs only when the value is read and is false; a true value or a failed
            // read records an Ignore result instead.
            if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<Boolean>(ESDFElement.WIRELESS_POWER_ID, out IsChargeStatusEnabled) && IsChargeStatusEnabled==false)
            {
                ObjComm.Start_Service(testCase.TestId);
                // Only a selected test captures messages and adds a helper; the service is started
                // and stopped either way.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.startTestCase_V201(SectionID_V201.Section_8_3_15, 15);
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Wraps the captured messages with the FW subtest kind and the coil type for
                    // the later ValidateSubtest call.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FW, testCase.TestResultObject.TestCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                QITestResult testresult = new QiDataResultsModel.QITestResult("Testcase is applicable to PRx, which does not supports Wireless Power ID functionality");
                testresult.UpdateTestResult(TestResult.Ignore);
                testCase.TestResultObject.AddTest(testresult);
            }

            return retval;
        }

        /// <summary>
        /// WELNELOR_QI_V2_1 Section 8.3.16  Test #1 Validation.
        /// </summary>
        public bool ValidateTest()
        {
            bool retval = false;

            try
            {
                // The configuration is not read here, so after an Ignore run from ExecuteTestcase
                // the list is also empty and the else branch sets FAIL.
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
            catch (Exception exp)
            {
                // Exceptions are logged with the method name and swallowed, so results set before
                // the fault remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, exp));
            }
            return retval;
        }

        /// <summary>
        /// WELNELOR_QI_V2_1 Section 8.3.16  Test #1 Validation
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retval = false;
            QITestResult step1Result = new QITestResult("TD_8_3_16 : Verify WPID bit in CAP data packet");
            QITestResult step2Result = new QITestResult("TD_8_3_16 : Verify WPID/hi and WPID/lo data packet in logged sequence", 2);
            QITestResult step3Result = new QITestResult("TD_8_3_16 : Respond with ACK for all WPID data packets", 3);
            try
            {
                // A null phase means the PRx never reached negotiation; the whole test object
                // fails and no step results are added.
                QIPhaseControl enPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Phase_4_Negotiation);
                if (enPhase != null)
                {
                    QIMsg srq_en = enPhase.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Value_of_Token).DecodedVal == 0);
                    // Keeps messages starting no later than the first Specific_Request with token
                    // value 0, or the whole phase when there is none; with that packet at 2.0 s, a
                    // message at 2.5 s is dropped.
                    List<QIMsg> sequence = srq_en != null ? enPhase.qIMsgs.FindAll(x => x.dStartTime <= srq_en.dStartTime) : enPhase.qIMsgs;

                    // An empty window fails the test object and skips every step; the check also
                    // gives First() and Last() below an element to return.
                    if (sequence.Count > 0)
                    {
                        // Finds the first General_Request with token value 0x31; its reply is
                        // looked up next within the same window.
                        QIMsg msg = sequence.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Value_of_Token).DecodedVal == 0x31);
                        if (msg != null)
                        {
                            QIMsg Respmsg = ObjComm.objhelper.GetQImessageResponse(sequence, msg);
                            if (Respmsg != null)
                            {
                                if (Respmsg.msgType == MsgType.Power_Transmitter_Capability)
                                {
                                    QIMsgElement ptxCapBit5 = Respmsg.iMsgElements.GetMsgElement(MsgDecodedEnum.WPID);
                                    // Step 1 passes only when the decoded WPID element equals
                                    // 0x01, and both outcomes are mapped to the capability packet
                                    // with the same description.
                                    if (ptxCapBit5.DecodedVal == 0x01)
                                    {
                                        step1Result.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        step1Result.UpdateTestResult(TestResult.FAIL);

                                    }
                                    ObjComm.objhelper.UpdateTestResultswithMapping(step1Result, Respmsg, "TPT has transmitted CAP data packet with WPID bit set to 0x01");
                                    testobj.AddTest(step1Result);
                                }
                                else
                                {
                                    step1Result.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(step1Result, Respmsg, "TPT responded with " + Respmsg.msgType.GetEnumDescription() + " for GRQ/PTxCAP data packet");
                                    testobj.AddTest(step1Result);
                                }

                            }
                            else
                            {
                                step1Result.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(step1Result, msg, "CAP data packet was not found");
                                testobj.AddTest(step1Result);
                            }
                        }
                        else
                        {
                            step1Result.UpdateTestResult(TestResult.FAIL);
                            step1Result.UpdateTestDesc("TPT failed to log GRQ/ptXcap packet");
                            // With no request found, the step 1 failure is mapped to the whole
                            // window, from the first message's start to the last message's stop.
                            ObjComm.objhelper.UpdateTestResultswithMapping(step1Result, sequence.First().GlobalPktIndex, sequence.First().dStartTime, sequence.Last().dStopTime);
                            testobj.AddTest(step1Result);
                        }

                        List<QIMsg> WPID_hi_data = sequence.FindAll(y => y.msgType == MsgType.WPID_hi);
                        List<QIMsg> WPID_lo_data = sequence.FindAll(y => y.msgType == MsgType.WPID_lo);

                        // Any packet of either kind triggers the step 3 reply check, and step 2
                        // then gets the enum's default value with both counts in its description;
                        // only a window without any WPID packet passes step 2.
                        if (WPID_hi_data.Count > 0 || WPID_lo_data.Count > 0)
                        {
                            // All WPID/hi packets come first and then all WPID/lo packets, with no
                            // sorting; the list is not empty because at least one count is above
                            // zero.
                            var sortedWIDpackets = WPID_hi_data.Concat(WPID_lo_data).ToList();
                            ObjComm.objhelper.UpdateTestResultswithMapping(step3Result, sortedWIDpackets.First().GlobalPktIndex, sortedWIDpackets.First().dStartTime, sortedWIDpackets.Last().dStopTime);

                            // A non-ACK reply fails step 3 and ends the loop, so later packets go
                            // unchecked; a missing reply fails it with the packet's time and the
                            // loop moves to the next packet.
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
                            // Only a PASS after the loop gets the all-ACK description.
                            if (step3Result.TestResult == TestResult.PASS)
                            {
                                step3Result.UpdateTestDesc("TPT responded with ACK response for all WPID data packets");

                            }
                            // Step 3 is added before step 2, so step 2 comes last in testobj
                            // whichever branch ran.
                            testobj.AddTest(step3Result);
                            step2Result.UpdateTestResult(default(TestResult));
                            step2Result.UpdateTestDesc(string.Format("TPT logged {0} WPID/hi data packet and {1} WPID/lo data packet", WPID_hi_data.Count, WPID_lo_data.Count));
                        }
                        else
                        {
                            step2Result.UpdateTestResult(TestResult.PASS);
                            step2Result.UpdateTestDesc("TPT failed to log a WPID data packet");
                        }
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
                // Exceptions are logged with the method name and swallowed, so step results added
                // earlier stay in testobj.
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
