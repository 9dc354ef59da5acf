/*
 * Runs the legacy-power variant of the illegal RP packet scenario: the payload carries the legacy
 * 5 V power type and the legacy mode, and validation expects that same mode. ExecuteTestcase
 * starts the service and, for a selected case, sends the payload, prompts the user, waits for a
 * Configuration packet and a Charge_Status packet, and saves the capture. ValidateTest needs that
 * capture first and grades only the first saved entry. It marks the case Aborted when the list is
 * empty. The overload goes from the negotiation phase back to the ping phase and adds the RP,
 * T_terminate and Configuration sub-results that it reaches.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase; testCase has to be set before use, since both ExecuteTestcase and
    /// ValidateTest read its TestId and TestResultObject.
    /// </summary>
    class TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_023 : iTestCase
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
         /// Tester link shared by both phases: it starts and stops the service, sends the payload
         /// and waits for traffic, and its objhelper does the packet lookups.
         /// </summary>
         private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_023()
        {

        // Fetched once per instance from the static factory; it can be swapped through the ObjComm
        // setter before execution.
        m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // An empty list here makes ValidateTest abort the case when ExecuteTestcase captured
            // nothing, for example because the case was not selected.
            _qivalidation = new List<QIvalidationhelper>();

        }

        /// <summary>
        /// Every path returns false; grading is done later by ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bTestStatus = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> StratTest = new List<byte>();
                // Replaces the empty list above with the input-power event bytes, then appends the
                // power type, the mode and the detection method in that order.
                StratTest = this.ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Input_Power_Event_Type);
                // The power type and the mode byte set this payload apart from the sibling cases.
                StratTest.Add((byte)TypeOfPower.Legacy_Qi_5V);
                StratTest.Add((byte)createConfig_Parameters.illegal_Mod_to_legacy);
                StratTest.Add((Byte)FODDetectionMethod.Illegal_pkt);

                // Starts the test on the reference coil in the FOD section using the assembled
                // payload.
                ObjComm.StartTestCase_V_1_3(18, CoilType.Reference_Coil, SectionID.FODSection, false, true, StratTest);
                // Prompts in this order: remove the transmitter, then try to start the test, both
                // before the wait.
                ObjComm.Pol_UserInteractions(TestAction.RemoveTX, CoilType.Reference_Coil);
                ObjComm.Pol_UserInteractions(TestAction.TryStartTest, CoilType.Reference_Coil);
                // Waits for the two packets described by AddStatusMsgs, with the short test
                // timeout, the one-minute delay and the tester's update count.
                ObjComm.waitforvalidMsgs(Convert.ToInt32(TestTimeouts.ShortTestTimeout), ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages become a full-power entry on the reference coil; only
                // index 0 is validated later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FullPower, CoilType.Reference_Coil));

            }
            // Runs even for an unselected case, so the start of the service above always has a
            // matching stop.
            ObjComm.Stop_Service(testCase.TestId);
            return bTestStatus;
        }

        public bool ValidateTest()
        {
            bool bTestResult = false;
            // A count of 0 means no capture was made, so the case result becomes Aborted with a
            // setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-results go into the case's own result object; the overload supplies the
                // return value.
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
        /// Produces sub-result 1 for the RP packet's mode and order, 2 for T_terminate and 3 for
        /// the Configuration packet; each branch adds only the sub-results it reached. blnSuccess
        /// is never assigned, so false is returned.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnSuccess = false;
            QITestResult qITestRes1 = null;
            QITestResult qITestRes2 = null;
            QITestResult qITestRes3 = null;
            try
            {
                qITestRes1 = new QITestResult("TD_8_2_18 : Verify RP/1 packet", 1);
                qITestRes2 = new QITestResult("TD_8_2_18 : Measure T_terminate", 2);
                qITestRes3 = new QITestResult("TD_8_2_18 : Verify Configuration Packet", 3);
                //Get the Negotitions Phase
                QIPhaseControl objNegPhase1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TXRXNegSpeedPhase);
                // If no negotiation phase is found, only the termination check runs, using the
                // Charge_Status message length, and sub-result 1 alone is added.
                if (objNegPhase1 != null)
                {
                    //Get the Illegal Packet
                    QIMsg objIllegalpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(objNegPhase1, MsgType.Charge_Status, 1);
                    if (objIllegalpkt != null)
                    {
                        // Grades sub-result 1 with the legacy mode; the mode and ordering checks
                        // below update the same sub-result afterwards.
                        ObjComm.objhelper.VerifyRPP(qITestRes1, objIllegalpkt, (int)createConfig_Parameters.illegal_Mod_to_legacy);
                        //Get the PingPhase
                        QIPhaseControl objpingphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, objNegPhase1.index);
                        // The ping phase comes from before the negotiation phase's index, which is
                        // where the Configuration packet should appear.
                        if (objpingphase != null)
                        {
                            QIMsg objConfigPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(objpingphase, MsgType.Configuration, 1);
                            if (objConfigPkt != null)
                            {
                                // Compares the decoded Illegal_2 element with the legacy mode. A
                                // different value yields Aborted rather than FAIL, and both
                                // branches show the value received.
                                QIMsgElement qelement = ObjComm.objhelper.GetQIdecodedElement(objIllegalpkt.iMsgElements, MsgDecodedEnum.Illegal_2);
                                if (qelement.ParamValue == (int)createConfig_Parameters.illegal_Mod_to_legacy)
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
                                // The packet right after the Configuration packet must have the RP
                                // packet's type; a Charge_Status packet following the
                                // Configuration packet passes. Sub-result 1 is added either way.
                                if (objImmmsg.msgType == objIllegalpkt.msgType)
                                {
                                    qITestRes1.UpdateTestResult(TestResult.PASS);
                                    qITestRes1.UpdateTestDesc("RP packet is sent next after to CFG packet");
                                    qITest.AddTest(qITestRes1);

                                }
                                else
                                {
                                    qITestRes1.UpdateTestResult(TestResult.Aborted);
                                    qITestRes1.UpdateTestDesc("RP packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(qITestRes1);

                                }
                                //Measure the T_terminate
                                AssersionMsg objPeaksMSg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.BsutCoilPeaks && x.dStartTime > objIllegalpkt.dStartTime);
                                // T_terminate is taken from coil peaks that start after the RP
                                // packet, or else from a PTA packet after it; if neither exists,
                                // sub-result 2 fails.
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
                                // Added regardless of which source gave the measurement.
                                qITest.AddTest(qITestRes2);
                                //Verify the CFG packet
                                ObjComm.objhelper.VerifyConfigurationPacket(qITestRes3, objConfigPkt);
                                qITest.AddTest(qITestRes3);
                            }
                            else
                            {
                                // No Configuration packet in the ping phase: only sub-result 3 is
                                // added, as Aborted, and sub-result 1 is not added even though
                                // VerifyRPP graded it.
                                qITestRes3.UpdateTestResult(TestResult.Aborted);
                                qITestRes3.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(qITestRes3);
                            }
                        }
                        else
                        {
                            // With no earlier ping phase, the failure is recorded under sub-result
                            // 3, and sub-result 1 stays out of qITest.
                            qITestRes3.UpdateTestResult(TestResult.Aborted);
                            qITestRes3.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(qITestRes3);


                        }
                    }
                    else
                    {

                        // With no Charge_Status packet in the negotiation phase, only sub-result 1
                        // is added, marked Aborted.
                        qITestRes1.UpdateTestResult(TestResult.Aborted);
                        qITestRes1.UpdateTestDesc("Tester unable to send RP/1 data packet");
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
                // An exception is only logged with the test id; whatever was added to qITest
                // before it remains, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return blnSuccess;
        }

        /// <summary>
        /// Lists what waitforvalidMsgs waits for: item 1 a Configuration packet and item 2 a
        /// Charge_Status packet, both decoded under PowerTransfer, with a total of 2 elements. Each
        /// element carries its received and not-received texts.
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
