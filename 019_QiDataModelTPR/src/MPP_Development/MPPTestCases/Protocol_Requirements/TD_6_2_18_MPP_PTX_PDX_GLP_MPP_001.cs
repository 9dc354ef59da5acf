/*
 * Captures a Qi message log with the reference P1 coil after setting spec version BPP_17, the coil
 * and major/minor version 2.0, then grades how the PTx holds up as the load is stepped to 100, 250
 * and 500 mA. ValidateSubtest anchors on the power transfer phase found from the last XPC or,
 * failing that, the last XDC assertion. It then builds an ordered array of XPC assertions,
 * together with the XIDE assertions after the phase start, so that index 0 stands for the baseline
 * and indexes 1 to 3 stand for stabilization after each load step. Each load step must appear
 * after the previous one and be followed by an XPC at its index; otherwise that step is reported
 * MANUAL and later steps are skipped. Load voltage at each stable point is checked by
 * verifyLoadVolatgeUL against 9.8–10.2 V, and after the 500 mA step the remaining power transfer
 * time is compared with 900.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using global::QiDataResultsModel;
using PelvoTec;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Protocol_Requirements
{
    /// <summary>
    /// 6.2.18	PTx should meet the LPL targets under all conditions (Informative). Test case id:TD_6_2_18_MPP_PTX_PDX_GLP_MPP_001
    /// </summary>
    public class TD_6_2_18_MPP_PTX_PDX_GLP_MPP_001 : iTestCase
    {
        #region Private Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest, which grades only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        //constructor
        public TD_6_2_18_MPP_PTX_PDX_GLP_MPP_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // An empty list makes ValidateTest report MANUAL when no capture was taken.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            // Stop_Service below is reached whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType eCoilsel = CoilType.REFERENCE_MID_POWER_P1;
                ObjComm.startTestCase_MPP(11, eCoilsel, MPP_TestCase_Phase.PTX_Only, false, false);
                // These configuration calls run after the test start and before the coil prompts,
                // so the capture is taken with the spec version, coil and protocol version set
                // here.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Spec_Version(QIAppMode.BPP_17, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(eCoilsel, false);//P1,1.5A
                m_ObjComm.objTester.ObjTesterAPI.configureMajor_MinorVersion(2, 0);
                // The user removes any coil and then places the selected one, and the capture
                // follows that placement.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.NO_COIL, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, eCoilsel, true);
                ObjComm.waitforvalidMsgs(10, 1200, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // This capture, tagged with the coil used, is the input that ValidateTest grades.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.GENERIC, eCoilsel));
            }
             
            ObjComm.Stop_Service(testCase.TestId);
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Subtests added by ValidateSubtest live on TestResultObject; its current
                // TestResult is then passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.MANUAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }
            return retValue;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bretVal = false;
            try
            {
                // All subtest records are created up front, but only the ones reached along the
                // nested path below are added to the result.
                QITestResult ClassIPtest = new QITestResult("TD_6_2_18 : Verify Power transfer phase", 1);

                QITestResult log_100mA = new QITestResult("TD_6_2_18 : Verify set load= 100mA", 1);

                //LOC3 OEPF,XIDI
                QITestResult testXIDIstabi_check = new QITestResult("TD_6_2_18 : Verify Power stabilize after 100mA", 1);
                QITestResult XIDIstabi_rect_check = new QITestResult("TD_6_2_18 : Verify Load voltage Ul after 100mA load current", 1);

                QITestResult log_250mA = new QITestResult("TD_6_2_18 : Verify set load= 250mA", 1);
                //LOC4 OEPF,XIDI
                QITestResult testOEPFI_250 = new QITestResult("TD_6_2_18 : Verify Power stabilize after 250mA", 1);
                QITestResult XIDIstabi_rect_check_2 = new QITestResult("TD_6_2_18 : Verify Load voltage Ul after 250mA load current", 1);

                //S12 : Eload: 500mA
                QITestResult log_500mA = new QITestResult("TD_6_2_18 : Verify set load= 500mA", 1);
                //LOC5 OEPF,XIDI
                QITestResult testOEPF_500 = new QITestResult("TD_6_2_18 : Verify Power stabilize after 500mA", 1);
                QITestResult testOEPF_timing = new QITestResult("TD_6_2_18 : Verify PT phase after switching highest load current", 1);
                QITestResult XIDIstabi_rect_check_3 = new QITestResult("TD_6_2_18 : Verify Load voltage Ul", 1);

                // FindLast anchors on the latest XPC and XDC assertions in the whole capture
                // rather than the earliest.
                AssersionMsg ClassLotxce = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.XPC); //checking power transfer phase was started
                AssersionMsg ClassHItxce = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.XDC); //checking power transfer phase was started

                QIPhaseControl qIPhase_PT = null;
                // XPC is tried first; XDC is used only if XPC is missing or does not yield a power
                // transfer phase.
                if (ClassLotxce != null) //order of below if conditions
                    qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, ClassLotxce, Phase_Type.Power_transfer_Phase);
                if (qIPhase_PT == null && ClassHItxce != null)
                    qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, ClassHItxce, Phase_Type.Power_transfer_Phase); //  fetching power transfer phase
                if (qIPhase_PT != null)
                {
                    //arrange all XIDE message in static array list
                    AssersionMsg[] arrXCEs = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.XPC
                    || (x.msgType == MsgType.XIDE && x.iMsgInd> qIPhase_PT.qIMsgs.First().iMsgInd)).ToArray();
                    AssersionMsg Msgxce_ideal = null;
                    // An empty array leaves Msgxce_ideal null, which falls to the MANUAL branch
                    // below.
                    if (arrXCEs !=null && arrXCEs.Length != 0)
                        Msgxce_ideal = arrXCEs[0];
                     
                    if (Msgxce_ideal != null && Msgxce_ideal.msgType == MsgType.XPC)
                    {
                        double rect_v = 0;
                        double Ccoil_v = 0;
                        double rect_i = 0;
                        double volttime = 0;
                        double durationM = 0;
                        // Reads stable rectified values around the baseline XPC start. Only rect_v
                        // and the measurement window (volttime, durationM) are used afterwards.
                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(Msgxce_ideal.dStartTime, out rect_v, out rect_i,out Ccoil_v, out volttime, out durationM,"");
                        double min_level_check, max_level_check;
                        // The limits come from the helper for a nominal 10 with tolerance 2, which
                        // the text reports as 10 ± 2% V. A value out of range gives MANUAL here,
                        // not FAIL.
                        ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(10, 2 , out min_level_check, out max_level_check);
                        ClassIPtest.UpdateTestResult(rect_v >= min_level_check && rect_v <= max_level_check ? 
                            TestResult.PASS : TestResult.MANUAL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ClassIPtest, Msgxce_ideal.GlobalPktIndex, volttime, volttime + durationM, "Measured voltage before applying 100mA load " 
                            + rect_v.FormatVolt(Units.Base, 3) + ", Limit[10 ± 2%]V");
                        testobj.AddTest(ClassIPtest); //add test to clause result
                    }
                    else
                    {
                        // A failed baseline does not stop the load stages; the 100 mA search below
                        // runs either way.
                        ClassIPtest.UpdateTestResult(TestResult.MANUAL);
                        ClassIPtest.UpdateTestDesc("Power transfer was not stabilized before Base load ramp to 50mA. Verify setup and rerun");
                        testobj.AddTest(ClassIPtest); //add test to clause result
                    }

                    /**** CHECKING FOR LOAD 100mA Start***/


                    AssersionMsg Irect_assertion = QiPktData.FWassersionMsgs.Find(x => x.eloadMode == EloadMode.ApplyLoad && x.EloadValue == 100 && x.iMsgInd > qIPhase_PT.qIMsgs.First().iMsgInd);
                    //LOC First power transfer Phase
                    if (Irect_assertion != null)
                    {
                        log_100mA.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(log_100mA, Irect_assertion, "Load current of 100mA was configured. Verify setup and rerun");
                        testobj.AddTest(log_100mA); //add test to clause result

                        // Index 1 of the array must be the XPC that shows power stabilized after
                        // the 100 mA step.
                        Msgxce_ideal = null;
                        if (arrXCEs.Length > 1)
                            Msgxce_ideal = arrXCEs[1];
                        if (Msgxce_ideal != null && Msgxce_ideal.msgType == MsgType.XPC)
                        {
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testXIDIstabi_check, Msgxce_ideal, "Power transfer stabilized after 100mA load ramp");
                            testXIDIstabi_check.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(testXIDIstabi_check); //add test to clause result

                            // checking for LOC 3A

                            var deciPcktlist = QiPktData.qIMsgs.FindLast(x => x.iMsgInd < Msgxce_ideal.iMsgInd &&  x.msgType == MsgType.Control_Error);
                            //s6 : Power Stabilized
                            if (deciPcktlist != null)
                                verifyLoadVolatgeUL(XIDIstabi_rect_check, deciPcktlist);
                            else
                            {
                                XIDIstabi_rect_check.UpdateTestDesc("CE packet not found before power stabilization for 100mA load current");
                                XIDIstabi_rect_check.UpdateTestResult(TestResult.MANUAL);
                            }
                            testobj.AddTest(XIDIstabi_rect_check); //add test to clause result
                            /** check for Eload = 250mA ***/
                            AssersionMsg Irect_assertion_2 = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > Irect_assertion.iMsgInd && x.eloadMode == EloadMode.ApplyLoad && x.EloadValue == 250);
                            //LOC 2nd Power transfer phase
                            if (Irect_assertion_2 != null)
                            {
                                log_250mA.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(log_250mA, Irect_assertion_2, "Load current  of 250mA was configured. Verify setup and rerun");
                                testobj.AddTest(log_250mA); //add test to clause result

                                Msgxce_ideal = null;
                                // Index 2 must be the XPC for stabilization after 250 mA.
                                if (arrXCEs.Length > 2)
                                    Msgxce_ideal = arrXCEs[2];
                                if (Msgxce_ideal != null && Msgxce_ideal.msgType == MsgType.XPC)
                                {
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testOEPFI_250, Msgxce_ideal, "Power transfer stabilized after 250mA load ramp");
                                    testOEPFI_250.UpdateTestResult(TestResult.PASS);
                                    testobj.AddTest(testOEPFI_250); //add test to clause result

                                    deciPcktlist = QiPktData.qIMsgs.FindLast(x => x.iMsgInd < Msgxce_ideal.iMsgInd && x.msgType == MsgType.Control_Error);
                                    //s6 : Power Stabilized
                                    if (deciPcktlist != null)
                                        verifyLoadVolatgeUL(XIDIstabi_rect_check_2, deciPcktlist);
                                    else
                                    {
                                        XIDIstabi_rect_check_2.UpdateTestDesc("CE packet not found before power stabilization for 250mA load current");
                                        XIDIstabi_rect_check_2.UpdateTestResult(TestResult.MANUAL);
                                    }
                                    testobj.AddTest(XIDIstabi_rect_check_2); //add test to clause result

                                    /****CHANGE IRECT TO 500mA***/
                                    AssersionMsg Irect_assertion_3 = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > Irect_assertion_2.iMsgInd && x.eloadMode == EloadMode.ApplyLoad && x.EloadValue == 500);
                                    //LOC 3rd Power transfer phase
                                    if (Irect_assertion_3 != null)
                                    {
                                        log_500mA.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(log_500mA, Irect_assertion_3, "Load current 500mA was configured. Verify setup and rerun");
                                        testobj.AddTest(log_500mA); //add test to clause result

                                        Msgxce_ideal = null;
                                        // Index 3 must be the XPC for stabilization after 500 mA.
                                        if (arrXCEs.Length > 3)
                                            Msgxce_ideal = arrXCEs[3];
                                        if (Msgxce_ideal != null && Msgxce_ideal.msgType == MsgType.XPC)
                                        {     
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testOEPF_500, Msgxce_ideal,"Power transfer stabilized after 500mA load ramp");
                                            testOEPF_500.UpdateTestResult(TestResult.PASS);
                                            testobj.AddTest(testOEPF_500); //add test to clause result

                                            /*S10 : Finally validating Power transfer Phase for 900s*/// 
                                            QIMsg powerTransferSendPhase = qIPhase_PT.qIMsgs.Last();
                                            // Time from the 500 mA assertion start to the stop of
                                            // the last message in the power transfer phase. An
                                            // assertion at 100 with a last stop at 950 gives 850,
                                            // which is under 900.
                                            double duration_switch = powerTransferSendPhase.dStopTime - Irect_assertion_3.dStartTime;

                                            // The timing subtest is added only when the duration
                                            // is short, as MANUAL; a duration of 900 or more adds
                                            // no timing subtest at all.
                                            if (duration_switch < 900)
                                            {
                                                testOEPF_timing.UpdateTestResult(TestResult.MANUAL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testOEPF_timing, powerTransferSendPhase.GlobalPktIndex, Irect_assertion_3.dStartTime, powerTransferSendPhase.dStopTime, "After switching to the highest Load current, power transfer did not continue for 15 minutes.");

                                                testobj.AddTest(testOEPF_timing); //add test to clause result
                                            }
                                            // Same Control_Error lookup as the earlier stages, now
                                            // taken before the 500 mA stabilizing XPC.
                                            deciPcktlist = QiPktData.qIMsgs.FindLast(x => x.iMsgInd < Msgxce_ideal.iMsgInd && x.msgType == MsgType.Control_Error);
                                            //s6 : Power Stabilized
                                            if (deciPcktlist!=null)
                                                verifyLoadVolatgeUL(XIDIstabi_rect_check_3, deciPcktlist);
                                            else
                                            {
                                                XIDIstabi_rect_check_3.UpdateTestDesc("CE packet not found before power stabilization for 500mA load current");
                                                XIDIstabi_rect_check_3.UpdateTestResult(TestResult.MANUAL);
                                            }
                                            testobj.AddTest(XIDIstabi_rect_check_3); //add test to clause result
                                        }
                                        else
                                        {
                                            // When the 500 mA stabilization is missing, both the
                                            // timing check and the load voltage check for that
                                            // step are skipped.
                                            testOEPF_500.UpdateTestResult(TestResult.MANUAL);
                                            testOEPF_500.UpdateTestDesc("Power transfer was not stabilized after load ramping to 500mA. Verify setup and rerun");
                                            testobj.AddTest(testOEPF_500);
                                        }
                                    }
                                    else
                                    {
                                        log_500mA.UpdateTestResult(TestResult.MANUAL);
                                        log_500mA.UpdateTestDesc("Load current 500 mA was not configured. Verify setup and rerun");
                                        testobj.AddTest(log_500mA); //add test to clause result
                                    }
       
                                }
                                else
                                {
                                    testOEPFI_250.UpdateTestResult(TestResult.MANUAL);
                                    testOEPFI_250.UpdateTestDesc("Power transfer was not stabilized after load ramping to 250mA. Verify setup and rerun");
                                    testobj.AddTest(testOEPFI_250);
                                }
                             }
                            else
                            {
                                log_250mA.UpdateTestResult(TestResult.MANUAL);
                                log_250mA.UpdateTestDesc("Load current of 250 mA was not configured. Verify setup and rerun");
                                testobj.AddTest(log_250mA); //add test to clause result
                            }

                        }
                        else
                        {
                            testXIDIstabi_check.UpdateTestResult(TestResult.MANUAL);
                            testXIDIstabi_check.UpdateTestDesc("Power transfer was not stabilized after the load ramp to 100 mA. Verify setup and rerun");
                            testobj.AddTest(testXIDIstabi_check); //add test to clause result
                        }

                    }
                   
                    else
                    {
                        log_100mA.UpdateTestResult(TestResult.MANUAL);
                        log_100mA.UpdateTestDesc("Load current 100 mA was not configured. Verify setup and rerun");
                        testobj.AddTest(log_100mA); //add test to clause result
                    }
                }
                else
                {
                    ClassIPtest.UpdateTestResult(TestResult.MANUAL);
                    ClassIPtest.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                    testobj.AddTest(ClassIPtest); //add test to clause result
                }

            } // try block end

            catch (Exception exception)
            {
                // Exceptions are logged; subtests added before the failure remain in the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + exception);
            }
            return bretVal;
        }
        /// <summary>
        /// Reads stable rectified values at the given Control_Error packet's start and grades
        /// rect_v against an inclusive 9.8–10.2 V. For example, 10.25 gives FAIL, unlike the
        /// baseline check, which gives MANUAL. A reading of zero or below is treated as not
        /// measured and gives MANUAL. The caller adds itest to the result after this returns.
        /// </summary>
        void verifyLoadVolatgeUL( QITestResult itest, QIMsg xceStable)
        {
            double rect_v, rect_i, durationM, volttime, Ccoil_v;


            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xceStable.dStartTime, out rect_v, out rect_i, out Ccoil_v, out volttime, out durationM,"");
            if (rect_v > 0)
            {
                itest.UpdateTestResult(rect_v >= 9.8 && rect_v <= 10.2 ? TestResult.PASS : TestResult.FAIL);
                
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, xceStable.GlobalPktIndex, volttime, volttime + durationM, "Measured load volatge Ul is " + rect_v.FormatVolt(Units.Base, 3));
            }
            else
            {
                itest.UpdateTestDesc("Unable to measure load voltage Ul");
                itest.UpdateTestResult(TestResult.MANUAL);
            }
        }
    }
}
