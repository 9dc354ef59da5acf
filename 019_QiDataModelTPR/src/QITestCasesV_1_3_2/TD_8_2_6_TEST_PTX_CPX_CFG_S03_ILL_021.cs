/*
 * Runs one compliance case in which the tester sends a ReceivedPower packet built by
 * EnumDecodeV_1_3 for Ext_Less_than_2, then grades up to three subresults from the capture.
 * ExecuteTestcase must run first. Between Start_Service and Stop_Service it starts the session,
 * waits for the operator-guided capture and appends one QIvalidationhelper. ValidateTest reads
 * only the first helper and narrows the search in two steps: the Identification and Configuration
 * phase, then a Negotiation phase found with that phase's index for a ReceivedPower packet. It
 * then grades the packet's received power estimate, the configuration phase's Identification
 * packet and the termination time.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Security.Permissions;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_021 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_021()

        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty so that ValidateTest reports an operator abort if no capture was
            // stored.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool FnRetStatus = false;
            // Stop_Service below runs for selected and unselected cases alike, matching this start
            // unless an exception escapes.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload_ext = new List<byte>();
                // The whole payload comes from EnumDecodeV_1_3 for Ext_Less_than_2 and goes to the
                // tester with no type byte added.
                payload_ext = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Ext_Less_than_2);
                ObjComm.StartTestCase_V_1_3(6, CoilType.MP_A1, SectionID.PTxCxPair, false, true, payload_ext);
                ObjComm.Pol_UserInteractions();
                ObjComm.Pol_UserInteractions(TestAction.PositionCoil);
                // Waits on the ReceivedPower expectation from AddStatusMsgs, bounded by the
                // one-minute timing parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper is appended per run; ValidateTest() grades only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_8_2_6, CoilType.MP_A1));


            }



            ObjComm.Stop_Service(testCase.TestId);

            return FnRetStatus;
        }

        public bool ValidateTest()
        {
            bool FnRetStatus = false;
            // With no helper, nothing was captured and the case is marked operator-aborted without
            // grading.
            if (qIvalidationhelpers.Count > 0)
            {
                FnRetStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current TestResult back through UpdateTestResult
                // after the subresults were added to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {

                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid_Test_Operator_Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }
            return FnRetStatus;
        }

        /// <summary>
        /// The branches nest three lookups: configuration phase, Negotiation phase, then packet.
        /// Each failure adds only subresult 1, and all three subresults are added only when the
        /// packet is found. Exceptions are logged and swallowed, keeping subresults added so far.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool FnRetStatus = false;
            try
            {
                QITestResult TD_8_2_6_Qi_1_9 = new QITestResult("TD_8_2_6 : Verify Received Power packet", 1);
                QITestResult TD_8_2_6_Qi_1_12= new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult TD_8_2_6_Qi_1_13= new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                // The configuration phase is needed twice: its index seeds the Negotiation phase
                // lookup, and its Identification packet feeds subresult 2.
                QIPhaseControl configphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1, 0x0);//8.2.6!
                if (configphase != null)
                {
                    // A null result goes to the termination check near the end instead of to the
                    // packet checks.
                    QIPhaseControl negophase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, configphase.index, 1, MsgType.ReceivedPower);
                    if (negophase != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(negophase, MsgType.ReceivedPower, 1);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_2_6_Qi_1_9, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // Decodes the ReceivedpowerEstimate element of the packet and reads
                            // its value as an Int32.
                            Int32 rpvalue = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.ReceivedpowerEstimate).ParamValue;
                            // Only exactly 0x7463 passes; any other value, for example 0x7462,
                            // marks subresult 1 operator-aborted, yet subresults 2 and 3 are still
                            // graded below.
                            if (rpvalue == 0x7463)
                            {
                                TD_8_2_6_Qi_1_9.UpdateTestResult(TestResult.PASS);
                                TD_8_2_6_Qi_1_9.UpdateTestDesc("Tester sent RP data packet with estimated received power value as 0x" + rpvalue.ToString("X") + "at " + StaticHelpers.FormatTime (Illegal_pkt.dStartTime, Units.MILLI));
                                qITest.AddTest(TD_8_2_6_Qi_1_9, true);
                            }
                            else
                            {
                                TD_8_2_6_Qi_1_9.UpdateTestResult(TestResult.Invalid_Test_Operator_Aborted);
                                TD_8_2_6_Qi_1_9.UpdateTestDesc("Tester sent RP data packet with estimated received power value as 0x" + rpvalue.ToString("X"));
                                qITest.AddTest(TD_8_2_6_Qi_1_9, true);
                            }

                            // The Identification packet is taken from the configuration phase, not
                            // from the Negotiation phase where the ReceivedPower packet was found.
                            QIMsg identification = ObjComm.objhelper.GetExpectedPacketfromPhase(configphase, MsgType.Identification, 1);
                            ObjComm.objhelper.VerifyIdentificationPacket(TD_8_2_6_Qi_1_12, identification);
                            qITest.AddTest(TD_8_2_6_Qi_1_12, true);

                            //##Measure tterminate
                            AssersionMsg assertionmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.VcoilValue && x.dStartTime > Illegal_pkt.dStartTime);
                            // Uses the first VcoilValue assertion after the packet's start, else
                            // the first PowerControlHold after it; with neither, subresult 3
                            // fails.
                            if (assertionmsg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(TD_8_2_6_Qi_1_13, assertionmsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                QIMsg powercontrol = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PowerControlHold && x.dStartTime > Illegal_pkt.dStartTime);
                                if (powercontrol != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(TD_8_2_6_Qi_1_13, powercontrol, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    TD_8_2_6_Qi_1_13.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    TD_8_2_6_Qi_1_13.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            qITest.AddTest(TD_8_2_6_Qi_1_13, true);
                        }
                        else
                        {
                            // Negotiation phase found but no ReceivedPower packet in it: only
                            // subresult 1 is added, as operator-aborted.
                            TD_8_2_6_Qi_1_9.UpdateTestResult(TestResult.Invalid_Test_Operator_Aborted);
                            TD_8_2_6_Qi_1_9.UpdateTestDesc("Tester unable to send RP packet, Verify the setup and rerun");
                            qITest.AddTest(TD_8_2_6_Qi_1_9, true);
                        }

                    }
                    else
                    {
                        // Without the Negotiation phase, ValidateIllegalPacketsTermination grades
                        // subresult 1 using the ReceivedPower message length from EnumHelper.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(TD_8_2_6_Qi_1_9, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.ReceivedPower));
                        qITest.AddTest(TD_8_2_6_Qi_1_9, true);

                    }

                }
                else
                {
                    // Without a configuration phase nothing else can be located, so only subresult
                    // 1 is recorded.
                    TD_8_2_6_Qi_1_9.UpdateTestResult(TestResult.Invalid_Test_Operator_Aborted);
                    TD_8_2_6_Qi_1_9.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                    qITest.AddTest(TD_8_2_6_Qi_1_9, true);
                }

            }
            catch (System.Exception ex)
            {
                // The exception text is logged under the test id and not rethrown, so
                // ValidateTest() still writes the result back.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppTrace, testCase.TestId + " --> ValidateTest()" + ex);

            }


            return FnRetStatus;
        }
        /// <summary>
        /// Builds the capture expectation: one element for a ReceivedPower data packet, with the
        /// operator prompts for before and after it arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> newstatus = new List<StatusMessageElement>();

            StatusMessageElement RP = new StatusMessageElement(MsgType.ReceivedPower, false, 1, MsgDecodedEnum.DATAPKTVALUE);
            RP.strReceivedExpData = "Tester sent RP data packet.";
            RP.strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!";

            newstatus.Add(RP);

            StatusMessage newobj = new StatusMessage(newstatus, 1);

            return newobj;
        }
    }
}
