/*
 * Drives the TD_1_10_5 capture on the tester, then grades the FSK eye of the captured response
 * against fixed limits. ExecuteTestcase starts the tester service. When the test is selected, it
 * sets up MPP test case 5 on COIL3 in the power transfer phase, prompts the operator to connect
 * and place the BSUT, waits for messages and stores them as a validation helper. Stop_Service runs
 * whether or not the test was selected. ValidateTest is meant to follow that capture: it takes the
 * second FSK eye data set from the stream service, builds a signal lane from it, derives vertical
 * and horizontal eye measurements, adds a PASS or FAIL result per limit to the test's result
 * object, and finally plots the eye diagram.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using static System.Net.Mime.MediaTypeNames;

namespace QiDataModelTPR.MPPTestCases.Communication_Physical_Layer_requirements
{
    /// Data model for test : TD_1_10_5  MPP PTx PHY FSK_MOD_TC1

    public class TD_1_10_5_MPP_PTX_PHY_FSK_MOD_TC1 : iTestCase
    {
        #region private declarations
        /// <summary>
        /// Every tester call in this class goes through this object; the constructor fills it from
        /// GetTesterCommCfgObject(false), and the ObjComm setter can replace it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;

        #endregion
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        /// <summary>
        /// Backing field for testCase, which must be assigned before ExecuteTestcase or
        /// ValidateTest runs, since both read its TestId and TestResultObject.
        /// </summary>
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// Gets one QIvalidationhelper per selected run of ExecuteTestcase, built from
        /// Getupdatedmsgs; ValidateTest in this class takes its samples from the stream service
        /// instead of this list.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_1_10_5_MPP_PTX_PHY_FSK_MOD_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The call order matters: Start_Service opens the stream for this TestId,
        /// startTestCase_MPP with case number 5 sets up the tester, the two prompts have the
        /// operator first connect and then place the BSUT, and Getupdatedmsgs is read only after
        /// waitforvalidMsgs returns.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            //start test case
            ObjComm.Start_Service(testCase.TestId, null);

            //if sub test is selected..
            if (testCase.TestResultObject.m_IsSelected)
            {
                //choose coiltype
                CoilType coilType = CoilType.COIL3;

                //configure and start test case in power transfer phase
                ObjComm.startTestCase_MPP(5, coilType, MPP_TestCase_Phase.Power_Transfer_Phase);

                //wait for power transfer phase
                ObjComm.Pol_UserInteractions(TestAction.CONNECT_BSUT, CoilType.COIL_COMMON);

                //place bsut
                ObjComm.Pol_UserInteractions(TestAction.PLACE_BSUT, coilType);

                ///wait for smarpower transfer and capture maximum 180 seconds..
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);


                //validate the test result,add test results to QITestResults,but do not update final test result
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Applicable, coilType));





            }
            //stop the test case stream
            ObjComm.Stop_Service(testCase.TestId);


            return retVal;
        }

        /// <summary>
        /// Creates twelve numbered sub-results and grades them from FormatFSKEyeData; results 1 and
        /// 4 to 10 are added to testObj.TestResultObject as they are graded, and every limit below
        /// uses inclusive bounds.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;


            try
            {
                //create sub tests for this testcases
                QITestResult tempResultObject1 = new QITestResult("TD_1_10_5: Capture MPP-ACK Response Pattern", 1);
                QITestResult tempResultObject2 = new QITestResult("TD_1_10_5: Capture Other FSK Response Pattern", 2);
                QITestResult tempResultObject3 = new QITestResult("TD_1_10_5: Capture Eye Diagram", 3);
                QITestResult tempResultObject4 = new QITestResult("TD_1_10_5: Evaluate Fop", 4);
                QITestResult tempResultObject5 = new QITestResult("TD_1_10_5: Evaluate (1/Uhi)", 5);
                QITestResult tempResultObject6 = new QITestResult("TD_1_10_5: Evaluate (Ulo-Uhi)", 6);
                QITestResult tempResultObject7 = new QITestResult("TD_1_10_5: Evaluate SNR", 7);
                QITestResult tempResultObject8 = new QITestResult("TD_1_10_5: Evaluate (Ut2-Ut1)", 8);
                QITestResult tempResultObject9 = new QITestResult("TD_1_10_5: Evaluate σt1", 9);
                QITestResult tempResultObject10 = new QITestResult("TD_1_10_5 : Evaluate σt2", 10);
                QITestResult tempResultObject11 = new QITestResult("TD_1_10_5 : Check MPPACKpass", 11);
                QITestResult tempResultObject12 = new QITestResult("TD_1_10_5: Evaluate Npass", 12);


                //get all the period samples
                List<FSKEyeData> _FSKSamples = m_ObjComm.m_StrmSrv.FormatFSKEyeData();
                // At least two data sets are required because index 1 is evaluated; with zero or
                // one set, only result 1 is recorded, as FAIL.
                if (_FSKSamples.Count > 1)
                {
                    tempResultObject1.UpdateTestResult(TestResult.PASS);
                    tempResultObject1.UpdateTestDesc("Captured MPP-ACK Response", -1);
                    testObj.TestResultObject.AddTest(tempResultObject1);
                   


                    // The second captured set is the one graded; TD_1_10_6 grades index 0 instead.
                    FSKEyeData obj = _FSKSamples[1];
                    //save signal to file
                    string QiFileToSave = FWAppObj.FWHost.AppDataFolder +
                        @"SampleFiles\" +
                        "QiSignalCapture.csv";

                    // Any failure while writing the CSV is swallowed, so evaluation still goes on
                    // with the in-memory periods.
                    try
                    {
                        // A capture left by an earlier run is removed first; if deletion fails,
                        // the error is ignored, and the StreamWriter below, which overwrites an
                        // existing file, is tried anyway.
                        if (File.Exists(QiFileToSave))
                        {
                            try
                            {
                                File.Delete(QiFileToSave);
                            }
                            catch
                            {

                            }
                        }

                        using (StreamWriter outputFile = new StreamWriter(QiFileToSave))
                        {
                            // Each period becomes one line: periods [2770, 2786] give
                            // "2770\n2786\n", and WriteLine adds one more line ending.
                            string _fileContent = string.Empty;

                            for (int counter = 0; counter < obj.Timeperiods.Count; counter++)
                            {
                                _fileContent += (obj.Timeperiods[counter].ToString() + "\n");
                            }

                            outputFile.WriteLine(_fileContent);
                        }
                    }
                    catch (Exception)
                    {

                    }

                    //read file from output
                    QISignalLane slane = new QISignalLane();
                    // The signal object is created for the CSV path, but its buffer, extremes and
                    // record length are then set straight from obj, so the graded values come from
                    // the captured periods.
                    slane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject(QiFileToSave);
                    slane.m_Signal.DataChunkBuffer = obj.Timeperiods.ToArray();
                    slane.m_Signal.MaxValue = obj.MaxTimeperiod;
                    slane.m_Signal.MinValue = obj.MinTimeperiod;
                    slane.m_Signal.RecordLength = obj.Timeperiods.Count;
                    // Edge crossings are found over the whole record, from 0 to RecordLength,
                    // using the extremes just assigned, so those three fields must be set before
                    // this call.
                    slane.UpdateEdgeCrossings(slane.m_Signal.MaxValue, slane.m_Signal.MinValue, 0, slane.m_Signal.RecordLength);
                    slane.m_Signal.ChunkStartIndex = 0;
                    slane.m_Signal.ChunkEndIndex = obj.Timeperiods.Count;




                    //call evaluation..

                    EyeSignalData _eyeData = new EyeSignalData(slane, false);
                    // Starting threshold for Get_SHi_SLo_FSK, which returns the sHi and sLo lists
                    // that EyeVerticalMeasurements consumes.
                    double yth = 2750.0;

                    List<double> sHi, sLo;
                    _eyeData.Get_SHi_SLo_FSK(yth, out sHi, out sLo);
                    // The vertical measurement supplies uHi, uLo and SNR for checks 2 to 4, and
                    // the Yth that is read back next.
                    _eyeData.VerticalEyeMeas = new EyeVerticalMeasurements(16, 25, yth, sHi, sLo);
                   

                    yth = _eyeData.VerticalEyeMeas.Yth;                       // will be used for computing horizontal parameters

                    List<double> sLeft, sRight;
                    _eyeData.Get_SLeft_SRight_FSK(yth, out sLeft, out sRight);
                    // Built from the Yth of the vertical measurement, this supplies ut1, ut2,
                    // Sigmat1 and Sigmat2 for checks 5 to 7.
                    _eyeData.HorizontalEyeMeas = new EyeHorizontalMeasurements(yth, sLeft, sRight);

                    //passcase 1: Fop Center frequency (kHz). Limits : 359.64  ≤  fop  ≤  360.36
                    double fOP = Math.Round((Math.Pow(10, 6) / ((slane.m_Signal.MinValue + slane.m_Signal.MaxValue) / 2)), 4);
                    tempResultObject4.UpdateTestDesc(String.Format("Logged Frequency is {0}Khz, Limits : 359.64 ≤ fop ≤ 360.36", fOP), -1);
                    if (fOP >= 359.64 && fOP <= 360.36)
                    {
                        tempResultObject4.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        tempResultObject4.UpdateTestResult(TestResult.FAIL);
                    }
                    testObj.TestResultObject.AddTest(tempResultObject4);


                    //passcase 2: 1/Uhi Low voltage signaling frequency (kHz). Limits : 359.64 kHz ≤ (1/μHI)  ≤  360.36
                    double signaluHi = 1.0 / _eyeData.VerticalEyeMeas.uHi;
                    signaluHi = signaluHi * 1000000.0;
                    tempResultObject5.UpdateTestDesc(String.Format("Logged 1/µhi is {0}, Limits : 359.64 kHz ≤ (1/μHI) ≤ 360.36", signaluHi), -1);
                    if (signaluHi >= 359.64 && signaluHi <= 360.36)
                    {
                        tempResultObject5.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        tempResultObject5.UpdateTestResult(TestResult.FAIL);
                    }
                    testObj.TestResultObject.AddTest(tempResultObject5);

                    //passcase 3: (µlo-µhi) Duty Cycle (%). Limits : -63.25  ≤  (μLO - μHI)  ≤  -30.25
                    double signalDutyCycle = (_eyeData.VerticalEyeMeas.uLo - _eyeData.VerticalEyeMeas.uHi);
                    tempResultObject6.UpdateTestDesc(String.Format("Logged (µlo-µhi) is {0}, Limits : -63.25 ≤ (μLO-μHI) ≤ -30.25", signalDutyCycle), -1);
                    if (signalDutyCycle >= -63.25 && signalDutyCycle <= -30.25)
                    {
                        tempResultObject6.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        tempResultObject6.UpdateTestResult(TestResult.FAIL);
                    }
                    testObj.TestResultObject.AddTest(tempResultObject6);

                    //passcase 4: SNR (dB). Limits : ≥ 11.5
                    double snr = _eyeData.VerticalEyeMeas.SNR;
                    tempResultObject7.UpdateTestDesc(String.Format("Logged SNR is {0}, Limits : ≥ 11.5", snr), -1);
                    if (snr >= 11.5)
                    {
                        tempResultObject7.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        tempResultObject7.UpdateTestResult(TestResult.FAIL);
                    }
                    testObj.TestResultObject.AddTest(tempResultObject7);

                    //passcase 5: 
                    double halfPeriodTime = _eyeData.HorizontalEyeMeas.ut2 - _eyeData.HorizontalEyeMeas.ut1;
                    tempResultObject8.UpdateTestDesc(String.Format("Logged µt2-µt1 is {0}, Limits : 254 ≤ (μt2 - μt1) ≤ 258", halfPeriodTime), -1);
                    if (halfPeriodTime >= 254.0 && halfPeriodTime <= 258.0)
                    {
                        tempResultObject8.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        tempResultObject8.UpdateTestResult(TestResult.FAIL);
                    }
                    testObj.TestResultObject.AddTest(tempResultObject8);



                    //passcase 6: Gating Condition on Uhi Crossing Requirements.
                    double sigmaM1 = _eyeData.HorizontalEyeMeas.Sigmat1;
                    tempResultObject9.UpdateTestDesc(String.Format("Logged σt1 is {0}, Limits : ≤ 2", sigmaM1), -1);
                    // A σt1 of exactly 2 still passes; the σt2 check below uses the same bound.
                    if (sigmaM1 <= 2)
                    {
                        tempResultObject9.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        tempResultObject9.UpdateTestResult(TestResult.FAIL);
                    }
                    testObj.TestResultObject.AddTest(tempResultObject9);


                    //passcase 7: Gating Condition on Ulo Crossing Requirement
                    double sigmaM2 = _eyeData.HorizontalEyeMeas.Sigmat2;
                    tempResultObject10.UpdateTestDesc(String.Format("Logged σt2 is {0}, Limits : ≤ 2", sigmaM2), -1);
                    if (sigmaM2 <= 2)
                    {
                        tempResultObject10.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        tempResultObject10.UpdateTestResult(TestResult.FAIL);
                    }
                    testObj.TestResultObject.AddTest(tempResultObject10);

                    //passcase 8 : MPPACKpass
                    if (tempResultObject4.TestResult == TestResult.PASS && tempResultObject5.TestResult == TestResult.PASS && tempResultObject6.TestResult == TestResult.PASS 
                        && tempResultObject7.TestResult == TestResult.PASS && tempResultObject8.TestResult == TestResult.PASS && tempResultObject9.TestResult == TestResult.PASS
                        && tempResultObject10.TestResult == TestResult.PASS)
                    {
                        tempResultObject11.UpdateTestResult(TestResult.PASS);
                        tempResultObject11.UpdateTestDesc("MPPACKpass = True", -1);
                    }
                    else
                    {
                        tempResultObject11.UpdateTestResult(TestResult.NONE);
                        tempResultObject11.UpdateTestDesc("MPPACKpass = False", -1);
                    }


                    //plot the eyeplot
                    EYETestModule eye = new EYETestModule(QiFileToSave, _eyeData);
                    eye.PlotFSKEyeDiagram(EyeCrossPoint.CrossPt_Mid);



                }
                else
                {
                    // With too few data sets, no file, measurement or plot is produced.
                    tempResultObject1.UpdateTestResult(TestResult.FAIL);
                    tempResultObject1.UpdateTestDesc("Tester unable to capture MPP-ACK Response", -1);
                    testObj.TestResultObject.AddTest(tempResultObject1);
                   
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere in the evaluation is logged with the test id under the
                // label ValidateSubtest(); results added before it stay, and later checks are not
                // added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INTERNAL,
                   testCase.TestId + " --> ValidateSubtest()" + ex);

            }
            return retVal;
        }
    }
}
