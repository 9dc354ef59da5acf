/*
 * Runs one EPP configuration-phase test on the tester and then judges the traffic it captured.
 * ExecuteTestcase starts the service and builds an 8-byte payload from fixed and random bytes. It
 * hands that payload to StartTestCase_V_1_3, prompts for coil and DUT placement, waits for a
 * Received Power message and stores the captured messages as a QIvalidationhelper. ValidateTest
 * then passes the first stored helper to ValidateSubTest, which gives it and the manufacturer code
 * to Validate8_2_21_VMC_EPPTestcase. The mancode field links the two halves, so ExecuteTestcase
 * must run first or validation is done against 0.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;


using System.Runtime.InteropServices.ComTypes;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_EPP_004 : TCExecutionAbstract
    {
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Manufacturer code written into the payload and later handed to the validator; it stays 0
        /// until ExecuteTestcase assigns it.
        /// </summary>
        uint mancode = 0;
        /// <summary>
        /// One byte from getrandomData_nonzero, placed second in the payload and replaced on every
        /// run.
        /// </summary>
        List<byte> MajorMinor = new List<byte>();

        public override void PreExecutionCheck()
        {
           // Do nothing
        }

        /// <summary>
        /// Returns true unconditionally; nothing is checked here.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool isInconclusive = false;
            //Start Service
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // An unselected test sends and captures nothing but still starts and stops the
            // service, leaving qIvalidationhelpers empty, which ValidateTest then reports as
            // Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Built fresh each run as one header byte, one MajorMinor byte, two
                // manufacturer-code bytes and four random bytes, 8 bytes in all.
                List<byte> payload = new List<byte>() { 0x71 }; //Qi FOD: Send EPP Received Power packet                                        
                MajorMinor = ObjComm.objhelper.getrandomData_nonzero(1);
                payload.AddRange(MajorMinor);               
                // Drawn with bounds 0x01 and 0xFFFE and kept in the field so ValidateSubTest can
                // pass the same value on.
                mancode = ModuleHelperTPR.RandomValueWithinRange(0x01, 0xFFFE);
                // High byte goes first, so for mancode 0x1234 this adds 0x12 and the next line
                // adds 0x34.
                payload.Add((byte)(mancode >> 8 & 0xFF)); // Byte 2 of manufactureer code,Bit15-Bit8
                payload.Add((byte)(mancode & 0xFF)); // Byte 3 of manufactureer code,Bit7-Bit0
                // The masking step below clears only the top bit of the first random byte, e.g.
                // 0xC5 & 0x7F = 0x45, and the other bits stay random.
                List<byte> randdata= ObjComm.objhelper.getrandomData(4);
                //Set bit31 to 0 if reqest not received
                randdata[0] = (byte)(randdata[0]&0x7F);
                payload.AddRange(randdata);
                // The payload has to be complete before this call because it is passed in here.
                ObjComm.StartTestCase_V_1_3(0, AppFrameWork.CoilType.OLED_Power, AppFrameWork.SectionID.ECP_VMC_SENT_DATA_SECTIONID, false, true, payload, false, -1, true, 0, false, false, -1,  QISpecVersion.failedQI13);
                // The tester coils are placed before the DUT is put down.
                ObjComm.Pol_UserInteractions(TestAction.PlaceTxTestCoilsACCE, CoilType.TPR_1A, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PlaceDUT, CoilType.OLED_Power);                
                // Waits on the condition from AddStatusMsgs, which watches for MSG_POWER_PD_RP.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Messages are collected only after the wait returns, and ValidateTest reads only
                // the first helper in the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.OLED_Power));
            }

            // Reached whether or not the test was selected, so it pairs with Start_Service.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return isInconclusive;

        }

        //Validation of the test case satisfies 
        public override bool ValidateTest()
        {
            bool isValidStatus = false;
            // With no stored helper the result becomes Error with a setup hint, but an
            // INCONCLUSIVE or inconclusiveType2 result is left as it is.
            if (qIvalidationhelpers.Count > 0)
            {
                isValidStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                
                // The qITest given to ValidateSubTest is this same TestResultObject, so any result
                // the validator left on it is what is applied here.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                //condition modified for A27
                if (testCase.TestResultObject.TestResult != TestResult.INCONCLUSIVE && testCase.TestResultObject.TestResult!=TestResult.inconclusiveType2)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            return isValidStatus;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isValidStatus = false;
            try
            {
                // Two sub-results numbered 1 and 2 are labelled with the spec test ID and handed
                // to the validator, one for the RP data packet and one for the ID data packet.
                QiDataResultsModel.QITestResult objBITestResult1 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP data packet", 1);
                QiDataResultsModel.QITestResult objBITestResult2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID data packet", 2);
                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, objBITestResult1, objBITestResult2, 3, mancode, Phase_Type.EPP, MsgType.MSG_POWER_PD_RP);
            }
            catch(Exception ex)
            {
                // Any exception from building or validating is logged with the test ID and
                // swallowed, so ValidateSubTest still returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return isValidStatus;
        }

        /// <summary>
        /// Builds the wait condition: one element for MSG_POWER_PD_RP decoded as
        /// Qi_VMC_EPPPD_Received_Power, with the operator texts for the cases where the packet has
        /// or has not arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElements.Add(new StatusMessageElement(MsgType.MSG_POWER_PD_RP, false, 1, MsgDecodedEnum.Qi_VMC_EPPPD_Received_Power, null)
            {
                strReceivedExpData = "Tester sent Received Power data packet.",
                strNotreceivedExpData = "Tester yet to send Received Power data packet, please adjust the coil!"
            });
            return new StatusMessage(StatusMessageElements, 1);
        }
    }
   

}
