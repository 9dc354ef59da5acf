/*
 * Checks how a receiver that reports restricted-mode support moves from ping into negotiation
 * during power transfer, and how long that transition takes. The constructor registers the PTX
 * negotiation packet list at low frequency, turns on a static firmware-assertion flag, and stores
 * the result of SDF_PRXSupportCLOAK_EDS for the cloak support indication in IsRestrictedSupp. When
 * that flag is false, ExecuteTestcase and ValidateTest do nothing. ValidateSubtest checks both
 * assertions and the XID packet and then takes one of two paths. An end packet whose reason
 * decodes to 11 is reported as EPT/rst. Otherwise WithOutPowerInterrup checks the ECAP, step and
 * PLAP sequence and the time from the ping preamble to the PTx ACK of SRQ/en.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using PelvoTec;
using AppFrameWork;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Power_Transfer_Phase_Test
{
  public class TD_1_10_3_8_MPP_PRX_CPX_POW_TNEGTRANSITION : iTestCase
  {
      #region Initialization
    private QI_TesterCommCfg m_ObjComm = null;
    private QiDataResultsModel.TestCaseDetails testObj = null;
    private List<QIvalidationhelper> _qivalidation = null;
    /// <summary>
    /// Read-only after construction. It gates both ExecuteTestcase and ValidateTest, so a receiver
    /// without the indication gets no service start and no result update.
    /// </summary>
    private readonly bool IsRestrictedSupp = false;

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
    /// Communicates with tester 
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

    /// <summary>
    /// List of Qi packet validation that embedds all unique packets for application over air information received during execution of this command
    /// </summary>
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
    public TD_1_10_3_8_MPP_PRX_CPX_POW_TNEGTRANSITION()
    {
        m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
        _qivalidation = new List<QIvalidationhelper>();
        List<PacketDataModel> PhaseType = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.PTX_NEGO);
        m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.LOW_FREQ, Phase_Type.Phase_PTX_NEG, PhaseType, true);
        // Static flag on MPP_Helper; it remains set for code that runs after this case.
        MPP_Helper.enableFWAssertion = true;
        IsRestrictedSupp = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.CLOAK_SUPPORT_INDICATION, null);
    }

    #endregion
    #region Main Function

    //// <summary>
    /// This is the function which is called by FW app to execute the test case.
    /// </summary>
    public bool ExecuteTestcase()
    {
        bool retvalue = false;
        if (IsRestrictedSupp)
        {
            ObjComm.Start_Service(testCase.TestId);

            int stableTimeforXcap = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The helper is built with CoilType.None here rather than with the coil type from
                // the test result.
                CoilType coil = CoilType.None;
                ObjComm.startTestCase_MPP(MPP_TestCase_Type.Type8, MPP_Helper.subTestId, AppFrameWork.MPP_TestCase_Phase_TPT.power_transfer_phase);

                ObjComm.waitforvalidMsgs(10, stableTimeforXcap, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // One helper is stored per run, and ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
        }        
        return retvalue;
    }

    //// <summary>
    /// This is the function which is called by FW app to validate the results.
    /// </summary>
    public bool ValidateTest()
    {
        bool retvalue = false;
        if (IsRestrictedSupp)
        {
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
        }
        return retvalue;
    }
    #endregion

    #region Private Function
    /// <summary>
    /// mainres1 is in the result list from the start, so a failed assertion or XID check still
    /// reports it. mainres4 is added only on the EPT/rst path, and mainres2 and mainres3 only on
    /// the other path; when the XID check fails none of these three is added. The list is merged in
    /// finally, including after early returns or a logged exception.
    /// </summary>
    public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
    {
        bool retvalue = false;
        List<QITestResult> qITestResult = new List<QITestResult>();
        try
        {
            QITestResult mainres1 = new QITestResult("Verify PRx is operating in Restricted Mode", 1);
            QITestResult mainres2 = new QITestResult("Verify Negotiation Sequence", 2);
            QITestResult mainres3 = new QITestResult("Verify Tnegtransitiontimeout [<= 1700ms]", 3);
            QITestResult mainres4 = new QITestResult("Verify EPT/rst", 4);
            qITestResult.Add(mainres1);

            AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
            AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

            int StInd = 0;
            // StInd is passed by reference through both assertion checks and the XID check, so
            // each can move the start forward. The later searches begin where the XID check left
            // it.
            int SpInd = QiPktData.tcParams.TestStopInd;

            bool result = false;
            result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(mainres1, _128kHzAssertion, ref StInd, "128kHz", true);
            if (result == false)
            {               
                return retvalue;
            }
            result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(mainres1, _360kHzAssertion, ref StInd, "360kHz", true);
            if (result == false)
            {                
                return retvalue;
            }

            result = ObjComm.obj_MPPhelper.PhyTC_ValidateMPPXIDPacket(QiPktData, mainres1, ref StInd, SpInd, 1);
            if (result == true)
            {
                //Sent EPT Packet
                QIMsg _360KHZ_EPTPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.HOST_ENDPACKET, MsgDecodedEnum.ENDPOWERTRANSFER_EPT_ResonPackContainerMsg, out QIMsgElement _128KHZ_EPTDECP, StInd, SpInd, false, MsgCategory.MSGPACKET);
                // Both a found end packet and a decoded reason of 11 are required. The
                // null-conditional yields null when the reason element is missing, and null does
                // not equal 11, so that case also falls to the negotiation path.
                if (_360KHZ_EPTPkt != null && (ObjComm.obj_MPPhelper.GetQIdecodedElement(_360KHZ_EPTPkt.iMsgElements, MsgDecodedEnum.ENDPOWERTRANSFER_EPT_ResonPackContainerMsg)?.DecodedVal == 11))
                {
                    mainres4.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(mainres4, _360KHZ_EPTPkt, $"PRx sent EPT/rst packet at {AppFrameWork.StaticHelpers.FormatTime(_360KHZ_EPTPkt.dStartTime)}");
                    qITestResult.Add(mainres4);
                }
                else
                {
                    // Without an EPT/rst packet, the case is judged on the negotiation sequence
                    // and its timing instead.
                    WithOutPowerInterrup(QiPktData, mainres2, mainres3, StInd, SpInd);
                    qITestResult.Add(mainres2);
                    qITestResult.Add(mainres3);
                }
            }
        }
        catch (Exception ex)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
        }
        finally
        {
            ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, qITestResult);
        }
        return retvalue;
    }

    #region Helper Methods

    /// <summary>
    /// Finds the first ping preamble with an index in [StInd, SpInd) and uses it as the starting
    /// point for both later checks. The timing check runs only when VerifyNegSequence returns an
    /// index other than -1, so a broken sequence leaves itest3 unset. With no ping preamble, itest2
    /// becomes NA and itest3 is likewise left unset. Exceptions are logged at Info level and not
    /// rethrown.
    /// </summary>
    private void WithOutPowerInterrup(QIvalidationhelper QiPktData, QITestResult itest2, QITestResult itest3, int StInd, int SpInd)
    {
        try
        {
            // Find returns the earliest match, so when several ping preambles fall in the window,
            // the first one is used.
            QIMsg _360NEGOPkt = (QIMsg)QiPktData.allmgs.Find(x => x.msgType == MsgType.PRMBL_DIGPING_SRC && x.iMsgInd >= StInd && x.iMsgInd < SpInd && x.msgCategory == MsgCategory.PREAMBLE);
            if (_360NEGOPkt != null)
            {
                //ECAP-->PLAP check 
                StInd = VerifyNegSequence(QiPktData, itest2, SpInd, _360NEGOPkt);
                if (StInd != -1)
                {
                    Validatetnegtransition(QiPktData, itest3, StInd, SpInd, _360NEGOPkt);
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.NA);
                itest2.UpdateTestDesc("[INC] PRx failed to send NEGO packet");
            }
        }
        catch (Exception ex)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex));
        }
    }

    /// <summary>
    /// Finds the SRQ sink packet after the PLAP index, then the PTx ACK to it, and measures from
    /// the ping preamble's stop to the ACK's stop. The time difference is scaled by 1000 into
    /// milliseconds. A preamble ending at 2.100 and an ACK ending at 3.650 give 1550 ms and PASS;
    /// an ACK at 3.900 gives 1800 ms and FAIL; exactly 1700 ms passes.
    /// </summary>
    private void Validatetnegtransition(QIvalidationhelper QiPktData, QITestResult itest3, int StInd, int SpInd, QIMsg NEGOPkt)
    {
        try
        {
            QIMsg _360SRQPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.PRMBL_BISTAT_SINK,
                MsgDecodedEnum.PRMBL_BISTAT_SINK_Resonance_Freq_360kHz, 0, out QIMsgElement _128K_SInk_SRQ_decPkt, StInd, SpInd, false, MsgCategory.MSGPACKET);
            if (_360SRQPkt != null)
            {
                // The response is searched in qIMsgs, not in allmgs, and is matched against the
                // SRQ packet found above.
                QIMsg responsePkt = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, _360SRQPkt, MsgDecodedEnum.PTX_RESPONSE_ACK, MsgDecodedEnum.PTX_RESPONSE_ACK, -1, MsgType.NONE);
                if (responsePkt != null)
                {
                    double diff = (responsePkt.dStopTime - NEGOPkt.dStopTime) * 1000;
                    if (diff <= 1700)
                        itest3.UpdateTestResult(TestResult.PASS);
                    else
                        itest3.UpdateTestResult(TestResult.FAIL);

                    // The mapping spans the same two stop times used for diff and is written on
                    // both PASS and FAIL.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, NEGOPkt.GlobalPktIndex, NEGOPkt.dStopTime, responsePkt.dStopTime, $"Measured tnegtransition: {diff}ms");
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    itest3.UpdateTestDesc("[FAIL] PTx failed to response for SRQ/en");
                }

            }
            else
            {
                itest3.UpdateTestResult(TestResult.FAIL);
                itest3.UpdateTestDesc("[FAIL] PRx failed to send SRQ/en packet");
            }
        }
        catch (Exception ex)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex));
        }
    }

    /// <summary>
    /// Walks the mandatory negotiation order, each search starting at the index of the packet found
    /// before it: ping preamble, ECAP, a step response with the five-step value, one with the
    /// three-step value, then the PLAP request. It returns the PLAP index on success and -1 when
    /// any step is missing or an exception is logged. When a step response is missing, no FAIL is
    /// set here, so itest2 keeps whatever ValidatePacket wrote.
    /// </summary>
    private int VerifyNegSequence(QIvalidationhelper QiPktData, QITestResult itest2, int SpInd, QIMsg NEGOPkt)
    {
        int retindx = -1;
        try
        {
            QIMsg PRxRequestPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.PRx_REQUEST,
                MsgDecodedEnum.PRX_REQUEST_EXT_CAP, out QIMsgElement _360PRxReqDecPkt, NEGOPkt.iMsgInd, SpInd, false, MsgCategory.PREAMBLE);
            if (PRxRequestPkt != null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, PRxRequestPkt, $"PRx ECAP packet found at {AppFrameWork.StaticHelpers.FormatTime(PRxRequestPkt.dStartTime)}");

                //Verify PRx sent NEGO Step-owki_packet 
                bool result = false;
                QIMsg PRxNegoStep5Pkt = ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.NEG_RESPONSE,
                   MsgDecodedEnum.NEG_RESPONSE_Step_OWKI_Status, (int)NegotiationSequence.FiveStep_PowerTransfer_Protocol, itest2, PRxRequestPkt.iMsgInd, SpInd, out result, "", true);
                if (result && PRxNegoStep5Pkt != null)
                {
                    result = false;
                    QIMsg PlarequestPkt = ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.NEG_RESPONSE,
                   MsgDecodedEnum.NEG_RESPONSE_Step_OWKI_Status, (int)NegotiationSequence.ThreeStep_PowerTransfer_Protocol, itest2, PRxNegoStep5Pkt.iMsgInd, SpInd, out result, "", true);
                    if (result && PlarequestPkt != null)
                    {
                        QIMsg _360NEGOPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.NEG_REQUEST,
                           MsgDecodedEnum.NEG_REQUEST_NEGOCONFIG_REQUESTED_OPERATING_FREQUENCY, out var _360Dec, PlarequestPkt.iMsgInd, SpInd, false, MsgCategory.PREAMBLE);
                        if (_360NEGOPkt != null)
                        {
                            retindx = _360NEGOPkt.iMsgInd;
                            itest2.UpdateTestResult(TestResult.PASS);
                            // The mapping spans from the ping preamble's start to the PLAP start,
                            // so the whole sequence appears as one range.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, NEGOPkt.GlobalPktIndex, NEGOPkt.dStartTime, _360NEGOPkt.dStartTime,
                                $"PRx PLAP packet found at {AppFrameWork.StaticHelpers.FormatTime(_360NEGOPkt.dStartTime)} \nMandatory negotiation sequence is Success");
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc("[FAIL] PRx failed to send PLAP packet");
                        }
                    }
                }                
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("[FAIL] PRx failed to send ECAP packet");
            }
        }
        catch (Exception ex)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex));
        }
        return retindx;
    }
    #endregion
    #endregion
  }


}
