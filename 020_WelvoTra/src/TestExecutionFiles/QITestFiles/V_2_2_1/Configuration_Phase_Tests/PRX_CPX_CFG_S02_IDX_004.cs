/*
 * Checks the ID data packet for spec 2.2.1. Configuration section 14 is run on the responder coil,
 * and the first captured Identification message must carry major version 2 and a minor version of
 * 0, 1 or 2. The helper class, created in ExecuteTestcase, supplies the status messages to wait
 * for and performs the version and manufacturer ID checks. ValidateTest therefore works only after
 * an execution on the same instance. Three unnumbered subtests result, and the manufacturer ID
 * check runs without any condition.
 */
using System;
using AppFrameWork;
using ElteNor;
using static WelvoTra.ModuleHelperTPT;
using WelvoTra.TestExecutionFiles.QITestFiles.CommonTCHelperClasses;
using System.Collections.Generic;
using System.Reflection;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests
{
    /// <summary>
    /// Pass/Fail:
    /// ID data packet major version and minor version
    ///
    /// PRx sends ID with Major Version 2 and Minor Version 0, 1, 2
    /// </summary>
    class PRX_CPX_CFG_S02_IDX_004 : TCExecutionAbstract
    {
        Helper_PRX_CPX_CFG_S02_IDX_004 _helperClass = null;
        /// <summary>
        /// Accepted values are held as two separate lists and passed separately, with one subtest
        /// each, rather than as a major-to-minor table.
        /// </summary>
        List<int> expectedMajorVersion = new List<int>();
        List<int> expectedMinorVersion = new List<int>();

        public PRX_CPX_CFG_S02_IDX_004()
        {
            testSpecificPhaseCheck.configPhaseCheck = true;
            expectedMajorVersion.Add(2);
            expectedMinorVersion.AddRange(new int[] { 0, 1, 2 });
        }

        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            _helperClass = new Helper_PRX_CPX_CFG_S02_IDX_004(ObjComm, testCase);
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.PDX_PRX_CFG,14,coilType: CoilType.RESPONDER_SIDE);
                // Waits at most 120 seconds, from the framework's current message update count,
                // for the helper's status messages.
                ObjComm.waitforvalidMsgs(iEstTimeSecs: 120, iPrevIndex: ObjComm.iFWmsupdateCount, statusmsgdatalst: _helperClass.AddStatusMsgs());
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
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
            QITestResult subTestResult_0 = null, subTestResult_1 = null, subTestResult_2 = null;
            QIMsg id_msg;
            try
            {
                // Subtests are built inside the try block, before the ID lookup. If no
                // Identification message was logged, they are created but not added here, and the
                // main result becomes Error instead.
                subTestResult_0 = new QITestResult("Verify the Major Version");
                subTestResult_1 = new QITestResult("Verify the Minor Version");
                subTestResult_2 = new QITestResult("Verify the Manufacturer ID");
                // Find returns only the first Identification message, or null when none was
                // logged.
                id_msg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Identification);
                if(id_msg != null)
                {
                    _helperClass.ValidateMajorAndMinorVersions(testobj,subTestResult_0, subTestResult_1, id_msg, expectedMajorVersion, expectedMinorVersion);
                    _helperClass.ValidateManufacturereCode(testobj, subTestResult_2, id_msg);
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("TPT didn't logged ID packet");
                }
            }
            catch (Exception e)
            {
                // The log text comes from StaticHelpers.GetCurrentClassMethodName, unlike the
                // method-name formatting used in ValidateTest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(e));
            }
            return retValue;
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

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

    }

}
