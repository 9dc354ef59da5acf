/*
 * Runs one configuration-phase case using an 8-byte payload made of 0x71, 0x25, a random 16-bit
 * value and four random bytes. The case starts with that payload. Operator prompts for placement
 * and alignment follow, then a wait for the tracked packet. The captured messages are saved as a
 * QIvalidationhelper. In ValidateTest, that helper and mancode go to
 * Validate8_2_21_VMC_EPPTestcase, so ExecuteTestcase must come first; otherwise there is no helper
 * and mancode is 0.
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
    class TEST_PTX_CPX_CFG_S02_VMC_EPP_013 : TCExecutionAbstract
    {
        List<byte> payload = new List<byte>();
        /// <summary>
        /// The value stored here is the one written into the payload and later handed to the
        /// validation.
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

            // Opens the service for this test id; it is closed at the end of the method for both
            // selected and unselected cases.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0xDF);

            // An unselected case adds no helper, so ValidateTest ends in its else branch.
            if (testCase.TestResultObject.m_IsSelected == true)
            {

                List<byte> payload = new List<byte> { 0x71, 0x25 };
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                // Most significant byte first: mancode 1 (0x0001) appends 0x00, then 0x01.
                payload.Add((byte)(mancode >> 8 & 0xFF));
                payload.Add((byte)(mancode & 0xFF));
                List<byte> rndpayload = ObjComm.objhelper.getrandomData(4);
                // Bit 7 of the first random byte is cleared, so 0xB3 becomes 0x33; the last three
                // bytes stay as drawn.
                rndpayload[0] = (byte)(rndpayload[0] & 0x7F);
                payload.AddRange(rndpayload);
                ObjComm.StartTestCase_V_1_3(0, CoilType.SPEC_DEFAULT, SectionID.NONE, false, true, payload, false, -1, true, 0, false, false, -1, QISpecVersion.ANY);
                // Prompts run in order, placement then alignment, before the wait starts
                // collecting messages.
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
                // Only results other than NA and PASS are downgraded to NotTested, together with
                // the re-run text.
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
                // Passes the parent and the two sub-results, the value 3, mancode, the
                // ground-placement phase and the packet type to the shared validation.
                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, qITest1, qITest2, 3, mancode, AppFrameWork.Phase_Type.GND_Placement, MsgType.VarMgr_Pkt_CC_DHP);
            }
            catch (Exception ex)
            {
                // A thrown exception is logged under the test id and swallowed; the method still
                // returns result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return result;
        }


        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstmsgs = new List<StatusMessageElement>();
            // One expected element, VarMgr_Pkt_CC_DHP decoded as BiasAnnRcvdPwrPkt, along with its
            // two operator messages.
            StatusMessageElement rIstmsgs = new StatusMessageElement(MsgType.VarMgr_Pkt_CC_DHP, false, 1, MsgDecodedEnum.BiasAnnRcvdPwrPkt, null);
            rIstmsgs.strReceivedExpData = "Tester sent Received Power data packet.";
            rIstmsgs.strNotreceivedExpData = "Tester yet to send Received Power data packet, please adjust the coil!";
            lstmsgs.Add(rIstmsgs);
            StatusMessage sts = new StatusMessage(lstmsgs, 1);
            return sts;

        }
    }
}
