using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using AppFrameWork;
using AppFrameWork.PacketStreaming.ImpedanceData;

namespace TelroTra
{
    /// <summary>
    /// Builds a two-trace voltage chart from ADC samples, writes it as a PNG next to the source
    /// file and hands back the loaded image.
    /// </summary>
    public class ADCDataPlotter
    {
        private const int NANOSECONDS_PER_SAMPLE = 125; // 125ns per sample
        
        /// <summary>
        /// Create ADC data waveform plot, save it as PNG next to the data file and return the image
        /// </summary>
        public Image PlotADCData(List<ImpedanceBoundaryADCdataModel> adcDataList, String filePath, ImpedanceBoundary zinData, PLAdataModel plaData)
        {
            Image retImage = null;
            Chart chart = null;

            try
            {
                // An empty or null list produces no chart and no file.
                if (adcDataList == null || adcDataList.Count == 0)
                    return null;

                // Create chart
                chart = new Chart();
                
                ChartArea chartArea = new ChartArea("MainArea");
                
                // Chart title
                Title title = new Title("Impedance Boundary")
                {
                    Font = new Font("Arial", 14, FontStyle.Bold),
                    ForeColor = Color.Black
                };
                // Title, legend and annotations sit outside the manually sized chart area, so
                // their space comes from the percentages set below.
                chart.Titles.Add(title);

                // Configure grid lines
                chartArea.AxisX.MajorGrid.Enabled = true;
                chartArea.AxisX.MajorGrid.LineWidth = 1;
                chartArea.AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
                chartArea.AxisX.MajorGrid.LineColor = Color.LightGray;

                chartArea.AxisY.MajorGrid.Enabled = true;
                chartArea.AxisY.MajorGrid.LineWidth = 1;
                chartArea.AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
                chartArea.AxisY.MajorGrid.LineColor = Color.LightGray;

                // Set axis titles
                chartArea.AxisX.Title = "Time (nsec)";
                chartArea.AxisX.TitleFont = new Font("Arial", 10, FontStyle.Bold);
                chartArea.AxisY.Title = "Voltage (mV)";
                chartArea.AxisY.TitleFont = new Font("Arial", 10, FontStyle.Bold);

                // Configure axis labels - make them more visible with proper contrast
                // X-axis labels
                chartArea.AxisX.MajorTickMark.Enabled = true;
                chartArea.AxisX.LabelStyle.Enabled = true;
                chartArea.AxisX.LabelStyle.Font = new Font("Arial", 10, FontStyle.Bold);
                chartArea.AxisX.LabelStyle.Angle = -45;
                chartArea.AxisX.LabelStyle.IsStaggered = true;
                
                // Y-axis labels - force them to be visible and properly oriented
                chartArea.AxisY.LabelStyle.Enabled = true;
                chartArea.AxisY.LabelStyle.Font = new Font("Arial", 10, FontStyle.Bold);
                chartArea.AxisY.LabelStyle.ForeColor = Color.Black;
                chartArea.AxisY.LabelStyle.Format = "F0";
                // Vertical Y labels need the extra left margin set by the chart area's X position
                // below.
                chartArea.AxisY.LabelStyle.Angle = 90; // Make numbers vertical not horizontal
                chartArea.AxisY.LabelStyle.IsStaggered = false;
                chartArea.AxisY.LabelStyle.IsEndLabelVisible = true;
                chartArea.AxisY.MajorTickMark.Enabled = true;
                chartArea.AxisY.MajorTickMark.LineColor = Color.Black;

                chart.ChartAreas.Add(chartArea);

                // Manual positioning of the chart area
                chartArea.Position.X = 8;               // Chart area start X (to accommodate vertical numbers)
                chartArea.Position.Y = 6;               // Chart area start Y
                // Position and InnerPlotPosition are percentages; the inner plot values are
                // relative to this chart area, not to the whole image.
                chartArea.Position.Width = 87;          // Chart area width (leave space for annotations)
                chartArea.Position.Height = 80;         // Chart area height
                
                // Set the actual plotting area bounds - this keeps axis positions fixed
                chartArea.InnerPlotPosition.X = 3;      // Inner plot area X (move right to give space for Y-axis numbers)
                // Fixed inner-plot bounds stop the axes from shifting when label widths change
                // with the data.
                chartArea.InnerPlotPosition.Y = 13;      // Inner plot area Y
                chartArea.InnerPlotPosition.Width = 80;  // Inner plot area width
                chartArea.InnerPlotPosition.Height = 80; // Inner plot area height

                // Calculate data ranges using ALL data first
                double minValue = adcDataList.Min(x => Math.Min(x.vctx, x.vltx));
                double maxValue = adcDataList.Max(x => Math.Max(x.vctx, x.vltx));
                
                // Calculate dynamic Y-axis range that accommodates ALL data with some margin
                // This ensures complete peaks are visible, not cut off
                double maxAbsValue = Math.Max(Math.Abs(minValue), Math.Abs(maxValue));
                
                // Add 15% margin to ensure peaks aren't cut off
                double margin = maxAbsValue * 0.15;
                double yAxisLimit = maxAbsValue + margin;
                
                // Round to nice numbers that typically have gridlines
                yAxisLimit = Math.Ceiling(yAxisLimit / 5000) * 5000; // Round up to nearest 5V
                
                chartArea.AxisY.Minimum = -yAxisLimit;
                chartArea.AxisY.Maximum = yAxisLimit;
                chartArea.AxisY.Interval = yAxisLimit / 4; // Create reasonable number of gridlines

                // Calculate X-axis range - show only the first 120 ADC samples
                int minTime = 0;
                // The axis end is the last shown sample index times 125, e.g. 200 samples gives
                // 119 * 125 = 14875; a 50-sample list gives 49 * 125 = 6125.
                int maxTime = Math.Min(119, adcDataList.Count - 1) * NANOSECONDS_PER_SAMPLE; // Convert sample to time
                chartArea.AxisX.Minimum = minTime;
                chartArea.AxisX.Maximum = maxTime;
                // Integer division: 14875 / 6 gives 2479, so the last interval label may not land
                // exactly on the axis end.
                chartArea.AxisX.Interval = maxTime / 6; // Reasonable number of intervals
                
                // Add VCTX series (Blue)
                var vctxSeries = new Series("VCTX")
                {
                    ChartType = SeriesChartType.Line,
                    XValueType = ChartValueType.Double,
                    YValueType = ChartValueType.Double,
                    BorderColor = Color.Blue,
                    BorderWidth = 2,
                    Color = Color.Blue
                };

                // Add VLTX series (Red)
                var vltxSeries = new Series("VLTX")
                {
                    ChartType = SeriesChartType.Line,
                    XValueType = ChartValueType.Double,
                    YValueType = ChartValueType.Double,
                    BorderColor = Color.Red,
                    BorderWidth = 2,
                    Color = Color.Red
                };

                // Add data points - take only first 120 samples for x-axis
                int maxSamplesToShow = Math.Min(120, adcDataList.Count);
                var dataToShow = adcDataList.Take(maxSamplesToShow);

                foreach (var dataPoint in dataToShow)
                {
                    // Convert sample number to time
                    double timeUsec = dataPoint.sample * NANOSECONDS_PER_SAMPLE;
                    
                    vctxSeries.Points.AddXY(timeUsec, dataPoint.vctx);
                    vltxSeries.Points.AddXY(timeUsec, dataPoint.vltx);
                }

                chart.Series.Add(vctxSeries);
                chart.Series.Add(vltxSeries);

                // Add legend as separate element (won't interfere with chart area positioning)
                var legend = new Legend("Legend")
                {
                    Docking = Docking.Top,
                    Alignment = StringAlignment.Center
                };
                chart.Legends.Add(legend);

                // Phase angle text annotation with fixed screen coordinates
                if (zinData != null)
                {
                    // Annotation X, Y, Width and Height are percentages of the whole chart image,
                    // not data coordinates, so the label stays put whatever the axis range.
                    var textAnnotation = new TextAnnotation()
                    {
                        Text = $"θ = {zinData.Zin_ph:F1}°",
                        Font = new Font("Arial", 12, FontStyle.Bold),
                        ForeColor = Color.Black,
                        BackColor = Color.FromArgb(150, Color.White),
                        X = 40,  // Fixed screen position
                        Y = 50,  // Fixed screen position
                        Width = 15,
                        Height = 8,
                        Alignment = ContentAlignment.MiddleCenter,
                        LineColor = Color.Black,
                        LineWidth = 2
                    };
                    chart.Annotations.Add(textAnnotation);
                }

                // Add data annotations OUTSIDE chart area - improved semi-transparent background
                if (zinData != null)
                {
                    // Starting position for top-right vertical annotation stack
                    double startY = 20;   // 20% from top of chart
                    // Nine boxes at 5% steps fill the band from 20% to 60% of the chart height.
                    double increment = 5; // 5% spacing between boxes
                    
                    // PLA2 Packet Data
                    AddTextAnnotationOutside(chart, startY, "PLA2 Packet Data", FontStyle.Bold);
                    AddTextAnnotationOutside(chart, startY + increment*1, $"PRECT: {plaData.Prect:F3} W", FontStyle.Regular);
                    AddTextAnnotationOutside(chart, startY + increment*2, $"VRECT: {plaData.Vrect:F3} V", FontStyle.Regular);
                    AddTextAnnotationOutside(chart, startY + increment*3, $"IRECT: {plaData.Irect:F3} A", FontStyle.Regular);
                    
                    // Zin Measurement
                    AddTextAnnotationOutside(chart, startY + increment*4, "Zin Measurement", FontStyle.Bold);
                    AddTextAnnotationOutside(chart, startY + increment*5, $"Rectangular: {zinData.Zin:F6} Ω", FontStyle.Regular);
                    AddTextAnnotationOutside(chart, startY + increment*6, $"Polar: {zinData.Zin_mag:F3} ∠ {zinData.Zin_ph:F3}°", FontStyle.Regular);
                    AddTextAnnotationOutside(chart, startY + increment*7, $"Vltx_rms: {zinData.Vltx_rms:F3} mV", FontStyle.Regular);
                    AddTextAnnotationOutside(chart, startY + increment*8, $"Vctx_rms: {zinData.Vctx_rms:F3} mV", FontStyle.Regular);
                }


                // The 1000 x 600 pixel size is applied before saving; every percentage position
                // above scales to it.
                chart.Width = 1000;
                chart.Height = 600;

                // Save and load image 

                String retImagePath = Path.ChangeExtension(filePath, ".png");
                string dirPath = Path.GetDirectoryName(retImagePath);
                if (!Directory.Exists(dirPath)) Directory.CreateDirectory(dirPath);
                chart.SaveImage(retImagePath, ChartImageFormat.Png);
                // Image.FromFile keeps the PNG file locked until the returned image is disposed,
                // so the caller owns that image and its file handle.
                retImage = Image.FromFile(retImagePath);

                
                 
            }
            catch (Exception ex)
            {
                // Any failure is only logged. The method then returns null, or the loaded image if
                // the failure came after loading.
                FWAppObj.FWHost.WriteToDebugLogger(0, "ADCDataPlotter.PlotADCData: " + ex.Message);
            }
            finally
            {
                // The chart is disposed on every path; the returned image was loaded from disk, so
                // it stays valid once the chart is gone.
                chart?.Dispose();
            }

            return retImage;
        }

        /// <summary>
        /// Helper method to add text annotations OUTSIDE chart area
        /// </summary>
        private void AddTextAnnotationOutside(Chart chart, double yPercent, string text, FontStyle fontStyle = FontStyle.Regular)
        {
            // A failure on one label is logged and skipped, so the remaining labels and the saved
            // image still go ahead.
            try
            {
                var annotation = new TextAnnotation()
                {
                    Text = text,
                    Font = new Font("Arial", 9, fontStyle),
                    ForeColor = Color.DarkBlue,
                    BackColor = Color.FromArgb(200, Color.LightYellow),  // More opaque for better readability
                    X = 81,                 // Explicit screen position
                    Y = yPercent,           // Explicit screen position
                    Width = 23,             // Fixed width in screen units
                    Height = 5,             // Fixed height in screen units
                    Alignment = ContentAlignment.MiddleLeft,
                    LineColor = Color.Transparent
                };
                chart.Annotations.Add(annotation);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(0, $"AddTextAnnotationOutside error: {ex.Message}");
            }
        }

    }
}
