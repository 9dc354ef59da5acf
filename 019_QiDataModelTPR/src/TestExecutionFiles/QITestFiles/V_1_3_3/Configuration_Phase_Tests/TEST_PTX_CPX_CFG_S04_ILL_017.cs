/*
 * Runs one Qi configuration-phase test in which the tester is given a raw data list made of
 * message id 54 followed by a payload, then grades the capture for an Auxiliary Data Transport 3
 * Even packet. ExecuteTestcase builds that list, starts the services, drives the test sequence and
 * stores one QIvalidationhelper. ValidateTest then hands the first stored helper to
 * ValidateSubTest. ValidateSubTest passes the packet subtest on presence alone and measures
 * T_terminate from a later ChargeServiceStop assertion or Detachment message. AddStatusMsgs
 * supplies the waiting prompt for the same packet type.
 */
using System;
using System.Collections.Generic;
using QiDataModelTPR;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_ILL_017 : TCExecutionAbstract
    {
        /// <summary>
        /// Replaced on each selected run by UpdatePayload; it keeps only the latest payload.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool bRet = false;

            // Services are stopped at the end whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223); // Start the required diagnostic services.
            // An unselected case adds no helper, so ValidateTest takes its FAIL branch unless one
            // was already stored.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Add the payload with Message id.
                payload = ObjComm.objhelper.UpdatePayload(54);
                // The id is placed first and the payload appended, so a payload of [a, b] gives
                // data [54, a, b]; the same 54 is also passed to UpdatePayload.
                List<byte> data = new List<byte> { 54 };
                data.AddRange(payload);


                // The built list goes in the argument position that takes the optional-test list
                // in the RP variant of this test.
                ObjComm.StartTestCase_V_1_3(8, CoilType.TPR_1A, SectionID.Configuration_Phase, false, true, data, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3); // Start the test case [POL - A2, Section VIII]
                // StartTest goes before PlaceComplaintDevice, and the wait below begins only after
                // both.
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.TPR_1A, true, true, false); // Provide the required test action.
                ObjComm.Pol_UserInteractions(TestAction.PlaceComplaintDevice, CoilType.TPR_1A, true, true, false); // Provide the required test action.
                // Waits for the packet named in AddStatusMsgs, bounded by the one-minute timing
                // parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs()); // Wait for reception of the complete response.
                // The only place in the file that adds to qIvalidationhelpers; the helper is
                // tagged as PTx on the primary coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx, CoilType.primaryCoil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false); // Stop all the services.

            return bRet;
        }

        public override bool ValidateTest()
        {
            bool bRet = false;
            // With no captured helper the overall result is forced to FAIL and a retry hint is
            // written.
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
        /// Adds subtest 1 for the ADT/3e packet and subtest 2 for T_terminate; returns the initial
        /// false on every path, and exceptions are only logged.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            try
            {
                QITestResult _illegal_pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/3e packet", 1); 
                QITestResult _T_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2); 
                // A null phase sends control to the absence check in the outer else branch.
                QIPhaseControl _Prequalification = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 1, MsgType.NONE);
                if (_Prequalification != null)
                {
                    // Searches only inside the returned phase for the ADT/3e type.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(_Prequalification, MsgType.Auxiliary_Data_Transport_3_Even, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_illegal_pkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Unlike the Received Power test, presence alone gives PASS; the packet
                        // content is not inspected.
                        _illegal_pkt.UpdateTestResult(TestResult.PASS);
                        _illegal_pkt.UpdateTestDesc("Tester sent ADT/3e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.BASE_UNIT), -1);
                        qITest.AddTest(_illegal_pkt, true);
                        // First assertion in list order with a start time strictly after the
                        // packet; one with an equal start time is skipped.
                        AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find((x) => x.msgType == MsgType.ChargeServiceStop && x.dStartTime > Illegal_pkt.dStartTime); //Get Assertion
                        if (assersionMsg != null)
                        {
                            // The assertion path measures T_terminate from coil voltage.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(_T_terminate, assersionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback when no stop assertion follows the packet, using the same
                            // strictly-later rule.
                            QIMsg DetachmentMsg = qIvalidationhelper.qIMsgs.Find((x) => x.msgType == MsgType.Detachment && x.dStartTime > Illegal_pkt.dStartTime); // Get leavingBed pkt.
                            if (DetachmentMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(_T_terminate, DetachmentMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither event found, subtest 2 is marked Error, not FAIL.
                                _T_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                _T_terminate.UpdateTestResult(TestResult.Error);
                            }
                        }
                        // Subtest 2 is only reported when the packet itself was found.
                        qITest.AddTest(_T_terminate, true);
                    }
                    else
                    {
                        // The phase exists but holds no ADT/3e packet, so only subtest 1 is
                        // reported, as FAIL.
                        _illegal_pkt.UpdateTestResult(TestResult.FAIL);
                        _illegal_pkt.UpdateTestDesc("Tester unable to send ADT/3e packet,Verify the setup and rerun", -1);
                        qITest.AddTest(_illegal_pkt, true);
                    }
                }
                else
                {
                    // The expected message length for the ADT/3e type, taken from EnumHelper,
                    // drives the absence check.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(_illegal_pkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_3_Even)); //Validate for absence of respective packet.
                    qITest.AddTest(_illegal_pkt, true);
                }
            }
            catch(Exception ee)
            {
                // Any subtests attached before the exception remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ee?.ToString());
            }
            return bRet;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElementstemp = new List<StatusMessageElement>();
            // A single element watching for the ADT/3e type with no decoded field and a null
            // value.
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_3_Even, false, 1, MsgDecodedEnum.NONE, default(int?));
            statusMessageElement.strReceivedExpData = "Tester sent ADT/3e data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send ADT/3e data packet, please adjust the coil!";
            statusMessageElementstemp.Add(statusMessageElement);
            // The count of 1 matches the one element in the list.
            return new StatusMessage(statusMessageElementstemp, 1);
        }
    }
}
