/*
 * Runs one compliance test case in which the tester sends a MsgType.Auxiliary_Data_Control packet
 * to the receiver on a PS_TX coil, then grades the captured trace. ExecuteTestcase opens the
 * tester service, sets up the run with the decoded ADC parameter, prompts the user and waits for
 * that packet. It then stores the captured messages as one QIvalidationhelper. ValidateTest() must
 * be called afterwards. It reads only the first stored capture and passes it to the two-argument
 * overload, which walks the phases and records up to three sub-results: the packet's parameter,
 * the identification packet, and the termination time. Exceptions raised during grading are
 * written to the debug logger instead of being thrown.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using PacketModuleLib;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
 class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_016 : iTestCase 
    {
        /// <summary>
        /// Obtained once in the constructor through GetTesterCommCfgObject(false), and used for
        /// every tester command and every objhelper lookup in this class.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Each ExecuteTestcase call appends one capture, but validation reads only index 0, so a
        /// repeated run on the same instance is graded on its first capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest is called, because both
        /// dereference TestId and TestResultObject.
        /// </summary>
        public TestCaseDetails testCase
        {
            set
            {
                testObj = value;
            }
            get
            {
                return testObj;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            set
            {
                _qivalidation = value;
            }
            get
            {
                return _qivalidation;
            }
        }
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_016()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool ret = false;
            #region Tester initiate Panel Enquiry
            // Started before the selection check and stopped after it, so the service is opened
            // and closed whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The enum value and -1 are decoded into the ADC parameter, which is handed to
                // StartTestCase_V_1_3 as its message argument.
                var ADC_param = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.HV_A23_ADC_54_55_56_57, -1);
                // The two section IDs are OR-ed into a single flags value, so the run uses both
                // sections five and three.
                ObjComm.StartTestCase_V_1_3(6, CoilType.PS_TX,
                (Packets_Lib.SectionID.SectionIDFive | Packets_Lib.SectionID.SectionIDThree), false, true, ADC_param, false, -1,
                true, 0, false, false, -1);
                // The user is asked to reset first and then place the PTx, so capture starts from
                // a fresh placement.
                ObjComm.Pol_UserInteractions(TestAction.Reset, CoilType.PS_TX, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PlacePTx, CoilType.PS_TX, true, true, false);
                // Waits, bounded by the one-minute timing parameter, for the single packet listed
                // by AddStatusMsgs; Getupdatedmsgs then returns whatever was captured.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // default(ComplianceSubtestEnum) is that enum's zero value.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.PS_TX));
            }
            #endregion Tester initiate Panel Enquiry
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;
            // An empty list means ExecuteTestcase stored no capture, for example because the case
            // was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after the overload has added its sub-tests, so the case's current aggregate
                // result is written back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.MANUAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return ret;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                QITestResult test1 = new QITestResult("TD_8_2_6 : Verify ADC packet", 1);
                QITestResult test2 = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult test3 = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                double recievedatetm = 0;
                // Searches from index 0 for the Initial_Communication phase that has a QUALIFIER
                // message; if none is found, test1 ends as MANUAL.
                QIPhaseControl phaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Initial_Communication, 0, 1, MsgType.QUALIFIER);
                if (phaseControl != null)
                {
                    // Starts the search at the qualifier phase's index, so only a Test_Part_1
                    // phase found from that point on, carrying the ADC packet, is accepted.
                    QIPhaseControl phaseControl1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Test_Part_1,
                     phaseControl.index, 1, MsgType.Auxiliary_Data_Control);
                    if (phaseControl1 != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseControl1, MsgType.Auxiliary_Data_Control, 1);
                        if (Illegal_pkt != null)
                        {
                            // Copies the packet's global index and start/stop times into test1 so
                            // the report can point at it.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            var row_High_variant = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.row_High_variant);
                            // Passes only when the decoded row_High_variant equals 16; otherwise
                            // the case becomes MANUAL. ParamValue is printed in uppercase hex
                            // after "0x", so a value of 31 shows as 0x1F.
                            if (row_High_variant.DecodedVal == 16)
                            {
                                test1.UpdateTestResult(TestResult.PASS);
                                test1.UpdateTestDesc("Tester sent ADC data packet with parameter as 0x"+row_High_variant.ParamValue.ToString("X") +"at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime), -1);
                                 qITest.AddTest(test1, true);
                            }
                            else
                            {
                                test1.UpdateTestResult(TestResult.MANUAL);
                                test1.UpdateTestDesc("Tester sent ADC data packet with parameter as 0x" + row_High_variant.ParamValue.ToString("X"));
                                qITest.AddTest(test1, true);
                            }


                            // The identification packet is taken from the qualifier phase, not
                            // from the Test_Part_1 phase, and test2 records its check.
                            QIMsg temp_Identification = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseControl, MsgType.ID_4_5, 1);
                            ObjComm.objhelper.VerifyIdentificationPacket(test2, temp_Identification, 1, -1, -1);
                            qITest.AddTest(test2, true);

                            // List.Find returns the earliest firmware assertion of type 0x1009
                            // that starts after the ADC packet, in list order, or null; when one
                            // is found, T_terminate is derived from the coil voltage.
                            AssersionMsg temp = qIvalidationhelper.FWassersionMsgs.Find(x => ((int)(x.msgType) == 0x1009) &&
                            x.dStartTime > Illegal_pkt.dStartTime);
                            if (temp != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(test3, temp, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // Fallback source: the first captured message of type 0x0FE2 that
                                // starts after the ADC packet.
                                QIMsg temp1 = qIvalidationhelper.qIMsgs.Find(x => ((int)(x.msgType) == 0x0FE2) &&
                             x.dStartTime > Illegal_pkt.dStartTime);
                                if (temp1 != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(test3, temp1, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // Neither a later assertion nor a later message was found, so
                                    // test3 fails with the fixed 28 ms wording.
                                    test3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    test3.UpdateTestResult(TestResult.FAIL);
                                }

                            }
                            // Reached from all three T_terminate branches, so test3 is always
                            // reported once the packet is found.
                            qITest.AddTest(test3, true);
                        }
                        else
                        {
                            test1.UpdateTestResult(TestResult.MANUAL);
                            test1.UpdateTestDesc("Tester unable to send ADC packet, Verify the setup and rerun");
                            qITest.AddTest(test1, true);
                        }
                    }
                    else
                    {
                        // When no Test_Part_1 phase with the packet is found, test1 is graded by
                        // the generic illegal-packet termination check, using the
                        // Auxiliary_Data_Control message length.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(test1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Control));

                        qITest.AddTest(test1, true);
                    }
                }
                else
                {
                    // The qualifier phase was missing, so only test1 is reported and test2 and
                    // test3 are never added.
                    test1.UpdateTestResult(TestResult.MANUAL);
                    test1.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                    qITest.AddTest(test1, true);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RECALLS, testCase.TestId + " --> ValidateTest()" + ex); }
            return ret;
        }
        /// <summary>
        /// Builds the wait list for waitforvalidMsgs: one Auxiliary_Data_Control element with count
        /// 1, matched at header level through ReportIF.Header_Only cast to MsgDecodedEnum. The two
        /// strings are the texts shown when the packet is seen and while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();
            StatusMessageElement _Auth = new StatusMessageElement(MsgType.Auxiliary_Data_Control, false, 1, (MsgDecodedEnum)(ReportIF.Header_Only));
            _Auth.strReceivedExpData = "Tester sent ADC/auth data packet.";
            _Auth.strNotreceivedExpData = "Tester yet to send ADC/auth data packet, please adjust the coil!";
            list.Add(_Auth);
            return (new StatusMessage(list));
        }
    }
}
