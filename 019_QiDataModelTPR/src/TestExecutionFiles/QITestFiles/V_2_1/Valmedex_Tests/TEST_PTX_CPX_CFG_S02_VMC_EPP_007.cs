/*
 * Runs one CR1206 CPx check. If the Valmedex entry is active and the test is selected, it sends a
 * payload of 0x71, 0x22, a random 16-bit code and four random bytes. It pauses PRU, resumes PTHX
 * and waits for the 0xFC31 exchange. The captured messages and the chosen code are kept on the
 * instance for ValidateTest, which must therefore run after ExecuteTestcase. An absent or inactive
 * entry sets the result to NOTAPPLICABLE.
 */
#region Using


using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Valmedex_Tests;
using QiDataResultsModel;
using System.Windows.Forms;

#endregion

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Valmedex_Tests
{
    //[PTx] Check whether PTx sends Received Power packet with mfr_code 0x71 and id_byte 0x22 to skip ADT
    class TEST_PTX_CPX_CFG_S02_VMC_EPP_007 : TCExecutionAbstract
    {
        #region Private Data Member
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Holds the code sent in bytes 2–3 of the payload; ValidateSubTest hands it to the
        /// validator, and it remains 0 if no payload was built.
        /// </summary>
        uint mancode = 0;
        #endregion

        #region Implementation of Abstract Methods

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
          
            return true;

        }


        public override bool ExecuteTestcase()
        {

            bool isCompleted = false;

            Notals getValmedex;
            // TryGetValue failing or isActive being false both skip the whole run and take the
            // not-applicable branch.
            if (QIHelper.qIConfiguration.valmedex.TryGetValue(ValmedexNumber.CR1206_CPx, out getValmedex) && getValmedex.isActive)
            {

                // Started before the m_IsSelected check and stopped at the end of the block, so
                // the service is cycled even when the test is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

                if (testCase.TestResultObject.m_IsSelected)
                {

                    List<byte> payload = new List<byte>()
                    {
                      0x71,
                      0x22
                    };

                    mancode = ModuleHelperTPR.GetRandomPRMC();
                    // Splits the low 16 bits big-endian: 0xABCD gives 0xAB then 0xCD; higher bits
                    // of mancode are not sent.
                    payload.Add((byte)((mancode >> 8) & 0xFF));
                    payload.Add((byte)((mancode >> 0) & 0xFF));

                    List<byte> randomData = ObjComm.objhelper.getrandomData(4);
                    // Masks off the top bit of the first random byte, so 0x9E becomes 0x1E; the
                    // list from getrandomData must not be empty for [0] to work.
                    randomData[0] = (byte)(randomData[0] & 0x7f);
                    payload.AddRange(randomData);

                    ////Start testcase
                    ObjComm.StartTestCase_V_1_3(0, CoilType.PTHX, SectionID.Section_8_2_2_1, false, true, payload, false, -1, true);

                    ObjComm.Pol_UserInteractions(TestAction.pause, CoilType.PRU, true, true);

                    ObjComm.Pol_UserInteractions(TestAction.resume, CoilType.PTHX, true, true);

                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());

                    // Appends a single capture tagged PTHX compliance; only the first entry is
                    // validated later.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.compliance, CoilType.PTHX));

                }

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOTAPPLICABLE);
                testCase.TestResultObject.UpdateTestDesc("Test case is applicable only when Valmedex CR1206 checkbox is checked", -1);
            }
            // The flag is left at false on every path through this method.
            return isCompleted;
        }

        public override bool ValidateTest()
        {
            bool isValidated = false;

            if (qIvalidationhelpers.Count > 0)
            {
                isValidated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL && !(testCase.TestResultObject.TestResult == TestResult.NOTAPPLICABLE))
            {
                // No capture: results already FAIL or NOTAPPLICABLE stay as they are; anything
                // else turns into Testerfailure.
                testCase.TestResultObject.UpdateTestResult(TestResult.Testerfailure);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return isValidated;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isValidated = false;
            

            try
            {

                // Two sub-results, numbered 1 (RP packet) and 2 (ID packet), checked by the shared
                // validator against mancode and message 0xFC31.
                QITestResult T1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP data packet", 1);
                QITestResult T2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID data packet", 2);

                //Validate 8.2.21 VMC_EPP Testcase
                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, T1, T2, 3, mancode, Phase_Type.type6, MsgType._0xFC31);

            }
            catch (Exception ex)
            {

                // Validation errors are written to the debug log with the test id and swallowed;
                // the result keeps whatever state it had.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugInfo, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return isValidated;

        }

        //Fill StatusMessage Details
        public StatusMessage AddStatusMsgs()
        {
            // One expected element, 0xFC31 as VMC_EPP_FCh_Exchange, with texts for the received
            // and not-yet-received states, wrapped in a StatusMessage with count 1.
            List<StatusMessageElement> full_list = new List<StatusMessageElement>();
            StatusMessageElement RCProtelement = new StatusMessageElement(MsgType._0xFC31, false, 1, MsgDecodedEnum.VMC_EPP_FCh_Exchange, null);
            RCProtelement.strReceivedExpData = "Tester sent Received Power data packet.";
            RCProtelement.strNotreceivedExpData = "Tester yet to send Received Power data packet, please adjust the coil!";
            full_list.Add(RCProtelement);

            StatusMessage status_list = new StatusMessage(full_list, 1);
            return status_list;

        }

        #endregion


    }


}
