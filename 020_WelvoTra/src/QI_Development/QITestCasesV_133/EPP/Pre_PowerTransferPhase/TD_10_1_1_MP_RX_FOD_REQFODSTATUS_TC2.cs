/*
 * Checks the quality factor and resonance frequency that the power receiver reports against
 * reference values from the project's tester configuration. The reported values come from FOD
 * status packets received during negotiation. Capture is delegated to a TD_8_3_5 negotiation test
 * object: ExecuteTestcase hands it this test's details, runs it and adopts its helper list.
 * ValidateTest then passes the first helper to ValidateSubtest, which creates the quality-factor
 * subtest, runs the methodology chosen by isMethodology2 and adds the subtest. The methodology 2
 * checks report up to three subtests: quality factor within ±10%, resonance frequency within ±2%,
 * and reported quality factor of at least 25.
 */
using AppFrameWork;
using Newtonsoft.Json.Linq;
using WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;

namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.Pre_PowerTransferPhase
{
    public class TD_10_1_1_MP_RX_FOD_REQFODSTATUS_TC2 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Negotiation test whose execution performs the capture on the methodology 2 path; its
        /// helper list becomes this test's list.
        /// </summary>
        private QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_5_TEST_PRX_CPX_NEG_S07_FOD reflectionTestObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Read from the host property bag in the constructor.
        /// </summary>
        private bool isCsvReq = false;
        /// <summary>
        /// Reference data folder under the host's temporary report directory, created in the
        /// constructor when absent.
        /// </summary>
        private string runReferencePath = "";
        /// <summary>
        /// True selects delegated capture with the SDF-value checks; false selects local capture
        /// through the display-portal section and Methodology1VerifyBasedOnPositioningValues.
        /// </summary>
        private bool isMethodology2 = true;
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
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        /// <summary>
        /// Also sets the power-transfer phase check flag and clears MPP_Helper.isMultipleCondition.
        /// Both are reached through type names, so they are shared beyond this instance.
        /// </summary>
        public TD_10_1_1_MP_RX_FOD_REQFODSTATUS_TC2()
        {
            reflectionTestObj = new QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_5_TEST_PRX_CPX_NEG_S07_FOD();

            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(); _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck=true;
            #region For CSV logging

            isCsvReq = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.isCsvReq);
            runReferencePath = FWAppObj.FWHost.DirTempreport + "\\ReferenceData";
            // Creates the reference folder only when it is missing.
            if (!Directory.Exists(runReferencePath))
            {
                Directory.CreateDirectory(runReferencePath);
            }
            #endregion
            MPP_Helper.isMultipleCondition = false;
        }
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            if (isMethodology2)
            {
                // Hands this test's details to the delegate before it runs. Afterwards,
                // _qivalidation refers to the list the delegate's qIvalidationhelpers returns,
                // replacing the list made in the constructor.
                reflectionTestObj.testCase = this.testObj;
                reflectionTestObj.ExecuteTestcase();
                this._qivalidation = reflectionTestObj.qIvalidationhelpers;
            }
            else
            {
                ObjComm.Start_Service(testCase.TestId, null, false);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Local path: runs the display-portal section with arguments 2 and 1 and a
                    // ten-minute wait, using the status message from AddStatusMsgs.
                    ObjComm.startTestCase_V201(SectionID_V201.DisplayPortalAlert_Method_1_and_2, 2, 1);
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.defaultComp, testCase.TestResultObject.TestCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);

            }
            return retVal;
        }
        public bool ValidateTest()
        {
            try
            {
                // No captured helper gives INCOMPLETE with a rerun hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    
                    // Validates only the first helper, then re-applies the aggregate result left
                    // on the result object.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from validation are logged in log mode, and the method still returns
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG_MODE, string.Format("{0} - {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            // The outcome is carried by the result object, not by this return value, which is
            // false on every path.
            return false;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // Element-less status message tagged 2, used by the local capture path's wait.
            return new StatusMessage(statusMessageElements, 2);
        }

        /// <summary>
        /// itest1 is created here and added after the chosen methodology returns, with whatever
        /// result it holds by then. This also happens when the methodology caught an exception
        /// partway through.
        /// </summary>
        private void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            try
            {
                QITestResult itest1 = new QITestResult("TD_10_1_1 : Verify that the Power Receiver Product reports Quality Factor with sufficient accuracy ", 1);
                if (isMethodology2)
                {
                    Methodology2VerifyBasedOnSDFValues(itest1, QiPktData);
                }
                else
                {
                    Methodology1VerifyBasedOnPositioningValues();
                }
                
                testObj.TestResultObject.AddTest(itest1, true);
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UNIT_MODE, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, Ex));
            }
        }

        private void Methodology2VerifyBasedOnSDFValues(QITestResult itest1, QIvalidationhelper QiPktData)
        {
            try
            {
                QITestResult itest2 = new QITestResult("TD_10_1_1 : Verify that the Power Receiver Product reports Resonance Frequency with sufficient accuracy ", 2);
                QITestResult itest3 = new QITestResult("TD_10_1_1 : Verify the Quality Factorits (FOD/qf) value ", 3);
                // Reference values are read from the tester configuration and rounded to two
                // decimals, so 52.347 becomes 52.35.
                double _QfVal = Math.Round(AppController.projectConfiguration.TesterConfigurationModel.referenceQuality,2);
                double _RfVal = Math.Round(AppController.projectConfiguration.TesterConfigurationModel.referenceResonance,2);
               
                // A null phase block means negotiation was never entered, which makes itest1
                // INCOMPLETE.
                QIPhaseControl NegPhasedata = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, MsgType.Control, false);
                if (NegPhasedata != null)
                {
                    // The first specific request with SRQ_Param 0 bounds the window; when it is
                    // missing, the whole phase is used.
                    QIMsg SRQenmsg = NegPhasedata.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ_Param).DecodedVal == 0);//regardless of result
                    // Received packets starting strictly before that request, or all received
                    // packets in the phase.
                    List<QIMsg> BeforeSRQrpr = SRQenmsg != null ? NegPhasedata.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Received && x.dStartTime < SRQenmsg.dStartTime) : NegPhasedata.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Received);
                    if (BeforeSRQrpr.Count > 0)
                    {
                        // A FOD_Status packet whose Compliance decodes to 0 is treated as the
                        // quality-factor report, per the inline note; only the first one in the
                        // window is used.
                        QIMsg frqmsg = BeforeSRQrpr.Find(x => x.msgType == MsgType.FOD_Status && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Compliance).DecodedVal == 0);// Quality
                        if (frqmsg != null)
                        {
                            QIMsgElement qIdecodedElement= ObjComm.objhelper.GetQIdecodedElement(frqmsg.iMsgElements, MsgDecodedEnum.Parameter_Data);
                            double _Qval = qIdecodedElement.DecodedVal;
                          
                            // The window is built around the reported value, not the reference,
                            // and both ends are inclusive. Reported 50 gives 45 to 55, so a
                            // reference of 52 passes and 56 fails.
                            double dmargin2 = _Qval * 0.9;
                            double dmargin1 = _Qval * 1.1;
                            if (_QfVal >= dmargin2 && _QfVal <= dmargin1)
                            {
                                itest1.UpdateTestResult(TestResult.PASS);
                                itest1.UpdateTestDesc("The measured Reference Quality Factor is within ±10% of the value reported in the FOD / qf data packet");
                            }
                            else
                            {
                                itest1.UpdateTestResult(TestResult.FAIL);
                                itest1.UpdateTestDesc("The measured Reference Quality Factor is not within ±10% of the value reported in the FOD / qf data packet");

                            }
                            // Both values are written to the mapping whether the check passed or
                            // failed.
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest1, frqmsg.dStartTime, frqmsg.dStopTime, string.Format("Measured value: {0} and value reported in FOD/qf data packet: {1}", _QfVal, _Qval));
                            // Threshold on the reported value alone: 24.9 fails, and 25 or more
                            // passes. itest3 is added only inside this branch, when the
                            // quality-factor packet exists.
                            if (_Qval<25)
                            {
                                itest3.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest3, frqmsg.dStartTime, frqmsg.dStopTime, string.Format("The value reported in the FOD/qf data packet is {0} which is less than 25",_Qval));

                            }
                            else
                            {
                                itest3.UpdateTestResult(TestResult.PASS);
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest3, frqmsg.dStartTime, frqmsg.dStopTime, string.Format("The value reported in the FOD/qf data packet is {0} which is greater than 25", _Qval));

                            }
                            testObj.TestResultObject.AddTest(itest3, true);

                        }
                        else
                        {
                            // A missing quality-factor packet fails itest1, and itest3 is then
                            // never added.
                            itest1.UpdateTestResult(TestResult.FAIL);
                            itest1.UpdateTestDesc("TPT did not receive the FOD/qf from receiver");

                        }
                        // Compliance 1 marks the resonance-frequency report, per the inline note;
                        // its absence fails itest2 rather than making it INCOMPLETE.
                        QIMsg rfmsg = BeforeSRQrpr.Find(x => x.msgType == MsgType.FOD_Status && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Compliance).DecodedVal == 1);//resonance frequency
                        if (rfmsg != null)
                        {
                            QIMsgElement qIdecodedElement = ObjComm.objhelper.GetQIdecodedElement(rfmsg.iMsgElements, MsgDecodedEnum.Parameter_Data);
                            double _rfval = qIdecodedElement.DecodedVal;

                            // ±2% around the reported value, inclusive: reported 100 kHz gives 98
                            // to 102, so a reference of 101.5 passes and 102.5 fails.
                            double dmargin2 = _rfval * 0.98;
                            double dmargin1 = _rfval * 1.02;
                            if (_RfVal >= dmargin2 && _RfVal <= dmargin1)
                            {
                                itest2.UpdateTestResult(TestResult.PASS);
                                itest2.UpdateTestDesc("The measured Reference Resonance Frequency is within ±2% of the value reported in the FOD / rf data packet");
                            }
                            else
                            {
                                itest2.UpdateTestResult(TestResult.FAIL);
                                itest2.UpdateTestDesc("The measured Reference Resonance Frequency is not within ±2% of the value reported in the FOD / rf data packet");

                            }
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest2, rfmsg.dStartTime, rfmsg.dStopTime, string.Format("Measured value: {0} kHz and value reported in FOD/rf data packet: {1} kHz", _RfVal, _rfval));
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc("TPT did not receive the FOD/rf from receiver");

                        }

                        // itest2 is added whenever the received window is non-empty, pass or fail.
                        testObj.TestResultObject.AddTest(itest2, true);


                    }

                    else
                    {
                        // With an empty window, only itest1 is set, to INCOMPLETE, and the caller
                        // adds it; itest2 and itest3 are not added.
                        itest1.UpdateTestDesc("TPT unable to log data packets in Negotiation Phase");
                        itest1.UpdateTestResult(TestResult.INCOMPLETE);

                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);

                    itest1.UpdateTestDesc("Testcase not enter into Negotiation Phase, verify setup and re-run");
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are logged here; subtests already added stay, and ValidateSubtest
                // still adds itest1.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UNIT_MODE, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, Ex));
            }
        }

        private void Methodology1VerifyBasedOnPositioningValues()
        {
            try
            {

            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UNIT_MODE, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, Ex));
            }
        }
    }
}
