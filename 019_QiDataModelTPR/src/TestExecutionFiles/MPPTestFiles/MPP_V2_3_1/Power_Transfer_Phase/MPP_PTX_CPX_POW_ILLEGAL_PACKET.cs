/*
 * Injects a configured illegal packet into a PTx run and checks how the PTx reacts in power
 * transfer. ExecuteTestcase clears the previous tester case and builds the illegal-packet bytes
 * from the sub-test ID with illegalPacketConfigurationBasedOnEnum. It loads those bytes into the
 * tester before starting the custom-DUT power-transfer run, guides the operator through mating and
 * stores one captured message set. ValidateTest grades only the first captured set. It passes that
 * set, the test case and the result object to an MPP_PTX_CPX_POW_ILLEGAL_PACKET_MPP_Helper, which
 * runs the protocol, restart-timing and Vrect checks in turn.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Power_Transfer_Phase
{
    class MPP_PTX_CPX_POW_ILLEGAL_PACKET : TCExecutionAbstract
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
            bool errorsFound = false;
            ObjComm.Start_Service(this.testCase.TestId, null, false, (int)AppFrameWork.GUIBoardEnumTPR.Qi_Recorder_Analog);
           
            // Without selection nothing is captured, and ValidateTest falls back to a Warning.
            if (testCase.TestResultObject.m_IsSelected)
            {
                AppFrameWork.CoilType coilType = AppFrameWork.CoilType.MPP_TPR;

                //Configuring Illegal Packet in reping phase we need to enable after runing basic protocol test
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // The wait separates clearing the previous case from writing the new
                // illegal-packet setup. The order here is clear, wait, configure, then start the
                // run.
                ObjComm.WaitFor(15);

                //Configure Illegal Packet before power-transfer phase
                ObjComm.objTester.ObjTesterAPI.illegelPacketwithTiming(0, illegalPacketConfigurationBasedOnEnum(testCase.TestCaseEnum.GetSubTestIDFromENUM()), false);

                //Last parameter i.e randomdata true/false is based on wether packet data can be random or fixed depends on every test cases
                ObjComm.startTestCase_MPP(13, coilType, MPP_TestCase_Phase.CUSTOMDUT_Power_Transfer, false, true, null, 0, 0, false,true);
                // Mating is prompted with the TypeAA coil type and confirmed with the MPP coil
                // type. Both calls come after startTestCase_MPP, so the run has already started
                // when the PTx is placed.
                ObjComm.Pol_UserInteractions(TestAction.Mate_PTx_to_TPR, CoilType.TypeAA, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Confirm_PTx_Mated, coilType, true, true, false);
                // Waits for messages before taking the snapshot; the helper is built from
                // Getupdatedmsgs at that point.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));

            }
            ObjComm.Stop_Service(this.testCase.TestId, null, false);
            return errorsFound;
        }
        public override bool ValidateTest()
        {
            bool errorsFound = false;
            // An empty list means no capture was stored, for example when the case was not
            // selected. That is reported as a Warning with a rerun hint rather than as a failure.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify setup and rerun.", -1);
            }
            return errorsFound;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool errorsFound = false;
      
            try
            {
                // The helper works on shared references set before its calls: ObjComm, the
                // captured data, the test case and the result object that receives sub-results.
                // ValidateSubTest(true) runs first, then the restart and Vrect checks. An
                // exception in any of them skips the rest and is logged with the exception text.
                MPP_PTX_CPX_POW_ILLEGAL_PACKET_MPP_Helper iLL_PKT_helper = new MPP_PTX_CPX_POW_ILLEGAL_PACKET_MPP_Helper();
                iLL_PKT_helper.ObjComm = ObjComm;
                iLL_PKT_helper.QiPktData = QIPktData;
                iLL_PKT_helper._testCase = testCase;
                iLL_PKT_helper._testobj = testobj;
                
                

                iLL_PKT_helper.ValidateSubTest(true);
                // MPP_IllegalPktAfterNegotiatn_TC11/TC12 - TRESTART Validation
                iLL_PKT_helper.ValidateTrestartAftIllegal();  
                // MPP_IllegalPktAfterNegotiatn_TC11/TC12 - VRECT Validation
                iLL_PKT_helper.ValidateVrect();
                
                testobj = iLL_PKT_helper._testobj;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, nameof(MPP_PTX_CPX_POW_ILLEGAL_PACKET) + "-> ValidateSubTest()" + ex);

            }
            // errorsFound is never set, so this returns false whatever the checks find; the
            // outcome is carried in testobj.
            return errorsFound;
        }
        /// <summary>
        /// Maps the sub-test ID to the byte list written to the tester. IDs 0 to 7 each give a
        /// fixed list of different lengths: ID 1 gives four bytes, ID 5 gives nine and ID 7 gives
        /// six. Any other ID, including a negative one, gives the single byte 0x00.
        /// </summary>
        private List<byte> illegalPacketConfigurationBasedOnEnum(int testCaseID)
        {

            //Illegal packet not defined in MPP_TEST_DOC_15-0048-005_v39
            List<byte> illegalPacketConfigParam = new List<byte>();
            //MPP_IllegalPktAfterNegotiatn_TC11/TC12 -configuration based on Enum
            if (testCaseID == 0)
            {
                illegalPacketConfigParam.Add(0x03);//Configuring QiPktData.msgType
                illegalPacketConfigParam.Add(0xFF);//Configuring QiPktData.Payload
            }
            else if (testCaseID == 1)
            {
                illegalPacketConfigParam.Add(0x31);//Configuring QiPktData.msgType
                illegalPacketConfigParam.Add(0xFF);//Configuring QiPktData.Payload
                illegalPacketConfigParam.Add(0xFF);
                illegalPacketConfigParam.Add(0xFF);
            }
            else if (testCaseID == 2)
            {
                illegalPacketConfigParam.Add(0x04);//Configuring QiPktData.msgType
                illegalPacketConfigParam.Add(0xFF);//Configuring QiPktData.Payload
            }
            else if (testCaseID == 3)
            {
                illegalPacketConfigParam.Add(0x01);//Configuring QiPktData.msgType
                illegalPacketConfigParam.Add(0xFF);//Configuring QiPktData.Payload
            }
            else if (testCaseID == 4)
            {
                // ID 4 sends eight bytes: one type byte followed by seven payload bytes of the
                // same value.
                illegalPacketConfigParam.Add(0x71);//Configuring QiPktData.msgType
                illegalPacketConfigParam.Add(0x10);//Configuring QiPktData.Payload
                illegalPacketConfigParam.Add(0x10);
                illegalPacketConfigParam.Add(0x10);
                illegalPacketConfigParam.Add(0x10);
                illegalPacketConfigParam.Add(0x10);
                illegalPacketConfigParam.Add(0x10);
                illegalPacketConfigParam.Add(0x10);
            }
            else if (testCaseID == 5)
            {
                illegalPacketConfigParam.Add(0x81);//Configuring QiPktData.msgType
                illegalPacketConfigParam.Add(0xFE);//Configuring QiPktData.Payload
                illegalPacketConfigParam.Add(0x10);
                illegalPacketConfigParam.Add(0x10);
                illegalPacketConfigParam.Add(0x10);
                illegalPacketConfigParam.Add(0x10);
                illegalPacketConfigParam.Add(0x10);
                illegalPacketConfigParam.Add(0x10);
                illegalPacketConfigParam.Add(0x10);
            }
            else if (testCaseID == 6)
            {
                illegalPacketConfigParam.Add(0x06);//Configuring QiPktData.msgType
                illegalPacketConfigParam.Add(0x10);//Configuring QiPktData.Payload
            }
            else if (testCaseID == 7)
            {
                illegalPacketConfigParam.Add(0x51);//Configuring QiPktData.msgType
                illegalPacketConfigParam.Add(0x10);//Configuring QiPktData.Payload
                illegalPacketConfigParam.Add(0x10);
                illegalPacketConfigParam.Add(0x10);
                illegalPacketConfigParam.Add(0x10);
                illegalPacketConfigParam.Add(0x10);
            }
            else
                illegalPacketConfigParam.Add(0x00);
            // A new list is built on every call, so the caller may keep or change it without
            // affecting later calls.
            return illegalPacketConfigParam;
        }

    }
}
