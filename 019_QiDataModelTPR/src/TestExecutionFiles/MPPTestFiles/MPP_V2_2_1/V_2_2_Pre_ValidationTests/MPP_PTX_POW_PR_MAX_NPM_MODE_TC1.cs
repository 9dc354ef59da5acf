/*
 * Runs one captured charging session and reports a maximum-power figure as information rows only.
 * The figure comes from the rectifier-to-inverter voltage ratio seen after the second of two
 * Request assertions. ExecuteTestcase drives the session through ObjComm and stores the captured
 * messages as a QIvalidationhelper. ValidateTest passes the first stored helper to
 * ValidateSubTest. ValidateSubTest adds G1/G2, GNPM and PrMax rows to the main result, or a single
 * row describing the first missing packet. No estimated K is read: GNPM uses fixed coefficients of
 * 1, so it equals G2. Every method returns false, and results travel only through
 * TestResultObject.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.V_2_2_Pre_ValidationTests
{
    public class MPP_PTX_POW_PR_MAX_NPM_MODE_TC1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            // put pre-test-execution check if any
        }
        public override bool PreValidationCheck()
        {
            // Do not put UI actions here, noth required to be checked
            // When true - Test starts
            // When false - Test pops up a message , and doesnot start, 
            // Assumption: Here operation should be pass or fail, yes or no, 
            return true;
        }

        /// <summary>
        /// Must run before ValidateTest, because only this method fills qIvalidationhelpers. An
        /// unselected test still starts and stops the service but stores nothing, which later
        /// yields CAPTURE_ERR.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool flag = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                /* Execute usecase-1 MPP 
                Assume LightLoad >1 coilc
                Assume PLA 3*/
                CoilType coilType = CoilType.Medium;
                ObjComm.startTestCase_MPP_25W(2, coilType, MPP_TestCase_Phase_25W.Charge, true, true, null, 0, 0, false, true);
                // These UI actions should be placed  @ place of execution of 
                // Test cases, such that which testing is going to be run
                // These UI actions are availble in 
                // Global functions
                // MPP_ModuleAbstract
                ObjComm.Pol_UserInteractions(TestAction.Placement_Action, CoilType.Small, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Removal_Action, coilType, true, true);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                /*Validation part if any*/
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PtxMaxP, coilType));
            }
            // Runs whether or not the test was selected, pairing with the Start_Service call
            // above.
            ObjComm.Stop_Service(testCase.TestId);
            return flag;
        }
        
        /// <summary>
        /// Only qIvalidationhelpers[0] is validated. With none stored, CAPTURE_ERR is set and
        /// ValidateSubTest is not called.
        /// </summary>
        public override bool ValidateTest()
        {
            bool flag = false;
            if (qIvalidationhelpers.Count > 0)
            {
                /* testCase.TestResultObject is already initialized with Majorresult and Maintest description, so its possible to reuse this declaration
                 * by using timestamp , main test result etc  to display result by adding various major test result by qitest result 
                 * testobject.AddTest(qitestresultobject);
                 */
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the main object's current TestResult after ValidateSubTest has added
                // its rows, without changing the value.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.CAPTURE_ERR);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return flag;
        }

        /// <summary>
        /// On success, adds three RAW_INFO rows under testobj. At the first missing packet or value
        /// it adds only the G1/G2 row, with a description, and stops. The first two Request
        /// assertions bound both measurement windows.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;
            // These UI actions are availble in 
            // extension methods
            // Calculation should be avaulable in this file
            try
            {
                // PrMax for MPP testcase does not have PASS or FAIL status and will be displayed as information
                QiDataResultsModel.QITestResult QiVrectTest = new QiDataResultsModel.QITestResult($" : Caluclated G1, G2. [ G1=VRECT1/VINV1, G2=VRECT2/VINV2 ] ", 3);
                QiDataResultsModel.QITestResult QiKestTest = new QiDataResultsModel.QITestResult($" : Caluclated GNPM= [GNPM_CO * GNPM_C1 * G2]", 3);
                QiDataResultsModel.QITestResult QiPrMaxTest = new QiDataResultsModel.QITestResult($" : Caluclated PrMax= [GNPM ≤ 0.92: PrMax = 5, GNPM ≥ 0.98: PrMax = 20,Otherwise: PrMax = 166.67 * GNPM - 148.33] ", 3);

                // Only the first two assertions, in capture order, are used; any later ones are
                // ignored.
                List<AssersionMsg> requestAssertionTimes = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.Request);

           
                // Fewer than two assertions leave no second window, so only the power-transfer
                // message is reported.
                if (requestAssertionTimes.Count >= 2)
                {
                    // retrieve GET[Inverter] packet after the first assertion
                    QIMsg QiPllPacket1 = QiPktData.qIMsgs.Find(x =>
                                 x.iMsgInd > requestAssertionTimes[0].iMsgInd
                                    && x.msgType == MsgType.Get_Request
                                    && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GET_ParamID) != null
                                        && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GET_ParamID).DecodedVal == 2
                                    && x.iMsgInd < requestAssertionTimes[1].iMsgInd);

                    // Packet 1 is the first ParamID-2 GET strictly between the two assertions by
                    // message index, and packet 2 is the first one after the second assertion. In
                    // both predicates the null check guards the DecodedVal read.
                    QIMsg QiPllPacket2 = QiPktData.qIMsgs.Find(x =>
                                x.iMsgInd > requestAssertionTimes[1].iMsgInd
                                    && x.msgType == MsgType.Get_Request
                                    && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GET_ParamID) != null
                                        && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GET_ParamID).DecodedVal == 2);

                    if (QiPllPacket1 != null && QiPllPacket2 != null)
                    {
                        // The first response must fall between packet 1 and packet 2; the second
                        // is searched to the end of the capture.
                        QIMsg GetResponse1PTXInvVoltage = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs.FindAll(x =>
                                                                     x.iMsgInd >= QiPllPacket1.iMsgInd && x.iMsgInd < QiPllPacket2.iMsgInd),
                                                              QiPllPacket1, MsgDecodedEnum.SysOpPTxInVOK);
                        QIMsg GetResponse2PTXInvVoltage = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs.FindAll(x =>
                                                            x.iMsgInd >= QiPllPacket2.iMsgInd),
                                                     QiPllPacket2, MsgDecodedEnum.SysOpPTxInVOK);

                        if (GetResponse1PTXInvVoltage != null && GetResponse2PTXInvVoltage != null)
                        {
                            // The inverter voltages stay unrounded and serve as the divisors for
                            // G1 and G2.
                            double val_SysOpPTxInVOK1 = GetResponse1PTXInvVoltage.iMsgElements.GetMsgElement(MsgDecodedEnum.SysOpPTxInVOK).DecodedVal;
                            double val_SysOpPTxInVOK2 = GetResponse2PTXInvVoltage.iMsgElements.GetMsgElement(MsgDecodedEnum.SysOpPTxInVOK).DecodedVal;


                            // These searches use dStartTime, while the GET searches use iMsgInd.
                            // The first FOD_0 between the two assertion times supplies VRECT1, and
                            // the first FOD_0 after the second assertion supplies VRECT2.
                            QIMsg GetResponsetoVrect1 = QiPktData.qIMsgs.Find(x => x.dStartTime > requestAssertionTimes[0].dStartTime 
                                                            && x.msgType == MsgType.FOD_0 &&
                                                            x.dStartTime < requestAssertionTimes[1].dStartTime);
                            QIMsg GetResponsetoVrect2 = QiPktData.qIMsgs.Find(x => x.dStartTime > requestAssertionTimes[1].dStartTime 
                                                        && x.msgType == MsgType.FOD_0);

                            if (GetResponsetoVrect1 != null && GetResponsetoVrect2 != null)
                            {
                                double val_PTrxVRect1 = GetResponsetoVrect1.iMsgElements.GetMsgElement(MsgDecodedEnum.PTrxVRect).DecodedVal;
                                double val_PTrxVRect2 = GetResponsetoVrect2.iMsgElements.GetMsgElement(MsgDecodedEnum.PTrxVRect).DecodedVal;

                                // Both VRECT values must be strictly positive; zero or a negative
                                // value goes to the description-only branch.
                                if ((val_PTrxVRect1 > 0) && (val_PTrxVRect2 > 0))
                                {
                                    val_PTrxVRect1 = Math.Round(val_PTrxVRect1, 3);
                                    val_PTrxVRect2 = Math.Round(val_PTrxVRect2, 3);

                                    // L14(Calculation)-Grid Voltages- G1 and G2
                                    double GridVoltageG1 = Math.Round(val_PTrxVRect1 / val_SysOpPTxInVOK1, 3);
                                    // Each gain is the VRECT rounded to three places, divided by
                                    // the unrounded inverter voltage and rounded again. For
                                    // example, VRECT2 9.5 and VINV2 10.0 give G2 0.95.
                                    double GridVoltageG2 = Math.Round(val_PTrxVRect2 / val_SysOpPTxInVOK2, 3);

                                    QiVrectTest.UpdateTestResult(TestResult.RAW_INFO);
                                    // Maps the row to the first inverter response's packet index
                                    // and both responses' start times. The text lists every input,
                                    // with no K value.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QiVrectTest, GetResponse1PTXInvVoltage.GlobalPktIndex,
                                                                        GetResponse1PTXInvVoltage.dStartTime, GetResponse2PTXInvVoltage.dStartTime,
                                                       $"G1= {GridVoltageG1}V, G2= {GridVoltageG2}V, VRECT1= {val_PTrxVRect1}V, VRECT2= {val_PTrxVRect2}V, VINV1= {val_SysOpPTxInVOK1}V, VINV2= {val_SysOpPTxInVOK2}V");
                                    testobj.AddTest(QiVrectTest, true);

                                    // Both coefficients are fixed at 1, so GNPM is simply G2. For
                                    // example, G2 0.95 gives GNPM 0.95.
                                    double GHPM_CO = 1;
                                    double GHPM_C1 = 1;

                                    // L18 Calculation
                                    double Calc_GNPM = Math.Round(GHPM_CO * GHPM_C1 * GridVoltageG2, 3);

                                    QiKestTest.UpdateTestResult(TestResult.RAW_INFO);
                                    QiKestTest.UpdateTestDesc($"GNPM= {Calc_GNPM}", -1);  
                                    testobj.AddTest(QiKestTest, true);

                                    //L20 Calculation
                                    // String Representation of L20
                                    double PMaxPower;
                                    // GNPM of 0.92 or less gives 5, and 0.98 or more gives 20.
                                    // Otherwise the linear term is used, unrounded: GNPM 0.95
                                    // gives 166.67 * 0.95 - 148.33 = 10.0065.
                                    if (Calc_GNPM <= 0.92)
                                        PMaxPower = 5;
                                    else if (Calc_GNPM >= 0.98)
                                        PMaxPower = 20;
                                    else
                                        PMaxPower = 166.67 * Calc_GNPM - 148.33;

                                    // PrMax = IIf(L18 <= 0.92, [5], IIf(L18 >= 0.98, [20], [166.67 * L18 - 148.33]))
                                    // Q and L- notation
                                    QiPrMaxTest.UpdateTestResult(TestResult.RAW_INFO);
                                    QiPrMaxTest.UpdateTestDesc($"PrMax= {PMaxPower}", -1);
                                    testobj.AddTest(QiPrMaxTest, true);
                                }
                                else
                                {
                                    // Failure rows get only a description: no RAW_INFO result is
                                    // set, and the GNPM and PrMax rows are not added.
                                    QiVrectTest.UpdateTestDesc((val_PTrxVRect1 < 0 && val_PTrxVRect2 < 0) ? "Unable to measure VRECT1 and VRECT2" :
                                                                                    "Unable to measure " + ((val_PTrxVRect1 < 0) ? "VRECT1" : "VRECT2"), -1);
                                    testobj.AddTest(QiVrectTest, true);
                                }
                            }
                            else
                            {
                                // The first message is used whenever the first FOD_0 is missing,
                                // including when both are missing.
                                QiVrectTest.UpdateTestDesc(((GetResponsetoVrect1 == null) ? "PLA_2 packet not observed after power stabilization" : "PLA_2 not observed after power stabilisation in 2nd sequence"), -1);
                                testobj.AddTest(QiVrectTest, true);
                            }
                        }
                        else
                        {
                            QiVrectTest.UpdateTestDesc((GetResponse1PTXInvVoltage == null && GetResponse2PTXInvVoltage == null) ? "Expected response for GET[Inverter]-1 and GET[Inverter]-2 not observed" :
                                                                            "Expected response for GET[Inverter]-" + ((GetResponse1PTXInvVoltage == null) ? "1" : "2") + " not observed", -1);
                            testobj.AddTest(QiVrectTest, true);
                        }
                    }
                    else
                    {
                        QiVrectTest.UpdateTestDesc((QiPllPacket1 == null && QiPllPacket2 == null) ? "GET[Inverter]-1 and GET[Inverter]-2 not observed" :
                                                         "GET[Inverter]-" + ((QiPllPacket1 == null) ? "1" : "2") + " not observed", -1);
                        testobj.AddTest(QiVrectTest, true);

                    }
                }
                else
                {
                    // Reached when the capture holds fewer than two Request assertions.
                    QiVrectTest.UpdateTestDesc($"Power transfer not stabilized", -1);
                    testobj.AddTest(QiVrectTest, true);
                }

            }
            catch (Exception ex)
            {
                // Any exception ends validation here. Rows already added stay in testobj, and the
                // log entry carries the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }

            // Always false; callers read the outcome from the rows in testobj.
            return flag;
        }
    }
}
