/*
 * Runs one MPP transmitter test and then grades the captured traffic as an ordered chain of load
 * steps. ExecuteTestcase starts the tester service and the case with a 2.5W coil in the third
 * power transfer phase. It prompts the operator, waits for messages and stores one validation
 * helper. ValidateTest hands the first helper to ValidateSubtest, which locates two phase
 * sequences and then looks for load changes of 208.3, 625, 536 and 1071 mA in that order. Each
 * change is searched only after the previous one, and a stable operating point is checked between
 * each pair; the first missing step adds its record and ends the chain.
 */
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.IO.Compression;

using QiDataResultsModel;
namespace QiDataModelTPR.MPPTestCases.Communication_Physical_Layer_requirements
{
    //TD_1_10_1: 2.5W ~ 15W response to ask modulation
    public class TD_1_10_1_MPP_PTX_ASK_DEMOD_RAC : iTestCase
    {
        /// <summary>
        /// Tester communication object behind ObjComm; the constructor fills it from
        /// GetTesterCommCfgObject, and every service, prompt and validation call goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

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
        private TestCaseDetails testObj = null;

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
        /// One captured message set per selected run of ExecuteTestcase; ValidateTest grades only
        /// the entry at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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



        /// <summary>
        /// Creates the helper list empty so ExecuteTestcase can append to it and ValidateTest can
        /// count it without a null check.
        /// </summary>
        public TD_1_10_1_MPP_PTX_ASK_DEMOD_RAC()
        {

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;

            // Started before the selection check, so the Stop_Service call below is reached
            // whether or not the test is selected.
            ObjComm.Start_Service(this.testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType BNType = CoilType.Taptic_Coil_2P5W;
                // Registers case number 1 with the 2.5W coil type and the third power transfer
                // phase before any operator prompt is shown.
                ObjComm.startTestCase_MPP(1, BNType, MPP_TestCase_Phase.MPP_3rd_Power_Transfer_Phase, true);
                // The operator is asked to load the device on the transmitter first and then to
                // place it under the coil; messages are awaited only after both prompts.
                ObjComm.Pol_UserInteractions(TestAction.LoadaTPD, CoilType.Power_Transmitter, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceUnderCoil, BNType);

                // Waits on the tester's firmware message update count; the 10 and 180 bounds are
                // passed to waitforvalidMsgs as they stand.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage());
                // Wraps the updated messages with the establish-communication subtest and the coil
                // type, so ValidateSubtest gets both phases and firmware assertion messages from
                // one object.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTX_EstablishCommunication, BNType));
            }

            ObjComm.Stop_Service(this.testCase.TestId);

            return bReturn;
        }

        /// <summary>
        /// Grades the first capture and passes the overall TestResult back through UpdateTestResult
        /// once ValidateSubtest has added its subresults.
        /// </summary>
        public bool ValidateTest()
        {
            bool bReturn = false;
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list means nothing was captured, so the case is marked NOT_EXECUTED
                // with a rerun hint rather than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }

            return bReturn;
        }

        /// <summary>
        /// Creates subresult records numbered 0 to 8 and walks a nested chain in which each level
        /// needs the one before it. A missing phase or load change adds NOT_EXECUTED, and a missing
        /// stable point adds FAIL; nothing deeper is reported after that.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bReturn = false;
            QITestResult Modulation_frames = new QITestResult("TD_1_10_1 : Establish communication with BSUT", 0);
            QITestResult ASK_response_OP = new QITestResult("TD_1_10_1 : Configure DC Load of 3.75W (Vr=12V, Iload=312.5mA)", 1);
            // Record 1 is reported with the 2.5W label, which matches the 208.3 mA value searched
            // below.
            ASK_response_OP = new QITestResult("TD_1_10_1 : Configure DC Load of 2.5W (Vr=12V, Iload=208.3mA)", 1);
            QITestResult Power_level_15_stable = new QITestResult("TD_1_10_1 : Verify power transfer reaches stable operating point", 2);

