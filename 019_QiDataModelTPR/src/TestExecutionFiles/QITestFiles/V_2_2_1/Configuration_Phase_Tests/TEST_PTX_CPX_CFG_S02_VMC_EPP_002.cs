/*
 * Runs one configuration-phase case built from the fixed bytes 0x71, 0x13, a random 16-bit value
 * and four random bytes. This 8-byte payload starts the case. After placement and alignment
 * prompts, the case waits for the tracked packet and keeps the captured messages as a
 * QIvalidationhelper. ValidateTest passes that helper and the stored mancode to
 * Validate8_2_21_VMC_EPPTestcase. The call order matters: without a prior ExecuteTestcase there is
 * no helper and mancode stays 0.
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
    class TEST_PTX_CPX_CFG_S02_VMC_EPP_002 : TCExecutionAbstract
    {

        /// <summary>
        /// Carries the random value from ExecuteTestcase to ValidateSubTest, so validation checks
        /// against the value actually sent.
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

            // The service is stopped at the end of the method even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0xDF);
            // When unselected, no payload is sent and qIvalidationhelpers gets no entry, which
            // leads ValidateTest into its else branch.
            if (testCase.TestResultObject.m_IsSelected == true)
            {

                List<byte> payload = new List<byte> { 0x71, 0x13 };
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                // High byte first: with mancode 513 (0x0201) the payload gains 0x02, then 0x01.
                // Any value in 1..65534 fits these two bytes.
                payload.Add((byte)(mancode >> 8 & 0xFF));
                payload.Add((byte)(mancode & 0xFF));
                List<byte> rndpayload = ObjComm.objhelper.getrandomData(4);
                // Masks the first random byte with 0x7F, so 0x9A becomes 0x1A; the remaining three
                // random bytes are untouched.
                rndpayload[0] = (byte)(rndpayload[0] & 0x7F);
                payload.AddRange(rndpayload);
                ObjComm.StartTestCase_V_1_3(0, CoilType.SPEC_DEFAULT, SectionID.NONE, false, true, payload, false, -1, true, 0, false, false, -1, QISpecVersion.ANY);
                // Placement is prompted first, then alignment, and only then does the wait begin.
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
                // NA and PASS survive a missing capture; anything else is replaced by NotTested
                // and the re-run hint.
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
                // The shared validation gets the parent result, sub-results 1 and 2, the value 3,
                // mancode, the ground-placement phase and the packet type.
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
            // One element is expected, of type VarMgr_Pkt_CC_DHP decoded as BiasAnnRcvdPwrPkt; the
            // strings are shown to the operator for received and not yet received.
            StatusMessageElement rIstmsgs = new StatusMessageElement(MsgType.VarMgr_Pkt_CC_DHP, false, 1, MsgDecodedEnum.BiasAnnRcvdPwrPkt, null);
            rIstmsgs.strReceivedExpData = "Tester sent Received Power data packet.";
            rIstmsgs.strNotreceivedExpData = "Tester yet to send Received Power data packet, please adjust the coil!";
            lstmsgs.Add(rIstmsgs);
            StatusMessage sts = new StatusMessage(lstmsgs, 1);
            return sts;

        }
    }
}
