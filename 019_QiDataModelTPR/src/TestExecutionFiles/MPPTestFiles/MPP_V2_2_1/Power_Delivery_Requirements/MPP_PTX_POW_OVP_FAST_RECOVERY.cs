/*
 * Runs the OVP fast recovery check: MPP 25W test case 5 on the 100 W test coil through the power
 * measurement phase, for the sub-test picked from the test case enum, then counts the XCE packets
 * the PTx sends during a load dump. ExecuteTestcase asks the operator to mate at r = 0 mm, z = 0
 * mm. It collects an execution result into executionResult through
 * waitforvalidMsgs_Fast_recovery_V_2_2 and stores the captured messages. ValidateSubTest finds the
 * static 400 mA load assertion and the PPM_INIT assertions. It passes them, with the sub-test's
 * XCE count limit, to verify_OVP_XCE_Count_DuringLoadDump.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_OVP_FAST_RECOVERY : TCExecutionAbstract
    {
        /// <summary>
        /// Filled through the out parameter of waitforvalidMsgs_Fast_recovery_V_2_2, and added to
        /// the reported results only when no maximum gain position was observed.
        /// </summary>
        private QITestResult executionResult = new QITestResult();
        /// <summary>
        /// Passed unchanged to verify_OVP_XCE_Count_DuringLoadDump together with the expected XCE
        /// count.
        /// </summary>
        private int XCECountignore = 5;
        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                {
                    CoilType coil = CoilType._100WTestCoil;
                    //15=load power limiting // 16= Overload
                    int testID = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                    ObjComm.startTestCase_MPP_25W(5, coil, (int)MPP_TestCase_Phase_25W.PowerMeasurement,itestId:testID);

                    ObjComm.Pol_UserInteractions(TestAction.ReducePowerAndIdle, coil);
                    // The returned dialog result is not checked; only an OK button is offered.
                    var result = FWAppObj.FWHost.ShowMessage("Click OK, then mate the PTx DUT and the TPR at position r = 0 mm, z = 0 mm.","","" ,MessageBoxButtons.OK, MessageBoxIcon.Information);

                    ObjComm.Pol_UserInteractions(TestAction.MatePosSet1, coil, true, true, true);
                    ObjComm.waitforvalidMsgs_Fast_recovery_V_2_2(out executionResult, testCase.TestDetailsfromSpecVersion._testID, 10, 600, ObjComm.iFWmsupdateCount, new StatusMessage());

                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown, coil));
                }
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Not_Evaluated);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return bRetVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Calculate XCE data packet count", 1);
            try
            {
                // QIHelper.MaximumGainPosition_25W is shared static state, read here and again in
                // the finally block; -1 means no Zmax gain position was observed, and then no XCE
                // evaluation is attempted.
                if (QIHelper.MaximumGainPosition_25W == -1)
                {
                    itest3.UpdateTestResult(TestResult.Not_Evaluated);
                    itest3.UpdateTestDesc("Zmax_gain position not observed, please re-run this test case", -1);
                }
                else
                {

                    testCase.AddtestDependencyFields(TestDependencyFields.MaximumGainPosition.ToString(), QIHelper.MaximumGainPosition_25W);
                    double ExpectedLoad = 400.0;
                    // FindLast picks the most recent static-load silence assertion whose load
                    // value equals exactly 400.0; an assertion at any other load does not match.
                    AssersionMsg XCEIdeal = QiPktData.FWassersionMsgs.FindLast(x => x.msgCategory == MsgCategory.VERIFY_SILENT_WITH_LOAD && x.EloadValue == ExpectedLoad && x.eloadMode == EloadMode.STATIC);
                    var FWassersionMsgsall = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.PPM_INIT);
                    if (XCEIdeal == null)
                    {
                        string StrPDR = $"TPR did not load current to 400mA within 50us of the last XCE packet";
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest3, TestResult.Not_Evaluated, StrPDR, FWassersionMsgsall.FirstOrDefault());
                    }
                    else if (FWassersionMsgsall?.Count < 2)//i.e:(j-a)<2 25w use something
                    {
                        // FindAll returns a list, so with fewer than two PPM_INIT assertions this
                        // separates the case of none from the case of exactly one, each with its
                        // own Not_Evaluated description.
                        var strppms = FWassersionMsgsall == null || FWassersionMsgsall.Count == 0 ? "control does not stabilizes." : "Control does not stabilize during load dump";
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest3, TestResult.Not_Evaluated, strppms, FWassersionMsgsall.FirstOrDefault());
                    }
                    else
                    {
                        ObjComm.obj_MPPhelper.verify_OVP_XCE_Count_DuringLoadDump(QiPktData.qIMsgs, itest3, XCEIdeal, FWassersionMsgsall, getXCECount(testCase.TestCaseEnum), ObjComm, XCECountignore);// -> this is for FAST RECOVERY 2.2.2 and QExT V1.9.3
                    }                  
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STDOUT, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // Runs even after an exception, so itest3 is always attached; the execution result
                // is attached as well only when the gain position is -1.
                if(QIHelper.MaximumGainPosition_25W == -1)
                    testobj.AddTest(executionResult);
                testobj.AddTest(itest3);
            }

            bool bRetVal = false;
            return bRetVal;
        }

        /// <summary>
        /// Maps the sub-test enum to the XCE count limit: 45 for the 15 W power-limit case, 15 for
        /// the overload case, and 0 for any other enum.
        /// </summary>
        public int getXCECount(ComplianceTestEnum TestcaseEnum)
        {
            int xceCnt = 0;
            if(TestcaseEnum == ComplianceTestEnum.MPP_PTX_25W_POW_OVP_FAST_RECOVERY_15W_PowerLimit)
                xceCnt = 45;
            else if(TestcaseEnum == ComplianceTestEnum.MPP_PTX_25W_POW_OVP_FAST_RECOVERY_16_OverLoad)
                xceCnt = 15;
            return xceCnt;
        }
    }
}
