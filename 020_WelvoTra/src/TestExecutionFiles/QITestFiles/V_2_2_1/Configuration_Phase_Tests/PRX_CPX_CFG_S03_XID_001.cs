/*
 * Checks the contents of the PRx XID data packet. Configuration section 4 is run on the responder
 * coil, and a helper class of the same name from the QI_Development helper namespace grades the
 * captured messages. ExecuteTestcase creates the helper and waits up to 120 seconds for its status
 * messages. ValidateSubtest then runs the XID packet check followed by the byte 0 check on the
 * first stored capture.
 */
using static WelvoTra.ModuleHelperTPT;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using AppFrameWork;
using WelvoTra.TestExecutionFiles.QITestFiles.CommonTCHelperClasses;
using ElteNor;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests
{   /// <summary>
    /// PRx XID contents
    /// </summary>
    class PRX_CPX_CFG_S03_XID_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Fully qualified because the helper shares this class's name; inside this class the
        /// simple name would resolve to the test class itself.
        /// </summary>
        WelvoTra.HelperMthd_TestCase.QI_Development.PRX_CPX_CFG_S03_XID_001 _helperClass = null;

        public PRX_CPX_CFG_S03_XID_001()
        {
            testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            // Built from the test case alone and recreated on every execution, so ValidateSubtest
            // must follow an execution on the same instance.
            _helperClass = new WelvoTra.HelperMthd_TestCase.QI_Development.PRX_CPX_CFG_S03_XID_001(testCase);
            this.ObjComm.Start_Service(testCase.TestId);
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.PDX_PRX_CFG,4, coilType: CoilType.RESPONDER_SIDE);
                ObjComm.waitforvalidMsgs(iEstTimeSecs: 120, iPrevIndex: ObjComm.iFWmsupdateCount, statusmsgdatalst: _helperClass.AddStatusMsgs());
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(this.testCase.TestId);
            return retValue;
        }

        public override bool ValidateTest()
        {
            bool retValue = false;
            try
            {
                if (this.qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, this.qIvalidationhelpers[0]);

                    this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
                }
                else
                {
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retValue;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            try
            {
                // The first check receives the whole validation helper and the second only its
                // message list. They run in this order, and an exception in the first skips the
                // second.
                _helperClass.VerifyXIDDataPacket(testobj, QiPktData);
                _helperClass.XIDByte0Check(testobj, QiPktData.qIMsgs);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(e));
            }
            return retValue;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }
}
