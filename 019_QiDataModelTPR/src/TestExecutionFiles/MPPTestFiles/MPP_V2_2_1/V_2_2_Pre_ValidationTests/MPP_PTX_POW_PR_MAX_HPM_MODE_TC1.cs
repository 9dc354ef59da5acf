/*
 * Runs one captured charging session and reports a maximum-power figure derived from Qi packet
 * traffic, as information rows only. ExecuteTestcase drives the session through ObjComm between
 * Start_Service and Stop_Service, then stores the captured messages as one QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest hands the first stored helper to ValidateSubTest.
 * ValidateSubTest splits the capture at the first two Request assertions. It reads an estimated K
 * before them and an inverter voltage and a VRECT after each one, then turns these into G1, G2,
 * GHPM and PrMax rows under the main result. Every method returns false, so callers learn the
 * outcome only through TestResultObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.V_2_2_Pre_ValidationTests
{

    public class MPP_PTX_POW_PR_MAX_HPM_MODE_TC1 : TCExecutionAbstract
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
        /// Must run before ValidateTest, because this is the only method in the class that adds to
        /// qIvalidationhelpers. When the test is not selected, the service is still started and
        /// stopped but nothing is captured, so ValidateTest later reports CAPTURE_ERR.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool flag = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Medium;
                ObjComm.startTestCase_MPP_25W(3, coilType, MPP_TestCase_Phase_25W.Charge, true, true, null, 0, 0, false, true);
                // These UI actions should be placed  @ place of execution of 
                // Test cases, such that which testing is going to be run
                // These UI actions are availble in 
                // Global functions
                // MPP_ModuleAbstract
                ObjComm.Pol_UserInteractions(TestAction.Placement_Action, CoilType.Small, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Removal_Action, coilType, true, true);
                // Getupdatedmsgs below is read only after this wait returns, so the stored capture
                // covers both user actions above.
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
        /// Only the first stored helper is validated, even if several were added. With none stored,
        /// ValidateSubTest is not called and the main result becomes CAPTURE_ERR.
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
                // Re-applies the TestResult the main object already holds once ValidateSubTest has
                // added its rows; the value itself is not changed here.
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
        /// On success, adds three RAW_INFO rows (G1/G2, GHPM, PrMax) under testobj. At the first
        /// missing packet or value it adds only the G1/G2 row, with a description of what was
        /// missing, and stops. Every search is placed relative to the first two Request assertions:
        /// assertion 0 opens the first measurement window, and assertion 1 closes it and opens the
        /// second.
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
                QiDataResultsModel.QITestResult QiVrectTest = new QiDataResultsModel.QITestResult($" : Caluclated G1, G2. [ G1=VRECT1/VINV1, G2=VRECT2/VINV2 ] ", 1);
                QiDataResultsModel.QITestResult QiKestTest = new QiDataResultsModel.QITestResult($" : Caluclated GHPM= [GHPM_CO * GHPM_C1 * G2]", 2);
                QiDataResultsModel.QITestResult QiPrMaxTest = new QiDataResultsModel.QITestResult($" : Caluclated PrMax = min(max(146.18 * GHPM - 123.3),20),25)", 3);

                // Assertions are used in capture order. Only the first two are read, and any later
                // ones are ignored.
                List<AssersionMsg> requestAssertionTimes = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.Request);

                // With fewer than two assertions there is no second window, so only the
                // power-transfer message is reported.
                if (requestAssertionTimes.Count >= 2)
                {
                    //First measure K Estimated
                    QIMsg getKEstimated =
                        QiPktData.qIMsgs.FindLast(x =>
                            x.iMsgInd < requestAssertionTimes[0].iMsgInd
                            && x.msgType == MsgType.Get_Request
                            && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GET_ParamID) != null
                            && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GET_ParamID).DecodedVal == 0x07);


                    // getKEstimated is the last GET with ParamID 0x07 before the first assertion,
                    // which is the one nearest to it. In each predicate the ParamID null check
                    // comes before the DecodedVal read, so messages without that element are
                    // skipped instead of throwing.
                    if (getKEstimated != null)
                    {
                        // The response is searched from the GET to the end of the capture, with no
                        // upper bound, and must carry RESP_PTX_estimated_K.
                        QIMsg DIMSOKEstimated = ObjComm.obj_MPPhelper.GetQImessageResponse(
                                                     QiPktData.qIMsgs.FindAll(x =>
                                                         x.iMsgInd >= getKEstimated.iMsgInd)
                                                         , getKEstimated
                                                         , MsgDecodedEnum.RESP_PTX_estimated_K);
                        if (DIMSOKEstimated != null)
                        {
                            // K is kept unrounded. It is printed in the G1/G2 row text and later
                            // chooses the GHPM coefficients.
                            double KEstimatedMsgResponse = DIMSOKEstimated.iMsgElements.GetMsgElement(MsgDecodedEnum.RESP_PTX_estimated_K).DecodedVal;
                            // retrieve GET[Inverter] packet after the first assertion
                            QIMsg QiPllPacket1 = QiPktData.qIMsgs.Find(x =>
                                x.iMsgInd > requestAssertionTimes[0].iMsgInd
                                && x.msgType == MsgType.Get_Request
                                && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GET_ParamID) != null
                                    && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GET_ParamID).DecodedVal == 2
                                && x.iMsgInd < requestAssertionTimes[1].iMsgInd);

                            // Packet 1 is the first ParamID-2 GET strictly between the two
                            // assertions by message index. Packet 2 is the first such GET after
                            // the second assertion, with no upper limit.
                            QIMsg QiPllPacket2 = QiPktData.qIMsgs.Find(x =>
                                x.iMsgInd > requestAssertionTimes[1].iMsgInd
                                && x.msgType == MsgType.Get_Request
                                && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GET_ParamID) != null
                                    && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GET_ParamID).DecodedVal == 2);

                            if (QiPllPacket1 != null && QiPllPacket2 != null)
                            {
                                // The first response is looked for only from packet 1 up to packet
                                // 2, so a reply arriving after packet 2 is not matched to packet
                                // 1. The second search has no upper bound.
                                QIMsg GetResponse1PTXInvVoltage = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs.FindAll(x =>
                                                                             x.iMsgInd >= QiPllPacket1.iMsgInd && x.iMsgInd < QiPllPacket2.iMsgInd),
                                                                      QiPllPacket1, MsgDecodedEnum.SysOpPTxInVOK);
                                QIMsg GetResponse2PTXInvVoltage= ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs.FindAll(x =>
                                                                    x.iMsgInd >= QiPllPacket2.iMsgInd),
                                                             QiPllPacket2, MsgDecodedEnum.SysOpPTxInVOK);

                                if (GetResponse1PTXInvVoltage != null && GetResponse2PTXInvVoltage != null)
                                {
                                    // VINV1 and VINV2 stay unrounded and become the divisors for
                                    // G1 and G2.
                                    double val_SysOpPTxInVOK1 = GetResponse1PTXInvVoltage.iMsgElements.GetMsgElement(MsgDecodedEnum.SysOpPTxInVOK).DecodedVal;
                                    double val_SysOpPTxInVOK2 = GetResponse2PTXInvVoltage.iMsgElements.GetMsgElement(MsgDecodedEnum.SysOpPTxInVOK).DecodedVal;


                                    // Unlike the GET searches, these compare dStartTime instead of
                                    // iMsgInd. VRECT1 comes from the first FOD_0 strictly between
                                    // the two assertion times, and VRECT2 from the first FOD_0
                                    // after the second assertion.
                                    QIMsg GetResponsetoVrect1 = QiPktData.qIMsgs.Find(x => x.dStartTime > requestAssertionTimes[0].dStartTime && x.msgType == MsgType.FOD_0 &&
                                                                    x.dStartTime < requestAssertionTimes[1].dStartTime);
                                    QIMsg GetResponsetoVrect2 = QiPktData.qIMsgs.Find(x => x.dStartTime > requestAssertionTimes[1].dStartTime && x.msgType == MsgType.FOD_0);

                                    if (GetResponsetoVrect1 != null && GetResponsetoVrect2 != null)
                                    {
                                        double val_PTrxVRect1 = GetResponsetoVrect1.iMsgElements.GetMsgElement(MsgDecodedEnum.PTrxVRect).DecodedVal;
                                        double val_PTrxVRect2 = GetResponsetoVrect2.iMsgElements.GetMsgElement(MsgDecodedEnum.PTrxVRect).DecodedVal;

                                        // Both VRECT values must be strictly positive; otherwise
                                        // the description-only branch below is taken.
                                        if ((val_PTrxVRect1 > 0) && (val_PTrxVRect2 > 0))
                                        {
                                            val_PTrxVRect1 = Math.Round(val_PTrxVRect1, 3);
                                            val_PTrxVRect2 = Math.Round(val_PTrxVRect2, 3);

                                            // L14(Calculation)-Grid Voltages- G1 and G2
                                            double GridVoltageG1 = Math.Round(val_PTrxVRect1 / val_SysOpPTxInVOK1, 3);
                                            // Each gain is the rounded VRECT divided by the
                                            // unrounded inverter voltage, rounded again to three
                                            // places. For example, VRECT2 9.0 and VINV2 10.0 give
                                            // G2 0.9.
                                            double GridVoltageG2 = Math.Round(val_PTrxVRect2 / val_SysOpPTxInVOK2, 3);

                                            QiVrectTest.UpdateTestResult(TestResult.RAW_INFO);
                                            // The G1/G2 row is mapped to the first inverter
                                            // response's packet index and to the start times of
                                            // both inverter responses. Its text lists every input,
                                            // so the later rows can be checked by hand.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QiVrectTest, GetResponse1PTXInvVoltage.GlobalPktIndex,
                                                                                GetResponse1PTXInvVoltage.dStartTime, GetResponse2PTXInvVoltage.dStartTime,
                                                                   $"G1= {GridVoltageG1}V, G2= {GridVoltageG2}V, VRECT1= {val_PTrxVRect1}V, VRECT2= {val_PTrxVRect2}V, VINV1= {val_SysOpPTxInVOK1}V, VINV2= {val_SysOpPTxInVOK2}V, kest= {KEstimatedMsgResponse}");
                                            testobj.AddTest(QiVrectTest, true);

                                            double GHPM_CO = 0;
                                            double GHPM_C1 = 0;
                                            
                                            // K above 0.8 selects 1.049 and 1.053, and K at or
                                            // below 0.8 selects 0.996 and 1.015. For K 0.85 and G2
                                            // 0.9, GHPM = 1.049 * 1.053 * 0.9 = 0.9941, rounded to
                                            // 0.994.
                                            GHPM_CO = (KEstimatedMsgResponse > 0.8) ? 1.049 : 0.996;
                                            GHPM_C1 = (KEstimatedMsgResponse > 0.8) ? 1.053 : 1.015;
                                            // L18 Calculation
                                            double Calc_GNPM = Math.Round(GHPM_CO * GHPM_C1 * GridVoltageG2, 3);

                                            QiKestTest.UpdateTestDesc($"GHPM= {Calc_GNPM}", -1);
                                            QiKestTest.UpdateTestResult(TestResult.RAW_INFO);
                                            testobj.AddTest(QiKestTest, true);

                                            //L20 Calculation
                                           // Q and L- notation
                                            double PMaxPower = Math.Min(Math.Max(146.18 * Calc_GNPM - 123.3, 20), 25);
                                            // PrMax is 146.18 * GHPM - 123.3, clamped to 20..25
                                            // and not rounded. GHPM 0.994 gives about 22.003. With
                                            // K 0.5 and G2 0.95, GHPM is 0.960 and the raw 17.03
                                            // is raised to 20.
                                            QiPrMaxTest.UpdateTestResult(TestResult.RAW_INFO);
                                            QiPrMaxTest.UpdateTestDesc($"PrMax= {PMaxPower}", -1);
                                            testobj.AddTest(QiPrMaxTest, true);
                                        }
                                        else
                                        {
                                            // Failure rows get only a description: their result is
                                            // not set to RAW_INFO, and the GHPM and PrMax rows are
                                            // not added.
                                            QiVrectTest.UpdateTestDesc((val_PTrxVRect1 < 0 && val_PTrxVRect2 < 0) ? "Unable to measure VRECT1 and VRECT2" :
                                                                                    "Unable to measure " + ((val_PTrxVRect1 < 0) ? "VRECT1" : "VRECT2"), -1);
                                            testobj.AddTest(QiVrectTest, true);
                                        }
                                    }
                                    else
                                    {
                                        // The first message is used whenever the first FOD_0 is
                                        // missing, including when both are missing.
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
                                                                 "GET[Inverter]-" + ((QiPllPacket1 == null)? "1" : "2") + " not observed", -1);
                                testobj.AddTest(QiVrectTest, true);
                            }
                        }
                        else
                        {
                            // The K request was seen, but no response carrying the estimated K
                            // followed it.
                            QiVrectTest.UpdateTestDesc("Expected response for GET[PTx Estimated K] not observed", -1);
                            testobj.AddTest(QiVrectTest, true);
                        }
                    }
                    else
                    {
                        // No ParamID 0x07 GET appears before the first assertion.
                        QiVrectTest.UpdateTestDesc("GET[PTx Estimated K] not observed", -1);
                        testobj.AddTest(QiVrectTest, true);
                    }
                }
                else
                {
                    QiVrectTest.UpdateTestDesc($"Power transfer not stabilized", -1);
                    testobj.AddTest(QiVrectTest, true);
                }

            }
            catch (Exception ex)
            {
                // Any exception ends validation here. Rows already added to testobj stay, and the
                // log entry is tagged with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }

            // Always false; the outcome lives only in the rows added to testobj.
            return flag;
        }
    }
}
