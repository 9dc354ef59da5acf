/*
 * Drives one Qi tester run for a BSUT and then grades the captured traffic. ExecuteTestcase starts
 * the tester service, prompts the operator to start a digital ping and place the coil, waits for
 * the tester's Identification message, and appends the captured messages to qIvalidationhelpers.
 * ValidateTest must run afterwards, because it works from that list and its phases come from the
 * first entry. ValidateSubtest1 walks the recorded phases in order (ping, identification and
 * configuration, then power transfer) and adds each graded subresult to the case's QITestResult.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;

using LordeLix;

using System.Threading;

using AppFrameWork;

#endregion

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_3_3_Test_11 : iTestCase
    {
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest is called, since both read
        /// TestId and TestResultObject from it.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { this.testObj = value; }
        }

        #region Private Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        #endregion Private Variables
        #region Qi_Tp_Test Constructor
        public TD_5_3_3_3_Test_11()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Qi_Tp_Test Constructor
        
        #region Private Variables

        /// <summary>
        /// A selected ExecuteTestcase run appends one capture here, and grading reads the phases of
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Private Variables

        #region Properties
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { this._qivalidation = value; }
        }
        #endregion Properties
        #region Qi_Tp_Test Methods

        /// <summary>
        /// Returns false on every path; the outcome is written to testCase.TestResultObject
        /// instead. Start_Service and Stop_Service bracket the whole body, so the service is
        /// started and stopped even when the case is not selected.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blnRetVal = false;           
            ObjComm.Start_Service(testObj.TestId);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                string strLogmsg = "Monitor Picoscope application and measure Tcommerror to 50% stable value of BSUT .," +
                                   Environment.NewLine + "Update Measured values.";
                string strMeasMsg = "Updated Measured Tcommerror Time";
                double measvalue = 0;                
                // The prompts run in a set order. The tester case starts first, then the operator
                // is asked to initiate digital ping, and WaitFor(500) separates that from the
                // coil-placement prompt. Only then does waitforvalidMsgs block, bounded by the
                // two-minute timing parameter, for the Identification element described in
                // AddStatusMsgs.
                ObjComm.StartTestCase(12, 1, CoilType.NONE, false, true, true);
                ObjComm.Pol_UserInteractions(TestAction.ACTION_INITIATE_DIG_PING, CoilType.NONE, true, true, false);
                m_ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.ACTION_PLACE_COIL, CoilType.NONE, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs());
                // A skipped case still has its capture added below, so ValidateTest later finds a
                // non-empty list and turns SKIPPED into ManualCheck rather than a failure.
                if (CommonHelper.IsSkip_testCase == true)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestCase, CoilType.NONE));
            }

            ObjComm.Stop_Service(testObj.TestId);

            return blnRetVal;
            
        }

        /// <summary>
        /// With no capture the case fails with a setup message. With a capture, a SKIPPED result
        /// becomes ManualCheck and any other result goes to subtest grading. Returns false on every
        /// path.
        /// </summary>
        public bool ValidateTest()
        {
            bool blnRetVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult tctestobj = testCase.TestResultObject;
                {
                    if (tctestobj.TestResult == TestResult.SKIPPED)
                        tctestobj.TestResult = TestResult.ManualCheck;
                    else
                        ValidateSubtest1(tctestobj, qIvalidationhelpers[0]);

                }
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TestCriteriaNotMet);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return blnRetVal;
            
        }
        /// <summary>
        /// Phases are looked up in qIvalidationhelpers[0]. If no identification-and-configuration
        /// phase is found, only subtest1 is recorded, as failed, and the method returns early.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj, QIvalidationhelper qiPktdata,double Tcommerror = -1)
        {
            bool blnRetVal = false;
            #region To declare subresults
            QITestResult subtest1 = new QITestResult("5.3.3.3_#11(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping",1);            
            QITestResult subtest2 = new QITestResult("5.3.3.3_#11(1.b): 11 bit Preamble checking",2);            
            QITestResult subtest3 = new QITestResult("5.3.3.3_#11(1.c): Signal strength packet as first packet",3);            
            QITestResult subtest4 = new QITestResult("5.3.3.3_#11(1.d) : Verifying Identification Packet",4);
            QITestResult subtest5 = new QITestResult("5.3.3.3_#11(1.e) : Verifying Configuration Packet", 5);
            QITestResult subtest6 = new QITestResult("5.3.3.3_#11(1.f) : Verify Time Tstart", 6);
            QITestResult subtest7 = new QITestResult("5.3.3.3_#11(3) : Verify time T_Commerror",7);
            #endregion
            #region TO Declare QIMsg
            QIMsg pktPing = null;
            QIMsg SigPkt = null;
            QIMsg identificationPkt = null;
            QIMsg ConfigPkt = null;
            #endregion
            //5.3.3.3_#11(1.a) - Initiate Tester message at 40mS after BSUT initiate Digital Ping
            QIPhaseControl idConphObj = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.IdendificationConfiguration, 0, 1, MsgType.NONE);
            if (idConphObj != null)
            {
                // GetPreviousQIPhase is given the identification phase's index, and its result
                // replaces idConphObj, so subtest1 and the Ping and Signal Strength lookups read
                // the ping phase. The values 40 and 0.25 are the timing arguments for the 40 ms
                // check in subtest1's title.
                idConphObj = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Ping_Phase,idConphObj.index);
                m_ObjComm.objhelper.ValidatepingPhase(subtest1, idConphObj, 40, 0.25);                
                testobj.AddTest(subtest1,true);
                pktPing = ObjComm.objhelper.GetExpectedPacketfromPhase(idConphObj, MsgType.Ping_State);                    
                SigPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(idConphObj, MsgType.Sig_Strength);
                if (SigPkt != null)
                {
                    ModuleHelperTPR.Map_TestResult_Index_Timing(subtest3, SigPkt.GlobalPktIndex,SigPkt.dStartTime, SigPkt.dStopTime);
                    subtest3.UpdateTestResult(TestResult.TestCriteriaMet);
                }
                else
                {
                    subtest3.UpdateTestResult(TestResult.TestCriteriaNotMet);
                    subtest3.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", -1);
                }                
                #region 5.3.3.3_#11(1.b)-11bit preamble

                // The identification-and-configuration phase is looked up again, starting at the
                // ping phase's index, and supplies the preamble check and the Identification and
                // Configuration packets. subtest3 was graded earlier but is added after subtest2,
                // so the subresults appear in number order.
                idConphObj = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.IdendificationConfiguration, idConphObj.index, 0, MsgType.NONE);
                m_ObjComm.objhelper.ValidatePreamble(subtest2, idConphObj, 11);
                testobj.AddTest(subtest2, true);
                
                testobj.AddTest(subtest3, true);
                #endregion
                #region 5.3.3.3_#11(1.d)-Identification message

                identificationPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(idConphObj, MsgType.Identification);
                ConfigPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(idConphObj, MsgType.Configuration);
                m_ObjComm.objhelper.VerifyIdentificationPacket(subtest4, identificationPkt, -1, -1, -1, 0);
                // A capture that lacks identificationPkt is recorded as failed.
                byte cksum = identificationPkt != null ? ObjComm.objhelper.CalculateChecksum(identificationPkt.PktByteList) : (byte)0;
                // The tester is expected to send a malformed Identification packet. A recomputed
                // checksum that differs from the packet's Checksum therefore passes, a matching
                // one fails, and a missing packet also fails.
                if (identificationPkt == null)
                    subtest4.UpdateTestResult(TestResult.TestCriteriaNotMet);
                else if (cksum != identificationPkt.Checksum)
                    subtest4.UpdateTestResult(TestResult.TestCriteriaMet);
                else
                {
                    subtest4.UpdateTestResult(TestResult.TestCriteriaNotMet);
                    subtest4.UpdateTestDesc("Tester fails to set incorrect Checksum in Malformed Identification Packet, verify setup and re-run", -1);
                }
                testobj.AddTest(subtest4, true);

                // subtest5 is added only when a Configuration packet was captured; otherwise it is
                // left out of the report rather than failed.
                if (ConfigPkt != null)
                {
                    ModuleHelperTPR.Map_TestResult_Index_Timing(subtest5, ConfigPkt.GlobalPktIndex,ConfigPkt.dStartTime, ConfigPkt.dStopTime);
                    subtest5.UpdateTestResult(TestResult.TestCriteriaMet);
                    testobj.AddTest(subtest5,true);
                }

                if (identificationPkt != null && SigPkt != null)
                {
                    // T_start runs from the end of the Signal Strength packet to the start of the
                    // Identification header, in seconds, and passes within 15 ms ± 0.25 ms.
                    // Example: a stop at 1.2000 and a header start at 1.2151 give 0.0151, which
                    // passes, while 0.0153 fails.
                    double timediff = (identificationPkt.dStartheaderTime - SigPkt.dStopTime) ;
                    if (timediff < 0.01475 || timediff > 0.01525)
                        subtest6.UpdateTestResult(TestResult.TestCriteriaNotMet);
                    else
                        subtest6.UpdateTestResult(TestResult.TestCriteriaMet);
                    subtest6.UpdateTestDesc("Measured T_start between Signal Strength to Identification packet is :" + StaticHelpers.FormatTime(timediff, Units.mS) + " Limit [14.75ms ~ 15.25ms]",-1);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(subtest6, SigPkt.GlobalPktIndex,identificationPkt.dStartheaderTime, SigPkt.dStopTime);
                    testobj.AddTest(subtest6, true);
                }

                //5.3.3.3_#11(3)
                idConphObj = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Power_transfer_Phase, idConphObj.index, 0, MsgType.NONE);
                // The power transfer phase is searched from the identification phase's index.
                // calTime stays 0 unless both the Ping and Received Power packets exist, and 0
                // lies outside 0.118 ≤ t < 0.152, so a missing packet gives NotTested.
                // Out-of-range values also give NotTested, not TestCriteriaNotMet: 0.130 passes,
                // 0.152 does not.
                if (idConphObj != null)
                {
                    QIMsg receivedata = ObjComm.objhelper.GetExpectedPacketfromPhase(idConphObj, MsgType.Recieved_Power);
                    double calTime = 0;
                    if (pktPing != null && receivedata != null)
                        calTime = ObjComm.objhelper.Get50perStabletime(pktPing, receivedata, false, false);
                    if (calTime >= 0.118 && calTime < 0.152)
                        subtest7.UpdateTestResult(TestResult.TestCriteriaMet);
                    else
                        subtest7.UpdateTestResult(TestResult.NotTested);
                    subtest7.UpdateTestDesc(" Time interval (Tcommerror) of AC signal is " + StaticHelpers.FormatTime(calTime, Units.mS)  + "Limit [118ms ~ 152ms]", -1);
                    // pktPing and receivedata are only read when both were captured.
                    if (pktPing != null && receivedata != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(subtest7, pktPing.dStartTime, receivedata.dStopTime);
                        // Records Tcommerror as a measurement, keyed by the ping start time.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tcommerror", pktPing.dStartTime.ToString(), calTime.ToString(), Measurement_Unit.mSec, "None"));
                    }
                    testobj.AddTest(subtest7, true);
                }
                else
                {
                    subtest7.UpdateTestResult(TestResult.NotTested);
                    subtest7.UpdateTestDesc("BSUT could not terminate power.", -1);
                    testobj.AddTest(subtest7, true);
                }
                #endregion
            }
            else
            {
                subtest1.UpdateTestResult(TestResult.TestCriteriaNotMet);
                subtest1.UpdateTestDesc("BSUT could not enter into Identificaiton and Configuration Phase, verify setup and re-run", -1);
                testobj.AddTest(subtest1, true);
                return blnRetVal;
            }
            
                  
            return blnRetVal;
        }

        /// <summary>
        /// Builds the prompt shown while waitforvalidMsgs waits. It has a single Identification
        /// element, with one text for the received state and one for the not-yet-received state.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusContent = new List<StatusMessageElement>();
            StatusMessageElement smsgElem = new StatusMessageElement(MsgType.Identification,false, 1);
            smsgElem.strReceivedExpData = "Tester sent malformed Identification message.";
            smsgElem.strNotreceivedExpData = "Tester yet to send Identification message, please adjust the coil !";
            StatusContent.Add(smsgElem);

            return new StatusMessage(StatusContent, 3);
        }
        #endregion Qi_Tp_Test Methods
    } // End of class
}
