/*
 * Runs one compliance case in which the tester sends an Auxiliary Data Transport packet (id 23
 * followed by a payload) and then measures how power transfer ends afterwards. ExecuteTestcase
 * drives the tester and stores the captured messages as a QIvalidationhelper in the inherited
 * qIvalidationhelpers list. ValidateTest later reads only the first entry, so ExecuteTestcase must
 * run first. ValidateSubTest records when the packet went out and times T_terminate from the first
 * end-of-power event that starts after it. AddStatusMsgs supplies the prompts shown while the
 * capture is awaited.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_011 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the bytes from UpdatePayload(23) for the latest run; only ExecuteTestcase uses
        /// them, placing them after the leading 23.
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


            // Paired with Stop_Service below, which runs whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected case sends and captures nothing and adds no helper for ValidateTest to
            // read.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                payload = ObjComm.objhelper.UpdatePayload(23);
                // The send buffer is the packet id byte first, then the payload, e.g. 23 followed
                // by the UpdatePayload(23) bytes.
                List<byte> list1SendData = new List<byte>() { 23 };
                list1SendData.AddRange(payload);
                //Start the engine with PI cmd
                ObjComm.StartTestCase_V_1_3((int)TestCasePurpose.Compliance, CoilType.Type1_CommunicationCoil, SectionID.Configuration_Phase, false, true, list1SendData,
                    false, -1, true, 0, false, false, -1, QiSpecVer);

                //Start polling and wait for user to align
                ObjComm.Pol_UserInteractions(TestAction.START_POLLING, CoilType.Type1_CommunicationCoil, true, true);


                //Stop Polling
                ObjComm.Pol_UserInteractions(TestAction.STOP_POLLING, CoilType.Type1_CommunicationCoil, true, true);

                // Waits for valid messages using the one-minute timing parameter; AddStatusMsgs
                // names the ADT/1o packet to watch for and the prompts shown either way.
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
            // Only the first captured helper is validated; with none, the case is marked Error
            // without calling ValidateSubTest.
            if (qIvalidationhelpers.Count > 0)
            {
                flagTestCaseResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Commits the TestResult held on TestResultObject after ValidateSubTest has added
                // its subtests.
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
                // qIdataPkt is added on every path through the try block, and qITTerm only when
                // the packet is found.
                QITestResult qIdataPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data 1 Odd packet", 1);

                QITestResult qITTerm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                // Looks for the Power_transfer_Phase with the argument 1; if it is absent, the
                // else branch passes the ADT/1o message length to
                // ValidateIllegalPacketsTermination_ID instead.
                QIPhaseControl qIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 1);

                if (qIphase != null)
                {
                    // The first (index 0) ADT/1o packet in that phase; its start time is the
                    // reference for both searches below.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase, MsgType.AuxDataTransport001o_ID23, 0);

                    if (Illegal_pkt != null)
                    {
                        // Update the Report
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIdataPkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qIdataPkt.UpdateTestResult(TestResult.Informative);
                        qIdataPkt.UpdateTestDesc(string.Format("Tester sent ADT/1o packet at {0}", StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.mSecs)));

                        qITest.AddTest(qIdataPkt);

                        // Check for the ASSERTION
                        AssersionMsg QIendPower = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.EndPowerTransfer5ms_ID4105 && x.dStartTime > Illegal_pkt.dStartTime);

                        if (QIendPower != null)
                        {
                            // With an assertion, the time is taken from coil voltage rather than
                            // from a decoded packet.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITTerm, QIendPower, Illegal_pkt, testCase.m_MeasurementObj);

                        }
                        else
                        {
                            // Fallback: the first decoded EndPowerTransferPacket after the illegal
                            // packet, timed with GetT_terminate.
                            QIMsg QIendPowerPkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.EndPowerTransferPacket_ID4066 && x.dStartTime > Illegal_pkt.dStartTime);

                            if (QIendPowerPkt != null)
                                ObjComm.objhelper.GetT_terminate(qITTerm, QIendPowerPkt, Illegal_pkt, testCase.m_MeasurementObj);

                            else
                            {
                                // With neither event after the packet, T_terminate is a FAIL, and
                                // the fixed bound in the text is reported.
                                qITTerm.UpdateTestDesc(string.Format("BSUT failed to detach, Tterminate > {0}ms", 28));
                                qITTerm.UpdateTestResult(TestResult.FAIL);
                            }
                        }


                        qITest.AddTest(qITTerm);
                    }

                    else
                    {
                        // Phase found but no ADT/1o packet in it counts as a setup Error, not a
                        // FAIL, and no T_terminate result is added.
                        qIdataPkt.UpdateTestResult(TestResult.Error);
                        qIdataPkt.UpdateTestDesc(string.Format("Tester failed to send Auxiliary Data Transport packet,Verify the setup and rerun"));
                        qITest.AddTest(qIdataPkt);
                    }
                }
                else
                {
                    //Verify the termination id
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qIdataPkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.AuxDataTransport001o_ID23));
                    // qIdataPkt carries whatever ValidateIllegalPacketsTermination_ID wrote into
                    // it.
                    qITest.AddTest(qIdataPkt);
                }
            }




            catch (Exception ex)
            {
                // An exception ends validation early: results already added stay, later ones are
                // lost, and only the debug log records it, under the ValidateTest() label.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + ex);
            }

            return flagTestCaseResult;

        }
        /// <summary>
        /// Builds a status message from a one-element list holding the ADT/1o packet and its
        /// received and not-yet-received prompts, with 1 as the second argument.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> lstStatusMsgElements = new List<StatusMessageElement>();

            StatusMessageElement stmElements = new StatusMessageElement(MsgType.AuxDataTransport001o_ID23, false, 1, MsgDecodedEnum.FromParamCommand);
            stmElements.strReceivedExpData = "Tester sent ADT/1o data packet.";
            stmElements.strNotreceivedExpData = "Tester yet to send ADT/1o data packet, please adjust the coil!";



            lstStatusMsgElements.Add(stmElements);


            return new StatusMessage(lstStatusMsgElements, 1);

        }

    }

}
