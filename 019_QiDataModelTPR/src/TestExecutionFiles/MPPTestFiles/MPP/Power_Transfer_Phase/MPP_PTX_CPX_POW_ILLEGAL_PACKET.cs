/*
 * Runs the MPP illegal-packet test in the power transfer phase. The tester is configured to send
 * an illegal packet chosen by the sub-test ID, then driven through start, power transfer and
 * positioning, and the capture is stored for validation. ValidateTest grades only the first stored
 * capture and marks NOT_EXECUTED when there is none. ValidateSubTest passes the capture, ObjComm,
 * the test case and the result object to MPP_PTX_CPX_POW_ILLEGAL_PACKET_MPP_Helper, which does the
 * grading.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    #region MPP_PTX_CPX_POW_ILLEGAL_PACKET
    public class MPP_PTX_CPX_POW_ILLEGAL_PACKET : TCExecutionAbstract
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
            bool boolreturn = false;
            // The service is started and stopped around every run, selected or not; only a
            // selected case touches the tester.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType;
                coilType = CoilType.MagneticPositioningPlus;
                // The previous test case is cleared and a wait follows before the illegal packet
                // is configured, and configuration comes before startTestCase_MPP so the packet is
                // in place when the run starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                ObjComm.WaitFor(15);
                // The packet bytes come from the sub-test ID that EnumHelper extracts from this
                // case's TestCaseEnum.
                ObjComm.objTester.ObjTesterAPI.illegelPacketwithTiming(0, illegalPacketConfigurationBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum)));
                ObjComm.startTestCase_MPP(13, coilType, MPP_TestCase_Phase.NONE, false);
                ObjComm.Pol_UserInteractions(TestAction.ActivatePowerTransfer, CoilType.Null);
                ObjComm.Pol_UserInteractions(TestAction.ActivatePositioning, coilType);
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DefaultValue, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return boolreturn;
        }

        public override bool ValidateTest()
        {
            bool boolreturn = false;
            // An empty list means ExecuteTestcase stored no capture, for example because the case
            // was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify setup and rerun.");
            }
            return boolreturn;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool boolreturn = false;
            try
            {
                // Grading happens in the helper, which receives its inputs through property
                // initialisers; any exception it throws is logged here with the class name and
                // swallowed.
                MPP_PTX_CPX_POW_ILLEGAL_PACKET_MPP_Helper helper = new MPP_PTX_CPX_POW_ILLEGAL_PACKET_MPP_Helper()
                {
                    ObjComm = this.ObjComm,
                    QiPktData = QIPktData,
                    _testCase = this.testCase,
                    _testobj = testobj
                };
                helper.ValidateSubTest();
                testobj = helper._testobj;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMessages, 
                    "MPP_PTX_CPX_POW_ILLEGAL_PACKET" +
                    "-> ValidateSubTest()" + ex.ToString());
            }
            return boolreturn;
        }
        /// <summary>
        /// Maps sub-test IDs 0 to 7 to fixed byte sequences of different lengths, and any other ID
        /// yields a single 0x00 byte. A new sub-test needs its own branch here, or it falls back to
        /// that byte without any warning.
        /// </summary>
        private List<byte> illegalPacketConfigurationBasedOnEnum(int testCaseID)
        {
            List<byte> IllegalPacket = new List<byte>();

            if (testCaseID == 0)
            {
                IllegalPacket.Add(3);
                IllegalPacket.Add(255); //0xFF
            }
            else if (testCaseID == 1)
            {
                IllegalPacket.Add(49);
                IllegalPacket.Add(255); //0xFF
                IllegalPacket.Add(255); //0xFF
                IllegalPacket.Add(255); //0xFF
            }
            else if (testCaseID == 2)
            {
                IllegalPacket.Add(4);
                IllegalPacket.Add(255); //0xFF
            }
            else if (testCaseID == 3)
            {
                IllegalPacket.Add(1);
                IllegalPacket.Add(255); //0xFF
            }
            else if (testCaseID == 4)
            {
                IllegalPacket.Add(113);
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
            }
            else if (testCaseID == 5)
            {
                IllegalPacket.Add(129);
                IllegalPacket.Add(254); //0xFE
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
            }
            else if (testCaseID == 6)
            {
                IllegalPacket.Add(6);
                IllegalPacket.Add(16);  //0x10
            }
            else if (testCaseID == 7)
            {
                IllegalPacket.Add(81);  //0x51
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
                IllegalPacket.Add(16);  //0x10
            }
            else
                IllegalPacket.Add(0x00);

            return IllegalPacket;
        }
    }
    #endregion

}
