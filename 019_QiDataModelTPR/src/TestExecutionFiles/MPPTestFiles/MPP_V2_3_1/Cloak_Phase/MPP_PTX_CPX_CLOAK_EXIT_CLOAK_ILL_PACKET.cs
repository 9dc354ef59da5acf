/*
 * Runs one cloak-phase test on the PTx SPP coil in which the tester sends an illegal packet during
 * cloaking, then hands the captured traffic to a separate helper for checking. ExecuteTestcase
 * picks the illegal message type from the sub-test id, gives it to the tester API, sets the
 * coupling and test coils, waits for messages and stores them in qIvalidationhelpers. ValidateTest
 * reads only the first stored helper, so ExecuteTestcase must run first. If the test case was not
 * selected, nothing is stored and validation does nothing.
 */
using System;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Cloak_Phase
{
    class MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET : TCExecutionAbstract
    {
        #region Common methods
        public override void PreExecutionCheck()
        { }
        public override bool PreValidationCheck()
        { return (true); }
        #endregion

        public override bool ExecuteTestcase()
        {
            bool IsTCExecuted = (false);
            // The service is started before the selection check and stopped after it, so it is
            // opened and closed even for an unselected test case.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType eTestCoil = CoilType.PTxSPP;// always in ptx coil

                ObjComm.startTestCase_MPP(
                    3,
                    eTestCoil,
                    MPP_TestCase_Phase.Cloak_Phase,
                    true,
                    true);

                // The sub-test number comes from the test case enum and picks the packet type. For
                // example, sub-test 2 yields Signal_Strength, and any number outside 1 to 13
                // yields Unknown.
                MsgType illegalpacket = illegalPacketBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // The illegal packet is set on the tester before the coil interactions and the
                // message wait, so the choice is already in place while traffic is captured.
                ObjComm.objTester.ObjTesterAPI.setIllegalPacketForCloaking(illegalpacket);
                ObjComm.Pol_UserInteractions(TestAction.UpdateCouplingCoil, CoilType.PRx15W);

                ObjComm.Pol_UserInteractions(TestAction.UpdateTestCoil, eTestCoil);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);

                // A single capture is stored with the default sub-test value and the coil used,
                // and ValidateTest later reads it as element 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), eTestCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return IsTCExecuted;
        }
        public override bool ValidateTest()
        {
            bool IsTCExecuted = (false);
            // With no capture stored, the result object is left as it is. No INCONCLUSIVE status
            // is written here.
            if (qIvalidationhelpers.Count > 0)
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

            return IsTCExecuted;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = (false);
            try
            {

                // The helper is given this test's ObjComm, result object, captured packets and
                // test case, because its checks write into that shared result.
                var ILp1t0_5test = new MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_MPP_Helper()
                {
                    ObjComm = this.ObjComm,
                    _testobj = testobj,
                    QiPktData = QiPktData,
                    _testCase = this.testCase
                };

                // The three checks run in this order, and each one writes into _testobj. An
                // exception in one check skips the checks after it.
                ILp1t0_5test.ValidateSubTest(true);
                ILp1t0_5test.ValidateTrestartAftIllegal();
                ILp1t0_5test.ValidateVrect();
                testobj = ILp1t0_5test._testobj;
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so any sub-results already written
                // before the failure remain in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET --> ValidateSubtest()" + e);
            }
            return retVal;
        }

        MsgType illegalPacketBasedOnEnum(int testCaseID)
        {
            // Maps the sub-test number to the message type the tester sends as the illegal packet.
            // Numbers without a case fall back to MsgType.Unknown.
            switch (testCaseID)
            {
                case 1:
                    return MsgType.msg_type_request;
                case 2:
                    return MsgType.Signal_Strength;
                case 3:
                    return MsgType.Power_Control_Hold_off;
                case 4:
                    return MsgType.Identification;
                case 5:
                    return MsgType.Configuration;
                case 6:
                    return MsgType.msg_type_data_stream_control;
                case 7:
                    return MsgType.msg_type_stream_data;
                case 8:
                    return MsgType.msg_type_stream_data_cont;
                case 9:
                    return MsgType.Renegotiate;
                case 10:
                    return MsgType.Identification;
                case 11:
                    return MsgType.msg_type_capabilities;
                case 12:
                    return MsgType.End_Power_Transfer;
                case 13:
                    return MsgType.msg_type_Extended1;
                default:
                    return MsgType.Unknown;
            }
        }
    }
}
