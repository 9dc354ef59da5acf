/*
 * Captures a power-transfer run at the CE_StateofChargeHigh setting and checks the timing between
 * CE packets and the next data packet. ValidateSubtest narrows the capture with
 * ModuleHelperTPT.GetAttachDetachPairMaxMsgs. It then takes tdelay from the last PRx_ChargeStatus
 * packet or defaults it to 5, selects up to 200 CE packets, and hands both to
 * objhelper.UpdateTdelay_MinMAx. ExecuteTestcase must run first, because ValidateTest reads the
 * first stored capture. In QA mode, a CSV reference file is also written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Text;

using AppFrameWork;
using static AppFrameWork.ExtensionMethods;
using QiDataResultsModel;
using static QiDataResultsModel.CommonHelper;




namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_27_PRX_CPX_POW_S11_TIM_003 : iTestCase
    {
        /// <summary>
        /// Read by ExecuteTestcase and ValidateTest for TestId and TestResultObject, and by
        /// ValidateSubtest for TestCaseEnum when naming the CSV file. It must be set before any of
        /// them runs.
        /// </summary>
        TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        /// <summary>
        /// Tester communication object created in the constructor. Capture, message helpers and
        /// result mapping all go through it.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Gets one entry per ExecuteTestcase run. ValidateTest only reads index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        /// <summary>
        /// Sets the static pTPhaseCheck flag reached through ModuleHelperTPT to true on each
        /// construction. Nothing in this class clears it.
        /// </summary>
        public TD_8_4_27_PRX_CPX_POW_S11_TIM_003()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        /// <summary>
        /// Service start and stop always run, but only a selected test stores a capture. Without
        /// one, ValidateTest reports INCOMPLETE.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223, null);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Enters power transfer with the CE_StateofChargeHigh setting, fixed mode and coil
                // impedance 32.
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, (ushort)AppFrameWork.CEPower.CE_StateofChargeHigh, (int)PowerTransmissionModes.Fixed, CoilType.CoilImpedance_32);
                // The wait is given the status message from AddStatusMsgs, whose single element
                // names the Control_Error packet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, testCase.TestResultObject.TestCoilType));

            }

            ObjComm.Stop_Service(testCase.TestId, null, false, null);
            return retVal;
        }

        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                // An empty list means nothing was captured. Exceptions are logged and not
                // rethrown.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodInfo.GetCurrentMethod().Name, ex));
            }
            return retVal;

        }

        /// <summary>
        /// Subtest 1 is a fallback, added only when no narrowed range exists or an exception is
        /// caught. Otherwise the subtests are added in this order: tdelay, CE count, timing check.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            QITestResult test1_subtest1 = new QITestResult("TD_8_4_27 : Verify Power Transfer Phase", 0);
            QITestResult test1_subtest2 = new QITestResult("TD_8_4_27 : Verify that a Power Receiver does not send a next data packet too early", 1);
            QITestResult test1_subtest3 = new QITestResult("TD_8_4_27 : Measure tdelay", 2);
            QITestResult test1_subtest4 = new QITestResult("TD_8_4_27 : Verify minimum CE data packets", 3);

            try
            {
                // Read once up front. When true, the CSV reference file is written at the end.
                bool isQAModetest = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.qaModeTest);
                StringBuilder tDelay_tControl = new StringBuilder();

                double tdelay = 0;
                int minCEPacketsLoggedinHistory_min = 200;
                bool isaHistort_isBroken = true;
                List<iMsg> msgs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (msgs != null)
                {
                    #region tdelay

                    // All FSK packets in the narrowed range. The PCH and CE lists are both drawn
                    // from it, and the whole list also goes to the timing check.
                    List<iMsg> CE_PCH = msgs.FindAll(x => x.msgCategory == MsgCategory.FSK);

                    List<iMsg> ChargeStatusMsgs = CE_PCH.FindAll(x => x.msgType == MsgType.PRx_ChargeStatus);
                    // Without a charge-status packet, tdelay falls back to 5, which the
                    // description reports in ms.
                    if (ChargeStatusMsgs.Count == 0)
                    {
                        tdelay = 5;
                        test1_subtest3.UpdateTestDesc("PCH packet is not logged, tdelay set to 5ms");
                    }
                    else
                    {
                        iMsg lastPCHMsg = ChargeStatusMsgs.Last();
                        // The last charge-status packet's tdelay_2 element supplies tdelay. If
                        // that element is missing, the dereference throws and the catch block
                        // reports subtest 1 as INCOMPLETE.
                        QIMsgElement tdelayelement = (lastPCHMsg as QIMsg).iMsgElements.Find(x => x.msgDecoded.Equals(MsgDecodedEnum.tdelay_2));
                        tdelay = tdelayelement.DecodedVal;
                        ObjComm.objhelper.UpdateTestResultswithMapping(test1_subtest3, lastPCHMsg as QIMsg, "Measured tdelay is " + tdelay.ToString("0.###") + "ms");
                    }
                    // tdelay is a measurement, so this subtest passes on both branches.
                    test1_subtest3.UpdateTestResult(TestResult.PASS);
                    testobj.AddTest(test1_subtest3, true);
                    #endregion tdelay

                    #region  minimum CE data packets count   
                    List<iMsg> controlErrorMsgs = CE_PCH.FindAll(x => x.msgType == MsgType.Control_Error) ?? new List<iMsg>();

                    List<iMsg> controlError_Dplus0_msgs = new List<iMsg>();
                    string finalMesg = "";
                    // Example: with 250 CE packets the subtest passes and only the first 200 go to
                    // the timing check. With 150, it is INCOMPLETE and all 150 are used. The
                    // mapping still spans every logged CE packet.
                    if (controlErrorMsgs.Count < minCEPacketsLoggedinHistory_min)
                    {
                        controlError_Dplus0_msgs = controlErrorMsgs.ToList<iMsg>();
                        test1_subtest4.UpdateTestResult(TestResult.INCOMPLETE);
                        finalMesg = string.Format("TPT logged {0} CE data packets", controlErrorMsgs.Count);
                    }
                    else
                    {
                        controlError_Dplus0_msgs = controlErrorMsgs.Take(minCEPacketsLoggedinHistory_min).ToList();
                        test1_subtest4.UpdateTestResult(TestResult.PASS);
                        finalMesg = string.Format("TPT logged more than {0} CE data packets", minCEPacketsLoggedinHistory_min);
                    }

                    // With no CE packet logged there is nothing to map, so only the description is set.
                    if (controlErrorMsgs.Count > 0)
                        ObjComm.objhelper.UpdateTestResultswithMapping(test1_subtest4, controlErrorMsgs.First().GlobalPktIndex, controlErrorMsgs.First().dStartTime, controlErrorMsgs.Last().dStopTime, finalMesg);
                    else
                        test1_subtest4.UpdateTestDesc(finalMesg);
                    testobj.AddTest(test1_subtest4, true);
                    #endregion minimum CE data packets count

                    // Runs after the CE count so it can use the selected CE list, the FSK packets,
                    // the chosen tdelay and a flag fixed at true. Nothing here sets subtest 2's
                    // result before it is added.
                    ObjComm.objhelper.UpdateTdelay_MinMAx(test1_subtest2, controlError_Dplus0_msgs, CE_PCH, tdelay, isaHistort_isBroken);

                    testobj.AddTest(test1_subtest2, true);

                    #region Save tdelay & Tcontol
                    if (isQAModetest == true)
                    {
                        // The file goes under DirTempreport in a ReferenceData folder and is named
                        // after the test case's short name. StreamWriter replaces any existing
                        // file, and a missing folder throws into the catch block.
                        string tdelayandTControl_file = FWAppObj.FWHost.DirTempreport + "\\ReferenceData\\" + EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum) + "_tdelay_tcontrol.csv";
                        using (StreamWriter writer = new StreamWriter(tdelayandTControl_file))
                        {
                            // The header row comes first, followed by the text accumulated in
                            // tDelay_tControl.
                            writer.WriteLine("Control Error Stop time (sec), Next Data packet Start time (sec), tdelay_tcontrol (sec)");
                            writer.WriteLine(tDelay_tControl);
                        }


                    }
                    #endregion
                }
                else
                {
                    // No narrowed range was found, so only the fallback subtest 1 is added.
                    test1_subtest1.UpdateTestResult(TestResult.INCOMPLETE);
                    test1_subtest1.UpdateTestDesc("TPT didn't logged Control error packet");
                    testobj.AddTest(test1_subtest1, true);
                }

            }
            catch (Exception ex)
            {
                // The catch also adds subtest 1 as INCOMPLETE, and subtests added before the
                // exception remain in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodInfo.GetCurrentMethod().Name, ex));
                test1_subtest1.UpdateTestResult(TestResult.INCOMPLETE);
                test1_subtest1.UpdateTestDesc("Could not validate complete messages, Verify the setup and rerun");
                testobj.AddTest(test1_subtest1, true);
            }
            return retVal;
        }

        /// <summary>
        /// Builds the status message waitforvalidMsgs uses: one Control_Error element with texts
        /// for the packet having been received and not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            StatusMessageElement CE_Packt = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.StateTransitionReason);
            CE_Packt.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            CE_Packt.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            statusMsgs.Add(CE_Packt);

            return new StatusMessage(statusMsgs, 1);
        }
    }
}
