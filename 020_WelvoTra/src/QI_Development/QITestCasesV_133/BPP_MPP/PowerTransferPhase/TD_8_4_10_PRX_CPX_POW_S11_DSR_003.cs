/*
 * Runs one power-transfer capture and checks the DSR packets that the PRx sent during it.
 * ExecuteTestcase starts the tester service. Only when the test is selected does it drive the
 * tester into the power transfer phase, wait for messages, and store the capture as one
 * QIvalidationhelper. ValidateTest hands the first stored capture to ValidateSubtest.
 * ValidateSubtest requires a Control_Error packet, then counts and classifies the
 * PRx_ControlStatus packets up to a shutdown bound and adds two subtests. ExecuteTestcase must
 * therefore run before ValidateTest; otherwise the list is empty and the test is marked
 * INCOMPLETE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using AppFrameWork;
using static AppFrameWork.ExtensionMethods;
using QiDataResultsModel;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_10_PRX_CPX_POW_S11_DSR_003 : iTestCase
    {
        /// <summary>
        /// Holds the test details. ExecuteTestcase reads TestId and TestResultObject from it, and
        /// so does ValidateTest, so it must be set before either runs.
        /// </summary>
        TestCaseDetails testObj = null;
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
        /// Tester communication object created in the constructor. Every capture, message lookup
        /// and result mapping below goes through it.
        /// </summary>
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
        QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Filled by ExecuteTestcase with one entry per run. ValidateTest only reads index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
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
        /// Sets the static pTPhaseCheck flag reached through ModuleHelperTPT to true on every
        /// construction. Nothing in this class clears it, so it stays set for any later reader.
        /// </summary>
        public TD_8_4_10_PRX_CPX_POW_S11_DSR_003()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }


        /// <summary>
        /// Start_Service and Stop_Service run whether or not the test is selected. Only a selected
        /// test captures messages, so an unselected one leaves qIvalidationhelpers empty.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223, null);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Enters the power transfer phase with the CE_FiftyPercent power setting, fixed
                // transmission mode and coil impedance 33.
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, (ushort)AppFrameWork.CEPower.CE_FiftyPercent, (int)PowerTransmissionModes.Fixed, CoilType.CoilImpedance_33);
                // Waits for valid messages, passing the ten-minute timing parameter and the status
                // message from AddStatusMsgs, which here has no elements.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs()); 
                // Wraps the messages collected so far together with the selected coil type; this
                // is the data ValidateSubtest inspects.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, testCase.TestResultObject.TestCoilType));

            }

            ObjComm.Stop_Service(testCase.TestId, null, false, null);
            return retVal;
        }

        /// <summary>
        /// The else branch covers a run in which ExecuteTestcase captured nothing, including an
        /// unselected test. Exceptions are logged and not rethrown, so the caller still gets a
        /// return value.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first capture is validated. Afterwards, the result object's own
                    // TestResult is passed back through UpdateTestResult.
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodInfo.GetCurrentMethod().Name, ex));
            }
            return retVal;

        }

        /// <summary>
        /// TD_8_4_10 - Verify that a 9.4 Power Receiver, sends 40 DSR packets ( Dynamic change during validation)
        /// </summary>
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Both subtests are created up front, but each is added to testobj only on the paths
            // that reach AddTest. Without a Control_Error packet, neither is added and the verdict
            // goes on testobj itself.
            QITestResult test1_subtest1 = new QITestResult("TD_8_4_10: Verify PRx sent 40 DSR data packets", 1);
            QITestResult test1_subtest2 = new QITestResult("TD_8_4_10: Verify DSR is in the set { DSR/ack, DSR/nak, DSR/nd, DSR/poll }", 1);

            try
            {
                // timeout is a count of response patterns, not a time. Fewer than 40 DSR packets
                // together with more than 200 patterns from FilterRP0ResponsePattern gives
                // INCOMPLETE instead of FAIL.
                int timeout = 200;
                int nonPollFlags = 0;
                int DSRLoggedLimit = 40;

                // The first Control_Error packet marks entry into power transfer. Its start time
                // is the point after which the assertion line is searched for.
                QIMsg Control_error = ObjComm.objhelper.GetExpectedQIMessage(QiPktData.qIMsgs, MsgType.Control_Error, MsgDecodedEnum.Control_Error_Value, -1);
                if (Control_error != null)
                {
                    //Capture till 5 MIN disconnect
                    iMsg ShutDown = QiPktData.FWassersionMsgs.Find((x) => x.msgType == MsgType.AssertionLine && x.dStartTime > Control_error.dStartTime);
                    // DSR packets are limited to those whose stop time is not past the bound; with
                    // no assertion line found, the last captured message's stop time is the bound.
                    List<QIMsg> DSRMsg = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.FSK && x.msgType == MsgType.PRx_ControlStatus
                    && x.dStopTime <= (ShutDown == null ? QiPktData.allmgs.Last().dStopTime : ShutDown.dStartTime)) ?? new List<QIMsg>();

                    if (DSRMsg.Count > 0)
                    {
                        // Example: 57 DSR packets are cut to the first 40 and pass, and the
                        // description, time mapping and set check below then cover only those 40.
                        // With 12 packets, all 12 are kept and the fallback decides between
                        // INCOMPLETE and FAIL.
                        if (DSRMsg.Count >= DSRLoggedLimit)
                        {
                            DSRMsg = DSRMsg.Take(DSRLoggedLimit).ToList();
                            test1_subtest1.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            List<QIMsg> extraReceives = ObjComm.objhelper.FilterRP0ResponsePattern(QiPktData.qIMsgs, test1_subtest1);
                            if (extraReceives?.Count > timeout)
                            {
                                test1_subtest1.UpdateTestResult(TestResult.INCOMPLETE);
                                test1_subtest1.UpdateTestDesc("TPT failed to log minimum of 40 DSR. \n " + string.Format("Even after waiting for more than {0} response patterns", timeout));
                            }
                            else
                            {
                                test1_subtest1.UpdateTestResult(TestResult.FAIL);
                                test1_subtest1.UpdateTestDesc("TPT failed to log 40 DSR data packets");
                            }
                        }//eleseloop

                        // This runs on every branch, so the reported count is 40 after truncation,
                        // or the full count when fewer were logged.
                        test1_subtest1.UpdateTestDesc(string.Format("TPT logged first {0} DSR data packets", DSRMsg.Count));
                        // The mapped time span runs from the first kept DSR packet's start time to
                        // the last kept packet's stop time.
                        ObjComm.objhelper.UpdateTestResultswithTimeMapping(test1_subtest1, DSRMsg.First().dStartTime, DSRMsg.Last().dStopTime, "");
                        testobj.AddTest(test1_subtest1, true);


                        // Each kept packet's ReceivetofromTransmit element is checked against four
                        // allowed values. Packets lacking that element are skipped and count
                        // neither way.
                        foreach (QIMsg msg in DSRMsg)
                        {
                            QIMsgElement dsrResponse = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.ReceivetofromTransmit);
                            if (dsrResponse != null)
                            {
                                switch (dsrResponse.ParamValue)
                                {
                                    case 0b00000000:
                                    case 0b00110011:
                                    case 0b01010101:
                                    case 0b11111111:
                                        test1_subtest2.UpdateTestResult(TestResult.PASS);
                                        break;
                                    // Each value outside the four allowed ones increments
                                    // nonPollFlags and is mapped with its element description and
                                    // start time, so every offending packet is reported
                                    // separately.
                                    default:
                                        {
                                            nonPollFlags = nonPollFlags + 1;
                                            test1_subtest2.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(test1_subtest2, msg, "UUT sent DSR/" + dsrResponse.ElementDes + " at " + msg.dStartTime.FormatTime());
                                            break;
                                        }
                                }//Switch
                            }
                        }//ForEach

                        // Only when no packet was flagged is the subtest set to PASS, with one
                        // mapping over the whole kept range.
                        if (nonPollFlags == 0)
                        {
                            test1_subtest2.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithMapping(test1_subtest2, DSRMsg.First().GlobalPktIndex, DSRMsg.First().dStartTime, DSRMsg.Last().dStopTime, "PRx sent DSR in a set of {DSR/poll, DSR/ack, DSR/nak, DSR/nd}");
                        }

                        testobj.AddTest(test1_subtest2, true);

                    }
                    else
                    {
                        // A Control_Error packet exists but no DSR packet falls within the bound,
                        // so only the count subtest is added, as INCOMPLETE.
                        test1_subtest1.UpdateTestResult(TestResult.INCOMPLETE);
                        test1_subtest1.UpdateTestDesc("TPT failed to log DSR data packets");
                        testobj.AddTest(test1_subtest1, true);
                    }
                }
                else
                {
                    // With no Control_Error packet, the verdict goes onto the parent result object
                    // and neither subtest is added.
                    testobj.UpdateTestResult(TestResult.INCOMPLETE);
                    testobj.UpdateTestDesc("Tester failed to enter power transfer phase, verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // An exception here is logged and swallowed, and any subtest not yet added is
                // simply absent from the results.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, ex.GetCurrentClassMethodName());
            }
        }

        /// <summary>
        /// Builds the status message passed to waitforvalidMsgs with an empty element list, so no
        /// packet type is named in it.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            return new StatusMessage(statusMsgs, 1);            
        }
    }
}
