using AppFrameWork;
using QiDataResultsModel;
using WelvoTra;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

/// <summary>
/// Namepace: WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.InPowerTransferPhase
/// Class: TD_10_2_2_RX_SYSCTRL_POWXFER_PACKCONT_West
/// References: TD_10_2_2_RX_SYSCTRL_POWXFER_PACKCONT_West
/// Project: Medical - Generic - WST
/// Descrption: Control error packet correctly updated with the power excess
/// Expected Response:
/// 1. TPT logs first Power Transfer phase entry Control Error = 0 SRQ/en is observed and PRx issued ACK
/// 2. On valiadting first five Control Error packets, verify control error packet is updated with proper units
/// </summary>

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.InPowerTransferPhase
{
    /// <summary>
    /// Test case that checks the power transfer phase against the negotiation phase before it, then
    /// the estimated received power bands. One leg is run, and only the first captured message set
    /// is validated.
    /// </summary>
    public class TD_10_2_2_RX_SYSCTRL_POWXFER_PACKCONT_West : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;


        /// <summary>
        /// Access Power Transfer Test case details stored while loading Test script 
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Provides accessibility to QI message protocol object and defines serial port connection between tester and PRx
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// List contains information about set of messages received from each test run.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Default constructor, initializes all objects and variables
        /// </summary>
        public TD_10_2_2_RX_SYSCTRL_POWXFER_PACKCONT_West()
        {
            //Initialize the QI message protocol object with the com parameter defined in the tester configuration file
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // This is set in the constructor on a shared static holder, so it affects every later
            // phase check and not only this instance's run.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        /// <summary>
        /// Execute each leg related to a test case
        /// </summary>
        /// <returns>Returns boolean value , true if executed succesfully</returns>
        public bool ExecuteTestcase()
        {
            bool flag = false;

            //Peparing the PRx
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the case is not selected, no helper is added. ValidateTest then takes the
            // empty-list branch and records a failure.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Starting the leg with section parameters
                ObjComm.startTestCase_V201(SectionID_V201.REQUIREMENTSECTION_7, 3, 1, CoilType.WSTC_27W_TX);

                //Waitfor the msg count to reach the threshold, update the status msg 
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Create a helper with the updated messages
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest_Unknown, testCase.TestResultObject.TestCoilType));
            }
            //Stop the PRx
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return flag;
        }


        /// <summary>
        /// Validate addition test parameters
        /// </summary>
        /// <returns>Returns boolean value , true if validated successfully</returns>
        public bool ValidateTest()
        {
            bool flag = false;
            try
            {
                // Only the first helper is validated, and any later entries are ignored.
                if (qIvalidationhelpers.Count > 0)
                {
                    //Validate the subtest - Sub test verifications are performed on the first valid QIvalidationhlper
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    //Updating the result based on the failure percentage
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception exp)
            {
                // Exceptions are only logged, so the result keeps whatever state it had when the
                // exception was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, string.Format(@"{0} {1}", MethodBase.GetCurrentMethod().Name, exp));
            }
            return flag;
        }

        /// <summary>
        /// Provides functionality to validate the sub tests
        /// </summary>
        /// <param name="testobj">QiDataResultsMode.QITestResult <see cref="QiDataResultsModel.QITestResult"/> for storing the test result</param>
        /// <param name="QiPktData">Set of messages received from the test run</param>
        /// <returns>Returns boolean value , true if sub test verfication completed successfully</returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;

            //Create a sub test to describe the test
            QiDataResultsModel.QITestResult test1 = new QiDataResultsModel.QITestResult("TD_10_2_2 : Verify Power Transfer Phase", 1);

            // test2 to test4 cover three power bands: up to 5W, above 5W up to 10W, and above 10W.
            // VerifyEstimatedPR_Pt fills them, not this method.
            QiDataResultsModel.QITestResult test2 = new QiDataResultsModel.QITestResult("TD_10_2_2 : Verify Estimated Received Power Level at Pr <= 5W", 2);
            QiDataResultsModel.QITestResult test3 = new QiDataResultsModel.QITestResult("TD_10_2_2 : Verify Estimated Received Power Level at 5W < Pr <= 10W", 3);
            QiDataResultsModel.QITestResult test4 = new QiDataResultsModel.QITestResult("TD_10_2_2 : Verify Estimated Received Power Level at 10W < Pr", 4);

            try
            {
                // Picks the power transfer phase with the most messages of the given type. A null
                // result means none was logged and is handled by the final else.
                QIPhaseControl maxPTphase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase, MsgType._16_bit_Received_Power, true);
                if (maxPTphase != null)
                {
                    // Searches back from the power transfer phase index, so the negotiation phase
                    // found is the one that precedes it.
                    QIPhaseControl negPhase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase,maxPTphase.index);

                    if (negPhase != null)
                    {
                        // Only an identification packet whose product revision decodes to 0
                        // qualifies. If GetMsgElement returns null for a packet, reading
                        // DecodedVal throws and control goes to the catch below.
                        QIMsg IDPacket = negPhase.qIMsgs.Find(x => ((x.msgType == MsgType.Identification) && (ExtensionMethods.GetMsgElement(x.iMsgElements, MsgDecodedEnum.ProductRevisionNo).DecodedVal == 0)));

                        if (IDPacket != null)
                        {
                            // Looks for the response to the identification packet across all
                            // captured messages, not only within the negotiation phase.
                            QIMsg SrqPkt = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, IDPacket, MsgDecodedEnum.ControlError);

                            if (SrqPkt != null)
                            {
                                // The response must be a renegotiate request. Any other type fails
                                // with the same text as a missing response.
                                if (SrqPkt.msgType == MsgType.RenogotiateRequestPkt)
                                {                                    
                                    QI_Helper.ValidatePowerTransferPhaseDuration(test1,maxPTphase, SrqPkt);                            
                                }
                                else
                                {
                                    test1.UpdateTestDesc("PRx failed to log ACK response", -1);
                                    test1.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                test1.UpdateTestDesc("PRx failed to log ACK response", -1);
                                test1.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            test1.UpdateTestDesc("TPT unable to log SRQ/en packet", -1);
                            test1.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        test1.UpdateTestDesc("PRx unable to enter Negotiation phase", -1);
                        test1.UpdateTestResult(TestResult.FAIL);
                    }
                    // test1 is added on every branch before the power checks run, so its outcome
                    // is recorded even if those checks throw.
                    testobj.AddTest(test1, true);

                    //Validating Estimated PR > Pt                    
                    QI_Helper.VerifyEstimatedPR_Pt(testCase, QiPktData,test2, test3, test4, maxPTphase,null);
                }
                else
                {
                    // Without a power transfer phase, the band sub tests test2 to test4 are never
                    // created in the result.
                    test1.UpdateTestDesc("TPT didn't logged atleast one RP packet", -1);
                    test1.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(test1, true);
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, string.Format(@"{0} {1}", MethodBase.GetCurrentMethod().Name, exp));
                testobj.UpdateTestDesc("Validation could not be completed, Verify the setup and rerun", -1);
                testobj.UpdateTestResult(TestResult.FAIL);
            }
            return flag;
        }

        /// <summary>
        /// Add the instructions to be displayed needed for the leg run
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> temp = new List<StatusMessageElement>();

            // No elements are added, so no per-packet progress text is shown for this leg.
            return new StatusMessage(temp, 2);
        }

    }
}
