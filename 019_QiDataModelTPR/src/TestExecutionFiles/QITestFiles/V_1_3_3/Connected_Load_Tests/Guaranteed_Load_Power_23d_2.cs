/*
 * Runs a connected-load test against a BSUT coil and grades what the tester captured. For any
 * profile except base power, ExecuteTestcase starts the service and prompts the user to place and
 * remove the BSUT. It then waits for messages and stores the captured packets as a validation
 * helper. ValidateTest passes the first stored helper to ValidateSubTest, which checks three
 * things in order: communication at Vr 7.5 V, at least 10 consecutive control-error packets valued
 * -1, 0 or +1, and a load reading of 7.35–7.65 V after a later packet. ExecuteTestcase fills
 * qIvalidationhelpers, which ValidateTest reads, so ExecuteTestcase has to run first.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using TelroTraTPR;
using LordeLix;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    class Guaranteed_Load_Power_23d_2 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// This Function is not used as we handling pop up messages in main thread 
        /// </summary>
        public override bool PreValidationCheck()
        {
            // Always returns true, so pre-validation never stops this test.
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // ret is never changed, so ExecuteTestcase returns false on every path; the outcome
            // lives in TestResultObject instead.
            bool ret = false;

            // Base-power-profile DUTs skip the whole sequence and go to the not-applicable branch
            // below.
            if (QIHelper._dutProfile != PROFILE_TYPE.BASE_PWR_WC)
            {
                // Clears state left over from the previous test case before the service is
                // started.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();


                ObjComm.Start_Service(testCase.TestId, null, false, 223);



                CoilType BSUTCoil = CoilType.BSUT;


                // When the test case is not selected, the service is still started and stopped but
                // no helper is added, so ValidateTest takes its no-messages branch.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase_V_1_3(11, coilType: CoilType.BSUT, ID: SectionID.COMMUNICATIONS, _bStart: false,
                        _setFSKReceiver: true, _strMsgType: null, _testOperatingFrequency: false, _operatingFrequency: -1,
                        _setLedRange: true, _customIntParam: 0, _rmLedStatus: false, _applicationID: 0x00, _operatingfrequencystart: -1,
                        SpecVersion: QISpecVersion.V_1_3);

                    // instruct users to put and remove BSUT,
                    //dont check FOD here
                    ObjComm.Pol_UserInteractions(TestAction.PLACE, BSUTCoil, true, true, false);
                    // Placement is followed by removal; both calls pass the same flags, and per
                    // the comment above FOD is not checked here.
                    ObjComm.Pol_UserInteractions(TestAction.REMOVE, BSUTCoil, true, true, false);




                    //wait for 60sec and count the messages

                    ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_D());

                    // Only the packets gathered during the wait are wrapped, with no compliance
                    // subtest; ValidateTest reads just index 0 of this list.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.BSUT));
                }

                // Runs whether or not the test case was selected, so every started service is
                // stopped.
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // Not applicable counts as PASS; with no helper stored, ValidateTest leaves this
                // PASS untouched.
                testCase.TestResultObject.UpdateTestResult(TestResult.PASS);
                testCase.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }


            return ret;
        }

      

        public override bool ValidateTest()
        {
            bool ret = false;



            // Only the first helper is validated, even if more were added.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the current overall result back after ValidateSubTest has added its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                //no messages captured, the test could not be verified
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // Any result other than PASS becomes SEQUENCE_ERROR when nothing was captured,
                    // including a result that was never set.
                    testCase.TestResultObject.UpdateTestResult(TestResult.SEQUENCE_ERROR);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }



            return ret;
        }


        /// <summary>
        /// Verify at least 10 consecutive CE packets and the regulated rectified voltage
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;


            // Three sub-results are prepared up front, but each is added to testobj only on the
            // branches that reach it, so a report can hold one, two or three of them.
            QITestResult T4_1_2_1_ExpRecvd = new QITestResult(testCase.TestDetailsfromSpecVersion._testID
                                    + " : Establish Communication with BSUT and Regulate Vr(7.5V) ", TESTER_INDEX.TEST_INDEX1);
            QITestResult T4_1_2_1_2_RectifedVoltage = new QITestResult(testCase.TestDetailsfromSpecVersion._testID
                                    + " : Measure rectified voltage Vr", TESTER_INDEX.TEST_INDEX2);

            QITestResult T4_1_2_1_3_CEpackets_Received = new QITestResult(testCase.TestDetailsfromSpecVersion._testID
                                    + " : Verify control error packets", TESTER_INDEX.TEST_INDEX3);


            // The gate for everything else: if communication at 7.5 V cannot be confirmed, neither
            // the CE nor the voltage sub-result is added.
            if (ObjComm.objhelper.ValidateBSUT_PTC(T4_1_2_1_ExpRecvd, QiPktData.QIPhaseControl, 7.5, 2))
            {
                testobj.AddTest(T4_1_2_1_ExpRecvd);

                // Narrows the captured data to the control-error phase; both the CE count and the
                // later voltage search use only these messages.
                QIPhaseControl temp = ObjComm.objhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.CE);


                //validate min of 10 packets are sent with CE data
                if (temp.qIMsgs.Count >= 10)
                {
                    //Verify atleast 10 consecutive packets min of 10 are sent with control error -1/0/1
                    // if the packets are not proper tester fails to send 10 CE packets.
                    List<QIMsg> ceMsgs = ObjComm.objhelper.GetMaxConsitiveCEVal(temp.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error), 
                                                                                 10, new List<double>() { -1, 0, 1});


                    // A null list from GetMaxConsitiveCEVal is reported the same way as a run
                    // shorter than 10.
                    if (ceMsgs != null)
                    {
                        if (ceMsgs.Count >= 10)
                        {
                            T4_1_2_1_3_CEpackets_Received.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 ");
                            // Ties the CE sub-result to the last packet's global index and to the
                            // span from the first packet's start to the last packet's stop.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(T4_1_2_1_3_CEpackets_Received, ceMsgs.Last().GlobalPktIndex, ceMsgs.First().dStartTime, ceMsgs.Last().dStopTime);

                            T4_1_2_1_3_CEpackets_Received.UpdateTestResult(TestResult.PASS);


                            // Stays 0 when no packet follows the last CE packet; a final value of
                            // exactly 0 is later read as "no measurement" rather than a failure.
                            double oscopeLoadMeasurement = 0;
                            // after last CE packets we should get regulate signal, measrue the rectified voltage here. theortically we need
                            // to wait till RDO time, but most of the brients are sending the AC_Presence signal immediatley without wating for 2Sec 

                            List<QIMsg> ACPkts = temp.qIMsgs.FindAll(x => x.dStartTime > ceMsgs.Last().dStartTime);

                            QIMsg ACPktsMeasured = null;
                            // Tries each later packet in turn, sampling the average load 0.100
                            // after its stop time over a 0.020 window, and keeps the first reading
                            // that is in range.
                            for (int i = 0; i < ACPkts.Count; i++)
                            {
                                // Worked example: the window is 7.5 ± 0.15, so 7.42 is accepted
                                // and ends the scan, while 7.70 is rejected and the next packet is
                                // tried.
                                oscopeLoadMeasurement = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementType_C3_TPR.LOAD, ACPkts[i].dStopTime + 0.100, 0.020);

                                //if after read delay values are proper, found the first reading 
                                if (oscopeLoadMeasurement >= 7.5 - 0.15 && oscopeLoadMeasurement <= 7.5 + 0.15)
                                {
                                    ACPktsMeasured = ACPkts[i];
                                    break;
                                }
                            }


                            // With no packet after the last CE packet, no result is set on the
                            // rectified-voltage sub-test, but it is still added to testobj below.
                            if ((ACPkts != null) && (ACPkts.Count > 0))
                            {


                                if (ACPktsMeasured == null)
                                {
                                    // After a failed scan this holds the reading from the last
                                    // packet tried: any non-zero value fails with that value, and
                                    // exactly 0 becomes SEQUENCE_ERROR.
                                    if (!(oscopeLoadMeasurement == 0))
                                    {
                                        T4_1_2_1_2_RectifedVoltage.UpdateTestResult(TestResult.FAIL);
                                        T4_1_2_1_2_RectifedVoltage.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 7.5V, Measured regulated Voltage is " + oscopeLoadMeasurement.FormatVolt(FW_AppConstants.UnitsFactors.Base) + " Limits [7.35V ~ 7.65V]");

                                        //add measuremnt here
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.REGULATION_DATA, ACPkts?.Last()?.dStartTime.ToString(), oscopeLoadMeasurement));
                                    }
                                    else
                                    {
                                        T4_1_2_1_2_RectifedVoltage.UpdateTestResult(TestResult.SEQUENCE_ERROR);
                                        T4_1_2_1_2_RectifedVoltage.UpdateTestDesc("Tester unable to measure rectified voltage");
                                    }

                                }
                                else
                                {
                                    // The reported time is the measured packet's stop time plus
                                    // 0.1, which is the point at which the passing sample was
                                    // taken.
                                    T4_1_2_1_2_RectifedVoltage.UpdateTestResult(TestResult.PASS);
                                    T4_1_2_1_2_RectifedVoltage.UpdateTestDesc("TPR regulated Rectified voltage Vr to 7.5V, Measured regulated "
                                                                              + "Voltage is " + oscopeLoadMeasurement.FormatVolt(FW_AppConstants.UnitsFactors.Base)
                                                                              + " Limits [7.35V ~ 7.65V], Measured time is: "
                                                                              + (ACPktsMeasured.dStopTime + 0.1).FormatTime()
                                        );
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(T4_1_2_1_2_RectifedVoltage, ACPktsMeasured.GlobalPktIndex,
                                                                                ACPktsMeasured.dStartTime, ACPktsMeasured.dStopTime);

                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.REGULATION_DATA,
                                                                                                      ACPktsMeasured?.dStartTime.ToString(),
                                                                                                      oscopeLoadMeasurement));
                                }



                            }

                            // Inside the 10-packet branch the voltage sub-result is added before
                            // the CE sub-result, so it appears first in the report.
                            testobj.AddTest(T4_1_2_1_2_RectifedVoltage);



                        }
                        else
                        {
                            // Reached when a consecutive run was found but has fewer than 10
                            // packets.
                            T4_1_2_1_3_CEpackets_Received.UpdateTestDesc("Unable to measure Load voltage UL,"
                                                        + "TPR failed to send atleast 10 CE data packet");
                            T4_1_2_1_3_CEpackets_Received.UpdateTestResult(TestResult.SEQUENCE_ERROR);
                        }
                    }
                    else
                    {
                        T4_1_2_1_3_CEpackets_Received.UpdateTestDesc("Unable to measure Load voltage UL,"
                                                    + "TPR failed to send atleast 10 CE data packet");
                        T4_1_2_1_3_CEpackets_Received.UpdateTestResult(TestResult.SEQUENCE_ERROR);
                    }

                    testobj.AddTest(T4_1_2_1_3_CEpackets_Received);
                }

                else
                {
                    // Fewer than 10 messages in the CE phase, so the consecutive-run search is not
                    // attempted.
                    T4_1_2_1_3_CEpackets_Received.UpdateTestDesc("Unable to measure Load voltage UL,"
                                                     + "TPR failed to send atleast 10 CE data packet");
                    T4_1_2_1_3_CEpackets_Received.UpdateTestResult(TestResult.SEQUENCE_ERROR);
                    testobj.AddTest(T4_1_2_1_3_CEpackets_Received);
                }


            }
            else
            {
                // Communication failure is reported as SEQUENCE_ERROR, and it is the only
                // sub-result added.
                T4_1_2_1_ExpRecvd.UpdateTestResult(TestResult.SEQUENCE_ERROR);
                T4_1_2_1_ExpRecvd.UpdateTestDesc(
                                        "Tester could not establish communication with BSUT with Vr= 7.5V "
                                        );


                testobj.AddTest(T4_1_2_1_ExpRecvd);
            }


            // ret stays false; pass or fail is carried by the sub-results added to testobj.
            return ret;
        }
      



        /// <summary>
        /// Builds the status message passed to waitforvalidMsgs: a single element that watches
        /// Control_Error packets and supplies the text to show once communication is, or is not
        /// yet, seen.
        /// </summary>
        public StatusMessage AddStatusMsgs_D()
        {
            List<StatusMessageElement> _stsMsgElmnts = new List<StatusMessageElement>();

            StatusMessageElement _StsMsgEle1 = new StatusMessageElement(MsgType.Control_Error, false, 0x01,MsgDecodedEnum.ID_COMMUNICATION_STATUS);

            _StsMsgEle1.strReceivedExpData = "Tester established Communication with BSUT.";
            _StsMsgEle1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";


            _stsMsgElmnts.Add(_StsMsgEle1);


            StatusMessage _StsMsg = new StatusMessage(_stsMsgElmnts);


            return _StsMsg;
        }


        /// <summary>
        /// Collects, starting at istartind, the DATA-category Control_Error messages whose load
        /// control-error element, cast to a byte and converted by
        /// ConvertTwosComplementByteToInteger, equals -1, 0 or 1. Messages without that element are
        /// skipped.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            List<QIMsg> retCEpkt = new List<QIMsg>();



            try
            {
                // If istartind is at or beyond msgs.Count the loop never runs and an empty list is
                // returned; a negative index throws on access and is absorbed by the catch.
                for (int i = istartind; i < msgs.Count; i++)
                {
                    QIMsg tempMsg = null;
                    if (msgs[i].msgCategory == MsgCategory.DATA)
                    {
                        // If a DATA message is not a QIMsg, this cast throws and the scan ends;
                        // any exception returns the packets collected so far rather than
                        // propagating.
                        tempMsg = (QIMsg)msgs[i];

                        if (tempMsg.msgType == MsgType.Control_Error)
                        {
                            QIMsgElement ss = ObjComm.objhelper.GetQIdecodedElement(tempMsg.iMsgElements, MsgDecodedEnum.ID_CONTROLERROR_LOAD);

                            if (ss != null)
                            {
                                int temp = StaticHelpers.ConvertTwosComplementByteToInteger((byte)ss.ParamValue);
                                if ((temp == 0) || (temp == -1) || (temp == 1))
                                {
                                    retCEpkt.Add(tempMsg);
                                }
                            }

                        }

                    }
                }
            }
            catch (Exception)
            {

            }


            return retCEpkt;
        }

        /// <summary>
        /// Returns the index of the first message whose start time is at or after dtime, 0 for an
        /// empty list, or msgs.Count when none qualifies. Example: start times 1.0, 2.5 and 4.0
        /// give 1 for dtime 2.0 and 3 for dtime 5.0. Used as GetGarenteedpowerCEpakets' istartind,
        /// the Count case yields an empty list.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {

            int retIndex = 0;


            if (msgs.Count > 0)
            {

                bool _slecetdtimefound = false;


                for (int i = 0; i < msgs.Count; i++)
                {
                    if (msgs[i].dStartTime >= dtime)
                    {
                        retIndex = i;
                        _slecetdtimefound = true;
                        break;
                    }
                }


                if (!_slecetdtimefound)
                {
                    retIndex = msgs.Count;
                }
            }




            return retIndex;
        }

        public Guaranteed_Load_Power_23d_2()
        {
        }
    }
}
