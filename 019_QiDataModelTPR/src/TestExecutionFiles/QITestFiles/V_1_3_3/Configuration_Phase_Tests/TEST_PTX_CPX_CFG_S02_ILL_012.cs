/*
 * Runs one compliance case in which the tester sends a Proprietary/1e packet (id 24 followed by a
 * payload), then checks the sent parameter and measures how power transfer ends afterwards.
 * ExecuteTestcase drives the tester and appends the captured messages as a QIvalidationhelper to
 * the inherited qIvalidationhelpers list. ValidateTest passes only the first entry to
 * ValidateSubTest, so the capture must exist before validation. ValidateSubTest finds the packet
 * in the negotiation phase, reports its decoded parameter and send time, and times T_terminate
 * from the first end-of-power event after it. AddStatusMsgs gives the prompts used while waiting.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_012 : TCExecutionAbstract
    {
        /// <summary>
        /// Bytes from UpdatePayload(24) for the latest run; they follow the leading 24 in the send
        /// buffer.
        /// </summary>
        private List<byte> payload = new List<byte>();

        public override void PreExecutionCheck()
        {
            return;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool flagTestCaseResult = false;


            // Stop_Service at the end runs even for an unselected case.
            ObjComm.Start_Service(testCase.TestId);

            // When the case is not selected, no helper is added and ValidateTest falls to its
            // Error branch if the list is still empty.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                payload = ObjComm.objhelper.UpdatePayload(24);
                // The packet id comes first in the buffer, e.g. 24 and then the UpdatePayload(24)
                // bytes.
                List<byte> list1SendData = new List<byte>() { 24 };
                list1SendData.AddRange(payload);
                //Start the engine with PI cmd
                ObjComm.StartTestCase_V_1_3((int)TestCasePurpose.Compliance, CoilType.Type1_CommunicationCoil, SectionID.Configuration_Phase, false, true, list1SendData,
                    false, -1, true, 0, false, false, -1, QiSpecVer);

                //Start polling and wait for user to align
                ObjComm.Pol_UserInteractions(TestAction.START_POLLING, CoilType.Type1_CommunicationCoil, true, true);


                //Stop Polling
                ObjComm.Pol_UserInteractions(TestAction.STOP_POLLING, CoilType.Type1_CommunicationCoil, true, true);

                // Waits on the one-minute timing parameter for the Prop/1e packet described by
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Get the FW Updated Msgs
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotApplicable, CoilType.Type1_CommunicationCoil));



            }
            ObjComm.Stop_Service(testCase.TestId);

            return flagTestCaseResult;
        }

        public override bool ValidateTest()
        {
            bool flagTestCaseResult = false;
            // Only qIvalidationhelpers[0] is checked; an empty list produces Error with a setup
            // hint.
            if (qIvalidationhelpers.Count > 0)
            {
                flagTestCaseResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Commits the TestResult left on TestResultObject once the subtests are added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else

            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return flagTestCaseResult;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flagTestCaseResult = false;

            try
            {
                // qIpropePkt is added on each path; qITTerm is added only when the Prop/1e packet
                // is found.
                QITestResult qIpropePkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/1e packet", 1);
                QITestResult qITTerm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");
                // Searches the Negotiation_phase; if it is missing, the else branch checks
                // termination using the Prop/1e message length.
                QIPhaseControl qIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase);

                if (qIphase != null)
                {
                    // The first Prop/1e packet in the phase; its start time bounds the end-power
                    // searches.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase, MsgType.ProprietaryPackettypesfromIUToverPerndantUART1e_ID24, 0);

                    if (Illegal_pkt != null)
                    {
                        // Update the Report
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIpropePkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        QIMsgElement expromoCode = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.ProprietaryPacketParameters);
                        // The decoded parameter must be 24, which the error text prints as 0x18. A
                        // mismatch is an Error about the tester's packet, and T_terminate is still
                        // measured afterwards.
                        if (expromoCode.DecodedVal == 24)
                        {
                            qIpropePkt.UpdateTestResult(TestResult.Informative);
                            qIpropePkt.UpdateTestDesc(string.Format("Tester sent Prop/1e packet at {0}", StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.mSecs)));

                            qITest.AddTest(qIpropePkt);
                        }

                        else
                        {
                            qIpropePkt.UpdateTestResult(TestResult.Error);
                            // Prints the raw ParamValue in hex so that it can be compared with the
                            // expected 0x18.
                            qIpropePkt.UpdateTestDesc(string.Format("Tester sent PROP data packet is 0x{0}, expected 0x18", expromoCode.ParamValue.ToString("X")));
                            qITest.AddTest(qIpropePkt);
                          
                        }
                        // Check for the ASSERTION
                        AssersionMsg QIendPower = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.EndPowerTransfer5ms_ID4105 && x.dStartTime > Illegal_pkt.dStartTime);

                        if (QIendPower != null)
                        {
                            // Times T_terminate from coil voltage, keyed on the assertion.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITTerm, QIendPower, Illegal_pkt, testCase.m_MeasurementObj);

                        }
                        else
                        {
                            // Fallback: the first decoded EndPowerTransferPacket after the Prop/1e
                            // packet.
                            QIMsg QIendPowerPkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.EndPowerTransferPacket_ID4066 && x.dStartTime > Illegal_pkt.dStartTime);

                            if (QIendPowerPkt != null)
                                ObjComm.objhelper.GetT_terminate(qITTerm, QIendPowerPkt, Illegal_pkt, testCase.m_MeasurementObj);

                            else
                            {
                                // With no end-power event after the packet, T_terminate fails, and
                                // the text gives the fixed bound.
                                qITTerm.UpdateTestDesc(string.Format("BSUT failed to detach, Tterminate > {0}ms", 28));
                                qITTerm.UpdateTestResult(TestResult.FAIL);
                            }
                        }


                        qITest.AddTest(qITTerm);
                    }

                    else
                    {
                        // Phase present but packet missing is treated as a setup Error; no
                        // T_terminate result follows.
                        qIpropePkt.UpdateTestResult(TestResult.Error);
                        qIpropePkt.UpdateTestDesc(string.Format("Tester failed to send Proprietary packet,Verify the setup and rerun"));
                        qITest.AddTest(qIpropePkt);
                    }
                }
                else
                {
                    //Verify the termination id
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qIpropePkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.ProprietaryPackettypesfromIUToverPerndantUART1e_ID24));
                    // qIpropePkt holds the outcome written by
                    // ValidateIllegalPacketsTermination_ID.
                    qITest.AddTest(qIpropePkt);
                }



            }




            catch (Exception ex)
            {
                // Exceptions stop validation where they occur; earlier results stay added, and the
                // failure is visible only in the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + ex);
            }

            return flagTestCaseResult;

        }
        /// <summary>
        /// Builds a one-element status message that watches for the Prop/1e packet and shows the
        /// matching prompt.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> lstStatusMsgElements = new List<StatusMessageElement>();

            StatusMessageElement stmElements = new StatusMessageElement(MsgType.ProprietaryPackettypesfromIUToverPerndantUART1e_ID24, false, 1, MsgDecodedEnum.FromParamCommand);
            stmElements.strReceivedExpData = "Tester sent Prop/1e data packet.";
            stmElements.strNotreceivedExpData = "Tester yet to send Prop/1e data packet, please adjust the coil!";



            lstStatusMsgElements.Add(stmElements);


            return new StatusMessage(lstStatusMsgElements, 1);

        }

    }

}
