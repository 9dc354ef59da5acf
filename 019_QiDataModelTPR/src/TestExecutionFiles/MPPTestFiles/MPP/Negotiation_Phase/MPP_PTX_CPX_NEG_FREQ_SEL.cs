/*
 * Runs one MPP compliance scenario against a power transmitter, then grades the captured message
 * log in a fixed chain of sub-tests. ExecuteTestcase starts the service and drives the tester
 * through start-up, a monitored-coil frequency update and a PTx removal. It waits for messages and
 * stores them in a QIvalidationhelper. ValidateTest hands the first stored helper to
 * ValidateSubTest. That method walks the log in order: identification and XID packets, the first
 * operating frequency, the negotiation-phase Specific_Request exchanges, the End_Power_Transfer
 * packet, and the operating frequency measured after it. Each step needs the item found by the
 * step before, so a missing item closes the current sub-test and no later sub-tests are added.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    /// <summary>
    /// ObjComm, testCase and qIvalidationhelpers are not declared in this class. ExecuteTestcase
    /// fills qIvalidationhelpers and ValidateTest reads it, so the two must run in that order.
    /// </summary>
    public class MPP_PTX_CPX_NEG_FREQ_SEL : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        { }
        /// <summary>
        /// Never blocks validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Returns false on every path. The outcome of the run is carried by qIvalidationhelpers
        /// and the test result object, not by this return value.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            // Start_Service runs even when the case is not selected, and Stop_Service is reached
            // on both paths. Start and stop stay paired unless a call in between throws.
            ObjComm.Start_Service(testCase.TestId);
            // Only a selected case drives the tester and records messages. Otherwise this method
            // adds nothing to qIvalidationhelpers.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The Configurable coil is used for start-up, PTx removal and the stored helper.
                // The frequency update on the next-but-one line targets the Monitored coil
                // instead.
                var CoilType = AppFrameWork.CoilType.Configurable;

                ObjComm.startTestCase_MPP(8, CoilType, MPP_TestCase_Phase.UPTO_POWER_TRANSFER_STATE);
                ObjComm.Pol_UserInteractions(TestAction.UPDATE_OPF_FREQ, AppFrameWork.CoilType.Monitored, true);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_PTX, CoilType);
                // The snapshot taken on the next line only holds what this wait collected, so the
                // two calls must stay in this order.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The snapshot is tagged as a single-PTx/single-PRx subtest with the same coil.
                // ValidateTest reads only entry 0, so any further entry appended here is not
                // graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Single_PTx_Single_PRx, CoilType));

            }
            ObjComm.Stop_Service(testCase.TestId);

            return retValue;
        }

        /// <summary>
        /// Grades only the first captured helper. With no helper, it reports the whole case as
        /// NOT_EXECUTED with a setup hint. It returns false either way.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retValue = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-applies the result object's current TestResult after ValidateSubTest has
                // added its sub-tests to it.
                this.testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify the setup and rerun.");
            }
            return retValue;
        }


        /// <summary>
        /// The seven sub-results are built before the try block, so an exception while building
        /// them is not caught here. A sub-result reaches testobj only through AddTest, so those
        /// after a missing item never appear. Exceptions inside the try are logged and swallowed,
        /// and sub-tests already added are kept.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retValue = false;
            QITestResult test2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Major, Minor versions and Ext field", 1);
            QITestResult test3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify XID packet selctor, restricted and frequency change bits", 2);
            QITestResult test4 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Fop1 range", 3);
            QITestResult test10 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/freqsel and it's ACK response", 5);
            QITestResult test12 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en and it's ACK response ", 6);
            QITestResult test13 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/re packet", 7);
            QITestResult test14 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Fop2 range", 8);
            try
            {
                // The ID/config phase anchors the rest of the chain. Its qIMsgs are searched for
                // the ID and XID packets, and its index is passed to the negotiation-phase lookup.
                var initialQIphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.ID_CONFIG_NEG, 0, 0, MsgType.Identification);
                if (initialQIphase != null)
                {
                    // Holds the Identification message located by its PRCTL_ID_MajorVersion
                    // element, despite the variable name.
                    var msgCount = ObjComm.obj_MPPhelper.GetExpectedQIMessage(initialQIphase.qIMsgs, MsgType.Identification, MsgDecodedEnum.PRCTL_ID_MajorVersion, -1);
                    if (msgCount != null)
                    {
                        // The graded outcome of test2 does not gate the chain; only whether the
                        // message was found does.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(test2, msgCount);
                        testobj.AddTest(test2, true);

                        var Msg_XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(initialQIphase.qIMsgs, MsgType.MPP_XID, MsgDecodedEnum.PRCTL_XID_Selector, -1);
                        if (Msg_XID != null)
                        {
                            // test3 is added with whatever result the helper set. The frequency
                            // search below uses this XID message's iMsgInd as its lower bound.
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(test3, Msg_XID, 0xFE);
                            testobj.AddTest(test3, true);

                            // Picks the earliest V2_S5_FOP frequency assertion logged after the
                            // XID packet whose description does not contain "Depth".
                            var Operatingfreq = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.V2_S5_FOP && !x.MsgDesc.Contains("Depth") && x.iMsgInd > Msg_XID.iMsgInd);
                            if (Operatingfreq != null)
                            {
                                // The value is rounded to three decimals, and the rounded Freq is
                                // reused in the second-frequency check. Example: 127.9996 kHz
                                // rounds to 128.0 and passes. A value of 128.5 fails because both
                                // limits are exclusive.
                                double Freq = Math.Round(Operatingfreq.F_operatingFreq_kHz, 3);
                                if ((Freq > 127.5) && (Freq < 128.5))
                                {
                                    test4.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test4, Operatingfreq, string.Format("Measured operating frequency is {0}kHz at {1}, limit[127.5 - 128.5]kHz", Freq, StaticHelpers.FormatTime(Operatingfreq.dStartTime)));
                                }
                                else
                                {
                                    test4.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test4, Operatingfreq, string.Format("Measured operating frequency is {0}kHz at {1}, limit[127.5 - 128.5]kHz", Freq, StaticHelpers.FormatTime(Operatingfreq.dStartTime)));
                                    test4.UpdateTestDesc("Operating frequency was not in expected range");
                                }
                                testobj.AddTest(test4, true);

                                // Searches for the negotiation phase starting from the ID/config
                                // phase index. A miss is reported under test10, the next sub-test
                                // that would be graded.
                                var NegPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.NEG_NEGOTIATION, initialQIphase.index);
                                if (NegPhase != null)
                                {
                                    // Finds the last Specific_Request in the negotiation phase
                                    // whose PRCTL_SRQ_Request matches 240. Its attribute must then
                                    // be 1; for any other value, the failure text says the
                                    // preferred frequency was not 360kHz.
                                    var SRQ_EN = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.PRCTL_SRQ_Request, 240);
                                    if (SRQ_EN != null)
                                    {
                                        var attribute = SRQ_EN.iMsgElements.GetMsgElement(MsgDecodedEnum.PRCTL_SRQ_Attribute);
                                        if (attribute.ParamValue == 1)
                                        {

                                            // A null reply and a non-ACK reply both give test10
                                            // NOT_EXECUTED, but with different texts.
                                            var SRQ_ACK = ObjComm.obj_MPPhelper.GetQImessageResponse(NegPhase.qIMsgs, SRQ_EN, MsgDecodedEnum.ANALYSIS_RSPRecvd);
                                            if (SRQ_ACK != null)
                                            {
                                                if (SRQ_ACK.msgType == MsgType.ACK)
                                                {
                                                    test10.UpdateTestResult(TestResult.PASS);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test10, SRQ_ACK,string.Format("PTx sent {0} response at {1}.", SRQ_ACK.msgType, StaticHelpers.FormatTime(SRQ_ACK.dStartTime, Units.MilliSecond)));
                                                    testobj.AddTest(test10, true);

                                                    // The second exchange uses the last Specific_Request
                                                    // with request value 0 and is graded in test12.
                                                    var EN_Req = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.PRCTL_SRQ_Request, 0);
                                                    if (EN_Req != null)
                                                    {
                                                        var EN_Ack = ObjComm.obj_MPPhelper.GetQImessageResponse(NegPhase.qIMsgs, EN_Req, MsgDecodedEnum.ANALYSIS_RSPRecvd);
                                                        if (EN_Ack != null)
                                                        {
                                                            // A non-ACK reply sets NOT_EXECUTED rather than
                                                            // FAIL, and the reply is still mapped into test12.
                                                            if (EN_Ack.msgType == MsgType.ACK)
                                                                test12.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                test12.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test12, EN_Ack,string.Format("PTx sent {0} response for SRQ/en packet.", EN_Ack.msgType));
                                                            testobj.AddTest(test12, true);
                                                        }
                                                        else
                                                        {
                                                            test12.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                            test12.UpdateTestDesc("PTx did not respond to ACK for SRQ/en packet. Verify setup and rerun.");
                                                            testobj.AddTest(test12, true);
                                                        }

                                                        // Reached whenever the request value 0 message was
                                                        // found, whether or not it got a reply. So test13
                                                        // and test14 are graded even when test12 was
                                                        // NOT_EXECUTED.
                                                        var PTphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.End_Power_Transfer);
                                                        if (PTphase != null)
                                                        {
                                                            // Looks for an End_Power_Transfer whose EPT code
                                                            // element matches 12. Its iMsgInd is the lower bound
                                                            // for the second frequency search.
                                                            var EPT_Rep = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PTphase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.PRCTL_EPT_EPTCode, 12);
                                                            if (EPT_Rep != null)
                                                            {
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test13, EPT_Rep, string.Format("Tester sent {0} packet at {1}.",EPT_Rep.msgType ,StaticHelpers.FormatTime(EPT_Rep.dStartTime, Units.MilliSecond)));
                                                                test13.UpdateTestResult(TestResult.PASS);
                                                                testobj.AddTest(test13, true);

                                                                // Uses the same filter as the first frequency
                                                                // search, but bounded by the EPT packet, so only a
                                                                // frequency logged after it counts.
                                                                var Msg_FOP = QIPktData.FWassersionMsgs.Find(x => (x.iMsgInd > EPT_Rep.iMsgInd) && (x.msgType == MsgType.V2_S5_FOP) && !x.MsgDesc.Contains("Depth"));
                                                                if (Msg_FOP != null)
                                                                {
                                                                    // Passes only when the raw value lies strictly
                                                                    // between 359.4 and 360.5 kHz and also differs from
                                                                    // the rounded first frequency Freq. Example: Freq
                                                                    // 128.0 with 360.02 passes, while 360.5 fails on the
                                                                    // upper bound. The raw value is what gets compared,
                                                                    // but the text uses "###.##", so 360.004 is shown as
                                                                    // 360.
                                                                    test14.UpdateTestResult((((Msg_FOP.F_operatingFreq_kHz > 359.4) && (Msg_FOP.F_operatingFreq_kHz < 360.5)) && (Freq != Msg_FOP.F_operatingFreq_kHz)) ? TestResult.PASS : TestResult.FAIL);
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test14, Msg_FOP, "Measured operating frequency is " + Msg_FOP.F_operatingFreq_kHz.ToString("###.##") + "kHz at " + StaticHelpers.FormatTime(Msg_FOP.dStartTime) + ", limit[359.4 - 360.5]kHz");
                                                                }
                                                                else
                                                                {
                                                                    test14.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                                    test14.UpdateTestDesc("FOP2 frequency data was not found. Verify setup and rerun.");
                                                                }
                                                                testobj.AddTest(test14, true);
                                                            }
                                                            else
                                                            {
                                                                // A missing EPT packet counts as a FAIL, unlike most
                                                                // missing items here, and test14 is then never
                                                                // added.
                                                                test13.UpdateTestResult(TestResult.FAIL);
                                                                test13.UpdateTestDesc("EPT/rep packet was not found.");
                                                                testobj.AddTest(test13, true);
                                                            }
                                                        }
                                                        else
                                                        {
                                                             test13.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                             test13.UpdateTestDesc("Power transfer phase was not found. Verify setup and rerun.");
                                                             testobj.AddTest(test13, true);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        test12.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                        test12.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");
                                                        testobj.AddTest(test12, true);
                                                    }

                                                }
                                                else
                                                {
                                                    test10.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                    test10.UpdateTestDesc("PTx did not respond to ACK for SRQ/freqsel packet. Verify setup and rerun.");
                                                    testobj.AddTest(test10, true);
                                                }
                                            }
                                            else
                                            {
                                                test10.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                test10.UpdateTestDesc("PTX did not respond to for SRQ/freqsel packet. Verify setup and rerun.");
                                                testobj.AddTest(test10, true);
                                            }
                                        }
                                        else
                                        {
                                            // An attribute other than 1 is a FAIL for test10, and
                                            // nothing after it is graded.
                                            test10.UpdateTestResult(TestResult.FAIL);
                                            test10.UpdateTestDesc("Preferred frequency was not set to 360kHz in SRQ/freqsel packet. Verify setup and rerun.");
                                            testobj.AddTest(test10, true);
                                        }
                                    }
                                    else
                                    {
                                        test10.UpdateTestResult(TestResult.NOT_EXECUTED);
                                        test10.UpdateTestDesc("SRQ/freqsel packet is not found. Verify setup and rerun.");
                                        testobj.AddTest(test10, true);
                                    }
                                }
                                else
                                {
                                    test10.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    test10.UpdateTestDesc("Negotiation phase was not found. Verify the setup & rerun.");
                                    testobj.AddTest(test10, true);
                                }
                            }
                            else
                            {
                                // A missing first frequency is a FAIL for test4 and stops the
                                // chain before the negotiation phase is searched.
                                test4.UpdateTestResult(TestResult.FAIL);
                                test4.UpdateTestDesc("FOP frequency data was not found.");
                                testobj.AddTest(test4, true);
                            }
                        }
                        else
                        {
                            test3.UpdateTestResult(TestResult.NOT_EXECUTED);
                            test3.UpdateTestDesc("XID packet was not found in identification and configuration phase. Verify setup and rerun.");
                            testobj.AddTest(test3, true);
                        }
                    }
                    else
                    {
                        // A missing Identification message and a missing ID/config phase produce
                        // the same NOT_EXECUTED text.
                        test2.UpdateTestResult(TestResult.NOT_EXECUTED);
                        test2.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
                        testobj.AddTest(test2, true);
                    }
                }
                else
                {
                    test2.UpdateTestResult(TestResult.NOT_EXECUTED);
                    test2.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
                    testobj.AddTest(test2, true);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id. Sub-tests already added keep their results.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TestCaseHelper, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return retValue;
        }
    }
}
