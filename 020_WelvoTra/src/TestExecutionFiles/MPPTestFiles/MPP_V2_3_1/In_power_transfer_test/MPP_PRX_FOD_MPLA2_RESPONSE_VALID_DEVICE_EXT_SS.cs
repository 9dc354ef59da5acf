/*
 * Runs the extended-SS FOD test directly through the tester and leaves validation to a common
 * helper object. ExecuteTestcase starts the service, launches sub-test 5 with an ID derived from
 * the test case, waits for messages, stores them as one validation helper and stops the service.
 * PreValidationCheck then copies the spec label and shared state into the helper object.
 * ValidateTest depends on that state, so PreValidationCheck must run before ValidateTest.
 */
using System.Collections.Generic;
using AppFrameWork;
using PelvoTec;
using PacketModuleLib;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.In_power_transfer_test
{
    public class MPP_PRX_FOD_MPLA2_RESPONSE_VALID_DEVICE_EXT_SS : TCExecutionAbstract
    {

        WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test.MPP_PRX_FOD_MPLA2_RESPONSE_VALID_DEVICE_EXT_SS reflectionTestObj = null;
        public MPP_PRX_FOD_MPLA2_RESPONSE_VALID_DEVICE_EXT_SS()
        {
            // Creates its own communication object and helper list instead of expecting them to be
            // assigned, and clears the static isMultipleCondition flag.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            reflectionTestObj = new WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test.MPP_PRX_FOD_MPLA2_RESPONSE_VALID_DEVICE_EXT_SS();
            MPP_Helper.isMultipleCondition = false;
        }

        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {
            bool bResult = false;
            int IntTCID = ObjComm.obj_MPPhelper_2_2.GetSubTestID(testCase.TestCaseEnum);
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // The wait limit grows with the number of selected test cases. For example, with
            // noOfTestCaseSel at 3 it is three times the 15-minute delay value.
            int iMaxDelay = ObjComm.QITimingParameters._15_MinutesDelay * MPP_Helper.noOfTestCaseSel;
            ObjComm.startTestCase_MPP(subTestNumber: 5, IntTCID,
                                                    MPP_TestCase_Phase_TPT.MPP_ModTestID22, false);
            ObjComm.waitforvalidMsgs(10, iMaxDelay, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // Appends one helper built from the updated messages, index 0 and the result's coil
            // type. This is the data the wrapped ValidateTest later reads.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId, null, false);

            // Returns false whatever happened. The pass or fail outcome comes only from
            // validation.
            return bResult;
        }

        public override bool PreValidationCheck()
        {
            // Sets the spec label the wrapped validator uses and hands it this instance's test
            // case, communication object and helper list.
            reflectionTestObj.specLabel = "average_PFO_2";
            reflectionTestObj.testCase = this.testCase;
            reflectionTestObj.ObjComm = this.ObjComm;
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            return true;
        }

        public override bool ValidateTest()
        {
            return reflectionTestObj.ValidateTest();
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            ;
        }

    }
}
