/*
 * Runs one configuration-phase case. It builds an 8-byte payload from the fixed bytes 0x71, 0x12,
 * a random 16-bit value and four random bytes, and starts the case with it. It then prompts
 * placement and alignment, waits for the tracked packet and stores the captured messages as a
 * QIvalidationhelper. ValidateTest reads that helper and hands it, with the value kept in mancode,
 * to Validate8_2_21_VMC_EPPTestcase. ExecuteTestcase must therefore run first, or validation finds
 * no helper and mancode is still 0.
 */
using System;
using System.Collections.Generic;
using QiDataModelTPR;
using QiDataResultsModel;
using System.Windows.Forms;
using PacketModuleLib;
using AppFrameWork;
using LordeLix;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_EPP_001 : TCExecutionAbstract
    {
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Set in ExecuteTestcase and read in ValidateSubTest, so the value sent in the payload is
        /// the one the validation compares against.
        /// </summary>
        uint mancode = 0;

        public override void PreExecutionCheck()
        {
        }


        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool res = false;

            // Start_Service and Stop_Service bracket the run under the test id; Stop_Service runs
            // whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0xDF);
            // An unselected case sends nothing and adds no helper, so ValidateTest takes its else
            // branch.
            if (testCase.TestResultObject.m_IsSelected == true)
            {

                List<byte> payload = new List<byte> { 0x71, 0x12 };
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                // Writes the high byte first: a mancode of 4660 (0x1234) appends 0x12, then 0x34.
                // The 1..65534 range fits in these two bytes.
                payload.Add((byte)(mancode >> 8 & 0xFF));
                payload.Add((byte)(mancode & 0xFF));
                List<byte> rndpayload = ObjComm.objhelper.getrandomData(4);
                // Clears the top bit of the first random byte, so 0xC5 becomes 0x45; the other
                // three bytes keep all eight bits.
                rndpayload[0] = (byte)(rndpayload[0] & 0x7F);
                payload.AddRange(rndpayload);
                ObjComm.StartTestCase_V_1_3(0, CoilType.SPEC_DEFAULT, SectionID.NONE, false, true, payload, false, -1, true, 0, false, false, -1, QISpecVersion.ANY);
                // Placement is prompted before alignment, and both come before the wait, so
                // messages are gathered with the device in position.
                ObjComm.Pol_UserInteractions(TestAction.Place_In_GND_Placement, CoilType.PMC, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Align_Pow_Solution, CoilType.SPEC_DEFAULT, true, true, false);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.RI, CoilType.SPEC_DEFAULT));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return res;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // A result already recorded as NA or PASS is kept; any other result becomes
                // NotTested with a setup hint.
                if (testCase.TestResultObject.TestResult != TestResult.NA && testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {

                QITestResult qITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP data packet", 1);
                QITestResult qITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID data packet", 2);
                // Passes the parent result, the two sub-results numbered 1 and 2, the value 3,
                // mancode, the ground-placement phase and the packet type to the shared
                // validation.
                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, qITest1, qITest2, 3, mancode, AppFrameWork.Phase_Type.GND_Placement, MsgType.VarMgr_Pkt_CC_DHP);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return result;
        }


        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstmsgs = new List<StatusMessageElement>();
            // A single expected element of type VarMgr_Pkt_CC_DHP, decoded as BiasAnnRcvdPwrPkt;
            // the two strings are the operator messages for received and not yet received.
            StatusMessageElement rIstmsgs = new StatusMessageElement(MsgType.VarMgr_Pkt_CC_DHP, false, 1, MsgDecodedEnum.BiasAnnRcvdPwrPkt, null);
            rIstmsgs.strReceivedExpData = "Tester sent Received Power data packet.";
            rIstmsgs.strNotreceivedExpData = "Tester yet to send Received Power data packet, please adjust the coil!";
            lstmsgs.Add(rIstmsgs);
            StatusMessage sts = new StatusMessage(lstmsgs, 1);
            return sts;

        }
    }
}
