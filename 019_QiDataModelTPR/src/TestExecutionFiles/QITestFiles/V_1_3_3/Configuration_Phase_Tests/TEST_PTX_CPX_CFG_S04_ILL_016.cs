/*
 * Runs one Qi configuration-phase test in which the tester is told to send an extra Illegal_RP
 * packet, captures the resulting message trace, and grades it. ExecuteTestcase starts the
 * services, drives the test sequence and stores one QIvalidationhelper holding the captured
 * messages. ValidateTest must run afterwards, because it passes only the first stored helper to
 * ValidateSubTest. ValidateSubTest finds the 16-bit Received Power packet in the power transfer
 * phase, checks its decoded value, then measures T_terminate from a later ChargeServiceStop
 * assertion or, failing that, a later Detachment message. AddStatusMsgs supplies the prompt shown
 * while waiting for that packet.
 */
using System;
using System.Collections.Generic;
using QiDataModelTPR;
using AppFrameWork;
using QiDataResultsModel;



namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_ILL_016 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bRet = false;

            // Start_Service and Stop_Service enclose the whole body, so services are stopped even
            // when the case is not selected and nothing is captured.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223); // Start the required diagnostic services.
            // When the case is not selected, no helper is added here, so ValidateTest takes its
            // FAIL branch unless a helper was already stored.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> Enableadditionaltests = new List<byte>();
                // The Illegal_RP entry is turned into the byte list that StartTestCase_V_1_3 takes
                // as its list of optional tests to enable.
                Enableadditionaltests = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Illegal_RP, -1); // Enable the required optional tests.
                ObjComm.StartTestCase_V_1_3(8, CoilType.TPR_1A, SectionID.Configuration_Phase, false, true, Enableadditionaltests, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3); // Start the test case [POL - A2, Section VIII]
                // StartTest is sent before PlaceComplaintDevice; the wait below only starts once
                // both user actions have been issued.
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.TPR_1A, true, true, false); // Provide the required test action.
                ObjComm.Pol_UserInteractions(TestAction.PlaceComplaintDevice, CoilType.TPR_1A, true, true, false); // Provide the required test action.
                // AddStatusMsgs names the single packet type being waited for, and its messages
                // are what the user sees until that packet arrives or the one-minute timing
                // parameter runs out.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs()); // Wait for reception of the complete response.
                // Snapshot of the updated messages, tagged as a PTx subtest on the primary coil;
                // this is the only place in the file that fills qIvalidationhelpers.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx, CoilType.primaryCoil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false); // Stop all the services.

            return bRet;
        }

        public override bool ValidateTest()
        {
            bool bRet = false;
            // An empty list means no capture was stored, so the overall result is forced to FAIL
            // instead of validating.
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the overall result after ValidateSubTest has attached its subtests
                // to the same result object.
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
        /// Builds up to two numbered subtests (1 for the packet, 2 for T_terminate) and attaches
        /// them to qITest; the returned flag is the initial false on every path, and any exception
        /// is only logged.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            try
            {
                // Algo:  In Configuration Phase:  Verify pkt from PRU with data byte set to “RP”
                // Check if Tester sent Illegal pkt as per its spec version.
                QITestResult _illegal_pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Received power packet", 1); 
                // Created up front but added to qITest only when the Received Power packet is
                // found.
                QITestResult _T_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2); 
                // A null result means no matching power transfer phase was found in the capture,
                // which routes to the absence check in the outer else branch.
                QIPhaseControl _Prequalification = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 1, MsgType.NONE);
                if (_Prequalification != null)
                {
                    // Pkt to check RP
                    QIMsg _FAll_off = ObjComm.objhelper.GetExpectedPacketfromPhase(_Prequalification, MsgType._16_bit_Received_Power, 1);
                    if (_FAll_off != null)
                    {
                        // The decoded Received_Power_Value field of the packet is what the
                        // comparison below grades.
                        QIMsgElement Re_fall = ObjComm.objhelper.GetQIdecodedElement(_FAll_off.iMsgElements, MsgDecodedEnum.Received_Power_Value);
                        // Links the subtest to the packet's global index and start/stop times so
                        // the result points at that packet in the trace.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_illegal_pkt, _FAll_off.GlobalPktIndex, _FAll_off.dStartTime, _FAll_off.dStopTime);
                        // PASS needs an exact match with 0x7463; any other value is FAIL, with the
                        // same description text in both cases.
                        if (Re_fall.ParamValue == 0x7463)
                        {
                            _illegal_pkt.UpdateTestResult(TestResult.PASS);
                            _illegal_pkt.UpdateTestDesc("Tester sent RP data packet at " + StaticHelpers.FormatTime(_FAll_off.dStartTime, Units.BASE_UNIT), -1);
                        }
                        else
                        {
                            _illegal_pkt.UpdateTestResult(TestResult.FAIL);
                            _illegal_pkt.UpdateTestDesc("Tester sent RP data packet at " + StaticHelpers.FormatTime(_FAll_off.dStartTime, Units.BASE_UNIT), -1);
                        }
                        qITest.AddTest(_illegal_pkt, true);
                        // Find returns the first match in list order whose start time is strictly
                        // later than the packet's, so an assertion with the same start time is not
                        // picked.
                        AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find((x) => x.msgType == MsgType.ChargeServiceStop && x.dStartTime > _FAll_off.dStartTime); //Get Assertion
                        if (assersionMsg != null)
                        {
                            // When an assertion exists, T_terminate is measured from the coil
                            // voltage rather than from a Detachment message.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(_T_terminate, assersionMsg, _FAll_off, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Same strictly-later rule as above, applied to the message list
                            // instead of the assertion list.
                            QIMsg DetachmentMsg = qIvalidationhelper.qIMsgs.Find((x) => x.msgType == MsgType.Detachment && x.dStartTime > _FAll_off.dStartTime); // Get leavingBed pkt.
                            if (DetachmentMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(_T_terminate, DetachmentMsg, _FAll_off, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither a stop assertion nor a detachment was found, so the
                                // result is Error rather than FAIL.
                                _T_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                _T_terminate.UpdateTestResult(TestResult.Error);
                            }
                        }
                        // Added after the packet subtest so results keep the order 1 then 2.
                        qITest.AddTest(_T_terminate, true);
                    }
                    else
                    {
                        // The phase exists but holds no Received Power packet, so only subtest 1
                        // is reported, as FAIL.
                        _illegal_pkt.UpdateTestResult(TestResult.FAIL);
                        _illegal_pkt.UpdateTestDesc("Tester unable to send RP data packet,Verify the setup and rerun", -1);
                        qITest.AddTest(_illegal_pkt, true);
                    }

                }
                else
                {
                    // Without the phase, ValidateIllegalPacketsTermination grades subtest 1 using
                    // the message length that EnumHelper derives for the Received Power type.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(_illegal_pkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType._16_bit_Received_Power)); //Validate for absence of respective packet.
                    qITest.AddTest(_illegal_pkt, true);
                }
            }
            catch(Exception ee)
            {
                // Subtests added before the exception stay attached to qITest; the method then
                // returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ee?.ToString());
            }
            return bRet;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElementstemp = new List<StatusMessageElement>();
            // One element watching for the Received Power type, with MsgDecodedEnum.NONE and a
            // null value.
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType._16_bit_Received_Power, false, 1, MsgDecodedEnum.NONE, default(int?));
            statusMessageElement.strReceivedExpData = "Tester sent RP data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!";
            statusMessageElementstemp.Add(statusMessageElement);
            // The list holds exactly one element, matching the count of 1 passed here.
            return new StatusMessage(statusMessageElementstemp, 1);
        }

    }
}
