/*
 * Drives one test in which the tester sends a data packet carrying a randomly chosen EPT reason
 * byte, captures the logged traffic, and then grades it as three sub-results. ExecuteTestcase has
 * to run first on the same instance, because it stores the random byte in payload and adds the
 * single QIvalidationhelper that ValidateTest later reads at index 0. ValidateSubTest finds the
 * negotiation phase, checks that the decoded reason byte equals payload, and checks the timing of
 * consecutive data packets. It then measures T-terminate from a NomPwrExit assertion, or else from
 * an End_Power_Transfer message, seen after the last data packet.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AppFrameWork;
    using QiDataResultsModel;

    class TEST_PTX_CPX_NEG_S07_EPT_015 : TCExecutionAbstract
    {
        /// <summary>
        /// The returned status is false on every path; outcomes are reported through
        /// testCase.TestResultObject during validation.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testcasestatus = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The byte is kept in the payload field so that ValidateSubTest can compare it
                // with the reason value decoded from the captured packet.
                payload = (byte)ObjComm.objhelper.getEPTRandomPayload();
                // The parameter key goes first and the payload byte second; this list is the
                // packet data handed to the scenario start below.
                List<byte> datalist = new List<byte>() { (byte)ParameterType.EPTkey_reasonEnum, payload };
                ObjComm.StartTestCase_V_1_3(3, CoilType.PuCoil_A6,
               SectionID.PL1, false,
              true, datalist, false);
                ObjComm.Pol_UserInteractions(TestAction.M_BSStop, CoilType.PrUSB, true, true,
                   false);
                ObjComm.Pol_UserInteractions(TestAction.BSStart, CoilType.PuCoil_A6, true, true,
                  false);
                // AddStatusMsgs supplies the one expected DataPacket entry that this wait watches
                // for.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount,
                   AddStatusMsgs());
                // Exactly one helper is added per run, holding the messages captured so far, and
                // ValidateTest reads it at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                  ComplianceSubtestEnum.NA, CoilType.PuCoil_A6));
            }
            // Runs whether or not the test was selected, so every Start_Service above has a
            // matching stop.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return testcasestatus;
        }
        public override bool ValidateTest()
        {
            bool testResult = false;
            // The count stays zero when the test was not selected or ExecuteTestcase never ran,
            // and that case is reported as Error.
            if (qIvalidationhelpers.Count > 0)
            {
                testResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current TestResult after ValidateSubTest has added its
                // sub-results to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, " +
                 "Verify the setup and rerun");
            }
            return testResult;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool testResult = false;
            try
            {
                // Sub-results are numbered 1 to 3 but are added in the order 1, 3, 2.
                QITestResult SingleByteData = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/reserved packet", 1);
                QITestResult TTerminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);
                QITestResult consecutive_EPTPackets = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify consecutive EPT packets", 3);
                double detachtimemax = 0;

                // If a fixed power transfer phase exists, the negotiation phase just before its
                // index is used; otherwise the first negotiation phase is looked up with argument
                // 1.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.FixedPowerTransferPhase);
                if (qIPhaseControl == null)
                    qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 1);
                else
                    qIPhaseControl = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhaseControl.index);

                // With no phase found, only SingleByteData is added, as Error, and the other two
                // sub-results are left out.
                if (qIPhaseControl != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, AppFrameWork.MsgType.DataPacket);
                    if (Illegal_pkt != null)
                    {   //Chk EPT packet as per protocol
                        QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.EPT_Reason);
                        // Links this sub-result to the packet's global index and its start and
                        // stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SingleByteData, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime,
                             Illegal_pkt.dStopTime);
                        // A mismatch is reported as Error, not FAIL, because it means the tester
                        // sent the wrong byte rather than that the device misbehaved.
                        if (qIMsgElement.ParamValue == payload)
                        {
                            SingleByteData.UpdateTestResult(TestResult.PASS);
                            SingleByteData.UpdateTestDesc("Tester sent EPT/reserved data packet at "
                              + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, AppFrameWork.Units.SECONDS));
                        }
                        else
                        {
                            SingleByteData.UpdateTestResult(TestResult.Error);
                            SingleByteData.UpdateTestDesc("Tester unable to send EPT/reserved data packet.");
                        }
                        qITest.AddTest(SingleByteData);
                        //Chk consecutive EPT packets
                        var eptpackets = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == AppFrameWork.MsgType.DataPacket);
                        if (eptpackets.Count > 0)
                        {
                            Illegal_pkt = eptpackets.Last();
                        }
                        else
                            Illegal_pkt = null;
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(consecutive_EPTPackets, eptpackets);
                        // The spacing limits are passed as 60.0 and 20.0 to the shared timing
                        // check.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(consecutive_EPTPackets, eptpackets, 60.0, 20.0);
                        qITest.AddTest(consecutive_EPTPackets);

                        //Calculate T_Terminate
                        AssersionMsg asserMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType ==
                        MsgType.NomPwrExit_assertion && x.dStartTime > Illegal_pkt.dStartTime);
                        // A NomPwrExit assertion that starts after the last packet is preferred,
                        // and T-terminate is derived from coil voltage.
                        if (asserMsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(TTerminate,
                              asserMsg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // The fallback searches all captured messages, not only the phase, for
                            // an End_Power_Transfer that starts after the last packet.
                            QIMsg qIMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);
                            if (qIMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(TTerminate, qIMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither an assertion nor an End_Power_Transfer message, the
                                // receiver is taken not to have detached and the sub-result is
                                // FAIL.
                                TTerminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                TTerminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(TTerminate);
                    }
                    else
                    {
                        SingleByteData.UpdateTestResult(TestResult.Error);
                        SingleByteData.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                        qITest.AddTest(SingleByteData);
                    }
                }
                else
                {
                    SingleByteData.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                    SingleByteData.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(SingleByteData);
                }
            }
            catch (Exception exp)
            {
                // Any exception is only logged; sub-results already added to qITest stay there,
                // and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Enable, testCase.TestId.ToString() + " --> ValidateTest()" + exp?.ToString());
            }
            return testResult;
        }

        /// <summary>
        /// Builds the single expectation used by the wait in ExecuteTestcase: one DataPacket, with
        /// the message shown when it is received and the one shown when it is not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();

            StatusMessageElement element = new StatusMessageElement(MsgType.DataPacket, false, 1,
                MsgDecodedEnum.NotApplicable);
            element.strReceivedExpData = "Tester sent EPT data packet.";
            element.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            msgs.Add(element);

            StatusMessage msg = new StatusMessage(msgs, 1);
            return msg;
        }

        /// <summary>
        /// Stays 0 until ExecuteTestcase runs, so validating on an instance that never executed
        /// compares against 0.
        /// </summary>
        private byte payload = 0;
    }
}
