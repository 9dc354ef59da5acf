/*
 * Runs the 25W normal-operation sequence with count 6 on the DigitalPing_88mm coil and checks two
 * results from the capture. The inverter voltage reported by the PTx must not exceed 20, and the
 * gain Vrect/Vin must be at least 0.95. TR1 waits for control stabilisation, finds the last
 * Get_ModeXcap_Request whose Id_Field is 2, and reads Vin from the Status reply. TR2 reuses TR1's
 * XCE event and Vin, dividing the VrectPTx value of the next Power_Loss_Accounting_2 packet by
 * Vin. UpdateMainTestRes merges both subtests into testobj.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_Power_Mode_25W
{
    public class MPP_PTX_POWER_MODE_VIN_20V:TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The stimulus comes on before PTx power. The service is stopped whether or not the test
        /// is selected, and the return is always false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRes = false;
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                int iCnt = 6;
                CoilType currentStim = CoilType.DigitalPing_88mm;
                ObjComm.startTestCase_MPP_25W(iCnt, currentStim, MPP_TestCase_Phase_25W.Normal_Operation);

                ObjComm.Pol_UserInteractions(TestAction.StimulusON, CoilType.None, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PTX_PowerON, currentStim, true, true);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PingPTx, currentStim));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return bRes;
        }

        /// <summary>
        /// Only the first capture is validated, and with none the result is MethodError. Always
        /// returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bTestPass = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0
                    ]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.
                    TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.
                    MethodError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bTestPass;
        }

        /// <summary>
        /// The merge runs in finally, so both subtests reach testobj even if a step throws. If TR1
        /// throws, TR2 never runs and keeps its initial result. Always returns true.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QITestResult subTest_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inverter Voltage", 1);
            QITestResult subTest_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Gain G", 2);

            QIMsg GetReqInvMsg = null;
            QIMsg InvResponse = null;
            double ExpectedVin = 20.0;
            double ExpectedGain = 0.95;
            double MeasuredVin = -1.0;
            AssersionMsg XCEIdeal = null;
            try
            {
                ValidateTR1(subTest_1, QiPktData, out GetReqInvMsg, ExpectedVin, out InvResponse, out MeasuredVin, out XCEIdeal);
                // TR2 runs even when TR1 gave a MethodError; it reports a MethodError when Vin is -1.
                ValidateTR2(QiPktData, subTest_2, InvResponse, MeasuredVin, GetReqInvMsg, ExpectedGain, XCEIdeal);
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + exp);
            }
            finally
            {
                // update final results to testobj
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { subTest_1, subTest_2 });

            }
            return true;
        }

        /// <summary>
        /// Each condition assigns an out value, so the chain stops at the first missing piece and
        /// reports it as MethodError. Values set before the stop, such as XCEIdeal, still reach
        /// TR2. Vin is compared only when every piece exists.
        /// </summary>
        private void ValidateTR1(QITestResult itest1, QIvalidationhelper QiPktData, out QIMsg GetReqInvMsg, double ExpectedVin, out QIMsg InvResponse, out double MeasuredVin, out AssersionMsg XCEIdeal)
        {
            //TR_1 message
            GetReqInvMsg = null;
            InvResponse = null;
            MeasuredVin = -1.0;
            XCEIdeal = null;
            if ((XCEIdeal = VerifyControlStabilization(itest1, QiPktData)) == null)
            {
                itest1.UpdateTestResult(TestResult.MethodError);
                itest1.UpdateTestDesc("Power Control not stabilized");
            }
            else if ((GetReqInvMsg = ValidateGetReqInvVolt(QiPktData)) == null)
            {
                itest1.UpdateTestResult(TestResult.MethodError);
                itest1.UpdateTestDesc("TPR unable to send Get Inverter voltage packet");
            }
            //Validate the response and extract Vin
            else if (ValidateInvVoltQimsg(QiPktData, GetReqInvMsg, out InvResponse, out MeasuredVin) == null)
            {
                itest1.UpdateTestResult(TestResult.MethodError);
                itest1.UpdateTestDesc($"TPR did not received Inverter Voltage packet");
            }
            else
            {
                // ValidateVin returns true when Vin is above the limit, and that is the FAIL
                // branch. For example, 20.5 fails, while 19.8 and exactly 20.0 pass. On FAIL,
                // MeasuredVin still flows on to the gain check.
                if (ValidateVin(ExpectedVin, MeasuredVin))
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc($"Measured Vin {MeasuredVin}V is > {ExpectedVin}V");
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, InvResponse, $"Measured Vin {MeasuredVin}V less than or equal to {ExpectedVin}V");
                }
            }
        }

        private void ValidateTR2(QIvalidationhelper QiPktData, QITestResult itest2, QIMsg InvResponse, double MeasuredVin, QIMsg GetReqInvMsg, double ExpectedGain, AssersionMsg XCEIdeal)
        {
            //TR_2 message
            CalculateGain(QiPktData, itest2, ExpectedGain, MeasuredVin, XCEIdeal);
        }


        private QIMsg ValidateGetReqInvVolt(QIvalidationhelper QiPktData)
        {
            QIMsg GetReqInvMsg = null;
            GetReqInvMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(QiPktData.qIMsgs, MsgType.Get_ModeXcap_Request, MsgDecodedEnum.Id_Field, 2);
            return GetReqInvMsg;
        }

        /// <summary>
        /// The null-conditional lets a missing response compare as not Status. Only a Status reply
        /// yields a Vin; anything else leaves MeasuredVin at -1 and returns null.
        /// </summary>
        private QIMsg ValidateInvVoltQimsg(QIvalidationhelper QiPktData, QIMsg GetReqInvMsg, out QIMsg InvResponse, out double MeasuredVin)
        {
            MeasuredVin = -1.0;
            InvResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, GetReqInvMsg, MsgDecodedEnum.Descriptive_name_Field);
            if (InvResponse?.msgType == MsgType.Status)
            {
                MeasuredVin = InvResponse.iMsgElements.GetMsgElement(MsgDecodedEnum.Status_Inverter_Voltage).DecodedVal;
                return InvResponse;
            }
            return null;
        }

        private bool ValidateVin(double ExpectedVin, double MeasuredVin)
        {
            bool bRes = false;
            if ((MeasuredVin > ExpectedVin))
            {
                bRes = true;
            }

            return bRes;
        }

        /// <summary>
        /// Takes the phase returned by verify360PTPhase, then returns the last XCE_Event assertion
        /// that starts after that phase's first message, or null. If the phase holds no messages,
        /// First throws, and ValidateSubTest's catch logs it.
        /// </summary>
        private AssersionMsg VerifyControlStabilization(QITestResult itest1, QIvalidationhelper QiPktData)
        {
            AssersionMsg XCEIdeal = null;
            QIPhaseControl PTphase360 = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QiPktData, false, MsgType.Change_State_Request);
            if (PTphase360 != null)
            {
                XCEIdeal = QiPktData.FWassersionMsgs.FindLast(x => x.dStartTime > PTphase360.qIMsgs.First().dStartTime && x.msgType == MsgType.XCE_Event);
            }
            return XCEIdeal;
        }

        /// <summary>
        /// Both guards report MethodError before any packet search. A Vin of exactly 0 passes the
        /// MeasuredVin &lt; 0 guard, and the double division then yields infinity, or NaN when
        /// Vrect is also 0.
        /// </summary>
        private void CalculateGain(QIvalidationhelper QiPktData, QITestResult itest2, double ExpectedGain, double MeasuredVin, AssersionMsg XCEIdeal)
        {
            if (XCEIdeal == null)
            {
                itest2.UpdateTestResult(TestResult.MethodError);
                itest2.UpdateTestDesc("TPR unable to verify Gain measurement due to power Control not stabilized");
                return;
            }

            if (MeasuredVin < 0)
            {
                itest2.UpdateTestResult(TestResult.MethodError);
                itest2.UpdateTestDesc("TPR unable to verify Gain measurement due to Inverter Voltage not measured");
                return;
            }

            // Uses the first Power_Loss_Accounting_2 packet, in list order, that starts after the
            // XCE event.
            QIMsg PowLossMsgResp = QiPktData.qIMsgs.Find(s => s.dStartTime > XCEIdeal.dStartTime && s.msgType == MsgType.Power_Loss_Accounting_2);
            if (PowLossMsgResp != null)
            {
                QIMsgElement VrectMsgElement = PowLossMsgResp.iMsgElements.GetMsgElement(MsgDecodedEnum.VrectPTx);
                double MeasuredVrect = VrectMsgElement.DecodedVal;

                // For example, Vrect 19.2 over Vin 20 gives 0.96, a PASS against 0.95, while Vrect
                // 18.6 gives 0.93, a FAIL. A gain of exactly 0.95 passes.
                double gainValue = MeasuredVrect / MeasuredVin;
                //Validate the gain value
                if (gainValue >= ExpectedGain)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                }
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, PowLossMsgResp, $"Measured Vrect is {MeasuredVrect}V\n" +
                    $"Measured Vin is {MeasuredVin}V\n" +
                    $"Calculated Gain (G= Vrect/Vin) is {gainValue} : Expected >= {ExpectedGain}");
            }
            else
            {
                itest2.UpdateTestResult(TestResult.MethodError);
                itest2.UpdateTestDesc("TPR did not received Power Loss Accounting 2 packet after Control stabilize");
            }
        }
    }
}
