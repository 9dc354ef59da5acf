/*
 * Runs the magnetic-cover presence check twice, once under the MPP profile and once under EPP,
 * using one helper instance per profile. The tester is switched to EPP between the two runs and
 * back to MPP afterwards. After each run, UpdateMainTestObj points this object's ObjComm and
 * qIvalidationhelpers at the helper that just ran. isExecutionCompleted records whether the whole
 * sequence finished. ValidateTest uses it to decide whether only the EPP helper still needs
 * validation or both do, so ExecuteTestcase must run first.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_1.MCPE.Magnetic_Requirements
{
    /// <summary>
    /// MPP Magnetic cover Presence verification in default configuration (CMAG001_01)
    /// </summary>
    public class CMAG001_01_Magnetic_Cover_Presence_Check : TCExecutionAbstract
    {
        /// <summary>
        /// Becomes true only after the EPP run and the switch back to MPP both succeed. In that
        /// case the MPP result was already validated during ExecuteTestcase.
        /// </summary>
        bool isExecutionCompleted;
        public Helper_CMAG001_01_Magnetic_Cover_Presence_Check _helperObjMPP = null;
        public Helper_CMAG001_01_Magnetic_Cover_Presence_Check _helperObjEPP = null;

        public CMAG001_01_Magnetic_Cover_Presence_Check()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();

            MPP_Helper.isMultipleCondition = false;
            _helperObjMPP = new Helper_CMAG001_01_Magnetic_Cover_Presence_Check(DutProfile.MPP);
            _helperObjEPP = new Helper_CMAG001_01_Magnetic_Cover_Presence_Check(DutProfile.EPP);
            isExecutionCompleted = false;
        }

        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {
            bool status = default;
            // Both helpers share this object's test case, so whatever they record lands on the
            // same test case.
            _helperObjMPP.testCase = this.testCase;
            _helperObjEPP.testCase = this.testCase;

            var dialogResult = FWAppObj.FWHost.ShowMessage("Place the PRxDUT with the magnetic cover");

            if (dialogResult == DialogResult.OK)
            {
                _helperObjMPP.ExecuteTestcase();
                UpdateMainTestObj(DutProfile.MPP);
                // If the MPP helper skipped, or the user did not confirm the MPP-to-EPP switch,
                // nothing else runs. status stays false and isExecutionCompleted stays false, so
                // ValidateTest validates both profiles.
                if (!_helperObjMPP.isMPPSkipedExecution)
                {
                    if (_helperObjMPP.MppToEppSwitchStatus == DialogResult.OK)
                    {
                        // MPP is validated here, before the tester leaves MPP mode, because
                        // ValidateTest on a completed run validates only EPP. ReplaceTestName gets
                        // an "_MPP" suffix so the MPP debug log is told apart from the EPP one.
                        _helperObjMPP.ValidateTest();
                        CommonHelper.ReplaceTestName = $"{EnumHelper.GetTestCaseShortNameFromEnum(_helperObjMPP.testCase.TestCaseEnum)}_MPP";
                        ObjComm.DebugLogging(_helperObjMPP.testCase.DisplayName, false, DateTime.Now.ToLongTimeString(), _helperObjMPP.testCase);
                        // The outcome of this switch, and then of the switch back, becomes the
                        // method's return value.
                        status = ObjComm.objTester.ObjTesterAPI.FWSwitchConfiguration(DutProfile.EPP);
                        if (status)
                        {
                            ObjComm.DebugLogging(_helperObjEPP.testCase.DisplayName, true, DateTime.Now.ToLongTimeString(), _helperObjEPP.testCase);
                            CommonHelper.ReplaceTestName = "";
                            _helperObjEPP.testCase.BRIVATRAPlotTraceLoc = "";
                            _helperObjEPP.ExecuteTestcase();
                            UpdateMainTestObj(DutProfile.EPP);
                            // The tester is switched back to MPP so the next test case starts in
                            // MPP mode. Only if this succeeds is the run counted as completed.
                            status = ObjComm.objTester.ObjTesterAPI.FWSwitchConfiguration(DutProfile.MPP);
                            if (status)
                                isExecutionCompleted = true;
                            else
                                FWAppObj.FWHost.ShowMessage("Tester is not on MPP mode, kindly restart the tester to proceed further");
                        }
                        // This prompt appears whether or not the switch to EPP succeeded.
                        FWAppObj.FWHost.ShowMessage("Place the PRxDUT with the magnetic cover for next test exceution");
                    }
                }
            }
            return status;

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool status = default;
            if (isExecutionCompleted)
            {
                _helperObjEPP.ValidateTest();
                UpdateMainTestObj(DutProfile.EPP);
            }
            else
            {
                _helperObjMPP.ValidateTest();
                UpdateMainTestObj(DutProfile.MPP);
                _helperObjEPP.ValidateTest();
                UpdateMainTestObj(DutProfile.EPP);
            }
            return status;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
        /// <summary>
        /// Points this object's communication object and helper list at those of the chosen
        /// profile's helper, so code reading them afterwards sees that helper's capture.
        /// </summary>
        private void UpdateMainTestObj(DutProfile dutProfile)
        {
            if (dutProfile == DutProfile.EPP)
            {
                ObjComm = _helperObjEPP.ObjComm;
                qIvalidationhelpers = _helperObjEPP.qIvalidationhelpers;
            }
            else
            {
                ObjComm = _helperObjMPP.ObjComm;
                qIvalidationhelpers = _helperObjMPP.qIvalidationhelpers;
            }
        }
    }
}
