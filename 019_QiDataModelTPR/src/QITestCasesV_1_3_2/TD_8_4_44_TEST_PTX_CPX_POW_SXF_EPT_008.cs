/*
 * Drives the same end-power EPT test as the _007 case and applies the same three checks to the
 * capture. The difference is that it starts the tester with false as the fourth argument and keeps
 * the default settings. ExecuteTestcase sends a power-source byte plus a random byte, prompts for
 * coil adjustment and reset, waits using AddStatusMsgs, and saves one helper. ValidateTest reads
 * that helper and matches the EOP payload with eptrand, so both calls must run in that order on
 * one instance. It also times the detach edge from a Configuration packet and measures the delay
 * from the EOP packet to the next ping. Its detach failures read "Power transmitter failed to
 * detach", and it also maps the EOP packet onto T_nextping when no ping is seen.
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
    /// Implements Validation logic for these testcases-> TD_8.4.45_TEST_PTX_CPX_POW_SXF_EPT_008
    /// </summary>
    internal class TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_008 : iTestCase
    {
        /// Defines the testcase details 
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// Filled by the constructor from GetTesterCommCfgObject and used for every service, prompt
        /// and capture call.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// Mandatory Class Attributes
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }


        private TestCaseDetails testObj = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Receives one helper per selected ExecuteTestcase run; validation uses index 0 and treats
        /// an empty list as no capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// The random byte placed second in the EPT data. It is 0 until a selected run sets it, and
        /// it is the value the decoded EOP payload must match.
        /// </summary>
        private byte eptrand = 0;

        /// <summary>
        /// class constructor
        /// </summary>
        public TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_008()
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
            //setting default COM settings
            ObjComm.Start_Service(testCase.TestId.ToString());
            // When the test is not selected, nothing is captured and validation later reports
            // Error through its empty-list branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> EPTpowerpkt = new List<byte>();
                // Drawn before the packet list is built, so the same value is both sent and
                // remembered for validation.
                eptrand = ObjComm.objhelper.getEPTRandomPayload();
                // The byte order is the power-source type first, then the random byte; only the
                // second is compared later.
                EPTpowerpkt.Add((byte)PowerSource_Type.POWERASSIST_REGULATED_5V_150MA);
                EPTpowerpkt.Add(eptrand);
                // Unlike _007, the fourth argument is false and usedefaultSettings is left at its
                // default.
                ObjComm.StartTestCase_V_1_3(44, CoilType.PRIMARY, SectionID.Sec_8_4_44, false, EPTdata: EPTpowerpkt);
                // The coil is adjusted, then reset, before waiting for messages.
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.PRIMARY, true);
                ObjComm.Pol_UserInteractions(TestAction.ResetCoil, CoilType.PRIMARY, true);
                // The wait is driven by the prompt set from AddStatusMsgs and the iFWmsupdateCount
                // value read now.
                ObjComm.waitforvalidMsgs(10, 660, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages become one BaseSub helper for the primary coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.BaseSub, CoilType.PRIMARY));

            }

            // Stops the service on both the selected and unselected paths.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // return value
            return result;
        }

        /// <summary>
        /// Override the Validate test case method from the parent interface and update the test case result
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is checked, matching the single helper a run adds.
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Pushes the result object's current TestResult back through UpdateTestResult
                // after the sub-tests are in place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);//for the case where there is no single message captured
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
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
                // Sub-results 1 to 3 cover the payload, T_nextping and shutdown time; when the EOP
                // phase is missing, only the first is added.
                var EPTpayload = new QITestResult("TD_8_4_44 : Verify EPT/reserved packet", 1);
                var timemeasure = new QITestResult("TD_8_4_44 : Measure T_nextping", 2);
                var Shutdowntimemeasure = new QITestResult("TD_8_4_44 : Measure Shutdown time", 3);
                // In EPP_TRANSFORM_WLC or WLCSE mode the labels switch to TD_8_4_45 and the
                // indices stay the same.
                if (QIHelper.QIAppmode == QIAppMode.EPP_TRANSFORM_WLC || QIHelper.QIAppmode == QIAppMode.WLCSE)
                {
                    EPTpayload = new QITestResult("TD_8_4_45 : Verify EPT/reserved packet", 1);
                    timemeasure = new QITestResult("TD_8_4_45 : Measure T_nextping", 2);
                    Shutdowntimemeasure = new QITestResult("TD_8_4_45 : Measure Shutdown time", 3);
                }

                double tnextping = 0;
                // A null phase sends control to the outer else, which records only an Error
                // payload sub-test.
                var endpowertestphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PO_LNP, 0, 0, MsgType.EOP);
                if (endpowertestphase != null)
                {
                    // Last() throws when the phase has no EOP message; the catch logs it and fails
                    // the result, and no sub-test is added.
                    var endpowerpkttime = endpowertestphase.qIMsgs.FindAll(x => x.msgType == MsgType.EOP).Last();
                    if (endpowerpkttime != null)
                    {
                        // Pulls the EPTDATAPAYLOAD field out of the last EOP message's decoded
                        // elements.
                        var eptdata = ObjComm.objhelper.GetQIdecodedElement(endpowerpkttime.iMsgElements, MsgDecodedEnum.EPTDATAPAYLOAD);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(EPTpayload, endpowerpkttime.GlobalPktIndex, endpowerpkttime.dStartTime, endpowerpkttime.dStartTime);
                        // Equal to the stored byte gives PASS; anything else gives Error rather
                        // than FAIL.
                        if (eptdata.ParamValue == eptrand)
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
                        // The search starts from the EOP phase's index and may return null, which
                        // the null-conditional below absorbs.
                        var detachphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, endpowertestphase.index, 0, MsgType.All);
                        // The first message in the detach phase whose type value is the one tagged
                        // PosEdgeTimestamp; null when the phase is absent.
                        var posedgetimestamp = detachphase?.qIMsgs.Find(x => (int)x.msgType == 0xFE2);//PosEdgeTimestamp
                        if (posedgetimestamp != null)
                        {
                            // GetPrevQImessage is asked for a Digital Configuration message
                            // relative to the edge's index in the full message list.
                            var cfgpktpreceding = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Digital, 0, posedgetimestamp.iMsgInd);
                            // With no CFG found there is no start to measure from, so the check
                            // does not pass.
                            var timestampdiff = posedgetimestamp.dStartTime - cfgpktpreceding?.dStartTime;
                            // Worked example: a CFG at 10.0 and an edge at 55.0 give 45.0, which
                            // passes; an edge at 80.0 gives 70.0, which is Error. A difference of
                            // exactly 60 passes.
                            double limit = 60; // 60 sec or 1 min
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
                            // Without a CFG packet the sub-test is added without index or timing.
                            if (cfgpktpreceding != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Shutdowntimemeasure, cfgpktpreceding.GlobalPktIndex, cfgpktpreceding.dStartTime, cfgpktpreceding.dStartTime);
                            qITest.AddTest(Shutdowntimemeasure, true);
                        }
                        else
                        {
                            // A missing edge message, including a missing detach phase, makes the
                            // shutdown check FAIL.
                            Shutdowntimemeasure.UpdateTestResult(TestResult.FAIL);
                            Shutdowntimemeasure.UpdateTestDesc("Power transmitter failed to detach");
                            qITest.AddTest(Shutdowntimemeasure, true);
                        }
                        // No detach phase means no ping search; First() on an empty detach phase
                        // throws into the catch.
                        var pingphase = detachphase != null ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, detachphase.qIMsgs.First().dStopTime) : null;
                        if (pingphase != null)
                        {
                            // For example, an EOP stop at 20.0 and a ping at 650.0 give 630.0,
                            // which passes; 600 itself also passes.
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
                                // Replaced by one of the branches below.
                                double tnextpingdetached = -1;
                                // Takes the newest RTDataStore_Rect entry and divides its
                                // TimeStamp by 100000000 to compare it with message times; an
                                // empty store throws into the catch.
                                double LastReceivedtimestamp = (FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 100000000.0);

                                var GetAssertionidentifier = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.Complete);
                                // In this path T_nextping is tied to the EOP packet, because no
                                // ping packet exists to map.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(timemeasure, endpowerpkttime.GlobalPktIndex, endpowerpkttime.dStartTime, endpowerpkttime.dStartTime);
                                if (GetAssertionidentifier != null)
                                {
                                    var correctionfactor = LastReceivedtimestamp - GetAssertionidentifier.dStartTime;
                                    // Simplifies to the Complete assertion's start minus the EOP
                                    // stop. For example, an assertion at 640.0 and a stop at 20.0
                                    // give 620.0, which passes.
                                    tnextpingdetached = LastReceivedtimestamp - correctionfactor - endpowerpkttime.dStopTime;
                                }
                                else
                                {
                                    // Without a Complete assertion, the latest received timestamp
                                    // is the end point.
                                    tnextpingdetached = LastReceivedtimestamp - endpowerpkttime.dStopTime;
                                }

                                // At least 600 with no ping counts as PASS; below 600 is reported
                                // as Error.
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
                                // With no detach phase, T_nextping fails with the same detach text
                                // as the shutdown check.
                                timemeasure.UpdateTestResult(TestResult.FAIL);
                                timemeasure.UpdateTestDesc("Power transmitter failed to detach");
                            }


                        }
                        // Added on every path that reached the EOP message.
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
                    // Reached when no PO_LNP phase with an EOP message exists; only the payload
                    // sub-test is recorded.
                    EPTpayload.UpdateTestDesc("Unable to send End power packet, Verify the setup and re run.");
                    EPTpayload.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(EPTpayload, true);
                }

            }
            catch (Exception ex)
            {
                // Logged, and fails the overall result; the sub-tests added before the failure
                // stay in qITest.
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
            // Expects one EOP message and watches its EPTDATAPAYLOAD field during the wait in
            // ExecuteTestcase.
            StatusMessageElement w = new StatusMessageElement(MsgType.EOP, false, 1, MsgDecodedEnum.EPTDATAPAYLOAD);
            // This text is used once the packet is seen, and the next one while it is still
            // awaited.
            w.strReceivedExpData = "Tester sent EPT/reserved data packet.";
            w.strNotreceivedExpData = "Tester yet to send EPT/reserved data packet, please adjust the coil!";
            ElementsList.Add(w);
            // Hands the one-element prompt set to waitforvalidMsgs.
            return new StatusMessage(ElementsList, 1);

        }
       
    }
    
}
