/*
 * Runs one compliance case in which the tester sends a specific request packet built from an
 * additional-testcase enum, then checks the requested value and measures how power transfer ends.
 * ExecuteTestcase drives the tester and keeps the capture as a QIvalidationhelper in the inherited
 * qIvalidationhelpers list. ValidateTest reads only the first entry, so execution must precede it.
 * ValidateSubTest finds the packet in the renegotiation phase, checks that its requested
 * information decodes to 1, and times T_terminate from the first end-of-power event after it.
 * AddStatusMsgs gives the waiting prompts.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_014 : TCExecutionAbstract
    {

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


            // Stop_Service later runs on every path, selected or not.
            ObjComm.Start_Service(testCase.TestId);

            // No capture is made for an unselected case.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> list1SendData = new List<byte>();

                // Unlike the payload-based cases, the whole send buffer comes from
                // EnumDecodeV_1_3, called with the invalid-request enum value and -1; the empty
                // list created above is replaced.
                list1SendData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CFGPh_InvalidrequestspecificReadrequestphaseIllegalPacket, -1);
                //Start the engine with PI cmd
                ObjComm.StartTestCase_V_1_3((int)TestCasePurpose.Compliance, CoilType.Type1_CommunicationCoil, SectionID.Configuration_Phase, false, true, list1SendData,
                    false, -1, true, 0, false, false, -1, QiSpecVer);

                //Start polling and wait for user to align
                ObjComm.Pol_UserInteractions(TestAction.START_POLLING, CoilType.Type1_CommunicationCoil, true, true);


                //Stop Polling
                ObjComm.Pol_UserInteractions(TestAction.STOP_POLLING, CoilType.Type1_CommunicationCoil, true, true);

                // Waits on the one-minute timing parameter for the SRQ packet that AddStatusMsgs
                // names.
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
            // Only the first helper is validated; an empty list yields Error and a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                flagTestCaseResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Commits the result left on TestResultObject after the subtests.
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
                // qIpropePkt is reported on each path; qITTerm is reported only when the request
                // packet is found.
                QITestResult qIpropePkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific request packet", 1);
                QITestResult qITTerm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                // Looks in the Renegotiation_phase; without it, termination is checked through the
                // request packet's message length.
                QIPhaseControl qIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiation_phase);

                if (qIphase != null)
                {
                    // The first specific request packet in that phase anchors the timing searches.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase, MsgType.SpecificRequestDataPacketfromIUToverBTLEso_ID32, 0);

                    if (Illegal_pkt != null)
                    {
                        // RequestedInformation is the decoded field that is checked against 1
                        // below.
                        QIMsgElement expromoCode = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.RequestedInformation);

                        // Update the Report
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIpropePkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // A request value of 1 is informative and printed with its send time; any
                        // other value is an Error that expects 0x01. T_terminate is measured in
                        // both cases.
                        if (expromoCode.DecodedVal == 1)
                        {
                            qIpropePkt.UpdateTestResult(TestResult.Informative);
                            qIpropePkt.UpdateTestDesc(string.Format("Tester sent SRQ data packet with request as 0x{0} at {1}", expromoCode.ParamValue.ToString("X"), StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.mSecs)));

                            qITest.AddTest(qIpropePkt);
                        }
                        else
                        {
                            qIpropePkt.UpdateTestResult(TestResult.Error);
                            qIpropePkt.UpdateTestDesc(string.Format("Tester sent SRQ data packet with request as 0x{0}, expected is 0x01.", expromoCode.ParamValue.ToString("X")));
                            qITest.AddTest(qIpropePkt);
                        }
                        // Check for the ASSERTION
                        AssersionMsg QIendPower = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.EndPowerTransfer5ms_ID4105 && x.dStartTime > Illegal_pkt.dStartTime);

                        if (QIendPower != null)
                        {
                            // Coil-voltage timing, used when the assertion exists.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITTerm, QIendPower, Illegal_pkt, testCase.m_MeasurementObj);

                        }
                        else
                        {
                            // Fallback: the first decoded EndPowerTransferPacket after the request
                            // packet.
                            QIMsg QIendPowerPkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.EndPowerTransferPacket_ID4066 && x.dStartTime > Illegal_pkt.dStartTime);

                            if (QIendPowerPkt != null)
                                ObjComm.objhelper.GetT_terminate(qITTerm, QIendPowerPkt, Illegal_pkt, testCase.m_MeasurementObj);

                            else
                            {
                                // No end-power event afterwards makes T_terminate a FAIL, with the
                                // fixed bound shown.
                                qITTerm.UpdateTestDesc(string.Format("BSUT failed to detach, Tterminate > {0}ms", 28));
                                qITTerm.UpdateTestResult(TestResult.FAIL);
                            }
                        }


                        qITest.AddTest(qITTerm);
                    }

                    else
                    {
                        // Phase present without the request packet is a setup Error, with no
                        // T_terminate result.
                        qIpropePkt.UpdateTestResult(TestResult.Error);
                        qIpropePkt.UpdateTestDesc(string.Format("Tester failed to send Specific request packet,Verify the setup and rerun"));
                        qITest.AddTest(qIpropePkt);
                    }
                }
                else
                {
                    // Fallback when the renegotiation phase is absent; the result lands in
                    // qIpropePkt, which is added next.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qIpropePkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.SpecificRequestDataPacketfromIUToverBTLEso_ID32));
                    qITest.AddTest(qIpropePkt);
                }



            }




            catch (Exception ex)
            {
                // An exception cuts validation short; only subtests added before it remain, and
                // the cause is in the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + ex);
            }

            return flagTestCaseResult;

        }

        /// <summary>
        /// A single-element status message watching for the SRQ packet, with prompts for received
        /// and not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> lstStatusMsgElements = new List<StatusMessageElement>();

            StatusMessageElement stmElements = new StatusMessageElement(MsgType.SpecificRequestDataPacketfromIUToverBTLEso_ID32, false, 1, MsgDecodedEnum.FromParamCommand);
            stmElements.strReceivedExpData = "Tester sent SRQ/gp data packet.";
            stmElements.strNotreceivedExpData = "Tester yet to send SRQ/gp data packet, please adjust the coil!";


            lstStatusMsgElements.Add(stmElements);

            return new StatusMessage(lstStatusMsgElements, 1);

        }

    }

}
