/*
 * Runs the third illegal RP packet scenario. Its start payload carries the mode
 * illegal_Mod_to_power_loos_delay, and validation expects the decoded mode to be 2.
 * ExecuteTestcase starts the service and, when the case is selected, sends the payload, prompts
 * the user, waits for a Configuration packet and a Charge_Status packet, and keeps the capture.
 * ValidateTest depends on that capture and grades only its first entry; with no capture it aborts
 * the case. The overload goes from the negotiation phase back to the ping phase. Unlike its
 * siblings, a failed ordering check leaves an existing FAIL on sub-result 1 in place.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase; callers set testCase first, because both ExecuteTestcase and
    /// ValidateTest use its TestId and TestResultObject.
    /// </summary>
    class TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_024 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

         /// <summary>
         /// One tester link serves both execution and validation: service control, the payload, the
         /// message wait and, through objhelper, the packet searches.
         /// </summary>
         private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_024()
        {

        // Obtained once from the static factory; the ObjComm setter can replace it before the case
        // runs.
        m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty, so a case skipped as unselected leads ValidateTest to the Aborted
            // branch.
            _qivalidation = new List<QIvalidationhelper>();

        }

        /// <summary>
        /// Always returns false; results are recorded by ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bTestStatus = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> StratTest = new List<byte>();
                // This returned list replaces the empty one above, and three bytes are appended
                // after the event bytes: power type, mode and detection method.
                StratTest = this.ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Input_Power_Event_Type);
                // The power type and the mode byte set this case apart from 022 and 023; here the
                // power type is the illegal-packet value.
                StratTest.Add((byte)TypeOfPower.Illegal_pkt);
                StratTest.Add((byte)createConfig_Parameters.illegal_Mod_to_power_loos_delay);
                StratTest.Add((Byte)FODDetectionMethod.Illegal_pkt);

                // Starts the test on the reference coil in the FOD section with the built payload.
                ObjComm.StartTestCase_V_1_3(18, CoilType.Reference_Coil, SectionID.FODSection, false, true, StratTest);
                // The user first removes the transmitter and then tries to start the test, both
                // before the message wait.
                ObjComm.Pol_UserInteractions(TestAction.RemoveTX, CoilType.Reference_Coil);
                ObjComm.Pol_UserInteractions(TestAction.TryStartTest, CoilType.Reference_Coil);
                // Waits for the packets that AddStatusMsgs describes, with the short test timeout,
                // the one-minute delay and the tester's update count.
                ObjComm.waitforvalidMsgs(Convert.ToInt32(TestTimeouts.ShortTestTimeout), ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the capture as a full-power entry on the reference coil; ValidateTest
                // reads only the first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FullPower, CoilType.Reference_Coil));

            }
            // Called even when the case is not selected, so the service start above is always
            // paired with this stop.
            ObjComm.Stop_Service(testCase.TestId);
            return bTestStatus;
        }

        public bool ValidateTest()
        {
            bool bTestResult = false;
            // No capture means the entire case is marked Aborted with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload writes sub-results into the case's result object and returns the
                // value kept here.
                bTestResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bTestResult;
        }

        /// <summary>
        /// Fills sub-result 1 for the RP packet's mode and position, 2 for T_terminate and 3 for
        /// the Configuration packet, adding only those reached on the taken branch. blnSuccess is
        /// not changed, so the return value is false.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnSuccess = false;
            QITestResult qITestRes1 = null;
            QITestResult qITestRes2 = null;
            QITestResult qITestRes3 = null;
            try
            {
                qITestRes1 = new QITestResult("TD_8_2_18 : Verify RP/2 packet", 1);
                qITestRes2 = new QITestResult("TD_8_2_18 : Measure T_terminate", 2);
                qITestRes3 = new QITestResult("TD_8_2_18 : Verify Configuration Packet", 3);
                //Get the Negotitions Phase
                QIPhaseControl objNegPhase1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TXRXNegSpeedPhase);
                // With no negotiation phase, a termination check alone is done, using the
                // Charge_Status message length, and only sub-result 1 is added.
                if (objNegPhase1 != null)
                {
                    //Get the Illegal Packet
                    QIMsg objIllegalpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(objNegPhase1, MsgType.Charge_Status, 1);
                    if (objIllegalpkt != null)
                    {
                        // Grades sub-result 1 against an expected mode of 2; the checks below
                        // update the same sub-result afterwards.
                        ObjComm.objhelper.VerifyRPP(qITestRes1, objIllegalpkt, 2);
                        //Get the PingPhase
                        QIPhaseControl objpingphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, objNegPhase1.index);
                        // The ping phase looked up precedes the negotiation phase's index; the
                        // Configuration packet is searched there.
                        if (objpingphase != null)
                        {
                            QIMsg objConfigPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(objpingphase, MsgType.Configuration, 1);
                            if (objConfigPkt != null)
                            {
                                QIMsgElement qelement = ObjComm.objhelper.GetQIdecodedElement(objIllegalpkt.iMsgElements, MsgDecodedEnum.Illegal_2);
                                // The decoded Illegal_2 value must equal 2; otherwise the
                                // sub-result becomes Aborted, not FAIL, and both texts show the
                                // value seen.
                                if (qelement.ParamValue == 2)
                                {
                                    qITestRes1.UpdateTestResult(TestResult.PASS);
                                    qITestRes1.UpdateTestDesc("Tester sent RP data packet with mode as " + qelement.ParamValue.ToString());
                                }
                                else
                                {
                                    qITestRes1.UpdateTestResult(TestResult.Aborted);
                                    qITestRes1.UpdateTestDesc("Tester sent RP data packet with mode as " + qelement.ParamValue.ToString());
                                }
                                //Verify the message is sent after CFG packet
                                QIMsg objImmmsg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, objConfigPkt, true, MsgDecodedEnum.PowerTransfer);
                                // The message following the Configuration packet must have the RP
                                // packet's type, for example a Charge_Status packet right after
                                // it. Sub-result 1 is added on both branches.
                                if (objImmmsg.msgType == objIllegalpkt.msgType)
                                {
                                    qITestRes1.UpdateTestResult(TestResult.PASS);
                                    qITestRes1.UpdateTestDesc("RP packet is sent next after to CFG packet");
                                    qITest.AddTest(qITestRes1);

                                }
                                else
                                {
                                    // Set directly, as UpdateTestResult would keep the PASS from VerifyRPP.
                                    if (qITestRes1.TestResult != TestResult.FAIL)
                                        qITestRes1.TestResult = TestResult.Aborted;
                                    // If sub-result 1 already holds FAIL, only its description
                                    // changes here; any other result becomes Aborted.
                                    qITestRes1.UpdateTestDesc("RP packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(qITestRes1);

                                }
                                //Measure the T_terminate
                                AssersionMsg objPeaksMSg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.BsutCoilPeaks && x.dStartTime > objIllegalpkt.dStartTime);
                                // Coil peaks that start after the RP packet give T_terminate
                                // first; a later PTA packet is the fallback, and without either,
                                // sub-result 2 is marked FAIL.
                                if (objPeaksMSg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestRes2, objPeaksMSg, objIllegalpkt,ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    QIMsg objPTAmsg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.PTAPacket && x.dStartTime > objIllegalpkt.dStartTime);
                                    if (objPTAmsg != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(qITestRes2, objPTAmsg, objIllegalpkt,ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        qITestRes2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        qITestRes2.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                // Sub-result 2 is added whichever source was used.
                                qITest.AddTest(qITestRes2);
                                //Verify the CFG packet
                                ObjComm.objhelper.VerifyConfigurationPacket(qITestRes3, objConfigPkt);
                                qITest.AddTest(qITestRes3);
                            }
                            else
                            {
                                // With no Configuration packet, only sub-result 3 is added, as
                                // Aborted; sub-result 1 is graded but not added.
                                qITestRes3.UpdateTestResult(TestResult.Aborted);
                                qITestRes3.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(qITestRes3);
                            }
                        }
                        else
                        {
                            // When there is no earlier ping phase, the failure goes under
                            // sub-result 3, and sub-result 1 is not added.
                            qITestRes3.UpdateTestResult(TestResult.Aborted);
                            qITestRes3.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(qITestRes3);


                        }
                    }
                    else
                    {

                        // No Charge_Status packet in the negotiation phase, so only sub-result 1
                        // is added, as Aborted.
                        qITestRes1.UpdateTestResult(TestResult.Aborted);
                        qITestRes1.UpdateTestDesc("Tester unable to send RP/2 data packet");
                        qITest.AddTest(qITestRes1);

                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestRes1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Charge_Status));
                    qITest.AddTest(qITestRes1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and nothing more; sub-results added
                // before the throw stay in qITest, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return blnSuccess;
        }

        /// <summary>
        /// Describes what waitforvalidMsgs waits for: a Configuration packet as item 1 and a
        /// Charge_Status packet as item 2, both decoded under PowerTransfer, with 2 as the element
        /// count. Each element has its received and not-yet-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> objSMelements = new List<StatusMessageElement>();
            StatusMessageElement objSmele = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.PowerTransfer);
            objSmele.strReceivedExpData = "Tester sent Configuration packet.";
            objSmele.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            objSMelements.Add(objSmele);
            StatusMessageElement objSmele1 = new StatusMessageElement(MsgType.Charge_Status, false, 2, MsgDecodedEnum.PowerTransfer);
            objSmele1.strReceivedExpData = "Tester sent RP data packet.";
            objSmele1.strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!";
            objSMelements.Add(objSmele1);
            return new StatusMessage(objSMelements, 2);
        }
    }
}