            QITestResult ASK_response_15 = new QITestResult("TD_1_10_1 : Configure DC Load of 7.5W (Vr=12V, Iload=625mA)", 3);
            QITestResult increased_power_stable = new QITestResult("TD_1_10_1 : Verify power transfer reaches stable operating point", 4);

            QITestResult ASK_response_75 = new QITestResult("TD_1_10_1 : Configure DC Load of 7.5W (Vr=14V, Iload=536mA)", 5);
            QITestResult restored_power_stable = new QITestResult("TD_1_10_1 : Verify power transfer reaches stable operating point", 6);

            QITestResult ASK_response_30 = new QITestResult("TD_1_10_1 : Configure DC Load of 15W (Vr=14V, Iload=1071mA)", 7);
            QITestResult post_power_stable = new QITestResult("TD_1_10_1 : Verify power transfer reaches stable operating point", 8);

            // Finds the first fifty-percent duty cycle phase with qualitative messages, starting
            // at index 0; its first message anchors the search for the initial load change.
            QIPhaseControl QIphase_PT_128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPP_STD_FiftyPercentDutyCycle, 0, 0, MsgType.Qualitative_UFOMessage);
            if (QIphase_PT_128 != null)
            {
                // Searches from the first phase's index onward for the quantitative sequence; its
                // messages feed every stability window below.
                QIPhaseControl QIphase_PT_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPP_STD_FiftyPercentDutyCycle, QIphase_PT_128.index, 0, MsgType.Quantitative_UFOMessage);
                if (QIphase_PT_360 != null)
                {
                    // Finding both phase sequences counts as established communication, so record
                    // 0 passes with an empty description.
                    Modulation_frames.UpdateTestResult(TestResult.PASS);
                    Modulation_frames.UpdateTestDesc("", -1);
                    testobj.AddTest(Modulation_frames);

                    string current_1 = "312.5";
                    // current_1 is only the text used in descriptions; the numeric 208.3 search
                    // value is passed separately, so both must be edited together.
                    current_1 = "208.3";
                    // Only assertion messages that start before the first message of the first
                    // phase are searched, so the initial load must be set before that phase. For
                    // example, if that first message is at 4.0 s, a 208.3 mA change at 3.2 s is
                    // found and one at 4.5 s is not.
                    AssersionMsg loadchangeMsg = ObjComm.obj_MPPhelper
                        .Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < QIphase_PT_128.qIMsgs.First().dStartTime), 208.3, EloadMode.Actual);
                    if (loadchangeMsg != null)
                    {
                        ASK_response_OP.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ASK_response_OP, loadchangeMsg, "Load current " + current_1 + "mA is applied at " + StaticHelpers.FormatTime(loadchangeMsg.dStartTime));
                        testobj.AddTest(ASK_response_OP);

                        // The 625 mA change is searched strictly after the 208.3 mA change, so an
                        // earlier 625 mA step is not accepted.
                        AssersionMsg loadchange_625mA = ObjComm.obj_MPPhelper
                        .Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime > loadchangeMsg.dStartTime), 625, EloadMode.Actual);
                        if (loadchange_625mA != null)
                        {
                            // The window is open at both ends and holds quantitative messages
                            // only. With changes at 5.0 s and 12.0 s, a message at exactly 12.0 s
                            // is excluded.
                            List<QIMsg> FilteredMessages = QIphase_PT_360.qIMsgs.FindAll(x => x.msgType == MsgType.Quantitative_UFOMessage && x.dStartTime > loadchangeMsg.dStartTime && x.dStartTime < loadchange_625mA.dStartTime);
                            // IsconsecutiveXCE gets the window with arguments 3 and 5; a result
                            // above zero is the message index of the stable point, and zero or
                            // below leads to FAIL.
                            int j = ObjComm.obj_MPPhelper.IsconsecutiveXCE(Power_level_15_stable, out _, out _, FilteredMessages, 3, 5);
                            if (j > 0)
                            {
                                Power_level_15_stable.UpdateTestResult(TestResult.PASS);
                                // j is matched against iMsgInd, not the list position; if no
                                // message in the window has that index, the PASS stands without a
                                // time mapping.
                                QIMsg pTestMessage = FilteredMessages.Find(x => x.iMsgInd == j);
                                if (pTestMessage != null)
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Power_level_15_stable, pTestMessage, "Power level stable operating point found at " + StaticHelpers.FormatTime(pTestMessage.dStartTime));
                                testobj.AddTest(Power_level_15_stable);

                                // The 625 mA record is added only after the window before it is
                                // stable, so the report lists load steps in sequence order.
                                ASK_response_15.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ASK_response_15, loadchange_625mA, "Load current " + 625 + "mA applied at " + StaticHelpers.FormatTime(loadchange_625mA.dStartTime));
                                testobj.AddTest(ASK_response_15);

                                // The 536 mA change is searched only after the 625 mA change.
                                AssersionMsg loadchange_536mA = ObjComm.obj_MPPhelper
                                .Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime > loadchange_625mA.dStartTime), 536, EloadMode.Actual);
                                if (loadchange_536mA != null)
                                {
                                    // FilteredMessages and j are reused for the window between the
                                    // 625 and 536 mA changes.
                                    FilteredMessages = QIphase_PT_360.qIMsgs.FindAll(x => x.msgType == MsgType.Quantitative_UFOMessage && x.dStartTime > loadchange_625mA.dStartTime && x.dStartTime < loadchange_536mA.dStartTime);
                                    j = ObjComm.obj_MPPhelper.IsconsecutiveXCE(increased_power_stable, out _, out _, FilteredMessages, 3, 5);
                                    if (j > 0)
                                    {
                                        increased_power_stable.UpdateTestResult(TestResult.PASS);
                                        pTestMessage = FilteredMessages.Find(x => x.iMsgInd == j);
                                        if (pTestMessage != null)
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(increased_power_stable, pTestMessage, "Power level stable operating point found at " + StaticHelpers.FormatTime(pTestMessage.dStartTime));
                                        testobj.AddTest(increased_power_stable);

                                        ASK_response_75.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ASK_response_75, loadchange_536mA, "Load current " + 536 + "mA applied at " + StaticHelpers.FormatTime(loadchange_536mA.dStartTime));
                                        testobj.AddTest(ASK_response_75);

                                        // The 1071 mA change is searched only after the 536 mA
                                        // change and is the last load step in the chain.
                                        AssersionMsg loadchange_1071mA = ObjComm.obj_MPPhelper
                                        .Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime > loadchange_536mA.dStartTime), 1071, EloadMode.Actual);
                                        if (loadchange_1071mA != null)
                                        {
                                            // This window runs between the 536 and 1071 mA changes
                                            // and is checked with the same 3 and 5 arguments.
                                            FilteredMessages = QIphase_PT_360.qIMsgs.FindAll(x => x.msgType == MsgType.Quantitative_UFOMessage && x.dStartTime > loadchange_536mA.dStartTime && x.dStartTime < loadchange_1071mA.dStartTime);
                                            j = ObjComm.obj_MPPhelper.IsconsecutiveXCE(restored_power_stable, out _, out _, FilteredMessages, 3, 5);
                                            if (j > 0)
                                            {
                                                restored_power_stable.UpdateTestResult(TestResult.PASS);
                                                pTestMessage = FilteredMessages.Find(x => x.iMsgInd == j);
                                                if (pTestMessage != null)
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(restored_power_stable, pTestMessage, "Power level stable operating point found at " + StaticHelpers.FormatTime(pTestMessage.dStartTime));
                                                testobj.AddTest(restored_power_stable);

                                                ASK_response_30.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ASK_response_30, loadchange_1071mA, "Load current " + 1071 + "mA applied at " + StaticHelpers.FormatTime(loadchange_1071mA.dStartTime));
                                                testobj.AddTest(ASK_response_30);

                                                // The last window has no upper bound and takes every
                                                // quantitative message after the 1071 mA change.
                                                FilteredMessages = QIphase_PT_360.qIMsgs.FindAll(x => x.msgType == MsgType.Quantitative_UFOMessage && x.dStartTime > loadchange_1071mA.dStartTime);
                                                j = ObjComm.obj_MPPhelper.IsconsecutiveXCE(post_power_stable, out _, out _, FilteredMessages, 3, 5);
                                                if (j > 0)
                                                {
                                                    post_power_stable.UpdateTestResult(TestResult.PASS);
                                                    pTestMessage = FilteredMessages.Find(x => x.iMsgInd == j);
                                                    if (pTestMessage != null)
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(post_power_stable, pTestMessage, "Power level stable operating point found at " + StaticHelpers.FormatTime(pTestMessage.dStartTime));
                                                    testobj.AddTest(post_power_stable);
                                                }
                                                else
                                                {
                                                    // With no stable point after the final step, the
                                                    // case fails on record 8 while the earlier passes
                                                    // remain.
                                                    post_power_stable.UpdateTestResult(TestResult.FAIL);
                                                    post_power_stable.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun", -1);
                                                    testobj.AddTest(post_power_stable);
                                                }
                                            }
                                            else
                                            {
                                                restored_power_stable.UpdateTestResult(TestResult.FAIL);
                                                restored_power_stable.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun", -1);
                                                testobj.AddTest(restored_power_stable);
                                            }
                                        }
                                        else
                                        {
                                            // A missing load change is treated as a setup problem
                                            // (NOT_EXECUTED), whereas a missing stable point after
                                            // a change counts as FAIL.
                                            ASK_response_30.UpdateTestResult(TestResult.NOT_EXECUTED);
                                            ASK_response_30.UpdateTestDesc("Load current 1071mA was not applied, verify setup and rerun", -1);
                                            testobj.AddTest(ASK_response_30);
                                        }
                                    }
                                    else
                                    {
                                        increased_power_stable.UpdateTestResult(TestResult.FAIL);
                                        increased_power_stable.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun", -1);
                                        testobj.AddTest(increased_power_stable);

                                    }
                                }
                                else
                                {
                                    ASK_response_75.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    ASK_response_75.UpdateTestDesc("Load current 536mA was not applied, verify setup and rerun", -1);
                                    testobj.AddTest(ASK_response_75);
                                }

                            }
                            else
                            {
                                Power_level_15_stable.UpdateTestResult(TestResult.FAIL);
                                Power_level_15_stable.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun", -1);
                                testobj.AddTest(Power_level_15_stable);
                            }
                        }
                        else
                        {
                            ASK_response_15.UpdateTestResult(TestResult.NOT_EXECUTED);
                            ASK_response_15.UpdateTestDesc("Load current " + 625 + "mA was not applied, verify setup and rerun", -1);
                            testobj.AddTest(ASK_response_15);
                        }
                    }
                    else
                    {
                        ASK_response_OP.UpdateTestResult(TestResult.NOT_EXECUTED);
                        ASK_response_OP.UpdateTestDesc("Load current " + current_1 + "mA was not applied, verify setup and rerun", -1);
                        testobj.AddTest(ASK_response_OP);
                    }
                }
                else
                {
                    // The qualitative phase was found but no quantitative one followed it, so
                    // record 0 carries the reason and nothing further is checked.
                    Modulation_frames.UpdateTestResult(TestResult.NOT_EXECUTED);
                    Modulation_frames.UpdateTestDesc("360KHz PTPhase packet sequence was not found, Verify setup and rerun", -1);
                    testobj.AddTest(Modulation_frames);
                }
            }
            else
            {
                // Without the first phase, no load window can be anchored, so only record 0 is
                // added.
                Modulation_frames.UpdateTestResult(TestResult.NOT_EXECUTED);
                Modulation_frames.UpdateTestDesc("128KHz PTphase packet sequence was not found, Verify setup and rerun", -1);
                testobj.AddTest(Modulation_frames);
            }
            return bReturn;
        }


    }
}
