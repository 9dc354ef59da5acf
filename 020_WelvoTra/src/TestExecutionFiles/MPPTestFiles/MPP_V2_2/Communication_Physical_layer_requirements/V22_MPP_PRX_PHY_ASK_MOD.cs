using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using WelvoTra.MPP_Development;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2.Communication_Physical_layer_requirements
{
    public class V22_MPP_PRX_PHY_ASK_MOD : TCExecutionAbstract
    {
        public V22_MPP_PRX_PHY_ASK_MOD()
        {
            this.ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this.qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        public override void PreExecutionCheck()
        {

        }

        public override bool ExecuteTestcase()
        {
            bool blnReturn = false;

            //start TCP service
            ObjComm.Start_Service(testCase.TestId);

            //Create memorybankdata file
            JSONSerializer.SerializeInBin(FWAppObj.FWHost.RTDataManager.m_MemBank_MPP, FWAppObj.FWHost.DirSignalPath + "MemBankData.bin");

            //Fetch the position ID
            int tcPositionId = GetPositionId(testCase.TestCaseEnum);
            //Fetch the sub TestID
            int tcSubTestID = GetSubTestID(testCase.TestCaseEnum);
            //Compute the wait time for collecting the messages
            int tcWaitTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            //Start the test case
            ObjComm.startTestCase_MPP(15, tcSubTestID, MPP_TestCase_Phase_TPT.IPT_Phase, true, tcPositionId);

            //Collect the message

            //1st argument is expected min messages
            //2nd argument is max wait time from now
            //3rd argument is counter which need to be incremented my msg Receiver
            //4th argument is user msg
            ObjComm.waitforvalidMsgs(10, tcWaitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

            //Add mgs to helper for validation
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, testCase.TestResultObject.TestCoilType));

            //Stop the service
            ObjComm.Stop_Service(testCase.TestId);

            return blnReturn;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool validationResult = false;

            //Add the information from the messages that will shown to as remarks
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FailedTechnicalReasons);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            
            // This always returns false. The outcome is carried on TestResultObject instead.
            return validationResult;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool validationResult = false;
            // blockTest collects the assertion, stop and Npass outcome as one sub-result. PktsTest
            // holds the per-packet eye results.
            QITestResult blockTest = new QITestResult("Validate Npass", 1);
            List<QITestResult> PktsTest = new List<QITestResult>();

            try
            {
                int locatonSliderAssetionStart = 0;

                //Fetch the test stop indentifer
                int tcTestStopId = QiPktData.tcParams.TestStopInd;
                AssersionMsg asse_128kHz = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg asse_360kHz = QiPktData.tcParams._360kHzAssertion;

                //Check whether Assertion Started.
                if (!this.ObjComm.obj_MPPhelper.CheckForAssertionStatus(blockTest, asse_128kHz, ref locatonSliderAssetionStart, "128kHz"))
                {
                    //Return When X-Ray Assertion not detected
                    return validationResult;
                }

                if (!this.ObjComm.obj_MPPhelper.CheckForAssertionStatus(blockTest, asse_360kHz, ref locatonSliderAssetionStart, "360kHz"))
                {
                    //Return When X-Ray Assertion not detected
                    return validationResult;
                }


                bool isPktFound;

                //Observe the X ray stop.
                QIMsg testStop = this.ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.MPP_ExtIdentificationPkt, MsgDecodedEnum.XID, 0, blockTest, locatonSliderAssetionStart, tcTestStopId, out isPktFound, "");

                if (isPktFound)
                {

                    //assign test stop index to util stop
                    locatonSliderAssetionStart = testStop.iMsgInd;
                    //returns the index, when its stablized
                    int XCEStabilizedIndID = this.ObjComm.obj_MPPhelper.VerifyControlStatbilizes(locatonSliderAssetionStart, QiPktData.allmgs, blockTest, out AssersionMsg XCEAssertionStart, tcTestStopId, -1);

                    // Validation continues only for an index above zero, so a stabilized packet
                    // found at index 0 is treated the same as none found.
                    if (XCEStabilizedIndID > 0)
                    {
                        //get the packet to check the time
                        iMsg XCEStabilizedPkt = QiPktData.allmgs[XCEStabilizedIndID];

                        int eharq_FE_cnt = 0; //This is the total PRx message
                        int NpassCount = 0; //Totoal of number of pass
                        int eharq_Phase_FE_cnt = 0; //Total number of PRx message for phase

                        //Get QI packet starting from the time of that assersion start to 5secs from the assersion start
                        List<QIMsg> tempList = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.QiV1_1orHigherPacket && x.dStartTime > XCEStabilizedPkt.dStartTime && x.dStartTime <= XCEStabilizedPkt.dStartTime + 5);

                        //see if atleast one statisfy the conditions
                        if (tempList != null && tempList.Count > 0)
                        {
                            //Print information
                            StatusWindow.TestCurrentstep = string.Format("Captured {0} ASK packets within 5s", tempList.Count);

                            bool blnUsrSkip = false;
                            int NpassIndex = 0;

                            //Update the eye results
                            UpdateTestLimits(out EyeResultsLimits PhaseEyeResults, out EyeResultsLimits MagEyeResults);

                            //Call the end product function
                            (NpassCount, eharq_FE_cnt, eharq_Phase_FE_cnt, blnUsrSkip) = this.ObjComm.obj_MPPhelper.UpdateEyeMeasureForQIPkts(PktsTest, tempList, NpassIndex, MagEyeResults, PhaseEyeResults);

                            // A user skip marks the block as a technical failure, and the Npass
                            // check below then leaves that result in place.
                            if (blnUsrSkip)
                            {
                                blockTest.UpdateTestDesc("[INC]:User stopped or skipped the test case");
                                blockTest.UpdateTestResult(TestResult.FailedTechnicalReasons);
                            }

                            int tempFECnt = tempList.Count;

                            // Npass must reach 95% of the packets captured, rounded down, but
                            // never less than one. With 40 packets the limit is floor(38.0) = 38.
                            // With 1 packet floor(0.95) = 0, so the floor of 1 applies.
                            int Noffset = (int)Math.Max(Math.Floor(tempFECnt * 0.95), 1); //Pass criteria
                            if (!blnUsrSkip && NpassCount >= Noffset)
                            {
                                blockTest.UpdateTestResult(TestResult.PASS);
                            }
                            else if (!blnUsrSkip)
                            {
                                blockTest.UpdateTestResult(TestResult.FAIL);

                            }
                            
                            blockTest.UpdateTestDesc($"Npass_mag: {eharq_FE_cnt} \n Npass_phase: {eharq_Phase_FE_cnt} \n Npass = {NpassCount}, limit[>=max( floor(Ntotal * 95%), 1 )] " + $"\nNtotal = {tempFECnt}");

                        }
                        else
                        {
                            // Give warning to the user
                            blockTest.UpdateTestDesc("[INC]:PRx failed to send ASK packets after stablization for 5 second interval");
                            blockTest.UpdateTestResult(TestResult.FailedTechnicalReasons);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionError, testCase.TestId + " --> ValidateSubtest()" + e?.ToString());
            }
            finally
            {
                //Update first block and add to store
                List<QITestResult> AssersionTest = new List<QITestResult>();
                AssersionTest.Add(blockTest);
                this.ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, AssersionTest);

                // Add to store
                testobj.TestList.AddRange(PktsTest);
            }

            // This always returns false whether the subtest passed or failed.
            return validationResult;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }


        private void UpdateTestLimits(out EyeResultsLimits PhaseEyeResults, out EyeResultsLimits MagEyeResults)
        {
            //Update Test Cases limits
            try
            {

                PhaseEyeResults = new EyeResultsLimits(3, 17, false);
                // MagEyeResults stays null unless the test case is in one of the two lists below.
                // In that case only phase eye limits are supplied to the measurement.
                MagEyeResults = null;

                //Hystersis 
                if (testCase.TestCaseEnum == ComplianceTestEnum.QI_V22_ORIENTOFF_S00_XCE_001B_T1 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.QI_V22_ORIENTOFF_S01_XCE_001B_T1 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.QI_V22_ORIENTOFF_S02_XCE_001B_T1 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.QI_V22_ORIENTOFF_S03_XCE_001B_T1 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.QI_V22_ORIENTOFF_S03_XCE_001B_T2 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.QI_V22_ORIENTOFF_S04_XCE_001B_T1)
                {
                    MagEyeResults = new EyeResultsLimits(300, 19, true);
                }

                //LF Noise TX1 (Table 97)
                if (testCase.TestCaseEnum == ComplianceTestEnum.QI_V22_CERT_S02_XCE_001B_T1 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.QI_V22_CERT_S17_XCE_001B_T1 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.QI_V22_CERT_S22_XCE_001B_T1 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.QI_V22_ORIENTOFF_S04_XCE_001B_T2)
                {
                    MagEyeResults = new EyeResultsLimits(300, 16, true);
                }


            }
            catch (Exception e)
            {
                PhaseEyeResults = null;
                MagEyeResults = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(e));
            }
        }

        private int GetPositionId(ComplianceTestEnum testCaseEnum)
        {
            int iReturn = 0;

            // Each group of test cases maps to a single position bit (1, 2, 4 or 8). Any test case
            // not listed returns 0.
            switch (testCaseEnum)
            {
                //Position S00
                case ComplianceTestEnum.QI_V22_ORIENTOFF_S00_XCE_001B_T1:
                case ComplianceTestEnum.QI_V22_ORIENTOFF_S01_XCE_001B_T1:
                case ComplianceTestEnum.QI_V22_ORIENTOFF_S02_XCE_001B_T1:
                    iReturn = 1;
                    break;
                //Position S01
                case ComplianceTestEnum.QI_V22_ORIENTOFF_S03_XCE_001B_T1:
                case ComplianceTestEnum.QI_V22_ORIENTOFF_S03_XCE_001B_T2:
                case ComplianceTestEnum.QI_V22_ORIENTOFF_S04_XCE_001B_T1:
                    iReturn = 2;
                    break;
                //Position S02
                case ComplianceTestEnum.QI_V22_CERT_S02_XCE_001B_T1:
                case ComplianceTestEnum.QI_V22_CERT_S17_XCE_001B_T1:
                    iReturn = 4;
                    break;
                //Position S03
                case ComplianceTestEnum.QI_V22_CERT_S22_XCE_001B_T1:
                case ComplianceTestEnum.QI_V22_ORIENTOFF_S04_XCE_001B_T2:
                    iReturn = 8;
                    break;

            }

            return iReturn;
        }

        private int GetSubTestID(ComplianceTestEnum testCaseEnum)
        {
            int iReturn = 0;

            try
            {
                //Get the name as string
                string testCaseEnumAsstring = EnumHelper.GetTestCaseShortNameFromEnum(testCaseEnum); //Format is EH_Hystersis_TC1

                //Only store TC number
                string searchString = System.Text.RegularExpressions.Regex.Match(testCaseEnumAsstring, @"_TC\d+").Value;
                searchString = searchString.Replace("_TC", "");
                // The TC number is one-based and becomes a zero-based bit position, so "_TC3"
                // gives 2 and sets bit value 4. When no "_TC" match exists, int.Parse fails on the
                // empty text and the method returns 0.
                int positionTCNumber = int.Parse(searchString) - 1;

                //Save the bit
                iReturn = iReturn | (1 << positionTCNumber);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionError, StaticHelpers.GetCurrentClassMethodName(e));
            }

            return iReturn;
        }
    }
}
