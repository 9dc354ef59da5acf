/*
 * Runs one negotiation-phase test and grades the traffic it captures. ExecuteTestcase starts the
 * service. If the case is selected, it configures the tester with the decoded request enum plus
 * two extra bytes, prompts the user actions, waits for the status condition from AddStatusMsgs,
 * and stores the captured messages as a QIvalidationhelper. ValidateTest() must run after
 * ExecuteTestcase on the same instance, because it reads the first stored helper. It then hands
 * that helper to the overload, which adds up to three sub-results to the case's result object.
 * Exceptions inside the overload are only logged, so sub-results added before the throw remain.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
internal class TD_8_3_20_TEST_PTX_CPX_NEG_S08_RCS_001 : iTestCase
{
    #region Private Member Variables

    /// <summary>
    /// Filled by the constructor from GetTesterCommCfgObject(false); every tester call and every
    /// message lookup in the validation goes through this object.
    /// </summary>
    QI_TesterCommCfg m_ObjComm = null;
    QiDataResultsModel.TestCaseDetails testObj = null;
    #endregion
    #region Public properties
    /// <summary>
    /// testCase Details for generating test report by passing list of qitest results
    /// </summary>
    public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
    /// <summary>
    /// Communication object giving access to the test communication engine functions.
    /// </summary>
    public QI_TesterCommCfg ObjComm
    {
        get { return m_ObjComm; }
        set { m_ObjComm = value; }
    }
    #endregion
    /// <summary>
    /// Holds one helper per capture; ExecuteTestcase appends to it and ValidateTest reads only
    /// index 0.
    /// </summary>
    List<QIvalidationhelper> _qivalidation = null;
    public List<QIvalidationhelper> qIvalidationhelpers
    {
        get { return _qivalidation; }
        set { _qivalidation = value; }
    }

    /// <summary>
    /// Creates the list up front so ValidateTest can read Count even when nothing was captured.
    /// </summary>
    public TD_8_3_20_TEST_PTX_CPX_NEG_S08_RCS_001()
    {

        m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
        this._qivalidation = new List<QIvalidationhelper>();
    }

    public bool ExecuteTestcase()
    {
        bool end = false;
        // Start_Service and Stop_Service bracket the run with the same TestId, and Stop_Service
        // runs even when the case is not selected.
        ObjComm.Start_Service(testCase.TestId);

        // When the case is unselected nothing is captured, so ValidateTest later finds an empty
        // list and reports NA.
        if (testCase.TestResultObject.m_IsSelected)
        {
            List<byte> addeddecodevalues = new List<byte>();
            // This assignment replaces the empty list made on the line above; the two bytes
            // appended next go after the decoded enum values in the data passed to
            // StartTestCase_V_1_3.
            addeddecodevalues = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SpecificRequest);
            addeddecodevalues.Add(0x06);
            addeddecodevalues.Add(0x00);

            ObjComm.StartTestCase_V_1_3(20, CoilType.PTU_CPX_COIL, SectionID.EXT1_EPP5, false, true, addeddecodevalues);
            ObjComm.Pol_UserInteractions(TestAction.START_TXN, CoilType.BSS_TPX_COIL);
            ObjComm.Pol_UserInteractions(TestAction.TEST_START, CoilType.PTU_CPX_COIL);
            // Waits on the condition from AddStatusMsgs; whatever Getupdatedmsgs returns
            // afterwards is wrapped and stored, complete or not.
            ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
        }
        ObjComm.Stop_Service(testCase.TestId);
        return end;
    }

    /// <summary>
    /// The empty-list branch covers both an unselected case and a run where nothing was stored.
    /// </summary>
    public bool ValidateTest()
    {
        bool end = false;
        if (qIvalidationhelpers.Count > 0)
        {
            end = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            // Re-applies the case's current result after the overload has added its sub-tests.
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
        }
        else
        {
            testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
        }
        return end;
    }

    /// <summary>
    /// Grades the capture as a nested chain. It finds the negotiation phase holding a SRQ_PING_RPR
    /// whose TX_POW_SRC decodes to 6, and locates a CLR_EN with value 49 and a SRQ_PING_RPR with
    /// value 4 in that phase. It then checks that the message right after the CLR_EN is the value-6
    /// packet and that the message after that decodes to 4, and finally grades the response to the
    /// value-6 packet. Every missing precondition ends in NA rather than FAIL.
    /// </summary>
    public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
    {

        bool end = false;

        try
        {

            QITestResult qITestneg = new QITestResult("TD_8_3_20 : Verify Negotiation Phase", 1);
            QITestResult qIstgrqtest = new QITestResult("TD_8_3_20 : Verify inserted SRQ/rcs packet", 2);
            QITestResult qITestgrqrsp = new QITestResult("TD_8_3_20 : Verify the Response of SRQ/rcs packet", 3);

            // A null result means the phase or the value-6 message was not found, which sends
            // control to the final else branch.
            QIPhaseControl qipxrSR6test = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.SRQ_PING_RPR, 6, MsgDecodedEnum.TX_POW_SRC);


            if (qipxrSR6test != null)
            {
                qITestneg.UpdateTestResult(TestResult.PASS);
                qITest.AddTest(qITestneg, true);
                QIMsg inspktneg = null;
                // Both packets only need to exist somewhere in the phase; their order is checked
                // through the immediate-next lookups below.
                QIMsg potpktneg = ObjComm.objhelper.GetExpectedQIMessage(qipxrSR6test.qIMsgs, MsgType.CLR_EN, MsgDecodedEnum.TX_POW_SRC, 49);
                QIMsg spnpktneg = ObjComm.objhelper.GetExpectedQIMessage(qipxrSR6test.qIMsgs, MsgType.SRQ_PING_RPR, MsgDecodedEnum.TX_POW_SRC, 4);

                if (potpktneg != null)
                {
                    if (spnpktneg != null)
                    {
                        // Takes the message directly after the CLR_EN packet in the phase's
                        // message list.
                        QIMsg ggpxrneg50test = ObjComm.objhelper.GetImmediateQImsg(qipxrSR6test.qIMsgs, potpktneg, true, MsgDecodedEnum.TX_POW_SRC);
                        if (ggpxrneg50test != null && ggpxrneg50test.msgType == MsgType.SRQ_PING_RPR)
                        {
                            QIMsgElement qIMsg50ele = ObjComm.objhelper.GetQIdecodedElement(ggpxrneg50test.iMsgElements, MsgDecodedEnum.TX_POW_SRC);

                            if (qIMsg50ele.DecodedVal == 6)
                            {
                                // inspktneg stays null unless this check passes, and it alone
                                // decides whether the response check below runs or reports NA.
                                inspktneg = ggpxrneg50test;
                                qIstgrqtest.UpdateTestResult(TestResult.PASS);
                                qIstgrqtest.UpdateTestDesc("SRQ/rcs is sent next immediate to GRQ packet");
                                QIMsg imsspntst1 = ObjComm.objhelper.GetImmediateQImsg(qipxrSR6test.qIMsgs, inspktneg, true, MsgDecodedEnum.TX_POW_SRC);


                                // If the following message is missing or of another type, the
                                // sub-result keeps the PASS set just above.
                                if (imsspntst1 != null && imsspntst1.msgType == MsgType.SRQ_PING_RPR)
                                {
                                    QIMsgElement qIMsgSpn = ObjComm.objhelper.GetQIdecodedElement(imsspntst1.iMsgElements, MsgDecodedEnum.TX_POW_SRC);
                                    // Links the sub-result to the follow-up packet's index and
                                    // timing before its value is checked.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIstgrqtest, imsspntst1.GlobalPktIndex, imsspntst1.dStartTime, imsspntst1.dStopTime);
                                    if (qIMsgSpn.DecodedVal == 4)
                                    {
                                        qIstgrqtest.UpdateTestResult(TestResult.PASS);
                                        qIstgrqtest.UpdateTestDesc("SRQ/rp is sent next immediate to SRQ/RCS packet");
                                    }
                                    else
                                    {
                                        qIstgrqtest.UpdateTestResult(TestResult.NA);
                                        qIstgrqtest.UpdateTestDesc("SRQ/rp is not sent next immediate to SRQ/RCS packet");
                                    }
                                }
                            }
                            else
                            {
                                qIstgrqtest.UpdateTestResult(TestResult.NA);
                                qIstgrqtest.UpdateTestDesc("SRQ/rcs is not sent next immediate to GRQ packet");
                            }
                        }
                        else
                        {
                            // When the next message is null the result is NA and no description is
                            // added.
                            qIstgrqtest.UpdateTestResult(TestResult.NA);
                            if (ggpxrneg50test != null)
                                qIstgrqtest.UpdateTestDesc("Tester sent " + (ggpxrneg50test.msgType).ToString() + " as next immediate to SRQ/en packet");

                        }
                        qITest.AddTest(qIstgrqtest, true);
                        if (inspktneg != null)
                        {
                            // The response is searched in the whole capture, not only in the
                            // negotiation phase.
                            QIMsg qispkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, inspktneg);
                            if (qispkt != null)
                            {
                                // Response types other than the ones listed here and below leave
                                // the result unchanged but still record the description and
                                // timing.
                                if (qispkt.msgType == MsgType.SRQ_ACK_CON_RSP)
                                    qITestgrqrsp.UpdateTestResult(TestResult.PASS);
                                else if (qispkt.msgType == MsgType.SRQ_PROP_DATA || qispkt.msgType == MsgType.SRQ_EN || qispkt.msgType == MsgType.NA)
                                {
                                    qITestgrqrsp.UpdateTestResult(TestResult.FAIL);
                                }

                                qITestgrqrsp.UpdateTestDesc("Response for SRQ/rcs packet is " + qispkt.msgType);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestgrqrsp, qispkt.GlobalPktIndex, qispkt.dStartTime, qispkt.dStopTime);
                            }
                            else
                            {
                                qITestgrqrsp.UpdateTestResult(TestResult.NA);
                                qITestgrqrsp.UpdateTestDesc("No response was generated for SRQ/rcs packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            qITestgrqrsp.UpdateTestDesc("Tester unable to send SRQ/rcs packet ,Verify the setup and rerun");
                            qITestgrqrsp.UpdateTestResult(TestResult.NA);
                        }
                        qITest.AddTest(qITestgrqrsp, true);

                    }
                    else
                    {
                        qIstgrqtest.UpdateTestDesc("Tester unable to send SRQ/RP packet, Verify the setup and rerun");
                        qIstgrqtest.UpdateTestResult(TestResult.NA);
                        qITest.AddTest(qIstgrqtest, true);
                    }
                }
                else
                {
                    qIstgrqtest.UpdateTestDesc("Tester unable to send General request packet,Verify the set up and rerun");
                    qIstgrqtest.UpdateTestResult(TestResult.NA);
                    qITest.AddTest(qIstgrqtest, true);

                }
            }
            else
            {
                qITestneg.UpdateTestDesc("Could not find SRQ/rcs packet");
                qITestneg.UpdateTestResult(TestResult.NA);
                qITest.AddTest(qITestneg, true);
            }
        }
        catch (Exception e)
        {
            // Logged at FINEST with the TestId; the parameterless ValidateTest still goes on to
            // re-apply the result.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FINEST, testCase.TestId + " --> ValidateTest()" + e);
        }

        return end;
    }
    /// <summary>
    /// Builds the wait condition used by ExecuteTestcase: one element expecting SRQ_PING_RPR, with
    /// the texts shown while waiting and after receipt.
    /// </summary>
    public StatusMessage AddStatusMsgs()
    {
        List<StatusMessageElement> sList = new List<StatusMessageElement>();
        StatusMessageElement item = new StatusMessageElement(MsgType.SRQ_PING_RPR, false, 1);
        item.strReceivedExpData = "Tester sent SRQ/RCS data packet.";
        item.strNotreceivedExpData = "Tester yet to send SRQ/RCS data packet, please adjust the coil!";
        sList.Add(item);
        return new StatusMessage(sList, 1);
    }
}
}
