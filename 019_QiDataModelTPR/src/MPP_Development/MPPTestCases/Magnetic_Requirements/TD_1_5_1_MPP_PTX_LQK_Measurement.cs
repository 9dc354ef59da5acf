/*
 * Collects hand-entered LCR readings for one coil pair at 128 kHz and again at 360 kHz through a
 * series of host input dialogs. It subtracts the entered cable and fixture parasitics, derives
 * corrected TX and RX inductance and resistance plus two ratios Ki and Kr, and checks them against
 * limits picked by frequency and subtest index. ValidateTest drives ValidateSubtest, which calls
 * ValidateParamaeters once per frequency. Each call adds an input-log result and a limit-checked
 * result to the test case's result object. ExecuteTestcase does no work, so all operator
 * interaction happens during validation.
 */
using AppFrameWork;



using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Magnetic_Requirements
{
    /// <summary>
    /// Keeps no measurement values between calls; every reading is collected anew inside
    /// ValidateParamaeters, so testCase must be assigned before ValidateTest runs.
    /// </summary>
    public class TD_1_5_1_MPP_PTX_LQK_Measurement : iTestCase
    {

        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Supplies TestResultObject, where all results are added, and TestCaseEnum, from which the
        /// subtest index that selects the limit set is read.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        
        /// <summary>
        /// Created empty by the constructor and not filled anywhere in this class.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        //Initalize the variables
        public TD_1_5_1_MPP_PTX_LQK_Measurement()
        {
            // Fetched once at construction and exposed through ObjComm; nothing in this class
            // sends anything over it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Always returns false without touching any instrument, because the values are typed in by
        /// the operator during validation instead.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;

            // Since only measurements, nothing to execute.
            return retVal;
        }

        public bool ValidateTest()
        {
            bool retVal = false;
            // for this test case, only subtests need to be validated.
           ValidateSubtest(testCase.TestResultObject);
            // Re-applies the object's current TestResult after the subtests have added their
            // results to it.
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            // Returns false whatever the subtests decided; the verdicts live in the result
            // objects, not in this return value.
            return retVal;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj)
        {
            bool retVal = false;
            // Both result objects are built before any dialog opens and are handed to
            // ValidateParamaeters to be filled and added; the second constructor argument gives 1
            // and 2 here, and 3 for the input log.
            QiDataResultsModel.QITestResult result = new QiDataResultsModel.QITestResult("TD_1_5_1 : Calculate 128kHz Parameters", 1);
            QiDataResultsModel.QITestResult result1 = new QiDataResultsModel.QITestResult("TD_1_5_1 : Calculate 360kHz Parameters", 2);

            // The prefix text matters beyond display, because ValidateParamaeters picks its limit
            // table with freq.Contains("128kHz") or "360kHz"; changing these strings would skip
            // every limit check.
            string freqLog = "128kHz: ";
            ValidateParamaeters(testobj, result, freqLog);
            freqLog = "360kHz: ";
            ValidateParamaeters(testobj, result1, freqLog);

            return retVal;
        }

        /// <summary>
        /// Opens four dialogs in a fixed order (main LCR data, TX coil cable, TPR cable, then a
        /// six-value parasitic set), parses each answer to double, and combines them into corrected
        /// values. It then records the inputs as a PASS result and runs the limit checks on itest1
        /// before adding it to testobj.
        /// </summary>
        private void ValidateParamaeters(QiDataResultsModel.QITestResult testobj, QiDataResultsModel.QITestResult itest1, string freq)
        {
            string label1 = "LTX [uH]";
            string label2 = "LRX [uH]";
            string label3 = "RTX[Ohm]";
            string label4 = "RRX[Ohm]";

            string label5 = "LM [uH]";
            string label6 = "RM[Ohm]";

            string log = "Input Parameters: \n";
            // The keys become the dialog's field labels and the empty strings their starting
            // values, so the field names read back below must match these labels exactly.
            Dictionary<string, string> userEntry = new Dictionary<string, string>();
            userEntry.Add(label1, "");
            userEntry.Add(label2, "");
            userEntry.Add(label3, "");
            userEntry.Add(label4, "");
            userEntry.Add(label5, "");
            userEntry.Add(label6, "");

            FWAppObj.FWHost.ShowMessageCustom_Inputs(freq + "Enter LCR Data below", null, "LCR Data", true, userEntry);

            // Values are read from customInputValues; they are replaced only when the host reports
            // a response, otherwise the lookups run against whatever the helper already holds.
            WebUIMessage messageHelper = new WebUIMessage();
            // Check for modified values from UI
            if (FWAppObj.FWHost.UIMessageResponse.HasResponse)
                messageHelper.customInputValues = FWAppObj.FWHost.UIMessageResponse.customInputValues;

            messageHelper.customInputValues.TryGetValue(label1, out string ltx);
            log += $"{label1} : " + ltx + "\n";
            double valueTX = (Convert.ToDouble(ltx));

            messageHelper.customInputValues.TryGetValue(label2, out string lrx);
            log += $"{label2} : " + lrx + "\n";
            double valueRX = (Convert.ToDouble(lrx));

            messageHelper.customInputValues.TryGetValue(label3, out string rtx);
            log += $"{label3} : " + rtx + "\n";
            double valueRTX = (Convert.ToDouble(rtx));

            messageHelper.customInputValues.TryGetValue(label4, out string rrx);
            log += $"{label4} : " + rrx + "\n";
            double valueRRX = (Convert.ToDouble(rrx));

            messageHelper.customInputValues.TryGetValue(label5, out string lm);
            log += $"{label5} : " + lm + "\n";
            double valueLM = (Convert.ToDouble(lm));

            messageHelper.customInputValues.TryGetValue(label6, out string rm);
            log += $"{label6} : " + rm + "\n";
            double valueRM = (Convert.ToDouble(rm));

            //parasitic values
            string label7 = "LTX [nH]";
            string label8 = "RTX [mOhm]";
            // A fresh dictionary per dialog keeps each dialog's field set separate; the main LCR
            // labels do not appear here.
            userEntry = new Dictionary<string, string>();
            userEntry.Add(label7, "");
            userEntry.Add(label8, "");

            FWAppObj.FWHost.ShowMessageCustom_Inputs(freq + "Enter UUT TX COIL #CABLE VALUES below", null, "PARASITIC", true, userEntry);

            // Check for modified values from UI
            if (FWAppObj.FWHost.UIMessageResponse.HasResponse)
                messageHelper.customInputValues = FWAppObj.FWHost.UIMessageResponse.customInputValues;

            messageHelper.customInputValues.TryGetValue(label7, out string lpara1);
            log += $"{label7} : " + lpara1 + "\n";
            double valueLpara1 = (Convert.ToDouble(lpara1));

            messageHelper.customInputValues.TryGetValue(label8, out string rpara1);
            log += $"{label8} : " + rpara1 + "\n";
            double valueRpara1 = (Convert.ToDouble(rpara1));


            //parasitic values
            string label9 = "LRX [nH]";
            string label10 = "RRX [mOhm]";
            userEntry = new Dictionary<string, string>();
            userEntry.Add(label9, "");
            userEntry.Add(label10, "");

            // Uses the same prompt and title as the six-value dialog further down, so the operator
            // tells the two apart only by the fields shown.
            FWAppObj.FWHost.ShowMessageCustom_Inputs(freq + "Enter TPR#1- CABLE VALUES below", null, "PARASITIC", true, userEntry);

            // Check for modified values from UI
            if (FWAppObj.FWHost.UIMessageResponse.HasResponse)
                messageHelper.customInputValues = FWAppObj.FWHost.UIMessageResponse.customInputValues;

            messageHelper.customInputValues.TryGetValue(label9, out string lpara2);
            log += $"{label9} : " + lpara2 + "\n";
            double valueLpara2 = (Convert.ToDouble(lpara2));

            messageHelper.customInputValues.TryGetValue(label10, out string rpara2);
            log += $"{label10} : " + rpara2 + "\n";
            double valueRpara2 = (Convert.ToDouble(rpara2));

            //parasitic values
            string label11 = "LTX [nH]";
            string label12 = "LRX [nH]";
            string label13 = "LM [nH]";
            string label14 = "RTX [mOhm]";
            string label15 = "RRX [mOhm]";
            string label16 = "RM [mOhm]";
            // Reassigned before the third parasitic dialog because label11 and label14 repeat the
            // text of label7 and label8; adding them to the previous dictionary would throw on the
            // duplicate key.
            userEntry = new Dictionary<string, string>();
            userEntry.Add(label11, "");
            userEntry.Add(label12, "");
            userEntry.Add(label13, "");
            userEntry.Add(label14, "");
            userEntry.Add(label15, "");
            userEntry.Add(label16, "");

            FWAppObj.FWHost.ShowMessageCustom_Inputs(freq + "Enter TPR#1- CABLE VALUES below", null, "PARASITIC", true, userEntry);

            // Check for modified values from UI
            if (FWAppObj.FWHost.UIMessageResponse.HasResponse)
                messageHelper.customInputValues = FWAppObj.FWHost.UIMessageResponse.customInputValues;

            messageHelper.customInputValues.TryGetValue(label11, out string lsPara);
            log += $"{label11} : " + lsPara + "\n";
            double valueLsPara = (Convert.ToDouble(lsPara));

            messageHelper.customInputValues.TryGetValue(label12, out string lsPara2);
            log += $"{label12} : " + lsPara2 + "\n";
            double valueLsPara2 = (Convert.ToDouble(lsPara2));

            messageHelper.customInputValues.TryGetValue(label13, out string mPara);
            log += $"{label13} : " + mPara + "\n";
            double valueMPara = (Convert.ToDouble(mPara));

            messageHelper.customInputValues.TryGetValue(label14, out string rsPara);
            log += $"{label14} : " + rsPara + "\n";
            double valueRsPara = (Convert.ToDouble(rsPara));

            messageHelper.customInputValues.TryGetValue(label15, out string rsPara2);
            log += $"{label15} : " + rsPara2 + "\n";
            double valueRsPara2 = (Convert.ToDouble(rsPara2));

            messageHelper.customInputValues.TryGetValue(label16, out string rmPara);
            log += $"{label16} : " + rmPara + "\n";
            double valueRmPara = (Convert.ToDouble(rmPara));

            // Parasitics are entered in nH and the reading in uH, so their sum is divided by 1000
            // first; for example, 16.5 uH minus (200 + 100) nH gives 16.5 - 0.3 = 16.2 uH.
            double ltxCalc = valueTX - (valueLpara1 + valueLsPara) / 1000;
            double lrxCalc = valueRX - (valueLpara2 + valueLsPara2) / 1000;
            // Computes (L'tx + L'rx - LM') / (2 * sqrt(L'tx * L'rx)) with LM' = LM - MPara/1000.
            // With L'tx 16.2, L'rx 10, LM 4.0 and MPara 100: (26.2 - 3.9) / 2 = 11.15, sqrt(162) =
            // 12.728, so Ki is about 0.876. A negative product under the root gives NaN and a zero
            // product divides by zero; neither passes any range check below.
            double ki = (ltxCalc + lrxCalc - (valueLM - (valueMPara / 1000))) / 2 / Math.Sqrt(ltxCalc * lrxCalc);

            // Resistances are entered in Ohm and parasitics in mOhm, so for example 0.35 Ohm minus
            // (20 + 10) mOhm gives 0.32 Ohm.
            double rtxCalc = valueRTX - (valueRpara1 + valueRsPara) / 1000;
            double rrxCalc = valueRRX - (valueRpara2 + valueRsPara2) / 1000;
            // Same form as Ki but using resistances, with RM corrected by RmPara/1000; precedence
            // makes the division apply only to RmPara.
            double kr = (rtxCalc + rrxCalc - (valueRM - valueRmPara / 1000)) / 2 / Math.Sqrt(rtxCalc * rrxCalc);


            // Always marked PASS; it exists only to store the log of every raw value the operator
            // entered for this frequency.
            QiDataResultsModel.QITestResult test = new QiDataResultsModel.QITestResult("TD_1_5_1 : Input Parameters - " + freq, 3);
            test.UpdateTestResult(AppFrameWork.TestResult.PASS);
            test.UpdateTestDesc(log);
            testobj.AddTest(test);

            // Picks one of two limit tables per frequency; for any index other than 0 or 1, no
            // limit is checked and itest1 receives only the summary line below.
            int currentSubtest = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
            if (freq.Contains("128kHz"))
            {
                if (currentSubtest == 0)
                {
                    // Bounds are inclusive on both ends; each check sets a verdict and then
                    // appends a description showing the value and its limits, and UpdateTestResult
                    // decides how the four verdicts on itest1 combine.
                    if (ltxCalc >= 14.8639 && ltxCalc <= 17.8081)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated L'Tx is: {0}, Limit[14.8639 ~ 17.8081]", ltxCalc));

                    if (rtxCalc >= 0.2593 && rtxCalc <= 0.4472)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated R'Tx is: {0}, Limit[0.2593 ~ 0.4472]", rtxCalc));

                    // Ki limits are the same at both frequencies for a given subtest, while the
                    // L'Tx, R'Tx and Kr limits differ.
                    if (ki >= 0.85 && ki <= 0.92 )
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated Ki is: {0}, Limit[0.85 ~ 0.92]", ki));

                    if (kr >= 0.65524 && kr <= 0.7711)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated Kr is: {0}, Limit[0.65524 ~ 0.7711]", kr));
                }
                else if (currentSubtest == 1)
                {
                    // Subtest 1 uses a lower inductance window, about 10 to 11.5 uH instead of
                    // about 15 to 18 uH for subtest 0.
                    if (ltxCalc >= 9.973 && ltxCalc <= 11.55)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated L'Tx is: {0}, Limit[9.9730 ~ 11.5500]", ltxCalc));

                    if (rtxCalc >= 0.175 && rtxCalc <= 0.29)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated R'Tx is: {0}, Limit[0.1750 ~ 0.2900]", rtxCalc));

                    if (ki >= 0.66 && ki <= 0.74)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated Ki is: {0}, Limit[0.66 ~ 0.74]", ki));

                    if (kr >= 0.54633 && kr <= 0.67844)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated Kr is: {0}, Limit[0.54633 ~ 0.67844]", kr));
                }
            }
            else if (freq.Contains("360kHz"))
            {
                // The 360 kHz tables keep inductance windows close to the 128 kHz ones but raise
                // the R'Tx window, for example 0.9052 to 1.5273 Ohm instead of 0.2593 to 0.4472
                // Ohm for subtest 0.
                if (currentSubtest == 0)
                {
                    if (ltxCalc >= 14.9122 && ltxCalc <= 17.8551)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated L'Tx is: {0}, Limit[14.9122 ~ 17.8551]", ltxCalc));

                    if (rtxCalc >= 0.9052 && rtxCalc <= 1.5273)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated R'Tx is: {0}, Limit[0.9052 ~ 1.5273]", rtxCalc));

                    if (ki >= 0.85 && ki <= 0.92)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated Ki is: {0}, Limit[0.85 ~ 0.92]", ki));

                    if (kr >= 0.81836 && kr <= 0.91013)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated Kr is: {0}, Limit[0.81836 ~ 0.91013]", kr));
                }
                else if (currentSubtest == 1)
                {
                    if (ltxCalc >= 9.9308 && ltxCalc <= 11.4752)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated L'Tx is: {0}, Limit[9.9308 ~ 11.4752]", ltxCalc));

                    if (rtxCalc >= 0.475 && rtxCalc <= 0.73)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated R'Tx is: {0}, Limit[0.4750 ~ 0.7300]", rtxCalc));

                    if (ki >= 0.66 && ki <= 0.74)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated Ki is: {0}, Limit[0.66 ~ 0.74]", ki));

                    if (kr >= 0.68114 && kr <= 0.80265)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(string.Format("Calculated Kr is: {0}, Limit[0.68114 ~ 0.80265]", kr));
                }
            }
            // Appended whether or not any limit check ran, so L'Rx and R'Rx, which have no limits
            // of their own, still show up in the report.
            itest1.UpdateTestDesc(string.Format("Calculated Values: LTX': {0},\n LRX': {1},\n Ki: {2},\n RTX': {3},\n RRX': {4},\n Kr: {5}", ltxCalc, lrxCalc, ki, rtxCalc, rrxCalc, kr) );
            // Added only after all checks and descriptions have been applied, so the result is
            // complete when it joins the test's results.
            testobj.AddTest(itest1);
        }
    }
}
