/*
 * Runs one ping-phase compliance case on coil L1 and checks the tester's packets captured during
 * it. ExecuteTestcase starts the service. Only for a selected case does it decode the case's byte
 * list, start the case, ask for placement and then removal, wait for the AddStatusMsgs
 * expectation, and save the captured messages in qIvalidationhelpers. ValidateTest grades the
 * first saved helper through ValidateSubTest, or marks the case Not_Evaluated when nothing was
 * saved.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests;

internal class TEST_PTX_CPX_PNG_S01_EPT_002 : TCExecutionAbstract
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
        // Start_Service and Stop_Service bracket the whole method, so the service is stopped
        // whether or not the selected branch ran.
        ObjComm.Start_Service(testCase.TestId, null, false, 223);
        if (testCase.TestResultObject.m_IsSelected)
        {
            List<byte> list = new List<byte>();
            // The byte list comes from this case's enum entry via EnumDecodeV_1_3 and configures
            // StartTestCase_V_1_3 on section 7 with ClearTestBeforeStart set.
            list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_002, -1);
            ObjComm.StartTestCase_V_1_3(1, CoilType.Coil_L1, SectionID.SectionID_7, false, ClearTestBeforeStart: true, list);
            ObjComm.Pol_UserInteractions(TestAction.Test_Placement, CoilType.Coil_L1);
            ObjComm.Pol_UserInteractions(TestAction.Test_Removal, CoilType.Coil_L1);
            // The wait is bounded by the one-minute timing parameter and uses the expectation from
            // AddStatusMsgs; Getupdatedmsgs then supplies the messages stored in the helper.
            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ComplianceSubtestEnum_1, CoilType.Coil_L1));
        }

        ObjComm.Stop_Service(testCase.TestId);
        return flag;
    }

    public override bool ValidateTest()
    {
        bool flag = false;
        // Only qIvalidationhelpers[0] is graded; with a count of zero the else branch records
        // Not_Evaluated and a setup hint.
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
            QITestResult qITestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/CC packet");
            QITestResult qITestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);
            // The call differs from its sibling cases only in the value 1 passed after MsgType.RX;
            // its outcome lands in TestResultObject, which ValidateTest re-applies.
            ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.RX, 1, MsgDecodedEnum.VALID_PACKET_11, testCase.m_MeasurementObj);
        }
        catch (Exception ex)
        {
            // Exceptions are logged to the debug logger with the test ID and swallowed, so
            // ValidateTest continues normally.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppDebug, testCase.TestId + " --> ValidateTest()" + ex);
        }

        return flag;
    }

    public StatusMessage AddStatusMsgs()
    {
        List<StatusMessageElement> list = new List<StatusMessageElement>();
        // A single RX element with decode filter NONE, carrying the messages for the received and
        // not-yet-received states of the EPT packet.
        list.Add(new StatusMessageElement(MsgType.RX, false, 1, MsgDecodedEnum.NONE)
        {
            strReceivedExpData = "Tester sent EPT packet.",
            strNotreceivedExpData = "Tester yet to send EPT packet!"
        });
        return new StatusMessage(list, 1);
    }
}
