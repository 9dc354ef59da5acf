/*
 * Runs a Qi transmitter calibration test with no foreign object present, then grades the captured
 * packet traffic. ExecuteTestcase prepares the tester, asks the operator to place the coil, starts
 * the test and stores one validation helper built from the captured messages. ValidateTest passes
 * that helper to ValidateSubTest. ValidateSubTest finds the calibration phase holding an RP/2
 * packet and looks for an ACK to it. It then looks back to the identification-end phase for the
 * SRQ/en query and its response, and times the gap between the two responses against the
 * calibration limit. Each check becomes a numbered sub-result of the case's result object.
 */
using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using QiDataModelTPR.TestExecutionFiles;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool bReturn = false;
            // The service is started whether or not the case is selected, and Stop_Service below
            // closes it on both paths.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // An unselected case stores no validation helper, so ValidateTest later reports Error
            // with the "could not capture" description.
            if (testCase.TestResultObject.m_IsSelected)
            {
                    // The same coil value goes to coil selection, test start and the stored
                    // helper, so all three agree.
                    CoilType coiltypeSelected = CoilType.NotDefinedNoTest;

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coiltypeSelected);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor();
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq();

                    // Clears the shared static FOD flag before the test starts, so the run
                    // proceeds with FOD testing disabled.
                    QIHelper.IsFODTestEnabled = false;

                    // Blocks until the operator confirms the coil is placed; the test sequence
                    // starts only after that.
                    FWAppObj.FWHost.ShowMessage("Place the coil on the BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                    ObjComm.StartTestCase_V_1_3((int)PingSpeed.sec_5, coiltypeSelected, SectionID.Section_Previous_Power_Transfer_Tests, true, false);

                    ObjComm.HwCoilAction(testCase.TestCaseEnum);
                    // Waits for valid messages, bounded by the five-minute timing parameter,
                    // before the messages are collected.
                    ObjComm.waitforvalidMsgs(60, (int)ObjComm.QITimingParameters._5_MinDelay);
                    // Only element 0 of this list is read during validation.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, coiltypeSelected));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bReturn;
        }

        public override bool ValidateTest()
        {
            bool bReturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bReturn = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);


                // Re-applies the result object's current TestResult through UpdateTestResult after
                // ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bReturn;
        }

        public override bool ValidateSubTest(QITestResult qITest,  QIvalidationhelper qIvalidationhelper)
        {

            bool bReturn = false;

            try
            {
                // Four sub-results share the test ID prefix and are numbered 1 to 4. Only itest1
                // is added on every path; itest2, itest3 and itest4 are added only when their
                // preceding lookups succeed.
                QITestResult itest1 = new QITestResult(string.Format(testCase.TestDetailsfromSpecVersion._testID + " : Verify calibration Phase"), 1);
                QITestResult itest2 = new QITestResult(string.Format(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en data packet"), 2);
                QITestResult itest3 = new QITestResult(string.Format(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/2 data packet"), 3);
                QITestResult itest4 = new QITestResult(string.Format(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_calibrate"), 4);

                // Finds the calibration phase that contains a DataRP2 packet whose decoded header
                // is 2. When no such phase exists, only itest1 is reported, as Error.
                QIPhaseControl ObjCalphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.DataRP2,2, MsgDecodedEnum.DataHeader, false);
                if (ObjCalphase != null)
                {
                    // Uses the first message of the phase for both start and stop time, marking a
                    // single instant.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(itest1, ObjCalphase.qIMsgs.First().GlobalPktIndex, ObjCalphase.qIMsgs.First().dStartTime, ObjCalphase.qIMsgs.First().dStartTime);
                    itest1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(itest1);

                    QIMsg qIMsgRP2ObservedAckfromPRx =null;
                    QIMsg qIMsgDecodedmsg = null;
                    QIMsg qIMsgRP2_SendtoPRx = null;

                    QIMsg qIMsgRP2ExceptedfromPTx = ObjComm.objhelper.GetExpectedQIMessage(ObjCalphase.qIMsgs, MsgType.DataRP2, MsgDecodedEnum.DataHeader, (int)2);
                    if (qIMsgRP2ExceptedfromPTx != null)
                    {
                        // Collects every DataRP2 packet in the phase, because the first one found
                        // may not be the one that was acknowledged.
                        List<QIMsg> qIMsgsRP2fromTester = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(ObjCalphase.qIMsgs, MsgType.DataRP2);


                        foreach (QIMsg qIMsg in qIMsgsRP2fromTester )
                        {
                          QIMsgElement  intType = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.DataHeader);
                            // Only packets whose decoded header equals 2 are treated as RP/2.
                            if (intType.DecodedVal == 2.0 )
                            {
                                qIMsgRP2ObservedAckfromPRx = ObjComm.objhelper.GetQImessageResponse(ObjCalphase.qIMsgs, qIMsg);
                                // A non-ACK response does not end the search; the loop moves on to
                                // the next RP/2 packet, and the first ACK found wins.
                                if (qIMsgRP2ObservedAckfromPRx != null && qIMsgRP2ObservedAckfromPRx.msgType == MsgType.ACK)
                                {
                                    qIMsgRP2_SendtoPRx = qIMsgRP2ObservedAckfromPRx;
                                    break;
                                }

                            }
                            

                        }

                        if (qIMsgRP2_SendtoPRx != null)
                        {
                            itest3.UpdateTestResult(TestResult.PASS);
                            itest3.UpdateTestDesc("Response generated for RP/2 data packet at " + StaticHelpers.FormatTime(qIMsgRP2_SendtoPRx.dStartTime, Units.MILLI) + " is " + qIMsgRP2_SendtoPRx.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(itest3, qIMsgRP2_SendtoPRx.GlobalPktIndex, qIMsgRP2_SendtoPRx.dStartTime, qIMsgRP2_SendtoPRx.dStartTime);
                            qITest.AddTest(itest3);
                        }
                        else
                        {
                            itest3.UpdateTestResult(TestResult.Error);
                            itest3.UpdateTestDesc("No ACK response is generated for RP/2 data packet ");
                            qITest.AddTest(itest3);
                        }
                    }

                    else
                    {
                        itest3.UpdateTestDesc("Tester unable to send RP/2 data packet, Verify the setup and rerun");
                        itest3.UpdateTestResult(TestResult.Error);
                        qITest.AddTest(itest3);
                    }

                    // Searches backwards from the calibration phase's index for the
                    // identification-end phase, where the SRQ/en exchange is expected.
                    QIPhaseControl ObjPhase3 = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.IdentificationEnd, ObjCalphase.index);
                    if (ObjPhase3 != null)
                    {
                        // A QueryRequest with query code 0 is the packet reported as SRQ/en.
                        QIMsg qIMsgDecodedfromPTx = ObjComm.objhelper.GetExpectedQIMessage(ObjPhase3.qIMsgs,  MsgType.QueryRequest,  MsgDecodedEnum.QueryCode, (int)0);
                        if (qIMsgDecodedfromPTx != null)
                        {
                            qIMsgDecodedmsg = ObjComm.objhelper.GetQImessageResponse(ObjPhase3.qIMsgs, qIMsgDecodedfromPTx);
                            if (qIMsgDecodedmsg != null)
                            {
                                // Any response other than ACK fails this check, but the response
                                // is still kept for the T_calibrate measurement.
                                if (qIMsgDecodedmsg.msgType == MsgType.ACK)
                                    itest2.UpdateTestResult(TestResult.PASS);
                                else
                                    itest2.UpdateTestResult(TestResult.FAIL);

                                ModuleHelperTPR.Map_TestResult_Index_Timing(itest2, qIMsgDecodedmsg.GlobalPktIndex, qIMsgDecodedmsg.dStartTime, qIMsgDecodedmsg.dStartTime);
                                itest2.UpdateTestDesc("Response generated for SRQ/en data packet at " + StaticHelpers.FormatTime(qIMsgDecodedmsg.dStartTime, Units.MILLI) + " is " + qIMsgDecodedmsg.msgType.ToString());
                                qITest.AddTest(itest2);
                            }
                            else
                            {
                                itest2.UpdateTestResult(TestResult.Error);
                                itest2.UpdateTestDesc("No response generated for SRQ/en data packet");
                                qITest.AddTest(itest2);
                            }
                        }
                        else
                        {
                            itest2.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun");
                            itest2.UpdateTestResult(TestResult.Error);// Error
                            qITest.AddTest(itest2);
                        }

                        // measure Tcal
                        QIProtocolTimeParams kv = new QIProtocolTimeParams();
                        double Tcalecffect = 0;
                       
                        // Both responses are needed. The SRQ/en response may be a non-ACK, while
                        // the RP/2 response is always an ACK here.
                        if (qIMsgRP2_SendtoPRx != null && qIMsgDecodedmsg != null)
                        {
                            // Measured from the SRQ/en response's stop time to the RP/2 ACK's stop
                            // time. For example, stops at 1.200 and 1.450 give 0.250. Only a value
                            // strictly greater than t_Calibrate fails, so a value equal to the
                            // limit passes.
                            Tcalecffect = (qIMsgRP2_SendtoPRx.dStopTime - qIMsgDecodedmsg.dStopTime);
                            if( Tcalecffect > kv.t_Calibrate)
                               itest4.UpdateTestResult(TestResult.FAIL);
                            else
                                itest4.UpdateTestResult(TestResult.PASS);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(itest4, qIMsgDecodedmsg.GlobalPktIndex, qIMsgRP2_SendtoPRx.dStopTime, qIMsgDecodedmsg.dStopTime);
                            itest4.UpdateTestDesc("Measured T_calibrate is " + StaticHelpers.FormatTime(Tcalecffect, Units.MILLI) );
                            // Records the value as a CalibrateAdjust measurement in seconds with
                            // no prefix, keyed by the SRQ/en response start time as a string.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.CalibrateAdjust, qIMsgDecodedmsg!=null? qIMsgDecodedmsg.dStartTime.ToString():null, Tcalecffect, Measurement_Unit.Second, Measurement_Unit_Prefix.None));
                            qITest.AddTest(itest4);
                        }
                        else
                        {
                            itest4.UpdateTestResult(TestResult.Error);// Error
                            itest4.UpdateTestDesc("Unable to measure T_calibrate");
                            qITest.AddTest(itest4);
                        }
                    }

                    else
                    {
                        // Without an identification-end phase, itest2 is reported as Error and no
                        // itest4 entry is added.
                        itest2.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun");
                        itest2.UpdateTestResult(TestResult.Error);// Error
                        qITest.AddTest(itest2);
                    }
                }
                else
                {
                    itest1.UpdateTestDesc("BSUT couldnot enter into Calibration phase, Verify the setup and rerun");
                    itest1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(itest1);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so sub-results added before the failure stay in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "-> ValidateTest()" + ex);
            }

            return bReturn;


        }


    }
}
