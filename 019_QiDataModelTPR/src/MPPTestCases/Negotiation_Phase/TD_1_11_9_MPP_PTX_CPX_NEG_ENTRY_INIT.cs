/*
 * Checks that the device under test reports the same negotiation count in two 128 kHz negotiation
 * phases separated by a detach. ExecuteTestcase starts the tester service and configures a
 * negotiation-entry run. It then scripts a coil remove and add-back, waits for messages and stores
 * the trace. ValidateTest sends the first stored trace to ValidateSubtest. That method reads the
 * count from the last SRQ/en packet of the first negotiation phase and finds the AddRemove
 * assertion after that phase. It then reads the count from the next negotiation phase and compares
 * the two. The trace list is filled only by ExecuteTestcase, which must therefore run before
 * validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_9_MPP_PTX_CPX_NEG_ENTRY_INIT : iTestCase
    {
        #region Private variables
        /// <summary>
        /// Communication object shared by every tester call and by the MPP helper lookups during
        /// validation.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Traces captured by ExecuteTestcase; only index 0 is validated.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Public properties
        /// <summary>
        /// Test case details
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Object for commuication
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// List of QIvalidation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        /// <summary>
        /// The trace list starts empty, so validation before execution reports Undefined.
        /// </summary>
        public TD_1_11_9_MPP_PTX_CPX_NEG_ENTRY_INIT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool isSuccss = false;
            // Stop_Service below runs even for an unselected test, so every start is paired with a
            // stop.
            ObjComm.Start_Service(testCase.TestId, null, false, 0x00DF);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType sutcoilselected = CoilType.Ntf_High_Profile;
                // Configures the run with the value 3 and the negotiation-entry phase, and passes
                // no packet definition list.
                ObjComm.startTestCase_MPP(3, sutcoilselected, MPP_TestCase_Phase.MPP_TestCase_PTx_NegEnter, true, true);
                // The remove-and-add on the Tx_MpP_128 coil produces the AddRemove assertion that
                // validation later searches for between the two negotiation phases.
                ObjComm.Pol_UserInteractions(TestAction.AddRemove, CoilType.Tx_MpP_128, true, true);
                ObjComm.Pol_UserInteractions(TestAction.AddBack, sutcoilselected, true, true);
                // Waits for valid messages from the current iFWmsupdateCount before the trace is
                // collected.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The captured messages are stored with the selected coil and no compliance
                // subtest; this is the only place traces are added.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, sutcoilselected));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return isSuccss;
        }

        public bool ValidateTest()
        {
            bool isSuccess = false; ;
            // With no trace, the overall result is Undefined with a setup hint and no counts are
            // compared.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Pushes the result object's current TestResult through UpdateTestResult after the
                // sub-results have been attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return isSuccess;
        }


        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool isSuccess = false;
            try
            {
                // Four sub-results, ids 1 to 4. A run that finds both counts attaches only id 4,
                // with PASS or FAIL. The other ids appear only as Undefined on missing data.
                QITestResult _qitestresult1 = new QITestResult("TD_1_11_9 : Establish communication with BSUT", 1);
                QITestResult _qitestresult2 = new QITestResult("TD_1_11_9 : Verify BSUT entering 128KHz Negotiation Phase", 2);
                QITestResult _qitestresult3 = new QITestResult("TD_1_11_9 : Verify BSUT entering 128KHz Negotiation Phase after detach", 3);
                QITestResult _qitestresult4 = new QITestResult("TD_1_11_9 : Verify SRQ Count 1 equals to SRQ Count 2", 4);
                // First negotiation phase, searched from position 0 and marked by a
                // standard-compliant message.
                QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.eMsgStandardCompliant);
                if (qIPhase_Neg != null)
                {
                    // Both counts start at 0. If the SRQ/en packet lacks its count element,
                    // numberofSRQ1 stays 0 and the comparison further down still runs. Subtest 1
                    // Undefined and subtest 4 can then both be attached.
                    int numberofSRQ1 = 0, numberofSRQ2 = 0;
                    //Below function gets us the packet number(SRQ/En) in the reverse order which we need at times.
                    QIMsg SRQEnPktinNegPhase = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Neg.qIMsgs, MsgType.eMsgPropPMCompliance, MsgDecodedEnum.eEndNegotiationCount);
                    // A missing SRQ/en packet attaches subtest 1 as Undefined. It also fails the
                    // combined check below, so subtest 2 is attached as Undefined with the detach
                    // text.
                    if (SRQEnPktinNegPhase != null)
                    {
                        // The negotiation count element is taken from the packet's decoded
                        // elements; its ParamValue is the first count.
                        QIMsgElement SRQ1Pkt = SRQEnPktinNegPhase.iMsgElements.GetMsgElement(MsgDecodedEnum.eNegotiationCount);
                        if (SRQ1Pkt != null)
                        {
                            numberofSRQ1 = SRQ1Pkt.ParamValue;
                        }
                        else
                        {
                            _qitestresult1.UpdateTestResult(TestResult.Undefined);
                            _qitestresult1.UpdateTestDesc("End negotiation count was not found in Negotiation phase, verify setup and rerun");
                            testobj.AddTest(_qitestresult1);
                        }
                    }
                    else
                    {
                        _qitestresult1.UpdateTestResult(TestResult.Undefined);
                        _qitestresult1.UpdateTestDesc("SRQ/en was not found in Negotiation phase, verify setup and rerun");
                        testobj.AddTest(_qitestresult1);
                    }
                    // First AddRemove firmware assertion whose index is after the last message of
                    // the first negotiation phase. Last() throws on an empty message list, and the
                    // catch below logs that.
                    AssersionMsg qirsp = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.Last().iMsgInd && x.testAction == TestAction.AddRemove);
                    // Both the detach and the first SRQ/en packet must exist before the second
                    // phase is read.
                    if (qirsp != null && SRQEnPktinNegPhase != null)
                    {
                        // Searches again from the first phase's index for the next negotiation
                        // phase, reusing the same variable.
                        qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhase_Neg.index, 0, MsgType.eMsgStandardCompliant);//This is for 2nd Negotiation Phase
                        if (qIPhase_Neg != null)
                        {
                            // The same last-SRQ/en lookup as in the first phase, now applied to
                            // the second phase's messages.
                            QIMsg SRQEnPktin2ndNegPhase = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Neg.qIMsgs, MsgType.eMsgPropPMCompliance, MsgDecodedEnum.eEndNegotiationCount);
                            if (SRQEnPktin2ndNegPhase != null)
                            {
                                QIMsgElement SRQ2Pkt = SRQEnPktin2ndNegPhase.iMsgElements.GetMsgElement(MsgDecodedEnum.eNegotiationCount);
                                if (SRQ2Pkt != null)
                                {
                                    numberofSRQ2 = SRQ2Pkt.ParamValue;
                                    // For example, counts of 2 and 2 give PASS, while 2 and 3 give
                                    // FAIL; a missing first count compares as 0.
                                    if (numberofSRQ1 == numberofSRQ2)
                                    {
                                        _qitestresult4.UpdateTestResult(TestResult.PASS);
                                        _qitestresult4.UpdateTestDesc("SRQ Count 1 matches with SRQ Count 2");
                                        testobj.AddTest(_qitestresult4);
                                    }
                                    else
                                    {
                                        _qitestresult4.UpdateTestResult(TestResult.FAIL);
                                        _qitestresult4.UpdateTestDesc("SRQ Count 1 not matches with SRQ Count 2");
                                        testobj.AddTest(_qitestresult4);
                                    }
                                }                              
                                else
                                {
                                    // The second SRQ/en packet has no count element, so subtest 3
                                    // is Undefined and nothing is compared.
                                    _qitestresult3.UpdateTestResult(TestResult.Undefined);
                                    _qitestresult3.UpdateTestDesc("End negotiation count was not found in Negotiation phase, verify setup and rerun");
                                    testobj.AddTest(_qitestresult3);
                                }
                            }
                            else
                            {
                                // No SRQ/en packet in the second phase leaves subtest 3 Undefined.
                                _qitestresult3.UpdateTestResult(TestResult.Undefined);
                                _qitestresult3.UpdateTestDesc("SRQ/en packet was not found in 2nd sequence, verify & rerun ");
                                testobj.AddTest(_qitestresult3);
                            }
                        }
                        else
                        {
                            // No negotiation phase after the first one leaves subtest 3 Undefined.
                            _qitestresult3.UpdateTestResult(TestResult.Undefined);
                            _qitestresult3.UpdateTestDesc("Negotiation phase after 1st 128KHz Neg phase was not found, verify setup and rerun");
                            testobj.AddTest(_qitestresult3);
                        }
                    }
                    else
                    {
                        // Reached when either the AddRemove assertion or the first SRQ/en packet
                        // is missing.
                        _qitestresult2.UpdateTestResult(TestResult.Undefined);
                        _qitestresult2.UpdateTestDesc("Detach was not found after 128KHz Negotiation phase, verify setup and rerun");
                        testobj.AddTest(_qitestresult2);
                    }
                }
                else
                {
                    // Subtest 1 also reports the case where no negotiation phase exists at all.
                    _qitestresult1.UpdateTestResult(TestResult.Undefined);
                    _qitestresult1.UpdateTestDesc("BSUT failed to enter Negotiation Phase, verify setup and rerun");
                    testobj.AddTest(_qitestresult1);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged with the test id and not rethrown; sub-results attached
                // before the failure remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e.ToString());
            }

            return isSuccess;
        }
    }
}
