/*
 * Reads a CSV of timing values, picks one of two comparator ranges, merges short timings back into
 * range, smooths them and passes the result to the eye-data decoder. ProcessSyntheticFile runs the
 * steps in order: parse, choose the range from the first 16 values, Glitcheliminations, then a
 * 16-sample moving average from QISignalLane, whose first 16 entries are dropped before
 * EyeDataCheck.DecodeEyeData receives them.
 */
using AppFrameWork;
using Microsoft.CSharp;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace QiDataModelTPR {
    public class ReportsGenerationTPR : QiDataResultsModel.iUIReportGeneration {

        public void GetDeleteAllTestData() {

        }
        /// <summary>
        /// Filedata is read dynamically, so it must expose the keys syntheticPathUrl and fskCycle;
        /// fskCycle is passed to the decoder as the lane.
        /// </summary>
        public void ProcessSyntheticFile(object Filedata) {
            string Path = (string)((dynamic)Filedata)["syntheticPathUrl"];
            int LaneToProcess = (int)((dynamic)Filedata)["fskCycle"];
            List<double> templist = new List<double>();
            string[] templines = System.IO.File.ReadAllLines(Path);
            // The first line is skipped as a header, rows with fewer than two cells are ignored,
            // and a second cell that fails to parse is stored as 0.
            foreach (string line in templines.Skip(1)) {
                string[] datacells = line.Split(',');
                if (datacells.Length >= 2) {
                    double temp = 0;
                    double.TryParse(datacells[1].Trim(),out temp);
                    templist.Add(temp);
                }
            }
            bool is128;
            // An average of the first 16 values within 2525 to 3085 (e.g. 2800) selects the lower
            // range; any other average, or 16 or fewer values, selects 7115 to 8695.
            if (templist.Count > 16) {
                var firstResults = templist.GetRange(0, 16);
                double average = firstResults.Average();
                if (average >= 2525 && average <= 3085) {
                    is128 = false;
                } else {
                    is128 = true;
                }
            } else {
                is128 = true;
            }
            templist = Glitcheliminations(templist, is128);

            // The first 16 averages are dropped, so the decoder gets 16 fewer values than the
            // cleaned list; with 16 or fewer cleaned values none would be left, and nothing is
            // decoded.
            if (templist.Count > 16) {
                QISignalLane templane = new QISignalLane();
                var moving_average = templane.GetMovingAverages(templist, 16);
                moving_average.RemoveRange(0, 16);
                EyeDataCheck lane = new EyeDataCheck();
                lane.DecodeEyeData(moving_average, LaneToProcess, Path);
            }
        }
        private List<double> Glitcheliminations(List<double> dtemplist, bool is128) {
            double lowerlimit = 2525;
            double upperlimit = 3085;
            if (is128) {
                lowerlimit = 7115;
                upperlimit = 8695;
            }
            return AdjustElementsWithinLimits(dtemplist, lowerlimit, upperlimit);
        }

        /// <summary>
        /// With nothing out of range the input list itself is returned. Otherwise a value below
        /// minValue is summed with the values after it until the sum is in range, so 1000 then 1600
        /// with minimum 2525 become 2600. Values above maxValue are kept as they are. If a running
        /// sum passes maxValue, a message is shown and an empty list is returned.
        /// </summary>
        private List<double> AdjustElementsWithinLimits(List<double> elements, double minValue, double maxValue) {
            List<double> new_elements = new List<double>();
            bool result = true;
            List<double> tem = elements.FindAll(x => x < minValue || x > maxValue);
            if (tem.Count > 0) {
                double sum = 0;
                for (int i = 0; i < elements.Count; i++) {
                    if (elements[i] < minValue) {
                        sum = elements[i];
                        for (int j = i + 1; j < elements.Count; j++) {
                            sum += elements[j];
                            if (sum >= minValue && sum <= maxValue) {
                                new_elements.Add(sum);
                                // Setting i to j makes the outer loop resume after the last value
                                // merged into the sum.
                                i = j;
                                break;
                            } else if (sum > maxValue) {
                                AppFrameWork.FWAppObj.FWHost.ShowMessage("An error occurred while processing the file; timings are not within comparator limits.");
                                new_elements = new List<double>();
                                result = false;
                                break;
                            }
                        }
                        if (!result) {
                            break;
                        }
                    } else {
                        new_elements.Add(elements[i]);
                    }
                }
            } else {
                new_elements = elements;
            }
            return new_elements;
        }

        /// <summary>
        /// This overload does no work and returns an empty string.
        /// </summary>
        public string ProcessSyntheticFile(QiDataResultsModel.UIModels.SyntheticFileFeature Filedata) {
            return "";
        }
    }
}
