using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using ElteNor;
using WelvoTra.HelperMthd_TestCase;
using WelvoTra.TestExecutionFiles;
using QiDataResultsModel;
namespace WelvoTra.TestExecutionFiles.QITestFiles.V_2_1.Configuration_Phase_Tests
{
    /// <summary>
	/// Documentation:
	/// Precondition:  Pick aligned Tx Coil (S03)
	/// Procedure:           
	/// 1. Move the PRx Coil part way into the beacon and power signalcwithin its operating range.
	///                      
	/// 2. PRx shall respond with an Identification packet at the specified time.
    /// 
    /// 3. When PRx does not reply to the power signal with an Identification Packet, then verify with DCT.
	///
    /// Observe the response packet.
    /// 
    /// Expected Results: PRx shall respond with an Identification packet at the specified times
	/// </summary>


    public class PRX_CPX_CFG_S03_XID_001 : TCExecutionAbstract
    {
        private HelperMthd_TestCase.QI_Development.PRX_CPX_CFG_S03_XID_001 _helperClass = null;
        public PRX_CPX_CFG_S03_XID_001()
        {
            // The configuration-phase check flag is raised as soon as this test object is created.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            _helperClass = new HelperMthd_TestCase.QI_Development.PRX_CPX_CFG_S03_XID_001(testCase);


        }

        public override bool ExecuteTestcase()
        {
            bool blnReturn = false;
            // The test only runs when the receiver configuration declares ID/x packet support.
            // Otherwise it is marked NotSupported without contacting the tester.
            if (QIHelper.qIConfiguration.xIDdatapacketSupport)
            {
                //START THE TCP/IP SERVICE
                ObjComm.Start_Service(testCase.TestId);

                // The service is started and stopped even when the test case is not selected, but
                // no messages are collected.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    //Start
                    ObjComm.startTestCase_V201(SectionID_V201.CNF_Chk_Pwr_Trans, 4, 1, CoilType.AlignedPCoilS03);


                    //1st argument is expected min messages
                    //2nd argument is max wait time from now
                    //3rd argument is counter which need to be incremented my msg Receiver
                    //4th argument is user msg
                    //Wait up to 2 minutes to collect enough data
                    ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    //Add mgs to helper for validation
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, testCase.TestResultObject.TestCoilType));
                }

                // This is reached whether or not messages were collected.
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                testCase.TestResultObject.TestResult = TestResult.TestNotSupported;
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PRx, which supports ID/x packet", 1);
            }
            // This always returns false. The results are carried on TestResultObject.
            return blnReturn;
        }

        public override bool ValidateTest()
        {
            bool validationResult = false;

            try
            {
                //Add the information from the messages that will shown to as remarks
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first captured message group is validated.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.TestNotSupported)
                {

                    // An empty helper list on a supported test means nothing was collected, either
                    // because the test was unselected or because the capture failed.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FailedTechnicalReasons); ;
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }


            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionError, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e)); ;
            }


            // This always returns false. Exceptions are logged and swallowed, leaving the result
            // as last set.
            return validationResult;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool validationResult = false;
            try
            {
                validationResult = _helperClass.VerifyXIDDataPacket(testobj, QiPktData);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionError, StaticHelpers.GetCurrentClassMethodName(e));
            }
            return validationResult;
        }


        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElements = new List<StatusMessageElement>();

            // The ID packet takes status slot 1 and the XID packet takes slot 2. The second
            // argument passed to StatusMessage is the element count.
            StatusMessageElement statusmsg1 = new StatusMessageElement(MsgType.IdendtificationPkt, false, 1, MsgDecodedEnum.ID, 1);
            statusmsg1.strReceivedExpData = "TPT logged ID/x packet.";
            statusmsg1.strNotreceivedExpData = "TPT yet to log ID/x packet, please wait until PRx sends ID/x packet!";
            msgElements.Add(statusmsg1);
            StatusMessageElement statusmsg2 = new StatusMessageElement(MsgType.ExpandedIdentificationPkt, false, 2, MsgDecodedEnum.XID, null);
            statusmsg2.strReceivedExpData = "TPT logged XID packet.";
            statusmsg2.strNotreceivedExpData = "TPT yet to log XID packet, please wait until PRx sends XID packet!";
            msgElements.Add(statusmsg2);

            StatusMessage qIPktStatusmsgs = new StatusMessage(msgElements, 2);

            return qIPktStatusmsgs;
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
