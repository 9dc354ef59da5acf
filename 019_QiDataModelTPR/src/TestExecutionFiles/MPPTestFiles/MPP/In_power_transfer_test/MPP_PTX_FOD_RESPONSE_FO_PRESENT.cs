/*
 * Runs the foreign-object-present FOD response test for an MPP transmitter. ExecuteTestcase starts
 * the service and guides the operator through placing the spacer and the foreign object. It then
 * starts the MPP test case on a simulated coil, takes the PRU offline and the PTx online, waits
 * for messages and stores the capture in qIvalidationhelpers. ValidateTest hands the first stored
 * capture to MPP_PTX_FOD_RESPONSE_FO_PRESENT_Helper, unless the wait marked the run inconclusive.
 * Is_testInconclusive_exec carries that state from execution to validation.
 */
using AppFrameWork;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.In_power_transfer_test
{
    public class MPP_PTX_FOD_RESPONSE_FO_PRESENT : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Set during ExecuteTestcase when the message wait leaves the result INCONCLUSIVE.
        /// ValidateTest reads it and skips sub-test validation so that result is kept.
        /// </summary>
        Boolean Is_testInconclusive_exec = false;
        public override bool ExecuteTestcase()
        {
            Boolean retVal = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType Ptx_Coil = CoilType.Simul8W_3;

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                FWAppObj.FWHost.ShowMessage("Before-Start Preparation Steps: \r\n1. Power off PTx \r\n2. Power on PTx with its surface clear from TPR or RFO#MPP.\r\n3. Lower the FO holder onto the PTx and Place Spacer thickness of z = 0.5 mm onto RFO[1] \r\nNote : Since RFO(1.5mm)\r\n               RFO should be placed at a Radial Offset of RFO = 45 mm away from the centre  ", FWAppObj.FWHost.AppDisplayName);
                ObjComm.startTestCase_MPP(5, Ptx_Coil, MPP_TestCase_Phase.MPP, true, true, null, 0, 0);
                ObjComm.Pol_UserInteractions(TestAction.Offline, CoilType.PRU, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Online, Ptx_Coil, true, true, true);
                FWAppObj.FWHost.ShowMessage("Please click OK, and then place the PTx on the TPR.", FWAppObj.FWHost.AppDisplayName);
                // The wait receives testCase, and its outcome is read from
                // testCase.TestResultObject on the next line rather than from a return value.
                ObjComm.waitforvalidMsgs1_10_2_4(10, 300, testCase, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                if (testCase.TestResultObject.TestResult == TestResult.INCONCLUSIVE) Is_testInconclusive_exec = true;
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._6_13, Ptx_Coil));
            }
            // Runs whether or not the test case is selected, so the service started above is
            // stopped on both paths.
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return retVal;
        }

        public override bool ValidateTest()
        {
            var retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // After an inconclusive run the capture stays in the list but is not validated.
                if (!Is_testInconclusive_exec)
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            var retVal = false;
            try
            {
                // The helper performs all sub-test checks on the capture; is5W_testcase is passed
                // as false.
                var objMPP_PTX_FOD_RESPONSE_FO_PRESENT_Helper = new CommonTCHelperMethods.MPP_PTX_FOD_RESPONSE_FO_PRESENT_Helper
                {
                    ObjComm = ObjComm,
                    QIPktData = QIPktData,
                    _testobj = testobj,
                    _testCase = testCase,
                    is5W_testcase = false
                };
                objMPP_PTX_FOD_RESPONSE_FO_PRESENT_Helper.ValidateSubTest();
                // This assigns only the local parameter; the method itself returns false on every
                // path.
                testobj = objMPP_PTX_FOD_RESPONSE_FO_PRESENT_Helper._testobj;
            }
            catch (Exception ex)
            {
                // Any exception from the helper is logged with the test id, and the method still
                // returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }
            return retVal;
        }

    }
}
