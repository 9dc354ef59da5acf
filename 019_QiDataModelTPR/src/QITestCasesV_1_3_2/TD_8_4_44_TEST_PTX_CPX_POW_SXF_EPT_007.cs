/*
 * Runs one Qi tester test in which the tester sends an end-power (EOP) packet carrying a random
 * EPT payload, then grades the captured traffic into up to three sub-results. ExecuteTestcase
 * starts the service and sends the test with a two-byte EPT list. It walks the user through
 * adjusting and resetting the primary coil, waits for traffic using the prompt built by
 * AddStatusMsgs, and stores what was captured as one validation helper. ValidateTest takes that
 * first helper and checks three things: the EOP payload against the byte kept in EPTrand, the time
 * from a Configuration packet to the detach edge, and the delay from the EOP packet to the next
 * ping. EPTrand is set only by ExecuteTestcase, so validation must run afterwards on the same
 * instance.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using AppFrameWork;
    using TelroTraTPR;
    using LordeLix;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    /// <summary>
    /// State carried between the two iTestCase calls lives in the fields below: the comm object
    /// fetched at construction, the captured-message helpers, and the random EPT byte.
    /// </summary>
    internal class TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_007 : iTestCase
    {
        /// Defines the testcase details 
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// Set in the constructor from GetTesterCommCfgObject; every tester call in this class goes
        /// through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// Mandatory Class Attributes
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }



        private TestCaseDetails testObj = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Filled by ExecuteTestcase with one helper per selected run; ValidateTest reads only
        /// index 0 and reports Error when the list is empty.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Holds the random payload byte sent in the EPT data. It stays 0 until a selected run of
        /// ExecuteTestcase sets it, and ValidateTest compares the decoded EOP payload with it.
        /// </summary>
        private byte EPTrand = 0;
        public TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_007()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Override the execute test case method from the parent interface
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool result = false;
            //setting default COM settings, maybe only required for Single coil testing
            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected test skips capture, so no helper is added and ValidateTest later takes
            // its Error branch, as long as the list is still the one the constructor made.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // A fresh random byte per run, stored in EPTrand so validation can recognise this
                // run's EOP payload.
                EPTrand = ObjComm.objhelper.getEPTRandomPayload();
                // The EPT data is two bytes: the power-source type first, then the random byte;
                // validation checks only the random byte.
                List<byte> EPTdatapkt = new List<byte>() { (byte)PowerSource_Type.POWERASSIST_REGULATED_5V_150MA };
                EPTdatapkt.Add(EPTrand);
                // Starts test 44 for section 8.4.44 on the primary coil with this EPT data and
                // usedefaultSettings off; the _008 case instead passes false as the fourth
                // argument and keeps default settings.
                ObjComm.StartTestCase_V_1_3(44, CoilType.PRIMARY, SectionID.Sec_8_4_44, true, EPTdata: EPTdatapkt, usedefaultSettings: false);
                // The user adjusts the coil and then resets it, in that order, before the wait for
                // traffic begins.
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.PRIMARY, true);
                ObjComm.Pol_UserInteractions(TestAction.ResetCoil, CoilType.PRIMARY, true);
                // Waits for traffic using the EOP/EPT prompt from AddStatusMsgs and the
                // iFWmsupdateCount value read at this moment.
                ObjComm.waitforvalidMsgs(10, 660, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps everything captured into a single BaseSub helper for the primary coil;
                // this is the helper ValidateTest reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.BaseSub, CoilType.PRIMARY));

            }

            // Runs whether or not the test was selected, pairing with the Start_Service call
            // above.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // return value
            return result;
        }

        /// <summary>
        /// Override the Validate test case method from the parent interface, write the validation code an update the test case result
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated; one selected run adds exactly one.
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own current TestResult through UpdateTestResult
                // once the sub-tests have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);//for the case where there is no single message captured
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            // update test result
            return result;
        }
        /// <summary>
        /// Validates the captured messages and adds the sub test results
        /// </summary>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // The three sub-results are indexed 1 to 3. Not every path adds all of them: when
                // no EOP phase is found, only the payload check is added, as Error.
                var EPTpayload = new QITestResult("TD_8_4_44 : Verify EPT/reserved packet", 1);
                var timemeasure = new QITestResult("TD_8_4_44 : Measure T_nextping", 2);
                var Shutdowntimemeasure = new QITestResult("TD_8_4_44 : Measure Shutdown time", 3);

                // In EPP_TRANSFORM_WLC or WLCSE mode the same three checks are relabelled
                // TD_8_4_45 and keep their indices.
                if (QIHelper.QIAppmode == QIAppMode.EPP_TRANSFORM_WLC || QIHelper.QIAppmode == QIAppMode.WLCSE)
                {
                    EPTpayload = new QITestResult("TD_8_4_45 : Verify EPT/reserved packet", 1);
                    timemeasure = new QITestResult("TD_8_4_45 : Measure T_nextping", 2);
                    Shutdowntimemeasure = new QITestResult("TD_8_4_45 : Measure Shutdown time", 3);
                }
                double tnextping = 0;
                // Looks for the PO_LNP phase holding an EOP message; a null result drops to the
                // outer else, which adds only an Error payload sub-test.
                var endpowertestphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PO_LNP, 0, 0, MsgType.EOP);
                if (endpowertestphase != null)
                {
                    // Last() throws when no EOP message is in the phase; the catch below then logs
                    // it and fails the result, and no sub-test is added.
                    var endpowerpkttime = endpowertestphase.qIMsgs.FindAll(x => x.msgType == MsgType.EOP).Last();
                    if (endpowerpkttime != null)
                    {
                        var eptdata = ObjComm.objhelper.GetQIdecodedElement(endpowerpkttime.iMsgElements, MsgDecodedEnum.EPTDATAPAYLOAD);
                        // The payload sub-test is tied to the EOP packet's index and start time
                        // whether it passes or not.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(EPTpayload, endpowerpkttime.GlobalPktIndex, endpowerpkttime.dStartTime, endpowerpkttime.dStartTime);
                        // The decoded payload must equal the byte stored at execution; a mismatch
                        // is reported as Error, not FAIL.
                        if (eptdata.ParamValue == EPTrand)
                        {
                            EPTpayload.UpdateTestResult(TestResult.PASS);
                            EPTpayload.UpdateTestDesc("Tester sent EPT/reserved data packet at " + StaticHelpers.FormatTime(endpowerpkttime.dStartTime, Units.MICRO));
                        }
                        else
                        {
                            EPTpayload.UpdateTestResult(TestResult.Error);
                            EPTpayload.UpdateTestDesc("Tester unable to send EPT/reserved data packet");
                        }
                        qITest.AddTest(EPTpayload, true);
                        // Searches for the power transfer phase starting from the EOP phase's
                        // index. It may be null, and the null-conditional on the next line keeps
                        // that from throwing.
                        var detachphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, endpowertestphase.index, 0, MsgType.All);
                        // Takes the first message in the detach phase whose type value matches the
                        // one tagged PosEdgeTimestamp; this is also null when there is no detach
                        // phase.
                        var posedgetimestamp = detachphase?.qIMsgs.Find(x => (int)x.msgType == 0xFE2);//PosEdgeTimestamp
                        if (posedgetimestamp != null)
                        {
                            // Asks GetPrevQImessage for a Digital Configuration message, searching
                            // the full message list relative to the edge message's index.
                            var cfgpktpreceding = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Digital, 0, posedgetimestamp.iMsgInd);
                            // With no preceding CFG there is no start to measure from, so the
                            // check does not pass.
                            var timestampdiff = posedgetimestamp.dStartTime - cfgpktpreceding?.dStartTime;
                            // Worked example: a CFG at 100.0 and an edge at 130.5 give 30.5, which
                            // passes; an edge at 170.0 gives 70.0, which is Error. Exactly 60
                            // still passes, because only values greater than the limit fail.
                            double limit = 60; // 1 min
                            if (timestampdiff == null || timestampdiff > limit)
                            {
                                //test fail
                                Shutdowntimemeasure.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                Shutdowntimemeasure.UpdateTestResult(TestResult.Error);
                            }
                            else
                            {
                                //test pass
                                Shutdowntimemeasure.UpdateTestResult(TestResult.PASS);
                                Shutdowntimemeasure.UpdateTestDesc("BSUT detached within 1min after the start of CFG packet.");
                            }
                            // Index and timing are mapped only when a CFG was found; otherwise the
                            // sub-test is added without them.
                            if (cfgpktpreceding != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Shutdowntimemeasure, cfgpktpreceding.GlobalPktIndex, cfgpktpreceding.dStartTime, cfgpktpreceding.dStartTime);
                            qITest.AddTest(Shutdowntimemeasure, true);
                        }
                        else
                        {
                            // With no edge message, including when no detach phase was found, the
                            // shutdown check is FAIL rather than Error.
                            Shutdowntimemeasure.UpdateTestResult(TestResult.FAIL);
                            Shutdowntimemeasure.UpdateTestDesc("BSUT failed to detach");
                            qITest.AddTest(Shutdowntimemeasure, true);
                        }
                        // The next ping is sought only when a detach phase exists, starting from
                        // the stop time of its first message; First() throws on an empty phase,
                        // which lands in the catch.
                        var pingphase = detachphase != null ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, detachphase.qIMsgs.First().dStopTime) : null;
                        if (pingphase != null)
                        {
                            // Measured from the EOP packet's stop to the ping's start. For
                            // example, a stop at 50.0 and a ping at 700.0 give 650.0, which
                            // passes; a ping at 600.0 gives 550.0, which fails. Exactly 600
                            // passes.
                            tnextping = pingphase.dStartTime - endpowerpkttime.dStopTime;

                            if (tnextping >= 600)
                                timemeasure.UpdateTestResult(TestResult.PASS);
                            else
                                timemeasure.UpdateTestResult(TestResult.FAIL);

                            timemeasure.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(tnextping, Units.MICRO) + ", Limit : >=600s");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(timemeasure, pingphase.GlobalPktIndex, pingphase.dStartTime, pingphase.dStartTime);
                        }
                        else
                        {
                            //ping was not seen yet
                            if (detachphase != null)
                            {
                                // Always overwritten by one of the two branches below.
                                double tnextpingdetached = -1;
                                // Reads the last entry of RTDataStore_Rect and divides its
                                // TimeStamp by 100000000 before comparing it with message times;
                                // Last() throws on an empty store, which lands in the catch.
                                double LastReceivedtimestamp = (FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 100000000.0);
                                // Picks the first assertion message whose status is Complete.
                                var GetAssertionidentifier = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.Complete);
                                if (GetAssertionidentifier != null)
                                {
                                    var correctionfactor = LastReceivedtimestamp - GetAssertionidentifier.dStartTime;
                                    // Last − (Last − A) − stop reduces to A − stop, so the result
                                    // is the assertion's start time minus the EOP stop. For
                                    // example, an assertion at 700.0 and a stop at 50.0 give
                                    // 650.0, which passes.
                                    tnextpingdetached = LastReceivedtimestamp - correctionfactor - endpowerpkttime.dStopTime;
                                }
                                else
                                {
                                    // With no completed assertion, the measurement runs up to the
                                    // latest received timestamp.
                                    tnextpingdetached = LastReceivedtimestamp - endpowerpkttime.dStopTime;
                                }

                                // Reaching 600 with no ping seen counts as PASS; a shorter time is
                                // Error here, unlike the FAIL used when a ping was found.
                                if (tnextpingdetached >= 600)
                                {
                                    timemeasure.UpdateTestResult(TestResult.PASS);
                                    timemeasure.UpdateTestDesc("T_nextping is > 600sec");
                                }
                                else
                                {
                                    timemeasure.UpdateTestResult(TestResult.Error);
                                    timemeasure.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet");
                                }

                            }
                            else
                            {
                                // With no detach phase at all, T_nextping is FAIL.
                                timemeasure.UpdateTestResult(TestResult.FAIL);
                                timemeasure.UpdateTestDesc("BSUT failed to detach");
                            }

                        }
                        // The T_nextping sub-test is added on every path that found an EOP packet.
                        qITest.AddTest(timemeasure, true);
                    }
                    else
                    {
                        EPTpayload.UpdateTestResult(TestResult.Error);
                        EPTpayload.UpdateTestDesc("Unable to send End power packet, Verify the setup and re run.");
                        qITest.AddTest(EPTpayload, true);
                    }

                }
                else
                {
                    // No PO_LNP phase with an EOP message was found, so only the payload sub-test
                    // is added, as Error.
                    EPTpayload.UpdateTestDesc("Unable to send End power packet, Verify the setup and re run.");
                    EPTpayload.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(EPTpayload, true);
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged and fails the overall result, even after passed
                // sub-tests; the sub-tests added so far stay and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Could not validate the captured messages, verify setup and re-run");
            }
            return result;
        }
        /// <summary>
        /// Must be included mandatory for test cases that include user action prompts
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> ElementsList = new List<StatusMessageElement>();
            // The single expected element is an EOP message whose EPTDATAPAYLOAD field is watched
            // while ExecuteTestcase waits.
            StatusMessageElement w = new StatusMessageElement(MsgType.EOP, false, 1, MsgDecodedEnum.EPTDATAPAYLOAD);
            // Shown once the expected packet arrives; the next text is shown while it is still
            // missing.
            w.strReceivedExpData = "Tester sent EPT/reserved data packet.";
            w.strNotreceivedExpData = "Tester yet to send EPT/reserved data packet, please adjust the coil!";
            ElementsList.Add(w);
            // Returned to waitforvalidMsgs in ExecuteTestcase as the one-element prompt set.
            return new StatusMessage(ElementsList, 1);

        }
    }
}
