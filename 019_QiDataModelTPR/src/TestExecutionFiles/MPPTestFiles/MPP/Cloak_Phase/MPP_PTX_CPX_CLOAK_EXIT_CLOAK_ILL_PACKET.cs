/*
 * Runs one cloak-exit test in which the tester sends an illegal packet chosen by the sub-test
 * number, then records the traffic for later checks. ExecuteTestcase opens the service and, when
 * the test is selected, starts the MPP sequence. It then arms the tester with the illegal packet,
 * runs the pre-packet and motion-removal interactions, and stores the captured messages in one
 * validation helper. ValidateTest passes that first helper to ValidateSubTest, which hands the
 * real checking to a dedicated helper object.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    public class MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET : TCExecutionAbstract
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
            bool retVal = false;

            // The service is started before the selection check, and Stop_Service below runs on
            // both paths, so an unselected test still opens and closes the service but adds no
            // validation data.
            this.ObjComm.Start_Service(this.testCase.TestId, null, false, (int)MPP_Helper.ENUMAPPWindowsPOP_tbl.Default_MPP_Setup);

            //execute the selected test case

            if (this.testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil = (CoilType)MultiPP_TBase.gsCoil;

                this.ObjComm.startTestCase_MPP(3, coil, MPP_TestCase_Phase.Extd_Id_Neg, true, true, null, 0, 0, false, true);

                // The sub-test ID taken from the test case enum picks the packet to inject; an ID
                // outside 1–13 yields 0 from illegalPacketBasedOnEnum.
                MsgType illegalPktadd = this.illegalPacketBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(this.testCase.TestCaseEnum));

                // The illegal packet is handed to the tester API before any user interaction runs,
                // so it is already set when the motion-removal step drives the cloak exit.
                this.ObjComm.objTester.ObjTesterAPI.setIllegalPacketForCloaking(illegalPktadd);

                // execute pre packet configuration 
                this.ObjComm.Pol_UserInteractions(TestAction.TPR_Pre_Packet_Configuration, CoilType.NTCoil);

                //Get the User Interactions
                this.ObjComm.Pol_UserInteractions(TestAction.PRU_Motion_Removal, coil, true, true);

                this.ObjComm.waitforvalidMsgs();

                // One helper is stored per run and tagged Subtest_01; ValidateTest reads only
                // index 0.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_01, coil));
            }
            this.ObjComm.Stop_Service(testCase.TestId);
            // The returned flag stays false; pass and fail outcomes are recorded on the test
            // result object instead.
            return retVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;

            // The list is empty when the test was not selected, so validation is skipped and
            // nothing is added to the result.
            if (this.qIvalidationhelpers.Count > 0)
                this.ValidateSubTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            try
            {
                // All checks are delegated: the helper receives the comm object, the captured
                // packet data, the test case and the result object, and ValidateSubTest(false)
                // writes its outcomes into that result object.
                MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_MPP_Helper Mpp_Helper = new MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_MPP_Helper
                {
                    ObjComm = this.ObjComm,
                    QiPktData = QiPktData,
                    _testCase = this.testCase,
                    _testobj = testobj
                };

                Mpp_Helper.ValidateSubTest(false);

                testobj = Mpp_Helper._testobj;
            }
            catch (Exception ex)
            {
                // Any exception from the helper is logged with the class name and swallowed, so
                // the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET --> ValidateSubtest()" + ex);
            }

            return retVal;
        }

        /// <summary>
        /// Maps sub-test numbers 1–13 to the packet the tester injects during cloaking; for example
        /// 2 gives FODDetectedPacket and 9 gives Report, while any other number falls through to
        /// the cast value 0.
        /// </summary>
        private MsgType illegalPacketBasedOnEnum(int testCaseID)
        {
            switch (testCaseID)
            {
                case 1:
                    return MsgType.ENDPOWERTRANSFERPacket;
                case 2:
                    return MsgType.FODDetectedPacket;
                case 3:
                    return MsgType.QDef_Error;
                case 4:
                    return MsgType.InitializationRequired;
                case 5:
                    return MsgType.ParallelPowerReductionPacket;
                case 6:
                    return MsgType.ParallelPowerControlPacket;
                case 7:
                    return MsgType.PRUChangeParametersPacket;
                case 8:
                    return MsgType.DetachPacket;
                case 9:
                    return MsgType.Report;
                case 10:
                    return MsgType.Renegotiate;
                case 11:
                    return MsgType.PTxGetPTXXIDPacket;
                case 12:
                    return MsgType.ActivePowerTransferRequestPacket;
                case 13:
                    return MsgType.PTxReportPacketwithEXID;

            }
            return 0;
        }
    }
}
