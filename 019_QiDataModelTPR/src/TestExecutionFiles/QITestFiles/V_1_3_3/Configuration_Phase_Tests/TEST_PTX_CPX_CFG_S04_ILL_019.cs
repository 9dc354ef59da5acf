/*
 * Runs one Qi configuration-phase test in which the tester receives a data list of message id 70
 * followed by a payload, then grades the capture for an Auxiliary Data Transport 4 Even packet.
 * ExecuteTestcase builds that list, starts the services, drives the test sequence and stores one
 * QIvalidationhelper. ValidateTest must run afterwards, because it sends only the first stored
 * helper to ValidateSubTest. ValidateSubTest grades the packet on presence alone, then measures
 * T_terminate from a later ChargeServiceStop assertion or, if there is none, a later Detachment
 * message. AddStatusMsgs supplies the prompt shown while waiting for the packet.
 */
using System;
using System.Collections.Generic;
using QiDataModelTPR;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_ILL_019 : TCExecutionAbstract
    {
        /// <summary>
        /// Reassigned on each selected run, so only the latest payload from UpdatePayload is kept.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool bRet = false;

            // Stop_Service at the end runs on both paths, so the services never stay running after
            // this method.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223); // Start the required diagnostic services.
            // When unselected, no helper is stored and ValidateTest falls to FAIL unless an
            // earlier helper exists.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Add the payload with Message id.
                payload = ObjComm.objhelper.UpdatePayload(70);
                // Id first, payload after: a payload of [a, b] produces [70, a, b]; UpdatePayload
                // is called with the same 70.
                List<byte> data = new List<byte> { 70 };
                data.AddRange(payload);


                // This list takes the position that holds the optional-test list in the RP variant
                // of this test.
                ObjComm.StartTestCase_V_1_3(8, CoilType.TPR_1A, SectionID.Configuration_Phase, false, true, data, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3); // Start the test case [POL - A2, Section VIII]
                // StartTest precedes PlaceComplaintDevice, and both come before the wait.
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.TPR_1A, true, true, false); // Provide the required test action.
                ObjComm.Pol_UserInteractions(TestAction.PlaceComplaintDevice, CoilType.TPR_1A, true, true, false); // Provide the required test action.
                // Bounded by the one-minute timing parameter, and watches for the ADT/4e packet
                // described in AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs()); // Wait for reception of the complete response.
                // Only place in the file that adds a helper; it is tagged PTx on the primary coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx, CoilType.primaryCoil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false); // Stop all the services.

            return bRet;
        }

        public override bool ValidateTest()
        {
            bool bRet = false;
            // An empty list forces the overall result to FAIL with a retry hint.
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
        /// Yields subtest 1 for the ADT/4e packet and subtest 2 for T_terminate; returns the
        /// initial false on every path, and exceptions are only logged.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            try
            {
                // Check if Tester sent Illegal pkt as per its spec version.
                QITestResult _illegal_pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/4e packet", 1);
                QITestResult _T_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2); //New testresult added  to validate Tterminate value.
                // When this is null, validation switches to the absence check in the outer else
                // branch.
                QIPhaseControl _Prequalification = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 1, MsgType.NONE);
                if (_Prequalification != null)
                {
                    // Only packets inside the returned phase are searched.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(_Prequalification, MsgType.Auxiliary_Data_Transport_4_Even, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_illegal_pkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Presence alone gives PASS; the packet's contents are not checked.
                        _illegal_pkt.UpdateTestResult(TestResult.PASS);
                        _illegal_pkt.UpdateTestDesc("Tester sent ADT/4e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.BASE_UNIT), -1);
                        qITest.AddTest(_illegal_pkt, true);
                        // First assertion in list order starting strictly after the packet; one
                        // with an equal start time is skipped.
                        AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find((x) => x.msgType == MsgType.ChargeServiceStop && x.dStartTime > Illegal_pkt.dStartTime); //Get Assertion
                        if (assersionMsg != null)
                        {
                            // When an assertion exists, T_terminate is taken from the coil
                            // voltage.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(_T_terminate, assersionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback search of the message list, with the same strictly-later
                            // rule.
                            QIMsg DetachmentMsg = qIvalidationhelper.qIMsgs.Find((x) => x.msgType == MsgType.Detachment && x.dStartTime > Illegal_pkt.dStartTime); // Get leavingBed pkt.
                            if (DetachmentMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(_T_terminate, DetachmentMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With no stop assertion and no detachment, subtest 2 is Error
                                // rather than FAIL.
                                _T_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                _T_terminate.UpdateTestResult(TestResult.Error);
                            }
                        }
                        // Subtest 2 is added only when the packet was found, after subtest 1.
                        qITest.AddTest(_T_terminate, true);
                    }
                    else
                    {
                        // The phase is present but holds no ADT/4e packet, so only subtest 1 is
                        // reported, as FAIL.
                        _illegal_pkt.UpdateTestResult(TestResult.FAIL);
                        _illegal_pkt.UpdateTestDesc("Tester unable to send ADT/4e packet,Verify the setup and rerun", -1);
                        qITest.AddTest(_illegal_pkt, true);
                    }
                }
                else
                {
                    // The absence check relies on the message length EnumHelper maps from the
                    // ADT/4e type.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(_illegal_pkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_4_Even)); //Validate for absence of respective packet.
                    qITest.AddTest(_illegal_pkt, true);
                }
            }
            catch(Exception ee)
            {
                // Subtests attached before the exception stay on qITest and the method returns
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ee?.ToString());
            }
            return bRet;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElementstemp = new List<StatusMessageElement>();
            // A single element for the ADT/4e type, with no decoded field and a null value.
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_4_Even, false, 1, MsgDecodedEnum.NONE, default(int?));
            statusMessageElement.strReceivedExpData = "Tester sent ADT/4e data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send ADT/4e data packet, please adjust the coil!";
            statusMessageElementstemp.Add(statusMessageElement);
            // The count of 1 matches the one element supplied.
            return new StatusMessage(statusMessageElementstemp, 1);
        }

    }
}
