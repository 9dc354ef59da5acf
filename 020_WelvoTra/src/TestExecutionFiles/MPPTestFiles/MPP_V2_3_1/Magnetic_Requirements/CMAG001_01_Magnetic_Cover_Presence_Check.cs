/*
 * Runs the magnetic cover presence check by handing every step to the MPP_V2_1 MCPE test of the
 * same name. Only ExecuteTestcase copies testCase, ObjComm and qIvalidationhelpers into that
 * object, so PreValidationCheck and ValidateTest see this wrapper's state only after it has run.
 */
using PacketModuleLib;
using QiDataResultsModel;
using WelvoTra.TestExecutionFiles;
using System.Collections.Generic;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Magnetic_Requirements
{
    public class CMAG001_01_Magnetic_Cover_Presence_Check : TCExecutionAbstract
    {
        TestExecutionFiles.MPPTestFiles.MPP_V2_1.MCPE.Magnetic_Requirements.CMAG001_01_Magnetic_Cover_Presence_Check reflectionTestObj = null;

        public CMAG001_01_Magnetic_Cover_Presence_Check()
        {
            reflectionTestObj = new TestExecutionFiles.MPPTestFiles.MPP_V2_1.MCPE.Magnetic_Requirements.CMAG001_01_Magnetic_Cover_Presence_Check();
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool ret = true;
            // The wrapped object acts on its own fields, so the shared state is pushed in before
            // the run.
            reflectionTestObj.testCase = testCase;
            reflectionTestObj.ObjComm = ObjComm;
            reflectionTestObj.qIvalidationhelpers = qIvalidationhelpers;

            ret = reflectionTestObj.ExecuteTestcase();
            // Anything the wrapped run changed or replaced is copied back, so later callers of
            // this wrapper see it.
            testCase = reflectionTestObj.testCase;
            ObjComm = reflectionTestObj.ObjComm;
            qIvalidationhelpers = reflectionTestObj.qIvalidationhelpers;
            return ret;
        }

        public override bool PreValidationCheck()
        {
            return reflectionTestObj.PreValidationCheck();
        }

        public override bool ValidateTest()
        {
            bool ret = true;
            ret = reflectionTestObj.ValidateTest();

            return ret;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {


            // Reports success for any sub-result without reading testobj or QiPktData.
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

    }
}
