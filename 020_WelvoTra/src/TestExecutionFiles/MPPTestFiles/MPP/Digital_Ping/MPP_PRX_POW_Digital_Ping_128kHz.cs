/*
 * Runs the digital ping test at 128 kHz, checking the receiver's packets in a 1xN ping flow. The
 * constructor clears the shared multiple-condition flag and loads the expected Identification and
 * Configuration phase packets into the shared helper. ExecuteTestcase captures traffic only when
 * the case is selected and stores one validation helper. ValidateTest passes that capture to
 * ValidateSubTest. After the 128 kHz assertion, that method checks the ping flow and then the
 * signal strength, identification and extended identification packets in order, each search
 * starting after the packet found before it.
 */
#region References

using System;
using System.Collections.Generic;
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;

#endregion

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Digital_Ping
{
    internal class MPP_PRX_POW_Digital_Ping_128kHz : TCExecutionAbstract
    {
        #region Default Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public MPP_PRX_POW_Digital_Ping_128kHz()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // MPP_Helper.isMultipleCondition is static state shared across test cases, so building
            // this object resets it for any case that runs later.
            MPP_Helper.isMultipleCondition = false;

            //configure expected to mpp phase module
            List<PacketDataModel> phaseExpPackets =
                ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.MPP_INIT);
            // Sets the expected packet sequence for the 128 kHz Identification and Configuration
            // phase, starting from MPP_INIT, on the shared helper before any capture.
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency._128kHz, Phase_Type.Identification_And_Configuration_Phase, phaseExpPackets);
        }

        #endregion

        #region Interface Virtual Methods

        /// <summary>
        /// check exit and entry criteria before running a test case
        /// </summary>
        public override void PreExecutionCheck()
        {
            //e.g. PTx Version, Power/Singal strength(<3V)
        }

        /// <summary>
        /// Testcase execution business logic
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool function_passed = false;
            //start the test case is PATCH allow mode
            ObjComm.Start_Service(testCase.TestId);
            // Capture time scales with the number of selected test cases, like the other MPP
            // cases.
            int captureTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            // An unselected case still starts and stops the service but stores no capture, so
            // ValidateTest then reports NotTested.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The coil type is fixed to Large_Coil rather than read from the test result
                // object.
                CoilType coilType = CoilType.Large_Coil;
                // Requests the ASK sequence control with the shared MPP_Helper.subTestId and the
                // 1xN digital ping flow phase.
                ObjComm.startTestCase_MPP((int)PTx_CTRLREQ.ASK_SEQ, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.DIGITAL_PING_FLOW_1xN, true);
                ObjComm.waitforvalidMsgs((int)(CaptureInfo.MaximumMsgInterval * 1000d), captureTime, ObjComm.iFWmsupdateCount);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._MPP_PRX_POW_1xN_, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return function_passed;
        }

        /// <summary>
        /// Validate prerequisites to execute the validation
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Testcase validation business logic for overall test case
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool function_passed = false;

            //filter captured packets to perform validation
            //[5.3]
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //Overall test result, description and Measurements update to testcase object
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return function_passed;
        }

        /// <summary>
        /// Fills four results: the ping flow (test1) and the SIG, ID and XID packets (test2 to
        /// test4). The finally block merges all four into testobj even after an early return or an
        /// exception.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool function_passed = false;

            QITestResult test1 = new QITestResult(MTPPTestCaseAssr.DIGITAL_PING_FLOW_1xN, MPP_Messages_TPT.MSG1);
            QITestResult test2 = new QITestResult(MTPPTestCaseAssr.SIGNAL_STRENGTH_PKT, MPP_Messages_TPT.MSG2);
            QITestResult test3 = new QITestResult(MTPPTestCaseAssr.IDENTIFICATION_PKT, MPP_Messages_TPT.MSG3);
            QITestResult test4 = new QITestResult(MTPPTestCaseAssr.EXTENDED_IDENTIFICATION_PKT, MPP_Messages_TPT.MSG4);

            try
            {
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                var phaseAssertion = QiPktData.tcParams._128kHzAssertion;
                var magAssertion = QiPktData.tcParams._360kHzAssertion;
                bool Istest1Pass = false;

                // Only the 128 kHz assertion applies here; if it fails, the packet checks never
                // run and test2 to test4 stay as constructed.
                Istest1Pass = ObjComm.obj_MPPhelper.CheckForAssertionStatus(test1, phaseAssertion, ref StInd, "128kHz");
                if (Istest1Pass == false) return function_passed; 

                // Both bounds are exclusive, so the message at StInd and the one at SpInd are left
                // out of the flow check.
                List<QIMsg> filtered_QiMsgs = QiPktData.qIMsgs.FindAll(x=>x.iMsgInd>StInd && x.iMsgInd<SpInd);
                if (filtered_QiMsgs != null && filtered_QiMsgs.Count>0)
                {

                    // The flow check uses the filtered qIMsgs, while the packet checks below
                    // search allmgs by index range.
                    ObjComm.obj_MPPhelper.ValidateDigitalPingflowCheck(test1, filtered_QiMsgs);
                    //  Validate the signal strength packet
                    QIMsg sigpktobj = ValidateSigPkt(testobj, test2, QiPktData.allmgs, StInd, SpInd);
                    if (sigpktobj!=null) StInd = sigpktobj.iMsgInd;
                    QIMsg idpkt = ValidateIDPkt(testobj, test3, QiPktData.allmgs, StInd, SpInd);
                    if (idpkt != null) StInd = idpkt.iMsgInd;
                    ValidateXIDPkt(testobj, test4, QiPktData.allmgs, StInd, SpInd);
                }
                else
                {
                    // No messages between the assertion point and the stop index means the
                    // frequency was never seen, so only test1 is marked NotTested.
                    test1.UpdateTestResult(TestResult.NotTested);
                    test1.UpdateTestDesc("Couldn't capture 128kHz operating frequency packets");
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                // All four results are published together, whatever state each one reached.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj,
                        new List<QITestResult>() { test1, test2, test3, test4 });
            }

            return function_passed;
        }

        /// <summary>
        /// No regrouping of captured messages is done for this test case.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        /// <summary>
        /// validate the signal strength packet
        /// </summary>
        /// <param name="itest2"></param>
        private QIMsg ValidateSigPkt(QITestResult testobj, QITestResult itest2, List<iMsg> expPktList, int StInd, int SpInd)
        {
            QIMsg receivedSigStrPkt = null;
            // Finds the first QUALIFICATION_CONTINUE message carrying Signal_Strength_value
            // between StInd and SpInd, and returns the decoded field in Element.
            QIMsg expSigStrPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(expPktList, MsgType.QUALIFICATION_CONTINUE, MsgDecodedEnum.Signal_Strength_value, out QIMsgElement Element, StInd, SpInd);
            if ((receivedSigStrPkt = expSigStrPkt) != null) //Received
            {
                // The limit is inclusive: a value of 28 passes and 29 fails.
                if (Element.DecodedVal > 28)
                {
                    itest2.UpdateTestResult(TestResult.FAIL);

                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, expSigStrPkt, "PRx sent SIG packet with value > 28." + $"Obtained value:{Element.DecodedVal}" + " at " + expSigStrPkt.dStartTime.FormatTime(Units.SECONDS));
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    itest2.UpdateTestDesc($"Signal strength value is not greater than 28.Obtaine value:{Element.DecodedVal}");

                }

                // The decoded value is recorded as a measurement on both the pass and fail paths,
                // but not when the packet is missing.
                testCase.m_MeasurementObj.Add(
                        ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Signal_Strenth_In_V, expSigStrPkt.dStartTime, Element.DecodedVal));
            }
            else //Not Received
            {
                // A missing packet is NotTested rather than FAIL, and null is returned so the
                // caller keeps its start index.
                itest2.UpdateTestResult(TestResult.NotTested);
                itest2.UpdateTestDesc("Signal strength packet is not found, verify setup and rerun");
            }
            return receivedSigStrPkt;
        }

        /// <summary>
        /// validate the identification packet
        /// </summary>
        /// <param name="itest3"></param>
        /// <param name="expPktList"></param>
        private QIMsg ValidateIDPkt(QITestResult testobj, QITestResult itest3, List<iMsg> expPktList, int StInd, int SpInd)
        {
            QIMsg receivedIDPkt = null;
            // Finds the first PTU_STATIC_RX_CAP message between StInd and SpInd and decodes its
            // Ext field.
            QIMsg expIdPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(expPktList, MsgType.PTU_STATIC_RX_CAP, MsgDecodedEnum.Ext, out QIMsgElement Element, StInd, SpInd);
            if ((receivedIDPkt = expIdPkt) != null) //Received
            {

                // Only an Ext value of exactly 1 fails; any other decoded value passes.
                if (Element.DecodedVal == 1)
                {
                    itest3.UpdateTestResult(TestResult.FAIL);

                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, expIdPkt, "PRx sent ID packet with EXT bit set to 1." + $"Obtained value:{Element.DecodedVal}" + " at " + expIdPkt.dStartTime.FormatTime(Units.SECONDS));
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.PASS);
                    itest3.UpdateTestDesc($"Ext bit of identification packet is not set to 1.Obtaine value:" + $"{Element.DecodedVal}");
                }

                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.ID_EXT, expIdPkt.dStartTime, Element.DecodedVal));
            }
            else //Not Received
            {
                itest3.UpdateTestResult(TestResult.NotTested);
                itest3.UpdateTestDesc("Identification packet is not found, verify setup and rerun");
            }
            return receivedIDPkt;
        }

        /// <summary>
        /// validate the xid packet 
        /// </summary>
        /// <param name="itest4"></param>
        /// <param name="expPktList"></param>
        private QIMsg ValidateXIDPkt(QITestResult testobj, QITestResult itest4, List<iMsg> expPktList, int StInd, int SpInd)
        {
            QIMsg receivedExIDPkt = null;
            // Finds the first Extended_Identification message between StInd and SpInd and decodes
            // its first data word, XID_DW0.
            QIMsg expExIDPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(expPktList, MsgType.Extended_Identification, MsgDecodedEnum.XID_DW0, out QIMsgElement Element, StInd, SpInd);
            if ((receivedExIDPkt = expExIDPkt) != null) //Received
            {
                // Fails only when the decoded word equals 254 (0xFE); the time of the packet is
                // included in both the fail and pass descriptions.
                if (Element.DecodedVal == 254)
                {
                    itest4.UpdateTestResult(TestResult.FAIL);

                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, expExIDPkt, "PRx sent XID packet with byte 0 set to 0xFE, at " + expExIDPkt.dStartTime.FormatTime(Units.SECONDS));
                }
                else
                {
                    itest4.UpdateTestResult(TestResult.PASS);
                    itest4.UpdateTestDesc("Byte 0 of extended identification packet is not set to 0xFE, at " + expExIDPkt.dStartTime.FormatTime(Units.SECONDS));
                }

                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.XID_DW0, expExIDPkt.dStartTime, Element.DecodedVal));
            }
            else //Not Received
            {
                itest4.UpdateTestResult(TestResult.NotTested);
                itest4.UpdateTestDesc("Extended identification packet is not found, verify setup and rerun");
            }
            // Returns the found packet or null; ValidateSubTest does not use this return value.
            return receivedExIDPkt;
        }
        #endregion
    }
}
