/*
 * Runs one Qi configuration-phase test in which the tester receives a data list made of message id
 * 55 followed by a payload, then grades the capture for an Auxiliary Data Transport 3 Odd packet.
 * ExecuteTestcase builds that list, starts the services, runs the test sequence and stores one
 * QIvalidationhelper with the captured messages. ValidateTest must follow, since it passes only
 * the first stored helper to ValidateSubTest. ValidateSubTest gives PASS on the packet's presence
 * and then measures T_terminate from a later ChargeServiceStop assertion or Detachment message.
 * AddStatusMsgs supplies the prompt shown while waiting for that packet.
 */
using System;
using System.Collections.Generic;
using QiDataModelTPR;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_ILL_018 : TCExecutionAbstract
    {
        /// <summary>
        /// Overwritten by UpdatePayload on each selected run, so it holds only the most recent
        /// payload.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool bRet = false;

            // Paired with Stop_Service at the end, which runs on both the selected and unselected
            // paths.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223); // Start the required diagnostic services.
            // Skipping this block adds no helper, which leads ValidateTest to FAIL unless one was
            // already stored.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Add the payload with Message id.
                payload = ObjComm.objhelper.UpdatePayload(55);
                // The id comes first and the payload follows, so a payload of [a, b] yields [55,
                // a, b]; UpdatePayload receives the same 55.
                List<byte> data = new List<byte> { 55 };
                data.AddRange(payload);


                // The assembled list is passed where the RP variant of this test passes its
                // optional-test list.
                ObjComm.StartTestCase_V_1_3(8, CoilType.TPR_1A, SectionID.Configuration_Phase, false, true, data, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3); // Start the test case [POL - A2, Section VIII]
                // The two user actions are issued in this order before waiting starts.
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.TPR_1A, true, true, false); // Provide the required test action.
                ObjComm.Pol_UserInteractions(TestAction.PlaceComplaintDevice, CoilType.TPR_1A, true, true, false); // Provide the required test action.
                // Returns once the ADT/3o packet named in AddStatusMsgs is seen or the one-minute
                // timing parameter runs out.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs()); // Wait for reception of the complete response.
                // The single point that fills qIvalidationhelpers, tagged PTx on the primary coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx, CoilType.primaryCoil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false); // Stop all the services.

            return bRet;
        }

        public override bool ValidateTest()
        {
            bool bRet = false;
            // No stored helper means nothing to validate, so the overall result becomes FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run",-1);
            }
            return bRet;
        }
        /// <summary>
        /// Produces subtest 1 for the ADT/3o packet and subtest 2 for T_terminate; the return is
        /// the initial false on every path, and exceptions are only logged.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            try
            {
                // Check if Tester sent Illegal pkt as per its spec version.
                QITestResult _illegal_pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/3o packet", 1);
                QITestResult _T_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2); //New testresult added  to validate Tterminate value.
                // A null phase means the capture lacks the expected power transfer phase and leads
                // to the absence check below.
                QIPhaseControl _Prequalification = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 1, MsgType.NONE);
                if (_Prequalification != null)
                {
                    // The search is limited to the returned phase.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(_Prequalification, MsgType.Auxiliary_Data_Transport_3_Odd, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_illegal_pkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // PASS depends only on presence; no field of the packet is decoded or
                        // compared.
                        _illegal_pkt.UpdateTestResult(TestResult.PASS);
                        _illegal_pkt.UpdateTestDesc("Tester sent ADT/3o data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.BASE_UNIT), -1);
                        qITest.AddTest(_illegal_pkt, true);
                        // Picks the first assertion in list order that starts strictly after the
                        // packet; an equal start time does not count.
                        AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find((x) => x.msgType == MsgType.ChargeServiceStop && x.dStartTime > Illegal_pkt.dStartTime); //Get Assertion
                        if (assersionMsg != null)
                        {
                            // With an assertion present, T_terminate comes from the coil voltage
                            // measurement.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(_T_terminate, assersionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Used only when no stop assertion follows the packet, with the same
                            // strictly-later rule.
                            QIMsg DetachmentMsg = qIvalidationhelper.qIMsgs.Find((x) => x.msgType == MsgType.Detachment && x.dStartTime > Illegal_pkt.dStartTime); // Get leavingBed pkt.
                            if (DetachmentMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(_T_terminate, DetachmentMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // When neither event exists, subtest 2 is Error instead of FAIL.
                                _T_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                _T_terminate.UpdateTestResult(TestResult.Error);
                            }
                        }
                        // Subtest 2 appears only on the path where the packet was found.
                        qITest.AddTest(_T_terminate, true);
                    }
                    else
                    {
                        // Phase found but no ADT/3o packet inside it, so only subtest 1 is
                        // reported, as FAIL.
                        _illegal_pkt.UpdateTestResult(TestResult.FAIL);
                        _illegal_pkt.UpdateTestDesc("Tester unable to send ADT/3o packet,Verify the setup and rerun", -1);
                        qITest.AddTest(_illegal_pkt, true);
                    }
                }
                else
                {
                    // The absence check uses the message length EnumHelper gives for the ADT/3o
                    // type.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(_illegal_pkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_3_Odd)); //Validate for absence of respective packet.
                    qITest.AddTest(_illegal_pkt, true);
                }
            }
            catch(Exception ee)
            {
                // Subtests attached before the exception are kept on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ee?.ToString());
            }
            return bRet;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElementstemp = new List<StatusMessageElement>();
            // One element for the ADT/3o type, with no decoded field and a null value.
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_3_Odd, false, 1, MsgDecodedEnum.NONE, default(int?));
            statusMessageElement.strReceivedExpData = "Tester sent ADT/3o data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send ADT/3o data packet, please adjust the coil!";
            statusMessageElementstemp.Add(statusMessageElement);
            // The element count of 1 matches the list's single entry.
            return new StatusMessage(statusMessageElementstemp, 1);
        }

    }
}
