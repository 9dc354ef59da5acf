/*
 * Draws captured sample lists as line charts and saves them as PNG files for reports.
 * CreateReportGraph is the entry point. It puts evenly spaced time values on the X axis, sets the
 * axis ranges and steps from the data, and builds a Chart and ChartArea in fields. It then styles
 * the axes, adds one or two series, saves the image under the host's signal directory, records
 * that path in CommonHelper.reportImage, and drops the chart. The chart, chart area and axis-range
 * fields are shared between these helpers, so they must run in that order within one call. Other
 * public helpers clear a picture directory, build image paths and dump points to a text file.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;

namespace QiDataResultsModel
{
    public class ReportGraph
    {
        /// <summary>
        /// These two fields are set only by CreatChart and CreateChartArea and are set back to null
        /// after each image is saved. They exist only for the length of one CreateReportGraph call.
        /// </summary>
        private Chart chart;
        private ChartArea chartArea;

        /// <summary>
        /// Axis ranges are worked out in CreateReportGraph and read later by SetChartAxisStyle, so
        /// each call overwrites the values from the previous graph.
        /// </summary>
        private double dYAxisMin = 0;
        private double dYAxisMax = 0;
        private double dY2AxisMin = 0;
        private double dY2AxisMax = 0;
        private double dXAxisMin = 0;
        private double dXAxisMax = 0;
        private int picWidth;
        private int picHeight;
        private string picPath;
        private string axisPtFontStyle; 
        private string axisTitleFontStyle;
        /// <summary>
        /// The label step for each axis. The constructor values stay in use only until a graph with
        /// data recomputes them.
        /// </summary>
        private double voltSUnit;
        private double curSUnit;
        private double timeSUnit;
        private float axisTitleFntSize;
        private float axisPtFntSize;
        private List<double> xAxisPoints;
        private List<double> yAxisPoints;
        private List<double> x2AxisPoints;
        private List<double> y2AxisPoints;

        /// <summary>
        /// The linewidth argument becomes the axis label font size, not a series width. Series
        /// width is fixed at 4 in DrawReportGraph.
        /// </summary>
        public ReportGraph(int Horizontalwidth = 850, int VerticalWidth = 500, float linewidth = 1.5f)
        {
            axisPtFontStyle = "Consolas";
            axisTitleFontStyle = "Arial";
            axisPtFntSize = linewidth;
            axisTitleFntSize = 10.3f;
            picWidth = Horizontalwidth;
            picHeight = VerticalWidth;
            timeSUnit = 0.5;
            voltSUnit = 1;
            curSUnit = 0.005;
        }

        public void CreateReportGraph(string testName, int pdoIndex, List<double> vltPoints, List<double> curPoints,
                                     double actualVoltStTime, double actualVoltSpTime, string picName, bool Istemptestcase = false)
        {
            try
            {
                // Every FindIntervalPerUnit call writes this out value, so only the last call's
                // result reaches SetChartAxisStyle as the grid interval. That is the time step in
                // the voltage branches and the current step in the current-only branch.
                double intervalPerUnit = 0;
                if (!Istemptestcase)
                {
                    // In the normal case, voltage goes on the primary axis and current on the
                    // secondary one. With no voltage samples, the current samples are drawn alone.
                    // With neither list holding samples, no chart is built and nothing is saved.
                    if (vltPoints?.Count > 0 || curPoints?.Count > 0)
                    {
                        if (vltPoints?.Count > 0)
                        {
                            yAxisPoints = vltPoints;
                            y2AxisPoints = curPoints;
                            // The X values come only from the sample count and the time span. The
                            // actual start time is dropped, so the axis always starts at 0.
                            double diffTime = actualVoltSpTime - actualVoltStTime;
                            xAxisPoints = GetXAxisPoints(yAxisPoints, diffTime);
                            dXAxisMin = xAxisPoints.Min();
                            dXAxisMax = xAxisPoints.Max();
                            dYAxisMin = FindAxisMin(yAxisPoints);
                            dYAxisMax = FindAxisMax(yAxisPoints);
                            // curPoints may be null here. FindAxisMin and FindAxisMax then log the
                            // exception they catch and return 0, so the secondary range becomes
                            // 0..0.
                            dY2AxisMin = FindAxisMin(y2AxisPoints);
                            dY2AxisMax = FindAxisMax(y2AxisPoints);
                            // A divisor of 5 aims for about five labels. For example, a voltage
                            // range of 4..21 gives a step of 17/5 = 3.4.
                            voltSUnit = FindIntervalPerUnit(dYAxisMin, dYAxisMax, out intervalPerUnit, 5, 1);
                            curSUnit = FindIntervalPerUnit(dY2AxisMin, dY2AxisMax, out intervalPerUnit, 5, 1);
                            timeSUnit = FindIntervalPerUnit(dXAxisMin, dXAxisMax, out intervalPerUnit, 5, 1);
                            CreatChart();
                            CreateChartArea();
                            SetChartAxisStyle(Istemptestcase, intervalPerUnit);
                            AddChartAreaToChart();
                            DrawReportGraph(chart, xAxisPoints, yAxisPoints, "SeriesOne", Color.Green, false);

                            if (curPoints?.Count > 0)
                            {
                                DrawReportGraph(chart, xAxisPoints, y2AxisPoints, "SeriesTwo", Color.Red, true);
                            }
                        }
                        else
                        {
                            y2AxisPoints = curPoints;
                            double diffTime = actualVoltSpTime - actualVoltStTime;
                            xAxisPoints = GetXAxisPoints(y2AxisPoints, diffTime);
                            dXAxisMin = FindAxisMin(xAxisPoints);
                            dXAxisMax = FindAxisMax(xAxisPoints);
                            // The current is drawn on the primary axis here, so that axis is
                            // scaled from the current samples with one unit of margin.
                            dYAxisMin = FindAxisMin(y2AxisPoints) - 1;
                            dYAxisMax = FindAxisMax(y2AxisPoints)+1;
                            dY2AxisMin = FindAxisMin(y2AxisPoints)-1;
                            dY2AxisMax = FindAxisMax(y2AxisPoints)+1;
                            // In this branch a divisor of 10 gives finer steps. For example,
                            // current samples from 0.2 to 1.8 give a range of -1..2 after the
                            // one-unit margin, and a step of 0.3.
                            voltSUnit = FindIntervalPerUnit(dYAxisMin, dYAxisMax, out intervalPerUnit, 10, 1);
                            timeSUnit = FindIntervalPerUnit(dXAxisMin, dXAxisMax, out intervalPerUnit, 10, 1);
                            curSUnit = FindIntervalPerUnit(dY2AxisMin, dY2AxisMax, out intervalPerUnit, 10, 1);
                            CreatChart();
                            CreateChartArea();
                            SetChartAxisStyle(Istemptestcase, intervalPerUnit);
                            AddChartAreaToChart();
                            DrawReportGraph(chart, xAxisPoints, y2AxisPoints, "SeriesOne", Color.Green, false);
                        }
                   }
                }
                else
                {
                    // For temperature plots, both Y axes start at 0 and end one unit above the
                    // ceiling of the largest sample. With no first-list samples, nothing is drawn
                    // even if the second list has data.
                    if (vltPoints?.Count > 0 || curPoints?.Count > 0)
                    {
                        if (vltPoints?.Count > 0)
                        {
                            yAxisPoints = vltPoints;
                            y2AxisPoints = curPoints;
                            double diffTime = actualVoltSpTime - actualVoltStTime;
                            xAxisPoints = GetXAxisPoints(yAxisPoints, diffTime);
                            dXAxisMin = xAxisPoints.Min();
                            dXAxisMax = xAxisPoints.Max();
                            dYAxisMin = 0;
                            dYAxisMax = FindAxisMax(yAxisPoints) + 1;
                            dY2AxisMin = 0;
                            dY2AxisMax = FindAxisMax(y2AxisPoints) + 1;
                            voltSUnit = FindIntervalPerUnit(dYAxisMin, dYAxisMax, out intervalPerUnit, 5, 1);
                            curSUnit = FindIntervalPerUnit(dY2AxisMin, dY2AxisMax, out intervalPerUnit, 5, 1);
                            timeSUnit = FindIntervalPerUnit(dXAxisMin, dXAxisMax, out intervalPerUnit, 5, 1);
                            CreatChart();
                            CreateChartArea();
                            SetChartAxisStyle(Istemptestcase, intervalPerUnit);
                            AddChartAreaToChart();
                            DrawReportGraph(chart, xAxisPoints, yAxisPoints, "SeriesOne", Color.Green, false);

                            if (curPoints?.Count > 0)
                            {
                                DrawReportGraph(chart, xAxisPoints, y2AxisPoints, "SeriesTwo", Color.Red, true);
                            }
                        }

                    }

                }

                // The folder is created with a backslash after DirSignalPath, while the image path
                // joins "TestImage" straight onto it. Both refer to the same place only when
                // DirSignalPath ends with a separator.
                Directory.CreateDirectory(FWAppObj.FWHost.DirSignalPath + "\\TestImage");
                string GraphImagePath = FWAppObj.FWHost.DirSignalPath + "TestImage\\" + picName + ".png";
                // The path is recorded even when no chart was built. SaveChartAsImage then skips
                // the null chart, so no file is written in that case.
                CommonHelper.reportImage.ImagePath = GraphImagePath;
                SaveChartAsImage(chart, GraphImagePath);
                // Releasing the chart means a later call must rebuild it before drawing.
                ResetChart();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, e.StackTrace);
            }
        }

        private void CreatChart()
        {
            chart = new Chart();
            chart.Size = new Size(picWidth, picHeight);
            // The recorded report width is fixed, whatever picWidth is, while the height follows
            // picHeight.
            CommonHelper.reportImage.ImgWidth = 1500;
            CommonHelper.reportImage.ImgHeight = picHeight;
        }

        private void CreateChartArea()
        {
            chartArea = new ChartArea();
            chartArea.BackColor = Color.FromArgb(255, 255, 255);
        }

        private void ResetChart()
        {
            chart = null;
            chartArea = null;
        }

        /// <summary>
        /// This needs chartArea from CreateChartArea and the ranges and steps from
        /// CreateReportGraph. The temperature flag only changes titles and unit suffixes.
        /// </summary>
        private void SetChartAxisStyle(bool istempTest, double gridintrval)
        {
            SetAxisStyle(chartArea.AxisX, "Time(Sec)", "{0:0.00,}s", dXAxisMin, dXAxisMax,
             Color.Blue, gridintrval, timeSUnit, axisPtFntSize, axisTitleFntSize, axisPtFontStyle, axisTitleFontStyle);
            if (istempTest)
                SetAxisStyle(chartArea.AxisY, "Ambient_Temperature (°C)", "{0:0.00,}°C", dYAxisMin, dYAxisMax,
                Color.Green, gridintrval, voltSUnit, axisPtFntSize, axisTitleFntSize, axisPtFontStyle, axisTitleFontStyle, true);
            else
                SetAxisStyle(chartArea.AxisY, "Rectified_Voltage (V)", "{0:0.00,}V", dYAxisMin, dYAxisMax,
                Color.Green, gridintrval, voltSUnit, axisPtFntSize, axisTitleFntSize, axisPtFontStyle, axisTitleFontStyle, true);
            if (istempTest)
                SetAxisStyle(chartArea.AxisY2, "FO Temperature (°C)", "{0:0.00,}°C", dY2AxisMin, dY2AxisMax,
                Color.Red, gridintrval, curSUnit, axisPtFntSize, axisTitleFntSize, axisPtFontStyle, axisTitleFontStyle, true);
            else
                SetAxisStyle(chartArea.AxisY2, "Rectified_Current (A)", "{0:0.00,}A", dY2AxisMin, dY2AxisMax,
                Color.Red, gridintrval, curSUnit, axisPtFntSize, axisTitleFntSize, axisPtFontStyle, axisTitleFontStyle, true);
        }

        private void AddChartAreaToChart()
        {
            chart.ChartAreas.Add(chartArea);
        }

        public void DeleteExistsPictures(string directName)
        {
            try
            {
                // For example, with directName "Run1", the folder is picPath + "\Run1".
                string imgpath = picPath + "\\" + directName;
                if (!Directory.Exists(imgpath))
                {
                    Directory.CreateDirectory(imgpath);
                }
                else
                {
                    // Only files are deleted. Directory.Delete is not recursive, so a leftover
                    // subfolder makes it throw. That exception is logged, and the folder is not
                    // recreated.
                    DirectoryInfo di = new DirectoryInfo(imgpath);
                    foreach (FileInfo file in di.EnumerateFiles())
                    {
                        file.Delete();
                    }
                    // On success, the caller is left with an empty folder of the same name.
                    if (Directory.Exists(imgpath))
                    {
                        Directory.Delete(imgpath);
                        Directory.CreateDirectory(imgpath);
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, e.StackTrace);
            }
        }

        /// <summary>
        /// For example, samples 4.7, 12.0 and 20.3 give an axis minimum of floor(4.7) = 4. An empty
        /// list gives 0. A null list throws inside the try, is logged, and 0 is returned.
        /// </summary>
        public double FindAxisMin(List<double> points)
        {
            double dAxisMin = 0;
            try
            {
                if (points.Count > 0)
                {
                    double dMinVoltage = points.Min();
                    dAxisMin = Math.Floor(dMinVoltage);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, e.StackTrace);
            }
            return dAxisMin;
        }

        /// <summary>
        /// The matching maximum for 4.7..20.3 is ceil(20.3) = 21. Empty and null input give 0, as
        /// in FindAxisMin.
        /// </summary>
        public double FindAxisMax(List<double> points)
        {
            double dAxisMax = 0;
            try
            {
                if (points.Count > 0)
                {
                    double dMaxVoltage = points.Max();
                    dAxisMax = Math.Ceiling(dMaxVoltage);
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, e.StackTrace);
            }

            return dAxisMax;
        }

        public double FindIntervalPerUnit(double min, double max, out double interval, double unitDivisor = 10, double defInterval = 1)
        {
            interval = 0;
            try
            {
                // Only a positive maximum uses the data range. For example, min -3 and max 0 give
                // defInterval rather than 3/unitDivisor. The result is both returned and written
                // to the out argument.
                if (max > 0)
                {
                    double diff = (max - min);
                    interval = diff / unitDivisor;
                }
                else
                {
                    interval = defInterval;
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, e.StackTrace);
            }

            return interval;
        }

        public List<double> GetXAxisPoints(List<double> yPoints, double diffTime)
        {
            List<double> points = null;
            try
            {
                if (yPoints?.Count > 0)
                {
                    points = new List<double>();
                    // The span is split by the count, not the count minus one, so the last point
                    // falls one step short of diffTime. For example, 4 samples over 2 s give 0,
                    // 0.5, 1 and 1.5. Null or empty input returns null.
                    double timePerUnit = diffTime / yPoints.Count;

                    points = Enumerable.Range(0, yPoints.Count).Select(x => x * timePerUnit).ToList();
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, e.StackTrace);
            }

            return points;
        }

        public void SetAxisStyle(Axis axis, string axisTitle, string axisLblFmt, double axisMin, double axisMax,
                                        Color axisColor, double gridintrval, double axisInterval, float lblFntSize = 1.5f, float titleFntSize = 10.3f,
                                        string lblFont = "Consolas", string titleFont = "Arial", bool IsGridReq = false)
        {
            axis.Title = axisTitle;
            axis.LabelStyle.Format = axisLblFmt;
            axis.MajorGrid.Enabled = false;
            axis.MinorGrid.Enabled = false;
            axis.MinorGrid.LineColor = Color.LightGray;
            axis.MinorGrid.Interval = gridintrval;
            axis.LabelStyle.Font = new Font(lblFont, lblFntSize);
            axis.LabelStyle.ForeColor = axisColor;
            axis.TitleForeColor = axisColor;
            axis.Minimum = axisMin;
            axis.Maximum = axisMax;
            axis.Interval = axisInterval;
            axis.TitleFont = new Font(titleFont, titleFntSize);
        }

        public void DrawReportGraph(Chart chart, List<double> xPoints, List<double> yPoints, String seriesName, Color color,
                                      bool isSec)
        {
            try
            {
                // Nothing is drawn unless both lists hold data. Series names must differ within
                // one chart, which is why the two series are named SeriesOne and SeriesTwo.
                if (yPoints?.Count > 0 && xPoints?.Count > 0)
                {
                    var serie = new System.Windows.Forms.DataVisualization.Charting.Series();
                    serie.Name = seriesName;
                    serie.ChartType = SeriesChartType.FastLine;
                    serie.XValueType = ChartValueType.Int32;
                    serie.BorderWidth = 4;
                    if (isSec)
                    {
                        // A secondary series is measured against AxisY2, whose range came from the
                        // second sample list.
                        serie.YAxisType = AxisType.Secondary;
                    }
                    else
                    {
                        serie.YAxisType = AxisType.Primary;
                    }

                    serie.Color = color;
                    chart.Series.Add(serie);
                    chart.BorderlineWidth = 3;
                    // The series is bound after it is added, and looked up by name. The two lists
                    // pair up by index, so they are expected to be the same length.
                    chart.Series[seriesName].Points.DataBindXY(xPoints, yPoints);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, e.StackTrace);
            }
        }

        public string GetReportFilePath(string directory, int i)
        {
            string imgName = directory + "_PDO_" + i.ToString();
            // For example, directory "Test" and i = 2 give picPath + "Test\Test_PDO_2.png". No
            // separator is put between picPath and the directory name here.
            string ImgPath = picPath + directory + "\\" + imgName + ".png";
            return ImgPath;
        }

        public void SaveChartAsImage(Chart chart, string imgPath)
        {
            if (chart != null)
            {
                // The chart is invalidated before saving so the image is rendered from the series
                // added so far.
                chart.Invalidate();
                chart.SaveImage(imgPath, ImageFormat.Png);
            }
        }

        public void WritePointsToTextFile(string fileName, List<double> points)
        {
            if (points.Count > 0)
            {
                // The file sits in the user's local application data folder. Opening it with
                // append set to true adds lines on each call, one value per line, formatted in the
                // current culture. An empty list leaves the file untouched.
                string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + fileName;
                using (StreamWriter sw = new StreamWriter(path, true))
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        sw.WriteLine(points[i].ToString());
                    }
                }
            }
        }

    }


}
