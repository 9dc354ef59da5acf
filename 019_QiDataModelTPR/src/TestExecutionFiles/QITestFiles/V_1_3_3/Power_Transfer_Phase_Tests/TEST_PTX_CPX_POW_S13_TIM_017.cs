/*
 * Runs one capture with the tester coil and checks two things in the captured traffic. First, the
 * tester must have sent an SRQ/en packet in the PS phase before power transfer. Second, the reply
 * to that packet must arrive within the protocol response-time window. ExecuteTestcase drives the
 * operator prompts, waits for the traffic described by AddStatusMsgs, and stores the capture as
 * one helper in qIvalidationhelpers. ValidateTest must run after that: it hands the first helper
 * to ValidateSubTest, which adds child results to the test's result object and records a
 * t_response measurement.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using System.Windows.Forms;
using QiDataResultsModel;
using TelroTra;
using AppFrameWork;
using System.Reflection.Emit;
using static System.Collections.Specialized.BitVector32;
using System.CodeDom;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Windows.Forms.DataVisualization;
using System.Windows.Forms.DataVisualization.Charting;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Template CLass.
    /// </summary>
    class TEST_PTX_CPX_POW_S13_TIM_017 : TCExecutionAbstract
    {
        /// <summary>Template method.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // The returned flag is never set to true in this method; the outcome travels through
            // the result object and the stored validation helper instead.
            bool testResultValue = false;
            ObjComm.Start_Service(testCase.TestId);
            // When the case is not selected, no helper is added here, so ValidateTest falls into
            // its Error branch unless the list already holds entries.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(34, CoilType.Tester, SectionID.Section_13_Timing, false, true);
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.Power_Listener);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Adjust_Coil, CoilType.Tester);
                // Getupdatedmsgs is read only after this wait returns, so the helper on the next
                // line holds the messages gathered while the AddStatusMsgs element was being
                // watched.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Exactly one helper is added, tagged as subtest 1 with the tester coil;
                // ValidateTest reads it back at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.numsubtest1, CoilType.Tester));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return testResultValue;
        }
        /// <summary>
        /// Template Method
        /// </summary>
        public override bool ValidateTest()
        {
            bool testResultValue = false;
            // An empty list means ExecuteTestcase captured nothing, so the whole test is marked
            // Error with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                testResultValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies whatever overall result the child results from ValidateSubTest left
                // on the object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return testResultValue;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool testResultValue = false;
            try
            {
                
                QITestResult Daa = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en packet", 2);
                QITestResult Dbb = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Responses SRQ/en packets", 3);
                QIPhaseControl QIPhase_PastPPEPP = null;
                var QIPhase_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                // With a power transfer phase present, the PS phase just before it is searched.
                // Otherwise the code takes the first PS phase whose serial message decodes as SRQ.
                if (QIPhase_PT != null)
                    QIPhase_PastPPEPP = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PSPhase, QIPhase_PT.index);
                else
                    QIPhase_PastPPEPP = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PSPhase, MsgType.Serial_type_message_2, 0, MsgDecodedEnum.Srq, false);
                if (QIPhase_PastPPEPP != null)
                {
                    // Takes the first SRQ serial message of that phase (occurrence index 0).
                    var qIMsg_SRQ = ObjComm.objhelper.GetExpectedQIMessage(QIPhase_PastPPEPP.qIMsgs, MsgType.Serial_type_message_2, MsgDecodedEnum.Srq, 0);
                    if (qIMsg_SRQ != null)
                    {
                        Daa.UpdateTestResult(TestResult.PASS);
                        Daa.UpdateTestDesc("SRQ/en packet is observed at " + StaticHelpers.FormatTime(qIMsg_SRQ.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Daa, qIMsg_SRQ.GlobalPktIndex, qIMsg_SRQ.dStartTime, qIMsg_SRQ.dStopTime);
                        double dT_response = 0;
                        QIProtocolTimeParams QIProtocolTimeParams = new QIProtocolTimeParams();
                        // The response is looked up across every captured message of the helper,
                        // not only the PS phase, starting from the SRQ packet.
                        var qIMsg_Res = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg_SRQ, MsgDecodedEnum.ssh_type_command_write_48bit);
                        if (qIMsg_Res != null)
                        {
                            // Times are in seconds, as the later multiply by 1000 with a milli
                            // prefix shows; e.g. SRQ stops at 1.2000 s and the reply starts at
                            // 1.2050 s, giving 0.005 s, which passes if it lies within
                            // t_Response_min and t_Response_max inclusive.
                            dT_response = qIMsg_Res.dStartTime - qIMsg_SRQ.dStopTime;
                            if (dT_response <= QIProtocolTimeParams.t_Response_max && dT_response >= QIProtocolTimeParams.t_Response_min)
                                Dbb.UpdateTestResult(TestResult.PASS);
                            else
                                Dbb.UpdateTestResult(TestResult.FAIL);
                            Dbb.UpdateTestDesc("Measured T_response for SRQ/en packet is " + StaticHelpers.FormatTime(dT_response, Units.MILLI));
                            Dbb.UpdateTestDesc("Response observed for SRQ/en packet at " + StaticHelpers.FormatTime(qIMsg_SRQ.dStartTime, Units.MILLI) + " is " + qIMsg_Res.msgType);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Dbb, qIMsg_Res.GlobalPktIndex, qIMsg_Res.dStartTime, qIMsg_Res.dStopTime);
                            // Stored in milliseconds (0.005 s becomes 5), keyed by the SRQ stop
                            // time as text.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_response, qIMsg_SRQ?.dStopTime.ToString(), dT_response * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));                           
                        }
                        else
                        {
                            Dbb.UpdateTestResult(TestResult.Error);
                            Dbb.UpdateTestDesc("No response observed for SRQ/en packet at " + StaticHelpers.FormatTime(qIMsg_SRQ.dStartTime, Units.MILLI));
                        }     
                        // Dbb is added only when an SRQ was found; without one, only Daa reaches
                        // the result.
                        qITest.AddTest(Dbb);

                    }
                    else
                    {
                        Daa.UpdateTestResult(TestResult.Error);
                        Daa.UpdateTestDesc("Tester unable to send SRQ/en packet.");
                    }
                    qITest.AddTest(Daa);
                }
                else
                {
                    // No suitable PS phase was located, so the SRQ check is reported as Error and
                    // no response check is added.
                    Daa.UpdateTestDesc("Tester unable to send SRQ/en packet.");
                    Daa.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(Daa);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; child results added before the failure
                // stay on qITest and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NONE, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return testResultValue;
        }

        /// <summary>
        /// Watches for one SRQ/en serial message; the not-received text prompts the operator to
        /// adjust the coil until it appears, and the total of 1 matches the single element.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Status = new List<StatusMessageElement>();
            StatusMessageElement status1 = new StatusMessageElement(MsgType.Serial_type_message_2, false, 1, MsgDecodedEnum.Srq_en, null);
            status1.strReceivedExpData = "Tester sent SRQ/en data packet.";
            status1.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            Status.Add(status1);
            return new StatusMessage(Status, 1);
        }

        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
