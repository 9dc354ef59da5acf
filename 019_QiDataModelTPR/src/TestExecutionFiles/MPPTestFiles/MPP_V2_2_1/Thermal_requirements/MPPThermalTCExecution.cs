/*
 * Holds scaled temperature records and timing markers, and renders a thermal test chart to a PNG
 * that is read back as an Image. Temperaturedata divides its average, minimum and maximum readings
 * by 100 when constructed. Its public isFirstData flag starts false, and only flagged entries
 * become event lines, labels and corners of the temperature limit line in PlotTemperatureData.
 * PlotTemperatureData takes its X range from the first and last puck entries, draws the Δtemp
 * pairs and the PRECT values of the given messages, then saves the chart under filePath. Any
 * exception inside it is logged and yields a null Image, while TimingData only bundles a power
 * value, a start time and two descriptions.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper;
using System.Runtime.InteropServices;
using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing;
using Series = System.Windows.Forms.DataVisualization.Charting.Series;
using Chart = System.Windows.Forms.DataVisualization.Charting.Chart;
using ChartArea = System.Windows.Forms.DataVisualization.Charting.ChartArea;
using LegendItem = System.Windows.Forms.DataVisualization.Charting.LegendItem;
using TextAnnotation = System.Windows.Forms.DataVisualization.Charting.TextAnnotation;
using VerticalLineAnnotation = System.Windows.Forms.DataVisualization.Charting.VerticalLineAnnotation;
using ChartDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle;
using SeriesChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType;
using ChartValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType;
using Legend = System.Windows.Forms.DataVisualization.Charting.Legend;
using Docking = System.Windows.Forms.DataVisualization.Charting.Docking;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Thermal_requirements
{
    public class Temperaturedata
    {
        public double avgTempVal { get; set; }
        public double startTime { get; set; }
        public double duration { get; set; }
        public double mintime { get; set; }
        public double minTempVal { get; set; }
        public double maxtime { get; set; }
        public double maxTempVal { get; set; }
        /// <summary>
        /// The constructor sets this to false and nothing in this file sets it to true, so a caller
        /// must set it for the entry to get a marker and a limit-line corner in
        /// PlotTemperatureData.
        /// </summary>
        public bool isFirstData = false;
        public MeasurementChannels channels { get; set; }
        public string desc { get; set; }
        public string SequenceDesc { get; set; }
        public double limit { get; set; }


        /// <summary>
        /// avgTempVal, minTempVal and maxTempVal are divided by 100 (2534 becomes 25.34), while the
        /// three times pass through unscaled; limit is set to 22 whatever the inputs.
        /// </summary>
        public Temperaturedata(double avgTempVal, double startTime, double duration, double mintime, double minTempVal, double maxtime, double maxTempVal, MeasurementChannels channels)
        {
            this.avgTempVal = (double)avgTempVal/100;
            this.startTime = startTime;
            this.duration = duration;
            this.mintime = mintime;
            this.minTempVal = (double)minTempVal/100;
            this.maxtime = maxtime;
            this.maxTempVal = (double)maxTempVal/100;
            this.channels = channels;
            this.limit = 22;
             isFirstData = false;
        }
        /// <summary>
        /// Applies the same divide-by-100 step as the constructor, so pass the raw value; passing
        /// an already scaled 25.34 would store 0.2534.
        /// </summary>
        public void averageTemp(double avgTempVal)
        {
            this.avgTempVal = (double)avgTempVal/100;
        }

        public void updateDesc(string desc)
        {
            this.desc = desc;
        }
        public void updateSequenceDesc(string SequenceDesc)
        {
            this.SequenceDesc = SequenceDesc;
        }
    }

    public class TimingData
    {
        public ThermalAssersionPowerValue power { get; set; }
        public double startTime { get; set; }
        public string desc { get; set; }
        public string SequenceDesc { get; set; }
        public TimingData(ThermalAssersionPowerValue power, double startTime,string desc,string SequenceDesc)
        {
            this.power = power;
            this.startTime = startTime;
            this.desc = desc;
            this.SequenceDesc = SequenceDesc;

        }


    }

    public class TemperaturePlotter
    {
        /// <summary>
        /// puckData only sets the X range, ambientData supplies the markers and the limit corners,
        /// ΔtempRiseValues feeds the blue line and Pla2 the orange Prect line, and testEndTiming is
        /// the fallback bottom label. The result is null when any step throws, including the save.
        /// </summary>
        public System.Drawing.Image PlotTemperatureData(List<Temperaturedata> ambientData,List<Temperaturedata> puckData, string filePath,
            List<(double, double)> ΔtempRiseValues, List<QIMsg> Pla2, string testEndTiming, ComplianceTestEnum testCaseEnum)
        {
            System.Drawing.Image chartPic = null;
            try
            {
                var chart = new Chart();
                var chartArea = new ChartArea("MainArea");
                // Width 0 hides both major grids at first; the Y grid is turned back on with width
                // 1 below, so only the X grid stays hidden.
                chartArea.AxisX.MajorGrid.LineWidth = 0; 
                chartArea.AxisY.MajorGrid.LineWidth = 0;
                chartArea.AxisX.Title = "Time(mins)";
                chartArea.AxisY.Title = "Δ temp(℃)";
                chartArea.AxisX.MajorTickMark.Enabled = false;
                // X labels are switched off, so the angle and stagger set next only show if
                // LabelStyle.Enabled is set back to true.
                chartArea.AxisX.LabelStyle.Enabled = false;
                chartArea.AxisX.CustomLabels.Clear();
                chartArea.AxisX.LabelStyle.Angle = -45;
                chartArea.AxisX.LabelStyle.IsStaggered = true;
                chart.ChartAreas.Add(chartArea);

                // The fixed Y range must be set before the marker loop because the label anchors
                // read it: the top labels sit at 30 - 2 = 28 and the bottom labels at -5 + 2 = -3.
                chartArea.AxisY.Minimum = -5;
                chartArea.AxisY.Maximum = 30;
                chartArea.AxisY.Interval = 5;
                chartArea.AxisY.MajorGrid.Enabled = true;
                chartArea.AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
                chartArea.AxisY.MajorGrid.LineColor = Color.LightGray;
                chartArea.AxisY.MajorGrid.LineWidth = 1;

                // The limits come from list position rather than the smallest and largest
                // startTime, so puckData must already be in time order. FromOADate followed by
                // ToOADate gives back an OLE Automation date value. With an empty list the X axis
                // keeps its automatic range.
                if (puckData.Count > 0)
                {
                    DateTime firstStartTimeOfSeriesData = DateTime.FromOADate(puckData.First().startTime);
                    DateTime lastEndTimeOfSeriesData = DateTime.FromOADate(puckData.Last().startTime);
                    chartArea.AxisX.Minimum = firstStartTimeOfSeriesData.ToOADate();
                    chartArea.AxisX.Maximum = lastEndTimeOfSeriesData.ToOADate();

                }
                int count = 0;
                foreach (var data in ambientData)
                {
                    // Each flagged entry yields three annotations at its startTime: a dash-dot
                    // vertical line, a top label and a bottom label.
                    if (data.isFirstData == false)
                        continue;
                    DateTime StartTimeOfSeriesData = DateTime.FromOADate(data.startTime);

                    chart.Annotations.Add(new VerticalLineAnnotation
                    {
                        AxisX = chartArea.AxisX,
                        AxisY = chartArea.AxisY,
                        ClipToChartArea = chartArea.Name,
                        IsInfinitive = true,
                        X = StartTimeOfSeriesData.ToOADate(),  // Set the X position
                        LineColor = Color.Black,
                        LineWidth = 2,
                        LineDashStyle = ChartDashStyle.DashDotDot  // Set the dash style here

                    });

                    chart.Annotations.Add(new TextAnnotation
                    {
                        Text = String.IsNullOrWhiteSpace(data.desc) ? "Test End" : data.desc,
                        Font = new Font("Arial", 9, FontStyle.Bold),
                        ForeColor = Color.DarkViolet,
                        BackColor = Color.FromArgb(180, Color.LightYellow),
                        AxisX = chartArea.AxisX,
                        AxisY = chartArea.AxisY,
                        AnchorX = StartTimeOfSeriesData.ToOADate(),
                        AnchorY = chartArea.AxisY.Maximum-2,
                        IsSizeAlwaysRelative = true,
                        AnchorAlignment = ContentAlignment.TopCenter,
                        LineColor = Color.Transparent
                    });
                    chart.Annotations.Add(new TextAnnotation
                    {
                        Text = String.IsNullOrWhiteSpace(data.SequenceDesc) ? testEndTiming : data.SequenceDesc,
                        Font = new Font("Arial", 9, FontStyle.Bold),
                        ForeColor = Color.DarkViolet,
                        BackColor = Color.Transparent,
                        AxisX = chart.ChartAreas[0].AxisX,
                        AxisY = chart.ChartAreas[0].AxisY,
                        AnchorX = StartTimeOfSeriesData.ToOADate(),  // X-axis position
                        AnchorY = chart.ChartAreas[0].AxisY.Minimum + 2,
                        IsSizeAlwaysRelative = true,
                        AnchorAlignment = ContentAlignment.BottomCenter,
                        LineColor = Color.Transparent
                    });
                    // Increment the count for each vertical line
                    count++;
                }

                // Series for ΔtempRise measurement
                var ΔtempRiseSeries = new Series("")
                {
                    ChartType = SeriesChartType.Line,
                    XValueType = ChartValueType.Double,
                    YValueType = ChartValueType.Double,
                    BorderColor = Color.Blue,
                    BorderWidth = 3
                };

                foreach (var (time, ΔtempRise) in ΔtempRiseValues)
                {
                    // Each time becomes a DateTime, which the chart stores as an OLE Automation
                    // date, in the same units as the X limits taken from puckData.
                    ΔtempRiseSeries.Points.AddXY(DateTime.FromOADate(time), ΔtempRise);
                }
                // The series names "" and " " differ only by a space, which keeps them distinct
                // within chart.Series; the legend shows LegendText instead.
                ΔtempRiseSeries.LegendText = "Δ Temp measurement";
                chart.Series.Add(ΔtempRiseSeries);

                // Series for Prect
                var PrectSeries = new Series(" ")
                {
                    ChartType = SeriesChartType.Line,
                    XValueType = ChartValueType.Double,
                    YValueType = ChartValueType.Double,
                    Color = Color.Orange,  // Adjust color as needed
                    BorderWidth = 2           // Adjust border width as needed
                };

                foreach (var msg in Pla2)
                {
                    // Messages that are null, have no element list or have no PRECT element are
                    // skipped. The X value is dStartTime used as it is, without the FromOADate
                    // step used for the Δtemp points.
                    if (msg?.iMsgElements?.GetMsgElement(MsgDecodedEnum.PRECT) != null)
                    {
                        var prectElement = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.PRECT);
                        PrectSeries.Points.AddXY(msg.dStartTime, prectElement.DecodedVal);
                    }
                }
                PrectSeries.LegendText = "Prect";
                chart.Series.Add(PrectSeries);

                // Series for Tlimit measurement
                var TlimitSeries = new Series("Temperature Limit")
                {
                    ChartType = SeriesChartType.Line,
                    XValueType = ChartValueType.Double,
                    YValueType = ChartValueType.Double,
                    Color = Color.Green,
                    BorderDashStyle = ChartDashStyle.Dash,
                    BorderWidth = 2
                };
                // The limit corners are the flagged times sorted ascending. The first two take 25,
                // the third 15, the fourth 12, and a fifth marker adds a last point at the X-axis
                // maximum with 6 rather than at its own time. For markers t0..t4 the line runs
                // (t0,25), (t1,25), (t2,15), (t3,12), (AxisX.Maximum,6). Markers past the fifth
                // are ignored, and because this is a Line series the drops between corners are
                // drawn as slopes.
                if (ambientData.Count > 0)
                {
                    
                    var sortedData = ambientData
                        .Where(x => x.isFirstData)
                        .OrderBy(x => x.startTime)
                        .Select(x => DateTime.FromOADate(x.startTime))
                        .ToList();

                    var timeValuePairs = new List<(double time, double value)>();

                    if (sortedData.Count > 0)
                        timeValuePairs.Add((sortedData[0].ToOADate(), 25));
                    if (sortedData.Count > 1)
                        timeValuePairs.Add((sortedData[1].ToOADate(), 25));
                    if (sortedData.Count > 2)
                        timeValuePairs.Add((sortedData[2].ToOADate(), 15));
                    if (sortedData.Count > 3)
                        timeValuePairs.Add((sortedData[3].ToOADate(), 12));
                    if (sortedData.Count > 4)
                        timeValuePairs.Add((chartArea.AxisX.Maximum, 6));

                    for (int i = 0; i < timeValuePairs.Count; i++)
                    {
                        TlimitSeries.Points.AddXY(timeValuePairs[i].time, timeValuePairs[i].value);
                    }
                }


                // The series is added even when it has no points, for example when no entry is
                // flagged.
                chart.Series.Add(TlimitSeries);

                chart.Legends.Add(new Legend("Legend") { Docking = Docking.Top, Alignment = StringAlignment.Center });
                chart.Width = 1000; // Set the width
                chart.Height = 600; // Set the height


                // CreateDirectory also creates any missing parent folders of filePath.
                if (!System.IO.Directory.Exists(filePath))
                {
                    System.IO.Directory.CreateDirectory(filePath);
                }
                // The file name is the enum name, an underscore and a yyyyMMddHHmmss timestamp of
                // the save, with a .Png extension.
                var saveLocation = System.IO.Path.Combine(filePath, testCaseEnum.ToString() + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".Png");
                chart.SaveImage(saveLocation, ChartImageFormat.Png);
                // Image.FromFile keeps the PNG open while the returned Image lives, so the file
                // cannot be deleted or overwritten until that Image is disposed.
                chartPic = System.Drawing.Image.FromFile(saveLocation);
            }
            catch (Exception ex)
            {
                // After a logged failure chartPic is still null, so every caller has to handle a
                // null image.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} : { ex.Message }");
            }
            return chartPic;
        }
    }
}
