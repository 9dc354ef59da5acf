/*
 * Draws a scatter chart of impedance points, with the real part on the x axis and the imaginary
 * part on the y axis, each point colored by its PRECT value on a five-stop ramp. It overlays a
 * closed boundary polygon for the configured coil and test case, and saves the chart as a PNG. It
 * then reopens the PNG, paints a matching color bar to the right of the plot, and saves over the
 * same file. PlotScatterGenerator drives every step in that order and returns the final file
 * loaded as an Image. Errors are logged, and the method then returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelroTra;
using DorvoNor;
using System.Collections;
using AppFrameWork;
using System.IO;
using WelvoTra;
using System.Drawing;
using WelriNo;
using WelvoTra.TestExecutionFiles;
using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing.Drawing2D;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Technology_Development_Tests
{
    public class ScatterPlotGenerator
    {
        /// <summary>
        /// The test case selects which boundary vertices ImpedanceBoundaryPlot returns.
        /// </summary>
        private readonly ComplianceTestEnum testCase;
        /// <summary>
        /// This is the fallback start of the PRECT color range, used only when scatterData has no
        /// points.
        /// </summary>
        private double lowerBound = 19.5;


        public ScatterPlotGenerator(ComplianceTestEnum testCase)
        {
            this.testCase = testCase;
        }

        /// <summary>
        /// Returns null for null or empty data or for any caught exception; otherwise it returns
        /// the image read back from pngPath after the color bar has been added.
        /// </summary>
        public Image PlotScatterGenerator(IList<ScatterPlotDataModel> scatterData, string pngPath)
        {
            string boundaryLabel = null;
            Color boundaryColor = Color.Empty;
            Image imgObjScatterPlot = null;
            Chart chart = null;
            try
            {
                if (scatterData == null || scatterData.Count == 0) return null;

                chart = new Chart { Width = 800, Height = 700 };
                chart.Titles.Add(new Title("Impedance Landscape (Z_in)  —  RLOAD @ 16.2 ohms")
                {
                    Font = new Font("Arial", 13.4f, FontStyle.Bold),
                    ForeColor = Color.Black,
                    Docking = Docking.Top
                });

                ChartArea mainArea = BuildChartArea("Main");
                // These percentages are repeated as pixel fractions in DrawSinglePanelColorBar: 1,
                // 5, 94, 92 become 0.010, 0.050, 0.940, 0.920, and the inner values 12, 8, 75, 82
                // become 0.12, 0.08, 0.75, 0.82. A change here needs the matching change there, or
                // the bar will not line up with the plot.
                mainArea.Position = new ElementPosition(1f, 5f, 94f, 92f);
                mainArea.InnerPlotPosition = new ElementPosition(12f, 8f, 75f, 82f);
                chart.ChartAreas.Add(mainArea);

                chart.Titles.Add(new Title("Colored by PRECT [W]")
                {
                    Font = new Font("Arial", 8.25f),
                    ForeColor = Color.DimGray,
                    DockedToChartArea = "Main",
                    IsDockedInsideChartArea = true,
                    Docking = Docking.Top
                });

                chart.Legends.Add(new Legend("MainLeg")
                {
                    DockedToChartArea = "Main",
                    IsDockedInsideChartArea = true,
                    Docking = Docking.Bottom,
                    Alignment = System.Drawing.StringAlignment.Near,
                    Font = new Font("Arial", 7.2f),
                    LegendStyle = LegendStyle.Row
                });




                // The smallest and largest PRECT values set the color scale that both the points
                // and the color bar use.
                double iinMin = scatterData.Count > 0 ? scatterData.Min(p => p.PRECT) : lowerBound;
                double iinMax = scatterData.Count > 0 ? scatterData.Max(p => p.PRECT) : lowerBound + 1.0;
                // When all PRECT values are equal, the range is widened by 1 so MapViridis never
                // divides by zero. For example, if every point is 20 W the range becomes 20 to 21,
                // and every point gets the darkest stop.
                if (iinMax - iinMin < 1e-9) iinMax = iinMin + 1.0;

                // These are the default axis windows. Below they are only ever grown upward; the
                // minima stay at 3 whatever the data.
                double xMin = 3d, xMax = 13d, yMin = 3d, yMax = 12d;


                if (scatterData.Count > 0)
                {
                    double xMaxData = scatterData.Max(p => p.Zcoil_real);
                    double yMaxData = scatterData.Max(p => p.Zcoil_imaginary);
                    // The axis maximum grows to the next whole number past the largest value plus
                    // 0.5. For example, a largest real part of 14.2 gives Ceiling(14.7) = 15.
                    if (xMaxData > xMax) xMax = Math.Ceiling(xMaxData + 0.5);
                    if (yMaxData > yMax) yMax = Math.Ceiling(yMaxData + 0.5);
                }

                ImpedanceCoilType coil = EnumHelper.GetEnumBasedOnAttribute<ImpedanceCoilType>(
                    AppController.projectConfiguration.TesterConfigurationModel.coilConfiguration_tpt_Imp,
                    TestCaseAttributes.TAG_CoilType_Imp);

                // boundaryLabel and boundaryColor are filled through ref; a null vertex array
                // means no boundary is drawn and the axes are not widened for it.
                double[][] vertices = ImpedanceBoundaryPlot.GetVertices(testCase, coil, ref boundaryLabel, ref boundaryColor);

  
                if (vertices != null)
                {
                    // Each vertex is read as an x, y pair and can stretch the axes by the same
                    // ceiling rule as the data.
                    foreach (var v in vertices)
                    {
                        if (v[0] > xMax) xMax = Math.Ceiling(v[0] + 0.5);
                        if (v[1] > yMax) yMax = Math.Ceiling(v[1] + 0.5);
                    }
                }

                
                // The ranges are set only after both the data and the vertices have had a chance
                // to widen them.
                SetAxesRange(mainArea, xMin, xMax, yMin, yMax);

 
                AddReferenceLines(chart, "Main", xMax, yMax);

 
                if (vertices != null)
                    AddBoundaryQuadrilateral(chart, "Main", "MainLeg", vertices, boundaryLabel, boundaryColor);


                // Each point's color is its PRECT value mapped through the range computed above;
                // "M" prefixes the per-point series names.
                AddDataPoints(chart, scatterData, "Main", "MainLeg",
                    p => MapViridis(p.PRECT, iinMin, iinMax), "M");

                string dir = Path.GetDirectoryName(pngPath);
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                chart.SaveImage(pngPath, ChartImageFormat.Png);

                // This must follow SaveImage, because it reads the saved PNG and rewrites the same
                // path with the bar added.
                DrawSinglePanelColorBar(pngPath, iinMin, iinMax, "W");

                // The image is read from the finished file. If any earlier step throws, this line
                // is never reached and null is returned.
                imgObjScatterPlot = Image.FromFile(pngPath);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return imgObjScatterPlot;
        }


        /// <summary>
        /// Adds the boundary as a dotted line series and repeats the first vertex at the end so the
        /// outline closes, so four vertices give five points. An empty vertex array throws at
        /// vertices[0], and the exception is caught and logged.
        /// </summary>
        private static void AddBoundaryQuadrilateral(Chart chart, string areaName, string legendName,
    double[][] vertices, string label, Color edgeColor)
        {
            try
            {
                Series line = new Series("Boundary_" + areaName)
                {
                    ChartType = SeriesChartType.Line,
                    ChartArea = areaName,
                    Legend = legendName,
                    Color = edgeColor,
                    BorderWidth = 2,
                    BorderDashStyle = ChartDashStyle.Dot,
                    MarkerStyle = MarkerStyle.None,
                    IsVisibleInLegend = true,
                    LegendText = label
                };

                for (int i = 0; i < vertices.Length; i++)
                    line.Points.AddXY(vertices[i][0], vertices[i][1]);
                line.Points.AddXY(vertices[0][0], vertices[0][1]);

                chart.Series.Add(line);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "ScatterPlotGenerator.AddBoundaryQuadrilateral: " + ex.Message);
            }
        }


        /// <summary>
        /// Each point gets its own series so it can carry its own color. Only the first series,
        /// named prefix plus C0, appears in the legend, labelled "Z_in".
        /// </summary>
        private static void AddDataPoints(Chart chart, IList<ScatterPlotDataModel> data,
            string areaName, string legendName, Func<ScatterPlotDataModel, Color> colorFn, string prefix)
        {
            bool first = true;
            for (int i = 0; i < data.Count; i++)
            {
                var p = data[i];
                Color c = colorFn(p);
                AddPoint(chart, $"{prefix}C{i}", areaName, legendName,
                    p.Zcoil_real, p.Zcoil_imaginary, c,
                    MarkerStyle.Circle, first ? "Z_in" : null);
                first = false;
            }
        }

        /// <summary>
        /// Copies the saved PNG onto a 32-bit ARGB bitmap, draws the bar beside the inner plot area
        /// and saves over the same path. Failures are logged and leave the PNG as it was.
        /// </summary>
        private static void DrawSinglePanelColorBar(string pngPath,
    double minVal, double maxVal, string unit)
        {
            Bitmap bmpSource = null;
            Bitmap bmpOut = null;
            try
            {
                bmpSource = new Bitmap(pngPath);
                int imgW = bmpSource.Width, imgH = bmpSource.Height;

                bmpOut = new Bitmap(imgW, imgH, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (var g = Graphics.FromImage(bmpOut))
                {
                    g.DrawImage(bmpSource, 0, 0, imgW, imgH);

                    // A Bitmap built from a file path keeps that file locked by GDI+, so the
                    // source is released before the same path is saved.
                    bmpSource.Dispose(); bmpSource = null;


                    // For an 800 by 700 image, these give a plot area of 8, 35, 752, 644 and a
                    // colored region from x 98, y 86, 564 wide and 528 high. The bar then sits at
                    // x 672, y 81, 24 wide and 538 high.
                    int plotX = (int)(imgW * 0.010f);
                    int plotY = (int)(imgH * 0.050f);
                    int plotW = (int)(imgW * 0.940f);
                    int plotH = (int)(imgH * 0.920f);

                    int cbLeft = plotX + (int)(plotW * 0.12f);
                    int cbTop = plotY + (int)(plotH * 0.08f);
                    int cbW = (int)(plotW * 0.75f);
                    int cbH = (int)(plotH * 0.82f);

                    int barX = cbLeft + cbW + 10;
                    int barY = cbTop - 5;
                    int barW = 24;
                    int barH = cbH + 10;

                    // The bar is clipped to the image edges. If it starts past the edge, the width
                    // becomes zero or less, and the check below skips drawing it.
                    if (barX + barW > imgW) barW = imgW - barX;
                    if (barY + barH > imgH) barH = imgH - barY;

                    Font labelFont = new Font("Arial", 7.2f, FontStyle.Regular);
                    try { if (barW > 0 && barH > 0) DrawSingleColorBar(g, barX, barY, barW, barH, ViridisStops, minVal, maxVal, unit, labelFont); }
                    finally { labelFont.Dispose(); }
                }
                bmpOut.Save(pngPath, System.Drawing.Imaging.ImageFormat.Png);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "ScatterPlotGenerator.DrawSinglePanelColorBar: " + ex.Message);
            }
            finally
            {
                bmpSource?.Dispose();
                bmpOut?.Dispose();
            }
        }


        private static void DrawSingleColorBar(Graphics g, int barX, int barY, int barW, int barH,
    Color[] stops, double minVal, double maxVal, string unit, Font labelFont)
        {
            if (stops == null || stops.Length < 2 || barH <= 0) return;

            // Five stops give four gradient segments, drawn from top to bottom with the index
            // reversed so the brightest stop is at the top, matching the maximum label.
            int nSteps = stops.Length - 1;
            for (int s = 0; s < nSteps; s++)
            {
                // For example, at s = 0 the index si is 3, so the top segment fades from stops[4]
                // to stops[3].
                int si = nSteps - 1 - s;
                Color col1 = stops[si + 1];
                Color col0 = stops[si];

                // The multiplication is done before the integer division so segment edges spread
                // the rounding evenly. For barH 538 and four steps, the edges fall at offsets 0,
                // 134, 269, 403 and 538.
                int y0 = barY + s * barH / nSteps;
                int y1 = barY + (s + 1) * barH / nSteps;
                int segH = y1 - y0; if (segH < 1) segH = 1;

                // The extra pixel of height overlaps the next segment so no gap line shows between
                // gradients.
                var r = new RectangleF(barX, y0, barW, segH + 1);
                // An angle of 90 degrees runs the gradient downward, from col1 at the top of the
                // segment to col0 at its bottom.
                using (var lgb = new LinearGradientBrush(r, col1, col0, 90f))
                    g.FillRectangle(lgb, r);
            }


            using (var borderPen = new Pen(Color.DarkGray, 1f))
                g.DrawRectangle(borderPen, barX, barY, barW - 1, barH - 1);

            // Five labels are spaced evenly from the maximum at the top to the minimum at the
            // bottom. For example, a range of 20 to 24 gives 24.0W, 23.0W, 22.0W, 21.0W and 20.0W.
            int numTics = 5;
            for (int t = 0; t < numTics; t++)
            {
                double frac = (double)t / (numTics - 1);
                double val = maxVal - frac * (maxVal - minVal);
                string label = $"{val:F1}{unit}";

                int tickY = barY + (int)(frac * barH);
                // The label is raised 4 pixels so the text sits roughly centred on its tick
                // height.
                int labelY = tickY - 4;

                g.DrawString(label, labelFont, Brushes.Black,
                             barX + barW + 2, labelY);


            }
        }


        private ChartArea BuildChartArea(string name)
        {
            var area = new ChartArea(name)
            {
                BackColor = Color.White,
                BorderColor = Color.Gray,
                BorderDashStyle = ChartDashStyle.Solid,
                BorderWidth = 1
            };


            area.AxisX.Title = "Real Part [Ohms]";
            area.AxisX.TitleFont = new Font("Arial", 8.25f, FontStyle.Bold);
            area.AxisX.LabelStyle.Font = new Font("Arial", 8.25f);
            area.AxisX.MajorGrid.LineColor = Color.LightGray;
            area.AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dot;

            area.AxisY.Title = "Imaginary Part [Ohms]";
            area.AxisY.TitleFont = new Font("Arial", 8.25f, FontStyle.Bold);
            area.AxisY.LabelStyle.Font = new Font("Arial", 8.25f);
            area.AxisY.MajorGrid.LineColor = Color.LightGray;
            area.AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dot;

            return area;
        }

        /// <summary>
        /// An interval of 1 with the F0 format gives one grid line and one whole-number label per
        /// ohm.
        /// </summary>
        private static void SetAxesRange(ChartArea area,
     double xMin, double xMax, double yMin, double yMax)
        {
            area.AxisX.Minimum = xMin;
            area.AxisX.Maximum = xMax;
            area.AxisX.Interval = 1;
            area.AxisX.LabelStyle.Format = "F0";

            area.AxisY.Minimum = yMin;
            area.AxisY.Maximum = yMax;
            area.AxisY.Interval = 1;
            area.AxisY.LabelStyle.Format = "F0";
        }

        /// <summary>
        /// Adds two dashed gray series starting at the origin, one rising to yMax and one running
        /// to xMax, both kept out of the legend.
        /// </summary>
        private void AddReferenceLines(Chart chart, string areaName, double xMax, double yMax)

        {
            var vLine = new Series("VRef_" + areaName)
            {
                ChartType = SeriesChartType.Line,
                ChartArea = areaName,
                Color = Color.LightGray,
                BorderWidth = 1,
                BorderDashStyle = ChartDashStyle.Dash,
                IsVisibleInLegend = false
            };
            vLine.Points.AddXY(0, 0);
            vLine.Points.AddXY(0, yMax);
            chart.Series.Add(vLine);

            var hLine = new Series("HRef_" + areaName)
            {
                ChartType = SeriesChartType.Line,
                ChartArea = areaName,
                Color = Color.LightGray,
                BorderWidth = 1,
                BorderDashStyle = ChartDashStyle.Dash,
                IsVisibleInLegend = false
            };
            hLine.Points.AddXY(0, 0);
            hLine.Points.AddXY(xMax, 0);
            chart.Series.Add(hLine);
        }

        /// <summary>
        /// The legend is hidden and left unset when legendText is null, so only labelled points add
        /// a legend entry.
        /// </summary>
        private static void AddPoint(Chart chart, string seriesName, string areaName, string legendName,
     double x, double y, Color color, MarkerStyle marker, string legendText)
        {
            var s = new Series(seriesName)
            {
                ChartType = SeriesChartType.Point,
                ChartArea = areaName,
                Color = color,
                MarkerStyle = marker,
                MarkerSize = 9,
                MarkerColor = color,
                MarkerBorderColor = Color.DarkGray,
                MarkerBorderWidth = 1,
                IsVisibleInLegend = legendText != null,
                Legend = legendText != null ? legendName : string.Empty
            };
            if (legendText != null) s.LegendText = legendText;
            s.Points.AddXY(x, y);
            chart.Series.Add(s);
        }


        /// <summary>
        /// The five ramp colors run from dark to bright; MapViridis and the color bar both read
        /// this array.
        /// </summary>
        private static readonly Color[] ViridisStops = {
            Color.FromArgb(68, 1, 84),
            Color.FromArgb(59, 82,139),
            Color.FromArgb(33, 145,140),
            Color.FromArgb(94, 201, 98),
            Color.FromArgb(253,231, 37)
        };

        /// <summary>
        /// The value is scaled to 0 to 1, spread across four stop intervals and blended linearly
        /// between neighbouring stops. For example, 22 in a range of 20 to 24 gives t 0.5, f 2.0
        /// and exactly stops[2]; the maximum gives f 4, which is capped to interval 3 with frac 1,
        /// giving stops[4].
        /// </summary>
        private static Color MapViridis(double value, double min, double max)
        {
            double t = Saturate((value - min) / (max - min));
            double f = t * (ViridisStops.Length - 1);
            // Capping i keeps i + 1 inside the array when t is exactly 1.
            int i = (int)f; if (i >= ViridisStops.Length - 1) i = ViridisStops.Length - 2;
            double frac = f - i;
            Color c0 = ViridisStops[i], c1 = ViridisStops[i + 1];
            return Color.FromArgb(
                Clamp((int)(c0.R + frac * (c1.R - c0.R))),
                Clamp((int)(c0.G + frac * (c1.G - c0.G))),
                Clamp((int)(c0.B + frac * (c1.B - c0.B))));
        }

        /// <summary>
        /// Saturate pins t to the 0 to 1 range and Clamp pins each channel to 0 to 255.
        /// </summary>
        private static double Saturate(double v) => v < 0 ? 0 : v > 1 ? 1 : v;
        private static int Clamp(int v) => v < 0 ? 0 : v > 255 ? 255 : v;
    }

}
