/*
 * Compares the quality factor and resonance frequency that a receiver reports in its FOD/qf and
 * FOD/rf packets with reference values from the tester configuration. isMethodology2 is
 * initialised to true and nothing here changes it. ExecuteTestcase therefore hands the capture to
 * an embedded PRX_CPX_NEG_S07_FOD_001 instance that shares this test's testCase, and then adopts
 * the validation helpers that instance collected. ValidateTest passes the first helper to the
 * private ValidateSubtest, which runs Methodology2VerifyBasedOnSDFValues and then adds itest1.
 * That method reads negotiation packets up to the anchor packet and applies a ±10% band to the
 * quality factor, a ±2% band to the resonance frequency and a minimum of 25 to the reported
 * quality factor.
 */
using AppFrameWork;
using static WelvoTra.ModuleHelperTPT;
using WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;


namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Pre_power_Transfer_Tests
{
    public class MP_RX_FOD_REQFODSTATUS_TC2 : TCExecutionAbstract
    {
        /// <summary>
        /// Test object that performs the capture; after ExecuteTestcase, its qIvalidationhelpers
        /// become this test's.
        /// </summary>
        private PRX_CPX_NEG_S07_FOD_001 reflectionTestObj;
        private bool isCsvReq = false;
        /// <summary>
        /// Folder under the report temp directory, created by the constructor if it is missing.
        /// </summary>
        private string runReferencePath = "";
        //For methodoly1 positioning values will be used for calculation and verdict
        //For methodoly2 SDF results will be used for calculation and verdict

        //methodology1 is not supported
        private bool isMethodology2 = true;
        /// <summary>
        /// Constructing this test creates the ReferenceData folder on disk if it does not exist. It
        /// also sets the static MPP_Helper.isMultipleCondition to false, which affects every reader
        /// of that static field, not only this instance.
        /// </summary>
        public MP_RX_FOD_REQFODSTATUS_TC2()
        {
            reflectionTestObj = new PRX_CPX_NEG_S07_FOD_001();
            testSpecificPhaseCheck.pTPhaseCheck = true;
            // The logger feature flag is read once, at construction, so later changes to the
            // property are not seen by this instance.
            isCsvReq = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ENABLE_LOGGER_FEATURE);
            runReferencePath = FWAppObj.FWHost.DirTempreport + "\\ReferenceData";
            if (!Directory.Exists(runReferencePath))
            {
                Directory.CreateDirectory(runReferencePath);
            }
            MPP_Helper.isMultipleCondition = false;
        }

        /// <summary>
        /// testCase is handed to the helper object before its ExecuteTestcase runs, so the helper
        /// works on this test's case. This test then refers to the helper list that object filled,
        /// and starting and stopping the service is left to it. Returns false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            var ret = false;
            if (isMethodology2)
            {
                reflectionTestObj.testCase = testCase;
                reflectionTestObj.ExecuteTestcase();
                qIvalidationhelpers = reflectionTestObj.qIvalidationhelpers;
            }
            else
            {
                // Reached only when isMethodology2 is false; it captures directly with a
                // ten-minute wait and the status set from AddStatusMsgs.
                ObjComm.Start_Service(testCase.TestId, null);
                if (testCase.TestResultObject.m_IsSelected)
                {

                    //Methodoly1 based Execution
                    ObjComm.startTestCase_V201(SectionID_V201.PT_MP_EN_3_5_3, 2, 1, CoilType.MP_Coil_Simulator_Config5_5W_Performance);
                    ObjComm.waitforvalidMsgs(PHASE_MSG_COUNT_10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId, null);
            }
            return ret;
        }

        /// <summary>
        /// Returns false on every path, and the verdict is kept in testCase.TestResultObject. Only
        /// the first helper is validated, and any exception is logged rather than rethrown.
        /// </summary>
        public override bool ValidateTest()
        {
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Calls the private ValidateSubtest, not the ValidateSubTest override near the
                    // end of the class, which only returns true.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Run, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return false;
        }

       

        /// <summary>
        /// itest1 is created here and added after the methodology call. On the full pass path the
        /// result object therefore receives itest3, then itest2, then itest1. Exceptions inside
        /// Methodology2VerifyBasedOnSDFValues are caught there, so itest1 is still added.
        /// </summary>
        private void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            try
            {
                QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify that the Power Receiver Product reports Quality Factor with sufficient accuracy ", 1);

                if (isMethodology2)
                {
                    Methodology2VerifyBasedOnSDFValues(itest1, QiPktData);
                }
                else
                {
                    Methodology1VerifyBasedOnPositioningValues();
                }
                testCase.TestResultObject.AddTest(itest1, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Run, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        private void Methodology2VerifyBasedOnSDFValues(QITestResult itest1, QIvalidationhelper QiPktData)
        {
            try
            {
                QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify that the Power Receiver Product reports Resonance Frequency with sufficient accuracy ", 2);
                QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Quality Factorits (FOD/qf) value ", 3);
                // Both reference values are rounded to two decimals before comparison, so 52.346
                // becomes 52.35.
                var referencequality = Math.Round(AppController.projectConfiguration.TesterConfigurationModel.referenceQuality, 2);
                var referenceResonance = Math.Round(AppController.projectConfiguration.TesterConfigurationModel.referenceResonance, 2);

                QIPhaseControl currNegphase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, MsgType.Identification, false);
                if (currNegphase != null)
                {
                    // The anchor is the first SignaltoRXOn whose RequestingRXOn exists and decodes
                    // to 0; both FOD packets are searched only before it.
                    QIMsg calibPoint_per = currNegphase.qIMsgs.Find(x => x.msgType == MsgType.SignaltoRXOn && x.iMsgElements != null && x.iMsgElements.Count > 0 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.RequestingRXOn)!=null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.RequestingRXOn).DecodedVal == 0);

                    // The comparison is strict, so the anchor is excluded; with no anchor, all
                    // incoming packets of the phase are searched.
                    var preCalibMessages = calibPoint_per != null ? currNegphase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Incoming && x.dStartTime < calibPoint_per.dStartTime) : currNegphase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Incoming);
                    if (preCalibMessages.Count > 0)
                    {

                        // The packet treated as FOD/qf is the first FurtherIdentification before
                        // the anchor whose PayloadFIddecoder decodes to 0; the FOD/rf search below
                        // uses 1.
                        QIMsg FODQfmsg = preCalibMessages.Find(x => x.msgType == MsgType.FurtherIdentification && x.iMsgElements != null && x.iMsgElements.Count > 0 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.PayloadFIddecoder)!=null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.PayloadFIddecoder).DecodedVal == 0);
                        if (FODQfmsg != null)
                        {
                            // If GetQIdecodedElement gives null, reading DecodedVal throws. The
                            // catch then logs it, and neither itest3 nor itest2 is added, though
                            // ValidateSubtest still adds itest1.
                            QIMsgElement fodqvalue = ObjComm.objhelper.GetQIdecodedElement(FODQfmsg.iMsgElements, MsgDecodedEnum.FODQfValue);
                            var valuereported = fodqvalue.DecodedVal;
                            // The band is built around the reported value, not the reference. A
                            // reported 50 gives 45 to 55 inclusive, so a reference of 52.35 passes
                            // and 56 fails.
                            double fix1 = (valuereported * 0.9);
                            double fix2 = (valuereported * 1.1);
                            if (referencequality >= fix1 && referencequality <= fix2)
                            {
                                itest1.UpdateTestResult(TestResult.PASS);
                                itest1.UpdateTestDesc("The measured Reference Quality Factor is within ±10% of the value reported in the FOD / qf data packet",-1);
                            }
                            else
                            {
                                itest1.UpdateTestResult(TestResult.FAIL);
                                itest1.UpdateTestDesc("The measured Reference Quality Factor is not within ±10% of the value reported in the FOD / qf data packet",-1);
                            }
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest1, FODQfmsg.dStartTime, FODQfmsg.dStopTime, "Measured value: " + referencequality + " and value reported in FOD/qf data packet: " + valuereported);

                            // Strictly below 25 fails, and exactly 25 passes. itest3 is added only
                            // when the FOD/qf packet was found.
                            if (valuereported < 25)
                            {
                                itest3.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest3, FODQfmsg.dStartTime, FODQfmsg.dStopTime, "The value reported in the FOD/qf data packet is " + valuereported + " which is less than 25");
                            }
                            else
                            {
                                itest3.UpdateTestResult(TestResult.PASS);
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest3, FODQfmsg.dStartTime, FODQfmsg.dStopTime, "The value reported in the FOD/qf data packet is " + valuereported + " which is greater than 25");
                            }
                            testCase.TestResultObject.AddTest(itest3, true);
                        }
                        else
                        {
                            // Without a FOD/qf packet, itest1 fails and itest3 never reaches the
                            // result object.
                            itest1.UpdateTestResult(TestResult.FAIL);
                            itest1.UpdateTestDesc("TPT did not receive the FOD/qf from receiver",-1);
                        }


                        // The FOD/rf packet is the first FurtherIdentification before the anchor
                        // whose PayloadFIddecoder decodes to 1.
                        QIMsg FODRfmsg = preCalibMessages.Find(x => x.msgType == MsgType.FurtherIdentification && x.iMsgElements != null && x.iMsgElements.Count > 0 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.PayloadFIddecoder)!=null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.PayloadFIddecoder).DecodedVal == 1);
                        if (FODRfmsg != null)
                        {
                            // The rf packet's value is read through the same FODQfValue element
                            // that the qf packet uses.
                            QIMsgElement fodqvalue = ObjComm.objhelper.GetQIdecodedElement(FODRfmsg.iMsgElements, MsgDecodedEnum.FODQfValue);
                            var valuereported = fodqvalue.DecodedVal;
                            // This is a ±2% band around the reported value. A reported 100 gives
                            // 98 to 102 inclusive, so a reference of 101.5 passes and 102.5 fails.
                            double fix1 = (valuereported * 0.98);
                            double fix2 = (valuereported * 1.02);
                            if (referenceResonance >= fix1 && referenceResonance <= fix2)
                            {
                                itest2.UpdateTestResult(TestResult.PASS);
                                itest2.UpdateTestDesc("The measured Reference Resonance Frequency is within ±2% of the value reported in the FOD / rf data packet",-1);
                            }
                            else
                            {
                                itest2.UpdateTestResult(TestResult.FAIL);
                                itest2.UpdateTestDesc("The measured Reference Resonance Frequency is not within ±2% of the value reported in the FOD / rf data packet",-1);
                            }
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest2, FODRfmsg.dStartTime, FODRfmsg.dStopTime, string.Format("Measured value: {0} kHz and value reported in FOD/rf data packet: {1} kHz", referenceResonance, valuereported));
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc("TPT did not receive the FOD/rf from receiver",-1);
                        }
                        // itest2 is added whether or not the FOD/rf packet was found, so a missing
                        // packet shows up as a failed sub-result.
                        testCase.TestResultObject.AddTest(itest2, true);
                    }
                    else
                    {
                        // This path and the no-phase path below set only itest1. itest2 and itest3
                        // are not added, and ValidateSubtest then adds itest1 as NOT_EXECUTED.
                        itest1.UpdateTestDesc("TPT unable to log data packets in Negotiation Phase",-1);
                        itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    itest1.UpdateTestDesc("Testcase not enter into Negotiation Phase, verify setup and re-run",-1);
                }
            }
            catch (Exception ex)
            {
                // Any sub-results added before the exception stay on the result object; the rest
                // are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Run, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        private void Methodology1VerifyBasedOnPositioningValues()
        {
            try
            {

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Run, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Returns a status set with no elements; only the direct-capture branch of ExecuteTestcase
        /// uses it.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stmsg = new List<StatusMessageElement>();
            return new StatusMessage(stmsg, 2);
        }

        public override void PreExecutionCheck()
        {
            
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Returns true without checking anything; validation goes through the private
        /// ValidateSubtest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            
        }
    }
}
