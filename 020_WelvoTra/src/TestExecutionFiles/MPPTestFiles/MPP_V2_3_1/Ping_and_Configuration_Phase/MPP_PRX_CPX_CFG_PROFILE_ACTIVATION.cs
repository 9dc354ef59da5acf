/*
 * Runs the profile activation test entirely through a same-named MPP test object, which the
 * constructor sets to use "XID" as its XID packet description. ExecuteTestcase copies the test
 * case, communication object and helper list into that object before running it.
 * PreValidationCheck and ValidateTest call straight through to it, so they rely on ExecuteTestcase
 * having run first.
 */
using System.Collections.Generic;
using AppFrameWork;
using PelvoTec;
using PacketModuleLib;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Ping_and_Configuration_Phase
{
    class MPP_PRX_CPX_CFG_PROFILE_ACTIVATION : TCExecutionAbstract
    {
        WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Ping_and_Configuration_Phase.MPP_PRX_CPX_CFG_PROFILE_ACTIVATION reflectionTestObj = null;

        public MPP_PRX_CPX_CFG_PROFILE_ACTIVATION()
        {
            reflectionTestObj = new WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Ping_and_Configuration_Phase.MPP_PRX_CPX_CFG_PROFILE_ACTIVATION();
            reflectionTestObj.XidPktDescrption = "XID";
        }
        public override void PreExecutionCheck()
        {

        }

        public override bool ExecuteTestcase()
        {
            reflectionTestObj.testCase = this.testCase;
            reflectionTestObj.ObjComm = this.ObjComm;
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            return reflectionTestObj.ExecuteTestcase();
        }

        public override bool PreValidationCheck()
        {
            return reflectionTestObj.PreValidationCheck(); ;
        }

        public override bool ValidateTest()
        {
            return reflectionTestObj.ValidateTest();
        }

        /// <summary>
        /// Returns false without checking anything. Sub-test validation for this test happens
        /// inside the wrapped object's ValidateTest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
