/*
 * Runs the illegal-packet test that uses QiIllegalPkt84. The tester configuration is decoded from
 * the QI_PTx_CPx_CFG_S02_ILL_029 entry. Unlike the configuration-phase variants, validation
 * searches the power phase for the packet. ValidateSubTest reads the packet's decoded
 * ProductCode_0 and ProductCRC fields and compares both to fixed values to grade the packet entry.
 * It then measures T_terminate from the first later Qilast41 or Qi65 message. ExecuteTestcase must
 * run first, because ValidateTest reads only the first capture it stored in qIvalidationhelpers.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    internal class TEST_PTX_CPX_CFG_S02_ILL_029 : TCExecutionAbstract
    {
        #region Variable Declaration

        List<byte> payload = new List<byte>();

        #endregion
        #region Public Methods

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }


        public override bool ExecuteTestcase()
        {
            bool IsSuccess = false;

            // Stop_Service below runs whether or not the test is selected. An unselected test
            // stores no capture, and ValidateTest then reports NotTested.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Define Payload Here

                List<byte> configBytes = new List<byte>();
                // The whole tester configuration comes from EnumDecodeV_1_3. The empty list
                // created above is replaced.
                configBytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.QI_PTx_CPx_CFG_S02_ILL_029);

                // Execute Test Case

                ObjComm.StartTestCase_V_1_3(2, CoilType.Type_141_38_12_50mm, SectionID.APPENDIX_J, false, true, configBytes);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Type_141_38_12_50mm, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PlaceOnPowerUnit, CoilType.Type_141_38_12_50mm, true, true, false);

                // Waits, using the one-minute timing parameter, for the QiIllegalPkt84 element
                // built by AddStatusMsgs. The messages gathered are then stored as the single
                // Subtest_1 capture.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_1, CoilType.Type_141_38_12_50mm));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return IsSuccess;
        }

        public override bool ValidateTest()
        {
            bool Status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is validated. The result object's own TestResult is then
                // passed back to UpdateTestResult after its sub-results were added.
                Status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return Status;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Status = false;

            try
            {
                var testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID packet", 1);
                var testResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                // The power phase is searched even though the variable is named Configphase. If
                // that phase is missing, the length-based fallback at the end is used.
                var Configphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.POWER_PHASE);

                if (Configphase != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Configphase, MsgType.QiIllegalPkt84);

                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Both decoded fields are read by their MsgDecodedEnum keys from the
                        // packet's element list. Their ParamValue values feed the comparison and
                        // the descriptions below.
                        QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.ProductCode_0);
                        QIMsgElement qIMesgElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.ProductCRC);
                        // The packet entry is Info only when both the product code and the CRC
                        // equal the fixed values. If either differs, it is NotTested. Both
                        // branches write the same two descriptions and add testResult1.
                        if (qIMsgElement.ParamValue == 2330273 && qIMesgElement.ParamValue == 21446)
                        {
                            testResult1.UpdateTestResult(TestResult.Info);

                            testResult1.UpdateTestDesc("Tester sent WPID data packet is " + qIMsgElement.ParamValue.ToString() + " at " + Illegal_pkt.dStartTime.FormatTime(Units.MilliSeconds));
                            testResult1.UpdateTestDesc("Tester sent WPID packet With CRC value " + qIMesgElement.ParamValue.ToString());
                            qITest.AddTest(testResult1);
                        }
                        else
                        {
                            testResult1.UpdateTestResult(TestResult.NotTested);

                            testResult1.UpdateTestDesc("Tester sent WPID data packet is " + qIMsgElement.ParamValue.ToString() + " at " + Illegal_pkt.dStartTime.FormatTime(Units.MilliSeconds));
                            testResult1.UpdateTestDesc("Tester sent WPID packet With CRC value " + qIMesgElement.ParamValue.ToString());
                            qITest.AddTest(testResult1);
                        }

                        // Whatever the grade, timing is still measured. A later Qilast41 in
                        // FWassersionMsgs is preferred and measured from coil voltage. Otherwise
                        // the first later Qi65 in qIMsgs is used. Find returns the first match in
                        // list order, or null.
                        var msg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Qilast41 && x.dStartTime > Illegal_pkt.dStartTime);
                        if (msg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(testResult2, msg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            var QIpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Qi65 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (QIpkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(testResult2, QIpkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither later message present, T_terminate cannot be
                                // measured and the timing result is FAIL.
                                testResult2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                testResult2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(testResult2);
                    }
                    else
                    {
                        // The power phase holds no QiIllegalPkt84, so only a NotTested packet
                        // entry is added and timing is skipped.
                        testResult1.UpdateTestResult(TestResult.NotTested);
                        testResult1.UpdateTestDesc("Tester failed to send WPID packet,Verify the setup and rerun");
                        qITest.AddTest(testResult1);
                    }
                }
                else
                {
                    // The fallback receives the message length of QiIllegalPkt84, and only
                    // testResult1 is added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(testResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.QiIllegalPkt84));
                    qITest.AddTest(testResult1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown. Results added before the failure stay, and
                // Status is returned as false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return Status;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // One element tracks the complete QiIllegalPkt84 message. Its received and
            // not-received texts are set before it goes into the StatusMessage.
            StatusMessageElement statusMessage1 = new StatusMessageElement(MsgType.QiIllegalPkt84, false, 1, MsgDecodedEnum.EntireMessageReceived);
            statusMessage1.strReceivedExpData = "Tester sent WPID/hi data packet.";
            statusMessage1.strNotreceivedExpData = "Tester yet to send WPID/hi data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessage1);
            StatusMessage FailMsg = new StatusMessage(statusMessageElements, 1);
            return FailMsg;
        }

        #endregion

    }
}
