/*
 * Checks that the TPR, once in power transfer, keeps control error values within -1 to +1 and
 * regulates the rectified voltage Vr into 7.35 to 7.65 V around a 7.5 V target, using Qi traffic
 * captured from the rig. ExecuteTestcase starts the service, takes the operator through a coil
 * change and a distance adjustment, and waits for the Control Error status built by
 * AddStatusMsgs_D. It then stores one QIvalidationhelper in qIvalidationhelpers. ValidateTest
 * reads that stored helper and passes it to ValidateSubTest, which grades up to three numbered
 * subtests and logs a UL measurement, so ExecuteTestcase must run first on the same instance. The
 * last two helpers work on raw iMsg lists rather than on the validation helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using static AppFrameWork.StaticHelpers;
using TelroTra;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Connected_Load_Tests
{
    /// <summary>
    /// Declares no fields of its own and works through testCase, ObjComm and qIvalidationhelpers,
    /// none of which are declared in this class.
    /// </summary>
    class Guaranteed_Load_Power_23d_2 : TCExecutionAbstract
    {
        /// <summary>
        /// Both pre-checks do nothing: execution always goes ahead, and PreValidationCheck always
        /// reports ready.
        /// </summary>
        public override void PreExecutionCheck()
        { return; }
        public override bool PreValidationCheck()
        { return true; }

        public override bool ExecuteTestcase()
        {
            bool rt = false;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            ObjComm.Start_Service(testCase.TestId, null, false);
            Coil_Type_TPR CoilType = Coil_Type_TPR.Compliance_Coil_B_34x46_v2_1;
            // Only a selected test case drives the rig and captures messages. An unselected one
            // still starts and stops the service but leaves qIvalidationhelpers empty, which
            // ValidateTest handles as a capture failure.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(11, QIApplication.Coil_Type_TPR.Compliance_Coil_B_34x46_v2_1, SectionID._9_2_1_3_1__Connected__Load,false, true,null,false,-1,true,0,false,false,-1);
                // The operator steps run in a fixed order, first the swap to the TX coil and then
                // the distance adjustment until power transfer, before any message waiting starts.
                ObjComm.Pol_UserInteractions(TestAction.CHANGE_COIL, Coil_Type_TPR.TX_v2_1, true, true,false);
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_DISTNACE_TO_ACHIEVE_POWER_TRANSFER, QIApplication.Coil_Type_TPR.Compliance_Coil_B_34x46_v2_1, true, true,false);
                // Blocks on the status described by AddStatusMsgs_D, bounded by the three-minute
                // delay parameter, and the messages gathered by then are taken by Getupdatedmsgs
                // on the next line.
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_D());
                // Only one helper is ever added here, which is why ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), QIApplication.Coil_Type_TPR.Compliance_Coil_B_34x46_v2_1));
            }
            // Stop_Service runs whether or not the test case was selected.
            ObjComm.Stop_Service(testCase.TestId, null,false);
            return rt;
        }
        public override bool ValidateTest()
        {
            bool rt = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With nothing captured, a result that is already PASS or FORCE_PASS is kept. Any
                // other result is reset to BLANK with a rerun hint.
                if (testCase.TestResultObject.TestResult != TestResult.PASS && testCase.TestResultObject.TestResult != TestResult.FORCE_PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.BLANK);
                    testCase.TestResultObject.UpdateTestDesc(@"Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return rt;
        }

      

        /// <summary>
        /// The three subtests are created up front with indexes 1 to 3, but each one is added to
        /// testcase only on the branch that reaches it. A failed PTC check, for example, ends with
        /// subtest 1 alone.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testcase, QIvalidationhelper QiPktData)
        {
            bool rt = false;
            QITestResult test_PTCTestresult = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Establish Communication with BSUT and Regulate Vr(7.5V) ", 1);
            QITestResult test_loadvoltage= new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure rectified voltage Vr", 2);
            QITestResult test_CEpackets = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify control error packets", 3);

            // ValidateBSUT_PTC grades subtest 1 against the 7.5 V target, and only a true return
            // leads on to the power transfer checks.
            if (ObjComm.objhelper.ValidateBSUT_PTC(test_PTCTestresult, QiPktData.QIPhaseControl, 7.5, 2, false, false))
            {
                testcase.AddTest(test_PTCTestresult, true);
                QIPhaseControl qiphase = ObjComm.objhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_Power_Transfer_Phase, 0, 0, MsgType.Not_Known);
                // The power transfer phase must hold at least 10 messages before a run of 10
                // control error packets is looked for; fewer leaves the CE subtest BLANK.
                if (qiphase.qIMsgs.Count >= 10)
                {
                    // Passes only the Control Error packets to GetMaxConsitiveCEVal, with 10 as
                    // the required count and -1, 0 and +1 as the allowed values. A null result and
                    // a list shorter than 10 both end in the same BLANK result.
                    List<QIMsg> listpackets = ObjComm.objhelper.GetMaxConsitiveCEVal(qiphase.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error), 10, new List<double>() { -1, 0, 1 });
                    if (listpackets != null)
                    {
                        if (listpackets.Count >= 10)
                        {
                            // Map test result 3
                            test_CEpackets.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 ", -1);
                            // The CE subtest points at the last packet of the run and spans from
                            // the first packet's start time to the last packet's stop time.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test_CEpackets, listpackets.Last().GlobalPktIndex, listpackets.First().dStartTime, listpackets.Last().dStopTime);
                            test_CEpackets.UpdateTestResult(TestResult.PASS);

                            double UlMeas = 0;
                            // Regulation is searched for only in messages that start after the
                            // last packet of the run.
                            List<QIMsg> qIMsgs = qiphase.qIMsgs.FindAll(x => x.dStartTime > listpackets.Last().dStartTime); // Get the index of the control error message which is after the Maxsequential +-1 CE has been sent
                            QIMsg ConfCEStop = null;
                            // Each message is sampled in order by averaging UL at its stop time
                            // plus 0.1, with 0.02 as the window argument, and the first sample
                            // inside 7.35 to 7.65 V ends the search. For example, samples 7.20,
                            // 7.31 and 7.42 pick the third message and report 7.42 V; when none is
                            // in range, UlMeas keeps the last sample taken.
                            for (int i=0;i<qIMsgs.Count;i++)
                            {
                                UlMeas = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTData.UL, qIMsgs[i].dStopTime+0.1, 0.02, "");
                                if (UlMeas >= 7.35 && UlMeas<=7.65)
                                {
                                    ConfCEStop=qIMsgs[i];
                                    break;
                                }
                            }
                            if(qIMsgs?.Count>0)
                            {
                                if (ConfCEStop != null)
                                {
                                    //Map testcase 2
                                    test_loadvoltage.UpdateTestResult(TestResult.PASS);
                                    // The reported time is the same stop-plus-0.1 point that was
                                    // sampled.
                                    test_loadvoltage.UpdateTestDesc($"TPR regulated Rectified voltage Vr to 7.5V, Measured regulated Voltage is {StaticHelpers.FormatVolt(UlMeas, Units.MILLI)} Limits [7.35V ~ 7.65V], Measured time is: {StaticHelpers.FormatTime(ConfCEStop.dStopTime + 0.1)}", -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(test_loadvoltage, ConfCEStop.GlobalPktIndex, ConfCEStop.dStartTime, ConfCEStop.dStopTime);
                                    // The measurement is recorded under the confirming message's
                                    // start time, with the Volt unit and MILLI prefix.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(AppFrameWork.MeasurementType_C3_TPR.MEASUREMENT_UL_FULL_POWER_EXPECTED_CE_23D_2, ConfCEStop?.dStartTime.ToString(),UlMeas,Measurement_Unit.Volt,Measurement_Unit_Prefix.MILLI));
                                }
                                else if (UlMeas != 0)
                                {
                                    // Reached when no sample was in range but the last one was
                                    // nonzero. For example, samples 7.10 and 7.20 give FAIL with
                                    // 7.20 V, recorded under the start time of the last message
                                    // searched.
                                    test_loadvoltage.UpdateTestResult(TestResult.FAIL);
                                    test_loadvoltage.UpdateTestDesc($"TPR Could not regulate Rectified voltage Vr to 7.5V, Measured regulated Voltage is {StaticHelpers.FormatVolt(UlMeas, Units.MILLI)} Limits [7.35V ~ 7.65V]", -1);
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(AppFrameWork.MeasurementType_C3_TPR.MEASUREMENT_UL_FULL_POWER_EXPECTED_CE_23D_2, qIMsgs?.Last()?.dStartTime.ToString(), UlMeas, Measurement_Unit.Volt, Measurement_Unit_Prefix.MILLI));
                                }
                                else
                                {
                                    // A last sample of exactly 0 counts as no measurement, so the
                                    // result is BLANK rather than FAIL.
                                    test_loadvoltage.UpdateTestResult(TestResult.BLANK);
                                    test_loadvoltage.UpdateTestDesc($"Tester unable to measure rectified voltage",-1);
                                }
                            }
                            // The voltage subtest is added here, before the CE subtest is added
                            // below, so it comes first in testcase even though the CE run was
                            // graded first.
                            testcase.AddTest(test_loadvoltage, true);

                        }
                        else
                        {
                            test_CEpackets.UpdateTestDesc("Unable to measure Load voltage UL,TPR failed to send atleast 10 CE data packet", -1);
                            test_CEpackets.UpdateTestResult(TestResult.BLANK);
                        }
                    }
                    else
                    {
                        test_CEpackets.UpdateTestDesc("Unable to measure Load voltage UL,TPR failed to send atleast 10 CE data packet", -1);
                        test_CEpackets.UpdateTestResult(TestResult.BLANK);
                    }
                    // The CE subtest is added once, whichever inner branch set its result.
                    testcase.AddTest(test_CEpackets, true);
                }
                else
                {
                    test_CEpackets.UpdateTestDesc("Unable to measure Load voltage UL,TPR failed to send atleast 10 CE data packet", -1);
                    test_CEpackets.UpdateTestResult(TestResult.BLANK);
                    testcase.AddTest(test_CEpackets, true);
                }
            }
            else
            {
                test_PTCTestresult.UpdateTestResult(TestResult.BLANK);
                test_PTCTestresult.UpdateTestDesc($"Tester could not establish communication with BSUT with Vr= 7.5V ", -1);
                testcase.AddTest(test_PTCTestresult, true);
            }
            return rt;
        }


        /// <summary>
        /// Builds the single status that the capture wait watches for: one Control Error packet,
        /// with the text shown once it arrives and the text shown while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs_D()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            StatusMessageElement ele = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.NONE);
            ele.strReceivedExpData = $"Tester established Communication with BSUT.";
            ele.strNotreceivedExpData = $@"Tester yet to establish Communication with BSUT, please adjust the coil!";
            elements.Add(ele);
            return new StatusMessage(elements, 1);
        }

        /// <summary>
        /// Scans msgs from istartind to the end and keeps each Control Error data packet whose
        /// CE_CONTROL_ERROR_VALUE element, converted from a two's complement byte, is -1, 0 or +1.
        /// Other messages, and packets without that element, are skipped. Any exception returns
        /// what was gathered so far, so the caller always gets a list, which may be empty.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            List<QIMsg> list = new List<QIMsg>();
            try
            {
                for (int i = istartind; i < msgs.Count; i++)
                {
                    QIMsg qIMsg = null;
                    if (msgs[i].msgCategory == MsgCategory.DataPacket)
                    {
                        qIMsg = (QIMsg)msgs[i];

                        if (qIMsg.msgType == MsgType.Control_Error)
                        {
                            QIMsgElement qIMsgElement1 = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.CE_CONTROL_ERROR_VALUE);
                            if (qIMsgElement1 != null)
                            {
                                int CEval = ConvertTwosComplementByteToInteger((byte)qIMsgElement1.ParamValue);
                                if (CEval == +1 || CEval == 0 || CEval == -1)
                                {
                                    list.Add(qIMsg);
                                }
                            }
                        }
                    }
                }
                if (list?.Count > 0)
                {
                    return list;
                }
            }
            catch (Exception ex)
            {
                return list;
            }
            return list;
        }
        /// <summary>
        /// Get the msg after time dtime
        /// </summary>
        /// <param name="msgs"></param>
        /// <param name="dtime"></param>
        /// <returns></returns>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
            // Returns the index of the first message starting at or after dtime, or msgs.Count
            // when none does; an empty list gives 0. For example, start times 0.5, 1.2 and 2.0
            // give 1 for dtime 1.0 and 3 for dtime 3.0.
            int iind = 0;
            if (msgs.Count > 0)
            {
                bool isfounded = false;
                for (int i = 0; i < msgs.Count; i++)
                {
                    if (msgs[i].dStartTime >= dtime)
                    {
                        iind = i;
                        isfounded = true;
                        break;
                    }
                }
                if (!isfounded)
                {
                    iind = msgs.Count;
                }
            }
            return iind;
        }
    }
}
