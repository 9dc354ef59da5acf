/*
 * Runs the illegal-packet test that uses QiIllegalPkt85. The tester configuration is decoded from
 * the QI_PTx_CPx_CFG_S02_ILL_030 entry. The capture is checked in the power phase. The packet
 * entry is graded on its decoded ProductCode_0 and ProductCRC values, and T_terminate is measured
 * afterwards. ExecuteTestcase stores one capture in qIvalidationhelpers, and ValidateTest passes
 * only that first capture to ValidateSubTest. Every sub-result lands in the test case's
 * TestResultObject through AddTest.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    internal class TEST_PTX_CPX_CFG_S02_ILL_030 : TCExecutionAbstract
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

            // Service start and stop bracket the run even when the test is not selected. In that
            // case nothing is captured and validation reports NotTested.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Define Payload Here

                List<byte> configBytes = new List<byte>();
                // EnumDecodeV_1_3 supplies the full configuration for this test. The list built on
                // the line above is discarded.
                configBytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.QI_PTx_CPx_CFG_S02_ILL_030);

                // Execute Test Case

                ObjComm.StartTestCase_V_1_3(2, CoilType.Type_141_38_12_50mm, SectionID.APPENDIX_J, false, true, configBytes);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Type_141_38_12_50mm, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PlaceOnPowerUnit, CoilType.Type_141_38_12_50mm, true, true, false);

                // Waits, using the one-minute timing parameter, for the QiIllegalPkt85 element
                // from AddStatusMsgs. The collected messages are then wrapped as the Subtest_1
                // capture.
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
                // Only qIvalidationhelpers[0] is used. Afterwards the result object's current
                // TestResult is passed back to UpdateTestResult.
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

                // The packet is looked up in the power phase, not the identification and
                // configuration phase. A missing phase sends control to the length-based fallback.
                var Configphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.POWER_PHASE);

                if (Configphase != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Configphase, MsgType.QiIllegalPkt85);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The product code and CRC are read by their MsgDecodedEnum keys from the
                        // packet's decoded elements. Both values are compared next and written
                        // into the descriptions.
                        QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.ProductCode_0);
                        QIMsgElement qIMesgElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.ProductCRC);
                        // Info needs both values to match the fixed constants. A mismatch in
                        // either one gives NotTested. The descriptions and the AddTest call are
                        // the same in both branches.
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

                        // Timing is measured regardless of the grade above. A later Qilast41
                        // assertion message is tried first, using coil voltage, then the first
                        // later Qi65 packet. Find returns the first match in list order, or null.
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
                                // No later Qilast41 or Qi65 was captured, so the timing result
                                // becomes FAIL.
                                testResult2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                testResult2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(testResult2);
                    }
                    else
                    {
                        // No QiIllegalPkt85 was found in the power phase, so only the NotTested
                        // packet entry is recorded.
                        testResult1.UpdateTestResult(TestResult.NotTested);
                        testResult1.UpdateTestDesc("Tester failed to send WPID packet,Verify the setup and rerun");
                        qITest.AddTest(testResult1);
                    }
                }
                else
                {
                    // The fallback uses the message length of QiIllegalPkt85, and testResult2 is
                    // not added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(testResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.QiIllegalPkt85));
                    qITest.AddTest(testResult1);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so earlier sub-results remain and the
                // method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return Status;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // A single element waits for the complete QiIllegalPkt85 message, with its received
            // and not-received texts set.
            StatusMessageElement statusMessage1 = new StatusMessageElement(MsgType.QiIllegalPkt85, false, 1, MsgDecodedEnum.EntireMessageReceived);
            statusMessage1.strReceivedExpData = "Tester sent WPID/lo data packet.";
            statusMessage1.strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessage1);
            StatusMessage FailMsg = new StatusMessage(statusMessageElements, 1);
            return FailMsg;
        }

        #endregion


    }
}
