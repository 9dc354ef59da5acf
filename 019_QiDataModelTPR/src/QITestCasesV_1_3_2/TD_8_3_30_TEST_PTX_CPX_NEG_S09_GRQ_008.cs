/*
 * Picks a proprietary packet type that the unit under test does not support, has the tester send
 * it, and grades the unit's reply. ExecuteTestcase stores the chosen type in unSupportedProp, and
 * AddStatusMsgs and the validation overload both read that field later, so Execute must run before
 * Validate on the same instance. If no unsupported type is found, or it maps to byte 0, the case
 * is marked NA and nothing is captured, and ValidateTest() then does nothing. Validation looks for
 * the CLR_EN carrying that type's byte whose preceding SRQ_PING_RPR decodes to 2, then requires a
 * SRQ_PROP_DATA reply.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
internal class TD_8_3_30_TEST_PTX_CPX_NEG_S09_GRQ_008 : iTestCase
{
#region Private Member Variables

QI_TesterCommCfg m_ObjComm = null;
QiDataResultsModel.TestCaseDetails testObj = null;
#endregion
#region Public properties
public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
public QI_TesterCommCfg ObjComm
{
    get { return m_ObjComm; }
    set { m_ObjComm = value; }
}
#endregion
List<QIvalidationhelper> _qivalidation = null;
public List<QIvalidationhelper> qIvalidationhelpers
{
    get { return _qivalidation; }
    set { _qivalidation = value; }
}
/// <summary>
/// default(MsgType) means "none chosen"; only ExecuteTestcase sets it.
/// </summary>
private MsgType unSupportedProp = default(MsgType);

public TD_8_3_30_TEST_PTX_CPX_NEG_S09_GRQ_008()
{
    m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
    this._qivalidation = new List<QIvalidationhelper>();

}
public bool ExecuteTestcase()
{
    bool end = false;

    // The same TestId string opens and closes the service.
    ObjComm.Start_Service(testCase.TestId.ToString());
    if (testCase.TestResultObject.m_IsSelected)
    {
        unSupportedProp = ObjComm.objhelper.getUnsupportedPropPacket(LordeLix.QIHelper.supportedProps);
        // getUnsupportedPropPacket returning the default value is treated as "all proprietary
        // packets supported".
        if (unSupportedProp != default(MsgType))
        {
            List<byte> addeddecodevalues = new List<byte>();
            addeddecodevalues = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.DataModifier);
            // A transmitter byte of 0 is also treated as nothing to send, with the same NA
            // outcome.
            if (ObjComm.objhelper.getTransmitterPropByte(unSupportedProp) != 0)
            {
                addeddecodevalues.Add(ObjComm.objhelper.getTransmitterPropByte(unSupportedProp));
                // The unsupported type's byte is appended after the decoded modifier values.
                ObjComm.StartTestCase_V_1_3(30, CoilType.PTU_CPX_COIL, SectionID.EXT1_EPP5, false, true, addeddecodevalues);//GRQ
                ObjComm.Pol_UserInteractions(TestAction.START_TXN, CoilType.BSS_TPX_COIL);
                ObjComm.Pol_UserInteractions(TestAction.TEST_START, CoilType.PTU_CPX_COIL);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("BSUT Supports all Proprietary Packets");
            }
        }
        else
        {
            testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            testCase.TestResultObject.UpdateTestDesc("BSUT Supports all Proprietary Packets");
        }
    }
    ObjComm.Stop_Service(testCase.TestId.ToString());
    return end;
}

public bool ValidateTest()
{
    bool end = false;

    // An NA set by ExecuteTestcase skips validation entirely and keeps its description.
    if (testCase.TestResultObject.TestResult != TestResult.NA)
    {
        if (qIvalidationhelpers.Count > 0)
        {
            end = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
        }
        else
        {
            testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
        }
    }
    return end;
}

public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
{

    bool end = false;
    try
    {
        QITestResult qITestgrq = new QITestResult("TD_8_3_30 : Verify GRQ/Prop packet", 1);
        QITestResult qITestResp = new QITestResult("TD_8_3_30 : Verify Response of GRQ/Prop packet", 2);


        QIMsg grqPropPkt = null;
        // Candidates are CLR_EN messages whose first element's ParamValue equals the chosen type's
        // byte; each candidate needs at least one element.
        List<QIMsg> grqMsgFound = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.CLR_EN && x.iMsgElements[0].ParamValue == ObjComm.objhelper.getTransmitterPropByte(unSupportedProp));
        foreach (QIMsg grq in grqMsgFound)
        {
            // For each candidate, finds the earlier SRQ_PING_RPR transmitter message before its
            // iMsgInd. The first candidate whose TX_POW_SRC decodes to 2 wins, and later ones are
            // ignored.
            QIMsg immspn = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.SRQ_PING_RPR, MsgCategory.TRANSMITTER_MESSAGES, 0, grq.iMsgInd);

            if (immspn?.msgType == MsgType.SRQ_PING_RPR)
            {
                QIMsgElement msgEle = ObjComm.objhelper.GetQIdecodedElement(immspn.iMsgElements, MsgDecodedEnum.TX_POW_SRC);
                if (msgEle?.DecodedVal == 2)
                {
                    grqPropPkt = grq;
                    break;
                }
            }
        }


        if (grqPropPkt != null)
        {
            qITestgrq.UpdateTestResult(TestResult.PASS);
            qITestgrq.UpdateTestDesc("Tester sent GRQ/Prop data packet at " + StaticHelpers.FormatTime(grqPropPkt.dStartTime, Units.MILLI));

            // Uses the same arguments as the loop did for the chosen packet, so it returns the
            // SRQ_PING_RPR that qualified it.
            QIMsg immprevspn = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.SRQ_PING_RPR, MsgCategory.TRANSMITTER_MESSAGES, 0, grqPropPkt.iMsgInd);
            if (immprevspn.msgType == MsgType.SRQ_PING_RPR)
                qITestgrq.UpdateTestDesc("GRQ/Prop data packet is sent next immediate to SRQ/rpr packet");
            else
                qITestgrq.UpdateTestDesc("GRQ/Prop data packet is not sent next immediate to SRQ/rpr packet");

            // Links the first sub-result to the chosen GRQ packet's index and timing.
            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestgrq, grqPropPkt.GlobalPktIndex, grqPropPkt.dStartTime, grqPropPkt.dStopTime);
            qITest.AddTest(qITestgrq, true);


            if (grqPropPkt != null)
            {
                // Searches the whole capture for the reply. SRQ_PROP_DATA gives PASS, any other
                // type gives FAIL, and no reply gives NA.
                QIMsg appMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, grqPropPkt);  
                if (appMsg != null)
                {
                    if (appMsg.msgType == MsgType.SRQ_PROP_DATA)
                        qITestResp.UpdateTestResult(TestResult.PASS);
                    else
                        qITestResp.UpdateTestResult(TestResult.FAIL);

                    qITestResp.UpdateTestDesc("Response for GRQ/Prop packet is " + appMsg.msgType.ToString());
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResp, appMsg.GlobalPktIndex, appMsg.dStartTime, appMsg.dStopTime);
                }
                else
                {
                    qITestResp.UpdateTestResult(TestResult.NA);
                    qITestResp.UpdateTestDesc("No response was generated for GRQ/Prop packet");
                }
            }
            else
            {
                qITestResp.UpdateTestDesc("Tester unable to send GRQ/Prop packet ,Verify the setup and rerun");
                qITestResp.UpdateTestResult(TestResult.NA);
            }
            qITest.AddTest(qITestResp, true);
        }
        else
        {
            qITestgrq.UpdateTestDesc("Tester unable to send GRQ/Prop data packet next immediate to SRQ/rpr packet, Verfy the setup and rerun.");
            qITestgrq.UpdateTestResult(TestResult.NA);
            qITest.AddTest(qITestgrq, true);
        }
    }
    catch (Exception e)
    {
        // This log line names the case by TestCaseEnum.
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FINEST, testCase.TestCaseEnum + " --> ValidateTest()" + e);
    }
    return end;
}
/// <summary>
/// Builds the wait condition from unSupportedProp, so it is only meaningful after ExecuteTestcase
/// has chosen the type; the element expects that type.
/// </summary>
public StatusMessage AddStatusMsgs()
{
    List<StatusMessageElement> sList = new List<StatusMessageElement>();
    StatusMessageElement item = new StatusMessageElement(unSupportedProp, false, 1);
    item.strReceivedExpData = "Tester sent " + unSupportedProp.ToString() + " data packet.";
    item.strNotreceivedExpData = "Tester yet to send " + unSupportedProp.ToString() + " data packet, please adjust the coil!";
    sList.Add(item);
    return new StatusMessage(sList, 1);
}
}
}
