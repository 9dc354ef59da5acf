/*
 * Checks that the receiver ends a 128 kHz negotiation with three packets, each found after the
 * previous one: an SRQ/freqsel packet with a variable power rating, an SRQ/en packet with a 0 W
 * rating, and an EPT/rep packet whose termination cause is VALUE_12. The constructor sets
 * ObjComm's MPP helper to 128 kHz with NO_NEGOTIATION_PHASE and no expected packet list.
 * ExecuteTestcase captures one session, and ValidateSubTest walks it with a start index that moves
 * forward on each match.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using WelvoTra.MPP_Development;
using AppFrameWork;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    public class MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC2 : TCExecutionAbstract
    {
        AppFrameWork.AssersionMsg _128kHzAssertion = null;
        AppFrameWork.AssersionMsg _360kHzAssertion = null;

        public MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC2()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();

            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.fc_128kHz, Phase_Type.NO_NEGOTIATION_PHASE, null);
        }

        public override void PreExecutionCheck()
        { }

        public override bool ExecuteTestcase()
        {
            bool isTestCompleted = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            int waitTime = MPP_Development.Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.CX; 
                ObjComm.startTestCase_MPP(5, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.TPT_TEST_CASE_COMMUNICATIONS_PHASE);
                ObjComm.waitforvalidMsgs(10, waitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CompSubtestNotSpecified, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return isTestCompleted;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool flag = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Data_Incomplete_DCP_FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return flag;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;

            QITestResult itest1 = new QITestResult("Verify EPT/rep packet", 1);

            try
            {
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                // OpfreqSpInd keeps the full TestStopInd window, while SpInd may be narrowed by
                // the 360 kHz assertion.
                int OpfreqSpInd = QiPktData.tcParams.TestStopInd;

                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                bool result = false;
                result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
                if (!result)
                {
                    return flag;
                }

                // Called with an extra false argument and its result ignored; any narrowing lands
                // in SpInd only.
                ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref SpInd, "360kHz", false);

                // Checking 360kHz selcted B1:b1-b0=1
                QIMsg msg1;
                QIMsgElement SRQNegSeqElmnt1;
                // This first search uses the full window, so an SRQ/freqsel packet sent after the
                // 360 kHz assertion is still found.
                msg1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SRQ_EN, MsgDecodedEnum.POWER_RATING, VALUE.VALUE_VARIABLE, out SRQNegSeqElmnt1, StInd, OpfreqSpInd);
                if (msg1 != null)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, msg1, "PRx sent SRQ/freqsel set to 360kHz B1:b1-b0=1 at " + StaticHelpers.FormatTime(msg1.dStartTime));
                    StInd = msg1.iMsgInd;
                    // If the narrowed stop lies before the packet just found, the later searches
                    // would have no window, so it widens back. Example: TestStopInd 200, a 360 kHz
                    // assertion at 40 and an SRQ/freqsel at 55 give SpInd 40 < 55, so SpInd
                    // becomes 200.
                    if (SpInd < StInd)
                    {
                        SpInd = OpfreqSpInd;
                    }

                    // Checking 360kHz selcted B1:b1-b0=0
                    QIMsg msg;
                    QIMsgElement SRQNegSeqElmnt;
                    msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SRQ_EN, MsgDecodedEnum.POWER_RATING, VALUE.VALUE_0W, out SRQNegSeqElmnt, StInd, SpInd);
                    if (msg != null)
                    {
                        StInd = msg.iMsgInd;

                        // PASS is set at each step and overwritten by FAIL if a later packet is
                        // missing, so only the full sequence ends as PASS.
                        itest1.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, msg, "PRx terminates negotiation at 128kHz with SRQ/en Packet at " + StaticHelpers.FormatTime(msg.dStartTime));

                        // Checking  EPT/rep packet received
                        QIMsg eptResetpkt;
                        QIMsgElement eptResetElement;
                        eptResetpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.EPT_reply, MsgDecodedEnum.CAUSE_OF_TERMINATION, VALUE.VALUE_12, out eptResetElement, StInd, SpInd);
                        if (eptResetpkt != null)
                        {
                            itest1.UpdateTestResult(TestResult.PASS);

                            // qfc_TestTime_TPT_Reset takes the EPT/rep start time and is recorded
                            // only when that packet is found.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, eptResetpkt, "PRx requests re-ping using EPT/rep Packet at " + StaticHelpers.FormatTime(eptResetpkt.dStartTime));

                            // Updating Measurement .
                            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.qfc_TestTime_TPT_Reset, eptResetpkt.dStartTime));
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.FAIL);
                            itest1.UpdateTestDesc("[FAIL]:PRx failed to initiate EPT/rep request");
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        itest1.UpdateTestDesc("[FAIL]:PRx failed initiate SRQ/en reqest to end 128kHz negotiation phase");
                    }
                }
                else
                {
                    // A missing first packet is incomplete data, while a missing later packet is
                    // FAIL.
                    itest1.UpdateTestResult(TestResult.Data_Incomplete_DCP_FAIL);
                    itest1.UpdateTestDesc("[INC]:PRx failed selcted 360kHz from SRQ/freqsel packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Logger, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                List<QITestResult> testResults = new List<QITestResult>();
                testResults.Add(itest1);

                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, testResults);
            }
            return flag;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        { }
    }
}
