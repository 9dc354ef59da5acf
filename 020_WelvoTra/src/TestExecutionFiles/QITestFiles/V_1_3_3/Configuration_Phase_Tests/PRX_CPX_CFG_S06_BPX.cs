/*
 * Runs this configuration-phase test case on the BPP section and hands all checking to a helper
 * object. The constructor sets shared flags and builds the helper on the same communication
 * object. ExecuteTestcase starts the service, runs and waits for the test only when the case is
 * selected, and stores the captured messages in qIvalidationhelpers. ValidateTest then passes that
 * list to the helper, so it must run after ExecuteTestcase has filled it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using AppFrameWork;
using QiDataResultsModel;
using WelvoTra.TestExecutionFiles.QITestFiles.CommonTCHelperClasses;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// This file contains the implementation of TestCase PRX_CPX_CFG_S06_BPX. 
    /// </summary>
    class PRX_CPX_CFG_S06_BPX : TCExecutionAbstract
    {
        // TCID : WPC.CPX.CFG.S06.BPX

        Helper_PRX_CPX_CFG_S06_BPX objHelper_PRX_CPX_CFG_S06_BPX = null;
        public PRX_CPX_CFG_S06_BPX()
        {
            //Set Test Specific Phase Checks
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            // This is set in the constructor, so it is already in place when ExecuteTestcase reads
            // MPP_Helper.subTestId and MPP_Helper.noOfTestCaseSel.
            MPP_Helper.isMultipleCondition = true;
            // The helper gets the same ObjComm, so it validates against the session this class
            // drives.
            objHelper_PRX_CPX_CFG_S06_BPX = new Helper_PRX_CPX_CFG_S06_BPX(ObjComm);
        }

        public override bool ExecuteTestcase()
        {
            bool bretval = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            //EXECUTING TEST CASE
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The subtest id is taken from MPP_Helper rather than fixed, unlike the
                // Connected_Load test.
                ObjComm.startTestCase_V201(SectionID_V201.BPP, 10, MPP_Helper.subTestId, CoilType.PCTLTest);

                //Wait till all expected messages are received!
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay * MPP_Helper.noOfTestCaseSel, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The wait above scales its timeout with the number of selected cases (three
                // selected give three two-minute delays) and uses an empty status list. Whatever
                // it gathered becomes one MAX_COIL helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MAX_COIL, testCase.TestResultObject.TestCoilType));
            }

            // The service is stopped even when the case was not selected and nothing was captured.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bretval;
        }

        public override bool ValidateTest()
        {
            bool bretval = false;

            // Any exception from the helper is logged under this method's name, and false is
            // returned.
            try
            {
                //Validate Test
                bretval = objHelper_PRX_CPX_CFG_S06_BPX.ValidateTest(testCase, qIvalidationhelpers);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return bretval;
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
