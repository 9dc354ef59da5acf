using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing;
using AppFrameWork;

namespace WelvoTra.MPP_Development
{
    public class PlotConstellation
    {
        #region Declarations
        /// <summary>
        /// Replaced by InitializeChart on every plot call, so the chart made in the constructor is
        /// discarded and nothing from an earlier call is carried over.
        /// </summary>
        Chart chart1;
        string FileName = string.Empty;
        /// <summary>
        /// Stays empty until InitializeChart assigns it. DrawLineOnScatterPlot and
        /// CustomizeConstellationPlot use this name to create and then find the line series.
        /// </summary>
        string LineSeries = string.Empty;
        string ScatterSeries = string.Empty;
        #endregion Declarations

        #region Constructor
        public PlotConstellation(string fileName) 
        {
            FileName = fileName;
            chart1 = new Chart();
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Returns true only when the image file exists after saving. It returns false when the
        /// merged data could not be built or when an exception reaches this level.
        /// </summary>
        public bool PlotScatterPlot(ConstellationMeasurementData constMeasData)
        {
            bool result = false;
            try
            {
                
                int dataPointCount;
                double[] dataPointsX, dataPointsY;
                // Add X,Y data points to chart
                AssignDataPointXY(constMeasData, out dataPointCount, out dataPointsX, out dataPointsY);
                // A count of -1 and null arrays are what AssignDataPointXY sets when it fails, so
                // plotting is skipped.
                if ((dataPointsX != null) && (dataPointsY != null) && (dataPointCount != -1))
                {
                    // Must run before the series are created, because it swaps in a new Chart and
                    // sets the series names they are created under.
                    string chartAreaName = InitializeChart();
                    // Create a scatter series with points
                    CreateScatterPlot(dataPointCount, dataPointsX, dataPointsY);
                    double xMin, yMin, xMax, yMax;
                    // Calculate the minimum and maximum values for X and Y axis
                    UpdatePlotMinMax(dataPointsX, dataPointsY, out xMin, out yMin, out xMax, out yMax);
                    // Add a line series through mean points
                    DrawLineOnScatterPlot(constMeasData);
                    // Customize the chart appearance
                    CustomizeConstellationPlot(chartAreaName, xMin, yMin, xMax, yMax);
                    result = UpdateChartAndSave(chartAreaName);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return result;
        }

        /// <summary>
        /// The chart area name passed in becomes the image title. The output path is DirSignalPath,
        /// then FileName, then "_Constellation_EYE.jpg". For example, a FileName of "Run1" ends in
        /// "Run1_Constellation_EYE.jpg".
        /// </summary>
        private bool UpdateChartAndSave(string chartName)
        {
            bool result = false;
            try
            {
                chart1.Update();
                // Set the chart title
                chart1.Titles.Add(new Title(chartName, Docking.Top));
                string filePath = FWAppObj.FWHost.DirSignalPath + FileName;
                string fileName = filePath + "_Constellation_EYE.jpg";
                // An existing file is deleted first, so the existence check after saving reflects
                // this save rather than an older image with the same name.
                if (System.IO.File.Exists(fileName))
                    System.IO.File.Delete(fileName);
                // Save the chart as an image
                chart1.SaveImage(fileName, ChartImageFormat.Jpeg);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DMA3 data Constellation file saved");
                if (System.IO.File.Exists(fileName))
                    result = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return result;
        }

        /// <summary>
        /// The line series is looked up by name before the axes are set. If it was never added,
        /// FindByName gives null and the exception skips every axis setting after it, leaving the
        /// chart unstyled.
        /// </summary>
        private void CustomizeConstellationPlot(string chartName, double XMinimum, double YMinimum, double XMaximum, double YMaximum)
        {
            try
            {
                // Set the desired width and height
                chart1.Width = 800;  
                chart1.Height = 600;
                // Set the color for the LineSeries
                chart1.Series.FindByName(LineSeries).Color = Color.DarkGreen;  
                // Customize Minimum & Maximum scaled values
                Axis yAxis = chart1.ChartAreas.Find(a => a.Name == chartName).AxisY;
                yAxis.Title = "Q(V)";
                yAxis.Minimum = YMinimum;
                yAxis.Maximum = YMaximum;
                yAxis.LabelStyle.Format = "F5"; // sets to 5 decimal places
                Axis xAxis = chart1.ChartAreas.Find(a => a.Name == chartName).AxisX;
                xAxis.Title = "I(V)";
                xAxis.Minimum = XMinimum;
                xAxis.Maximum = XMaximum;
                xAxis.LabelStyle.Format = "F5";
            }
            catch(Exception ex) 
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Pads each axis by a quarter of the data range on both sides (range divided by
        /// majorGridInterval - 1 = 4). For example, Q values from 0.2 to 1.0 give a pad of 0.2 and
        /// a Y axis from 0.0 to 1.2. If every value is the same, the pad is 0 and minimum equals
        /// maximum. An empty array makes Max throw, and all four outputs become -1.
        /// </summary>
        private static void UpdatePlotMinMax(double[] dataPointsX, double[] dataPointsY, out double XMinimum, out double YMinimum, out double XMaximum, out double YMaximum)
        {
            try 
            {
                int majorGridInterval = 5;
                double yValues = (dataPointsY.Max() - dataPointsY.Min()) / (majorGridInterval - 1);
                double xValues = (dataPointsX.Max() - dataPointsX.Min()) / (majorGridInterval - 1);
                XMinimum = dataPointsX.Min() - xValues;
                YMinimum = dataPointsY.Min() - yValues;
                XMaximum = dataPointsX.Max() + xValues;
                YMaximum = dataPointsY.Max() + yValues;
            }
            catch (Exception ex)
            {
                XMinimum = -1;
                YMinimum = -1;
                XMaximum = -1;
                YMaximum = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Always returns "RealIQ", even if setup throws. The caller therefore still uses that name
        /// for lookups and the title.
        /// </summary>
        private string InitializeChart()
        {
            string chartName = "RealIQ";
            try
            {
                // Creates a new chart, which drops any series, areas and titles added to the
                // previous one.
                chart1 = new Chart();
                ChartArea chartArea = new ChartArea { Name = chartName };
                chart1.ChartAreas.Add(chartArea);
                LineSeries = "RealIQ_Line_Series";
                ScatterSeries = "RealIQ_Scatter_Series";
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            
            return chartName;
        }

        private void AssignDataPointXY(ConstellationMeasurementData ConstMeasData, out int dataPointCount, out double[] dataPointsX, out double[] dataPointsY)
        {
            try
            {
                List<double> eyeDiagramI_Data = new List<double>();
                eyeDiagramI_Data.AddRange(ConstMeasData.HistoHighIData);
                eyeDiagramI_Data.AddRange(ConstMeasData.HistoLowIData);
                List<double> eyeDiagramQ_Data = new List<double>();
                eyeDiagramQ_Data.AddRange(ConstMeasData.HistoHighQData);
                eyeDiagramQ_Data.AddRange(ConstMeasData.HistoLowQData);
                if (eyeDiagramI_Data.Count != eyeDiagramQ_Data.Count)
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(null) + " -> Count Mismatch b/w I and Q");
                dataPointCount = eyeDiagramI_Data.Count;
                dataPointsX = eyeDiagramI_Data.ToArray();
                dataPointsY = eyeDiagramQ_Data.ToArray();
                // Each mean is taken from its own unmerged list. An empty list gives NaN, not -1,
                // because dividing a double by zero does not throw.
                double lowIMeanValue = CalculateMeanData(ConstMeasData.HistoLowIData.ToArray());
                double highIMeanValue = CalculateMeanData(ConstMeasData.HistoHighIData.ToArray());
                double lowQMeanValue = CalculateMeanData(ConstMeasData.HistoLowQData.ToArray());
                double highQMeanValue = CalculateMeanData(ConstMeasData.HistoHighQData.ToArray());
                // The means are stored on the measurement object because DrawLineOnScatterPlot
                // reads them from there rather than receiving them as arguments.
                ConstMeasData.HistoHighIMean = highIMeanValue;
                ConstMeasData.HistoHighQMean = highQMeanValue;
                ConstMeasData.HistoLowIMean = lowIMeanValue;
                ConstMeasData.HistoLowQMean = lowQMeanValue;
                // Exposes the merged high-then-low lists to whoever holds the measurement object
                // after plotting.
                ConstMeasData.RealIData = eyeDiagramI_Data;
                ConstMeasData.RealQData = eyeDiagramQ_Data;
            }
            catch (Exception ex)
            {
                dataPointCount = -1;
                dataPointsX = null; dataPointsY = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        private void DrawLineOnScatterPlot(ConstellationMeasurementData ConstMeasData)
        {
            try
            {
                // Add a line series through the low and high mean points
                double lowIMeanValue = ConstMeasData.HistoLowIMean;
                double highIMeanValue = ConstMeasData.HistoHighIMean;
                double lowQMeanValue = ConstMeasData.HistoLowQMean;
                double highQMeanValue = ConstMeasData.HistoHighQMean;
                Series lineSeries = new Series(LineSeries) { ChartType = SeriesChartType.Line };
                lineSeries.Points.AddXY(lowIMeanValue, lowQMeanValue);
                lineSeries.Points.AddXY(highIMeanValue, highQMeanValue);
                chart1.Series.Add(lineSeries);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Adds dataPointCount points taken pairwise from the two arrays. The series is attached to
        /// the chart only if every point is added without an exception.
        /// </summary>
        private void CreateScatterPlot(int dataPointCount, double[] dataPointsX, double[] dataPointsY)
        {
            try
            {
                Series scatterSeries = new Series(ScatterSeries) { ChartType = SeriesChartType.Point };
                for (int i = 0; i < dataPointCount; i++)
                {
                    scatterSeries.Points.AddXY(dataPointsX[i], dataPointsY[i]);
                }
                chart1.Series.Add(scatterSeries);
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Sums the values and divides by the count; for example, {1, 2, 3} gives 6 / 3 = 2. -1 is
        /// returned only when an exception occurs, such as a null array. An empty array gives NaN.
        /// </summary>
        private double CalculateMeanData(double[] pointsData)
        {
            double result = -1.0D;
            try
            {
                double sum = 0;
                foreach (double val in pointsData)
                {
                    sum += val;
                }
                result = sum / pointsData.Length;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return result;
        }
        #endregion Methods
    }

    /// <summary>
    /// Carries the four input sample lists into PlotScatterPlot. The means and the merged
    /// RealIData/RealQData lists are filled in by AssignDataPointXY during plotting.
    /// </summary>
    public class ConstellationMeasurementData
    {
        #region Properties
        public double HistoHighIMean { get; set; }
        public double HistoLowIMean { get; set; }
        public double HistoHighQMean { get; set; }
        public double HistoLowQMean { get; set; }
        /// <summary>
        /// The constructor stores the caller's list objects themselves, so later changes the caller
        /// makes to them show up here and in the plot.
        /// </summary>
        public List<double> HistoHighIData { get; private set; }
        public List<double> HistoLowIData { get; private set; }

        public List<double> HistoHighQData { get; private set; }
        public List<double> HistoLowQData { get; private set; }
        /// <summary>
        /// Null until AssignDataPointXY assigns the merged lists.
        /// </summary>
        public List<double> RealIData { get; set; }
        public List<double> RealQData { get; set; }
        #endregion Properties

        #region Constructors
        public ConstellationMeasurementData(List<double> histoHighIData, List<double> histoLowIData, List<double> histoHighQData, List<double> histoLowQData)
        {
            HistoHighIData = histoHighIData;
            HistoLowIData = histoLowIData;
            HistoHighQData = histoHighQData;
            HistoLowQData = histoLowQData;
        }
        #endregion Constructors
    }

    /// <summary>
    /// An immutable set of three integers whose ToString gives, for example, "IIndex: 3, QIndex: 4,
    /// Dk: 1".
    /// </summary>
    public class ConstellationDataModel
    {
        #region Properties
        public int IIndex { get; private set; }
        public int QIndex { get; private set; }
        public int Dk { get; private set; }
        #endregion Properties

        #region Constructors
        public ConstellationDataModel(int iIndex, int qIndex, int dk)
        {
            IIndex = iIndex;
            QIndex = qIndex;
            Dk = dk;
        }
        #endregion Constructors

        #region Methods
        public override string ToString()
        {
            return $"IIndex: {IIndex}, QIndex: {QIndex}, Dk: {Dk}";
        }
        #endregion Methods
    }

    /// <summary>
    /// Five values fixed at construction. The setters are private, so they cannot change
    /// afterwards.
    /// </summary>
    public class ConstellationRealIQIndexPoints
    {
        #region Properties
        public int RefStartPoint { get; private set; }
        public int RefStopPoint { get; private set; }
        public int IstartIndex { get; private set; }
        public int QstartIndex { get; private set; }
        public double AverageOFSelectedSam { get; private set; }
        #endregion Properties

        #region Constructors
        public ConstellationRealIQIndexPoints(int refStartPoint, int refStopPoint, int istartIndex, int qstartIndex, double averageOFSelectedSam)
        {
            RefStartPoint = refStartPoint;
            RefStopPoint = refStopPoint;
            IstartIndex = istartIndex;
            QstartIndex = qstartIndex;
            AverageOFSelectedSam = averageOFSelectedSam;
        }
        #endregion Constructors
    }

    /// <summary>
    /// Collects ASKIndex entries in the order UpdateIndexInfo receives them. Only the property
    /// setter is private, so callers can still change the list's contents directly.
    /// </summary>
    public class SymbolInfoASK
    {
        #region Properties
        public List<ASKIndex> aSKIndices { get; private set; }
        #endregion Properties

        #region Constructors
        public  SymbolInfoASK()
        {
            aSKIndices = new List<ASKIndex>();
        }
        #endregion Constructors
        #region Methods
        public void UpdateIndexInfo(ASKIndex curIndex)
        { 
            aSKIndices.Add(curIndex);
        }
        #endregion Methods
    }

    /// <summary>
    /// Mean stays 0 until UpdateMean is called. The index, count and log fields are public and can
    /// be changed at any time after construction.
    /// </summary>
    public class ASKIndex
    {
        #region Properties
        public double Mean { get; private set; }
        public int StartIndex = 0;
        public int StopIndex = 0;
        public string LogData = string.Empty;
        public int SampleCount = 0;
        #endregion Properties

        #region Constructors
        public ASKIndex(int startIndex, int stopIndex, int sampleCount, string logData)
        {
            StartIndex = startIndex;
            StopIndex = stopIndex;
            SampleCount = sampleCount;
            LogData = logData;
        }
        #endregion Constructors
        #region Methods
        public void UpdateMean(double meanVal) 
        {  
            Mean = meanVal;
        }
        #endregion Methods
    }
}
