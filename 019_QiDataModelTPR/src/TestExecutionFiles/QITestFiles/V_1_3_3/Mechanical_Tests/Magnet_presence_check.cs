/*
 * Asks the operator to lay magnetic field viewing film over the BSUT's active area and answer PASS
 * or FAIL in a dialog, then stores that answer as one subtest on the test case result. Only
 * ExecuteTestcase does any work. It and both validation methods return false, and the pre-checks
 * either do nothing or return true.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Mechanical_Tests
{
    public class Magnet_presence_check : TCExecutionAbstract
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
            bool blRetVal = false;
            // When the case is not selected, the operator is never prompted and no subtest is
            // added.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                QITestResult subtestmagnet = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Test for BSUT", 1);
                WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage("Please Place the magnetic field viewing film over the active area of BSUT.", "MagneticPresenceTestCase.png", FWAppObj.FWHost.AppDisplayName, new List<string>() { "PASS", "FAIL" });
                // The name match is case-sensitive. If the reply text names no TestResult member,
                // result keeps the enum's zero value, and that value is stored anyway.
                Enum.TryParse(reply.SelectedComboBoxValue, out TestResult result);
                subtestmagnet.TestResult = result;

                if (subtestmagnet.TestResult == TestResult.PASS)
                    subtestmagnet.UpdateTestDesc("", -1);
                else
                    subtestmagnet.UpdateTestDesc("", -1);
                testCase.TestResultObject.AddTest(subtestmagnet);
            }

            return (blRetVal);
        }

        public override bool ValidateTest()
        {
            bool blRetVal = false;


            return (blRetVal);
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)

        {
            bool blRetVal = false;

            return (blRetVal);
        }

    }
}
