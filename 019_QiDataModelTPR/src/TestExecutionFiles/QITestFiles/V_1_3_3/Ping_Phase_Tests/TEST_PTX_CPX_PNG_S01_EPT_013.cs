/*
 * Runs a ping-phase compliance case on coil L1 and grades the packets captured during it. Unlike a
 * plain placement-then-removal run, ExecuteTestcase pauses between the two steps. If the case is
 * selected, it starts the test with the decoded byte list, waits for the AddStatusMsgs
 * expectation, and stores the updated messages as a helper. ValidateTest passes the first helper
 * to Validate812, or sets Not_Evaluated when none was stored.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests;

public class TEST_PTX_CPX_PNG_S01_EPT_013 : TCExecutionAbstract
{
    public override void PreExecutionCheck()
    {
    }

    public override bool PreValidationCheck()
    {
        return true;
    }

    public override bool ExecuteTestcase()
    {
        bool flag = false;
        // Started before the selection check and stopped at the end, so the service cycles even
        // for an unselected case.
        ObjComm.Start_Service(testCase.TestId, null, false, 223);
        if (testCase.TestResultObject.m_IsSelected)
        {
            List<byte> list = new List<byte>();
            // This case's enum entry is decoded into the byte list that configures
            // StartTestCase_V_1_3 on section 7.
            list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_013, -1);
            ObjComm.StartTestCase_V_1_3(1, CoilType.Coil_L1, SectionID.SectionID_7, false, ClearTestBeforeStart: true, list);
            ObjComm.Pol_UserInteractions(TestAction.Test_Placement, CoilType.Coil_L1);
            // Holds the device in the placed state for WaitFor(500) before removal is requested,
            // so the capture covers that interval.
            ObjComm.WaitFor(500);
            ObjComm.Pol_UserInteractions(TestAction.Test_Removal, CoilType.Coil_L1);
            // Bounded by the one-minute timing parameter and waiting on the single RX expectation
            // from AddStatusMsgs.
            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ComplianceSubtestEnum_1, CoilType.Coil_L1));
        }

        ObjComm.Stop_Service(testCase.TestId);
        return flag;
    }

    public override bool ValidateTest()
    {
        bool flag = false;
        // An empty helper list leaves nothing to grade, so the case is marked Not_Evaluated with a
        // setup hint.
        if (qIvalidationhelpers.Count > 0)
        {
            flag = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
        }
        else
        {
            testCase.TestResultObject.UpdateTestResult(TestResult.Not_Evaluated);
            testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
        }

        return flag;
    }

    public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
    {
        bool flag = false;
        try
        {
            QITestResult qITestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/ptxnfc packet");
            QITestResult qITestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);
            // Passes 14 as the value after MsgType.RX for this case; the outcome lands in
            // TestResultObject, which ValidateTest re-applies.
            ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.RX, 14, MsgDecodedEnum.VALID_PACKET_11, testCase.m_MeasurementObj);
        }
        catch (Exception ex)
        {
            // Exceptions are logged with the test ID and not rethrown.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppDebug, testCase.TestId + " --> ValidateTest()" + ex);
        }

        return flag;
    }

    public StatusMessage AddStatusMsgs()
    {
        List<StatusMessageElement> list = new List<StatusMessageElement>();
        // A single RX element with decode filter NONE, labelling the received and awaited EPT
        // packet.
        list.Add(new StatusMessageElement(MsgType.RX, false, 1, MsgDecodedEnum.NONE)
        {
            strReceivedExpData = "Tester sent EPT packet.",
            strNotreceivedExpData = "Tester yet to send EPT packet!"
        });
        return new StatusMessage(list, 1);
    }
}
