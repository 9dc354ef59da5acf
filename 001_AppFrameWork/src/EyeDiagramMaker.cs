/*
 * Builds an eye diagram from a sampled signal by counting, in a width-by-height hit matrix, how
 * often the interpolated waveform passes through each pixel, and then renders those counts as a
 * bitmap with grid lines, mask polygons and axis labels. A constructor stores the signal and
 * voltage limits and pads the voltage range through InitializeSignalData. PlotEyeDiagram then
 * centres a window on the midpoint of each UI and hands it to SetEyeDiagramHitMatrix, which adds
 * counts to the shared hit matrix. DrawEyeDiagramBitMap later scales that matrix, paints any mask
 * regions added through AddMaskRegionVertexData, and colours hits red where they land on the mask.
 * Hits keep adding up across calls until ClearEyeDiagram zeroes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.IO;
using Newtonsoft.Json;
using System.Drawing.Imaging;


namespace AppFrameWork
{
    public class EyeDiagramMaker
    {
        #region Data Members
        /// <summary>
        /// Count matrix indexed [column, row]; row 0 corresponds to m_MinVoltageLevel before the
        /// bitmap is flipped, and each cell holds how many waveform passes touched it.
        /// </summary>
        private int[,] m_EyeDiagramHitMatrix;
        private int[,] m_MaskMatrix;
        private double m_AvgBitInterval = 0.0;
        private double m_UIStartIndex = 0.0;
        /// <summary>
        /// Burst end and UI start are taken from the signal chunk or from the third constructor's
        /// explicit indices.
        /// </summary>
        private double m_EndOfBurst = 0.0;
        private double m_MinVoltageLevel = 0.0;
        private double m_MaxVoltageLevel = 0.0;
        private bool m_MaskViolated = false;
        /// <summary>
        /// Mask regions stored here are drawn as blue polygons by DrawEyeDiagramBitMap; vertices
        /// are read with X as a fraction of one UI and Y as a voltage.
        /// </summary>
        public EyeDiagramMaskVertexData m_MaskVertexdata = new EyeDiagramMaskVertexData();
        public EyeDiagramVoltageLevelData m_VoltageLevelData = new EyeDiagramVoltageLevelData();
       
        private List<List<double>> m_ListOfMaskVertex = null;

        private Color m_MaskColor;
        private Color m_MaskViolationColor;
        private Color m_EyeDiagramBackcolor;
        private Color m_EyeDiagramGridColor;
        private bool m_ShowGrid = false;

        /// <summary>
        /// Source of the samples; read through GetSafeData and has its CreateDisplayBuffer flag
        /// switched off while hits are being collected.
        /// </summary>
        private ISignal m_Signal;
        

        private string m_EyeDiagramName = null;
        private string m_XAxisLable= null;
        private string m_YAxisLable = null;
        /// <summary>
        /// PlotEyeDiagram sets this to 1 on every call.
        /// </summary>
        private int m_NumberOfEyeUIPlot = 0;
        private int m_MatrixHeightPixels;
        private int m_MatrixWidthPixels;

        /// <summary>
        /// Public plot sizes are only stored here; the rendered size comes from the arguments of
        /// DrawEyeDiagramBitMap.
        /// </summary>
        public int EyePlotHeightPixels = 0;
        public int EyePlotWidthPixels = 0;

        /// <summary>
        /// Scaled copy of the hit matrix used for drawing; when no scaling is needed it refers to
        /// m_EyeDiagramHitMatrix itself rather than a copy.
        /// </summary>
        private int[,] eyePlot;
        private int[,] MaskPlot;

        public bool Is_FSK = false;
        private double Halfcycleperiod = 256;

        private double m_YAxisIncrementValue = 0.0;
        private double m_XAxisIncrementValue = 0.0;
        public double m_X_Axis_label_MaxValue = 2.0;
        public double m_X_Axis_labelMinValue = 0.0;
        /// <summary>
        /// Fraction of a UI added on each side of the plotted UI, so the window spans 1 + 2 × 0.125
        /// = 1.25 UI.
        /// </summary>
        private double m_UIExtensionFactor = 0.125;
        /// <summary>
        /// Total pixels taken by both extensions; with 0.125 this is a quarter of the UI width in
        /// pixels.
        /// </summary>
        private int m_PlotPointsUsedForUIExtenstion = 0;
        /// <summary>
        /// Voltage margin added above the maximum and below the minimum by InitializeSignalData.
        /// </summary>
        private double m_overHead = 0.0;

        private int LableOffsetXAxis = 5;
        private int LableOffsetYAxis = 2;
        private int m_XAxisStepSize = 0;
        /// <summary>
        /// Pixel spacing between horizontal grid lines and between Y-axis labels.
        /// </summary>
        private int m_YAxisStepSize = 60;
        /// <summary>
        /// Margin added to every pixel coordinate when drawing; with 0 the plot starts at the
        /// bitmap edge.
        /// </summary>
        private int m_OffsetToStartDrawing = 0;
        private int m_BitMapHeight = 0;
        private int m_BitMapWidth = 0;
        /// <summary>
        /// Starting pixel position for grid lines, copied from m_OffsetToStartDrawing in
        /// DrawEyeDiagramBitMap.
        /// </summary>
        private int m_AxisLinesOffset = 0;

        private List<List<Point>> MaskVertexList = new List<List<Point>>();

        public int NumberOfEyeDiagramUI
        {
            get { return m_NumberOfEyeUIPlot; }
            set { m_NumberOfEyeUIPlot = value; }
        }
       
        public string EyeDiagramName
        {
            get { return m_XAxisLable; }
            set { m_XAxisLable = value; }
        }

        public string X_AxisName
        {
            get { return m_EyeDiagramName; }
            set { m_EyeDiagramName = value; }
        }

        public string Y_AxisName
        {
            get { return m_YAxisLable; }
            set { m_YAxisLable = value; }
        }

        /// <summary>
        /// Width of the plotted window in UIs; multiplied by m_AvgBitInterval it gives the window
        /// length in samples.
        /// </summary>
        private double m_TotalUIComponetUsedForPloting = 0.0;

        /// <summary>
        /// Set while DrawEyeDiagramBitMap colours hits, so it only reflects the most recent bitmap.
        /// </summary>
        public bool IsMaskViolated
        {
            get { return m_MaskViolated; }
        }
        #endregion

        #region Contructor
        /// <summary>
        /// Initialize must run first because it resets the size and voltage fields; the values
        /// passed in then overwrite those defaults before the matrices are allocated with the new
        /// size.
        /// </summary>
        public EyeDiagramMaker(int height, int width, ISignal signal, double averageBitInterval,
            double minVoltage, double maxVoltage)
        {
            Initialize();
            m_MatrixHeightPixels = height;
            m_MatrixWidthPixels = width;
            m_Signal = signal;
            m_AvgBitInterval = averageBitInterval;
            m_MaxVoltageLevel = maxVoltage;
            m_MinVoltageLevel = minVoltage;

            // Create HitMatrix
            m_EyeDiagramHitMatrix = new int[m_MatrixWidthPixels, m_MatrixHeightPixels];
            // The mask matrix has the same dimensions as the hit matrix, so indices are shared
            // between the two.
            m_MaskMatrix = new int[m_MatrixWidthPixels, m_MatrixHeightPixels];


            // The UI window is taken from the signal's current chunk.
            m_UIStartIndex = signal.ChunkStartIndex;
            m_EndOfBurst = signal.ChunkEndIndex;
            InitializeSignalData();
        }

        /// <summary>
        /// Uses the 600 × 300 matrix size left by Initialize, since no size is passed in.
        /// </summary>
        public EyeDiagramMaker(ISignal signal, double averageBitInterval, double minVoltage, double maxVoltage)
        {
            Initialize();
            m_Signal = signal;
            m_AvgBitInterval = averageBitInterval;
            m_MaxVoltageLevel = maxVoltage;
            m_MinVoltageLevel = minVoltage;

            // Create HitMatrix
            m_EyeDiagramHitMatrix = new int[m_MatrixWidthPixels, m_MatrixHeightPixels];
            // The matrices are created after Initialize, so they take its default dimensions.
            m_MaskMatrix = new int[m_MatrixWidthPixels, m_MatrixHeightPixels];

            m_UIStartIndex = signal.ChunkStartIndex;
            m_EndOfBurst = signal.ChunkEndIndex;

            InitializeSignalData();
        }

        /// <summary>
        /// Extra atrributes is used for passing of PRACH half cycles periods as FSK units.
        /// </summary>
        /// <param name="signal"></param>
        /// <param name="averageBitInterval"></param>
        /// <param name="minVoltage"></param>
        /// <param name="maxVoltage"></param>
        /// <param name="isFSK"></param>
        /// <param name="dhalfcycles"></param>
        public EyeDiagramMaker(ISignal signal,
            double averageBitInterval,
            double bitStatIndex,
            double bustEndIndex,
            double minVoltage,
            double maxVoltage,
            bool isFSK = false,
            double dhalfcycles = 256)
        { 
            // Initialize runs before the FSK fields are set, and both are set before
            // InitializeSignalData, whose padding depends on Is_FSK.
            Initialize();

            Is_FSK = isFSK;
            Halfcycleperiod = dhalfcycles;

            m_Signal = signal;
            m_AvgBitInterval = averageBitInterval;
            m_MaxVoltageLevel = maxVoltage;
            m_MinVoltageLevel = minVoltage;

            // Create HitMatrix
            m_EyeDiagramHitMatrix = new int[m_MatrixWidthPixels, m_MatrixHeightPixels];
            m_MaskMatrix = new int[m_MatrixWidthPixels, m_MatrixHeightPixels];
            // Unlike the other constructors, the UI start and burst end come from the caller and
            // not from the signal chunk.
            m_UIStartIndex = bitStatIndex;
            m_EndOfBurst = bustEndIndex;
            InitializeSignalData();
           
           
        }
        /// <summary>
        /// Zeroes every cell in place, keeping the array's size and identity, so other references
        /// such as eyePlot see the cleared values.
        /// </summary>
        private void ClearMatrix(int[,] matrixToClear)
        {
            for (int i = 0; i < matrixToClear.GetLength(0); i++)
            {
                for (int j = 0; j < matrixToClear.GetLength(1); j++)
                {
                    matrixToClear[i, j] = 0;
                }
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Resets size, UI count, voltage limits and the mask list to defaults; the returned status
        /// is false in every case.
        /// </summary>
        private bool Initialize()
        {
            bool status = false;
            m_MatrixHeightPixels = 300;
            m_MatrixWidthPixels = 600;
            m_NumberOfEyeUIPlot = 2;
            m_AvgBitInterval = 0.0;
            m_MinVoltageLevel = 0.0;
            m_MaxVoltageLevel = 0.0;
            m_ListOfMaskVertex = new List<List<double>>();
            m_ShowGrid = false;
            return status;
        }

        /// <summary>
        /// Replaces the limits without padding; calling InitializeSignalData afterwards adds the
        /// overhead margin.
        /// </summary>
        public void SetVoltageMinMaxValue(double dVoltMax, double dVoltMin)
        {
            m_MaxVoltageLevel = dVoltMax;
            m_MinVoltageLevel = dVoltMin;
        }

        // Setting up y-axis
        public void InitializeSignalData()
        {
            // A window of one UI plus the extension on both sides, 1.25 UI with the default
            // factor.
            m_TotalUIComponetUsedForPloting = 1.0 + 2.0 * m_UIExtensionFactor;

            double dMaxVoltage = m_MaxVoltageLevel;
            double dMinVoltage = m_MinVoltageLevel;
            

            // Non-FSK margin is 5% of the voltage span; for limits 0 to 3.3 that is 0.165, giving
            // a padded range of -0.165 to 3.465.
            double Overhead = System.Math.Abs((dMaxVoltage - dMinVoltage)) * 0.05;

          
            // FSK signals use a fixed margin of 20 in both the above-7000 and the other branch,
            // whatever the span.
            if (!Is_FSK)
            {
                 m_overHead = Overhead;
            }
            else
            {
                if (dMaxVoltage > 7000)
                { // GSM FSK
                    m_overHead = 20;
                }
                else
                { // PRACH FSK
                    m_overHead = 20;
                }
            }

            double scaleYAxisDueToOverhead = 0.1;

            // The limits are widened in place, so each further call to this method widens them
            // again by a new margin.
            m_MaxVoltageLevel = dMaxVoltage + m_overHead;

            if (!Is_FSK)
            {
                m_overHead = Overhead;
            }
            else
            {
                if (dMaxVoltage > 7000)
                {// GSM FSK  
                    m_overHead = 20;
                }
                else
                {// PRACH FSK                     
                    m_overHead = 20;
                }
            }

            // The same margin is subtracted from the minimum, keeping the original range centred
            // in the padded one.
            m_MinVoltageLevel = dMinVoltage - m_overHead;
        }

        /// <summary>
        /// Adds hits for every UI in the list to the hit matrix without clearing it first. The
        /// isFSK and cycles arguments are not read in this body. Exceptions, for example from an
        /// empty list, are logged and the method returns quietly.
        /// </summary>
        public void PlotEyeDiagram(List<EyeUI> uiList, double bitWidth, bool isFSK = false, double cycles = 128)
        {
            try
            {
                NumberOfEyeDiagramUI = 1;
                double UIForPloting = 1; // by default plot 1Ui;
                // Resets the window to 1.25 UI, matching the span used when drawing.
                m_TotalUIComponetUsedForPloting = UIForPloting + 2.0 * m_UIExtensionFactor;
                                
                // With a bit width of 0 the interval is the mean of the first and last UI lengths;
                // UIs of 100 and 104 samples give 102. This path needs a non-empty list, since
                // First and Last throw on an empty one.
                if (bitWidth == 0)
                {
                    double start = uiList.First().EndOfUI - uiList.First().StartOfUI;
                    double end = uiList.Last().EndOfUI - uiList.Last().StartOfUI;
                    m_AvgBitInterval = (end + start) / 2;
                }
                else
                {
                    m_AvgBitInterval = bitWidth;
                }

                // Voltage per matrix row; with a padded range of 3.63 and 300 rows that is 0.0121
                // per row.
                m_YAxisIncrementValue = (m_MaxVoltageLevel - m_MinVoltageLevel) / m_MatrixHeightPixels;
                // Samples per matrix column; 102 × 1.25 / 600 gives 0.2125, so each sample spreads
                // across several columns.
                m_XAxisIncrementValue = (m_AvgBitInterval * m_TotalUIComponetUsedForPloting) / m_MatrixWidthPixels;

                // Pixels covered by both extensions: 0.125 × 102 × 2 / 0.2125 = 120 of the 600
                // columns.
                m_PlotPointsUsedForUIExtenstion =
                    (int)(m_UIExtensionFactor * m_AvgBitInterval * 2.0 * (1 / m_XAxisIncrementValue));

                // Half the window length in samples: 0.2125 × 600 / 2 = 63.75, which is the same
                // as 1.25 UI / 2.
                double UILeftHalfPlotTime = m_XAxisIncrementValue * m_MatrixWidthPixels / 2.0;

                for (int i = 0; i < uiList.Count; i++)
                {
               
                    // Midpoint of the UI; the window is centred here so every UI lands at the same
                    // horizontal place in the matrix.
                    double UI = uiList[i].StartOfUI + ((uiList[i].EndOfUI - uiList[i].StartOfUI) / 2); /* 0.5 * Bit Time */;
                    
                    // A UI running from 1000 to 1102 has its midpoint at 1051, giving a window
                    // from 987.25 to 1114.75.
                    double TempIndex = UI - UILeftHalfPlotTime;
                    double TempEndIndex = UI + UILeftHalfPlotTime;
                    

                    // Only the start index is used to place samples; the window width comes from
                    // the increment and matrix width.
                    SetEyeDiagramHitMatrix(TempIndex, TempEndIndex);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        #endregion
        #region Private Functions

        /// <summary>
        /// Draws a three-pixel white line; a new Graphics is opened and disposed for each call.
        /// </summary>
        private void DrawLineInt(Bitmap bmp, int x1, int y1, int x2, int y2)
        {
            Pen blackPen = new Pen(Color.White, 3);
            using (Graphics graphics = Graphics.FromImage(bmp))
            {
                graphics.DrawLine(blackPen, x1, y1, x2, y2);

            }
        }

        /// <summary>
        /// Labels are written in bitmap coordinates after the flip, starting at the bottom and
        /// moving up 60 pixels per label, while each label's voltage rises by 60 rows' worth.
        /// </summary>
        private void DrawYAxisLables(Bitmap bmp)
        {
            try
            {
                Graphics eyeGraph = Graphics.FromImage(bmp);
                eyeGraph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                // First label sits at the bitmap height, the lowest voltage position.
                float lablePositionOnYAxis = m_BitMapHeight;
                float lableOffsetXAxis = LableOffsetYAxis;
                // Labels start one row above the minimum and stop before the maximum; with 0.0121
                // per row each label is 0.726 higher than the last.
                for (double i = m_MinVoltageLevel + m_YAxisIncrementValue; i < m_MaxVoltageLevel; i += m_YAxisIncrementValue * m_YAxisStepSize)
                {
                    eyeGraph.DrawString(i.ToString("0.##"),
                        new Font("Arial", 8, FontStyle.Bold), Brushes.DarkGray, lableOffsetXAxis, lablePositionOnYAxis);
                    lablePositionOnYAxis -= m_YAxisStepSize;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        // Number of Grid line displayed base on the y-axis increment which is in turn based on the max and min limit of the 
        // given signal. Its usually bighger number which is then slow down the plotting.
        private void DrawGridLines(Bitmap bmp)
        {
            try
            {
                // A thin, semi-transparent dashed pen so the grid stays faint under the hits.
                Pen DashedPen = new Pen(Color.FromArgb(100, Color.Gray), (float) 0.05);
                DashedPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

                float axisLinesPosXAxis = m_AxisLinesOffset;
                float axisLinesPosYAxis = m_AxisLinesOffset;

                // One horizontal line per 60-row voltage step; a 300-row bitmap gives about six
                // iterations.
                for (double i = m_MinVoltageLevel; i <= m_MaxVoltageLevel; i += m_YAxisIncrementValue * m_YAxisStepSize)
                {
                    using (Graphics graphics = Graphics.FromImage(bmp))
                    {
                        // The position is advanced before drawing, so the first line is one step
                        // below the offset, not at the top edge.
                        axisLinesPosYAxis = axisLinesPosYAxis + m_YAxisStepSize;
                        graphics.DrawLine(DashedPen, m_AxisLinesOffset, axisLinesPosYAxis, m_BitMapWidth, axisLinesPosYAxis);
                    }
                }

                // One vertical line per m_XAxisStepSize pixels across the 1.25 UI window; with a
                // 600-pixel width and a step of 60 that is about eleven lines.
                for (double i = 0; i <= m_AvgBitInterval * m_TotalUIComponetUsedForPloting; i += m_XAxisIncrementValue * m_XAxisStepSize)
                {
                    using (Graphics graphics = Graphics.FromImage(bmp))
                    {
                        axisLinesPosXAxis = axisLinesPosXAxis + m_XAxisStepSize;
                        graphics.DrawLine(DashedPen, axisLinesPosXAxis, m_AxisLinesOffset, axisLinesPosXAxis, m_BitMapHeight);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Writes five fixed labels along the bottom edge; the label range is constant and doesn't
        /// depend on the signal or window span.
        /// </summary>
        public void DrawXAxisLables(Bitmap bmp)
        {
            try
            {
                double X_max = 2.0;
                double X_min = 0.0;
                double extendto_X_axis = 0.25;

                // The label range runs from -0.25 to 2.25 UI, so each tenth of it is 0.25 UI.
                m_X_Axis_label_MaxValue = X_max + extendto_X_axis;
                m_X_Axis_labelMinValue = X_min - extendto_X_axis;
                

                Graphics eyeGraph = Graphics.FromImage(bmp);
                float lablePositionOnXAxis = m_BitMapWidth + m_OffsetToStartDrawing + LableOffsetXAxis;
                float lableOffsetYAxis = m_OffsetToStartDrawing;


                double x_max_val = m_X_Axis_label_MaxValue;
                double x_min_val = m_X_Axis_labelMinValue;

                // The width is cut into ten slots and labels go at slots 1, 3, 5, 7 and 9; for a
                // 600-pixel width these are x = 55, 175, 295, 415 and 535.
                int x_width = m_BitMapWidth / 10;
                // Tenths of a range of 2.5, giving 0.25 per slot.
                double x_step_size = (x_max_val - x_min_val) / 10;

                int fontSize = 8;
                int Y_offset = 15;

                string s1 = " UI";

                // Values written are 0, 0.5, 1, 1.5 and 2 UI, each placed 15 pixels above the
                // bottom edge.
                eyeGraph.DrawString((x_min_val + (x_step_size)).ToString("0.##") + s1,
                        new Font("Arial", fontSize), Brushes.White, x_width - 5, m_BitMapHeight - Y_offset);

                eyeGraph.DrawString((x_min_val + (x_step_size)*3).ToString("0.##") + s1,
                    new Font("Arial", fontSize), Brushes.White, (x_width*3) - 5, m_BitMapHeight - Y_offset);

                eyeGraph.DrawString((x_min_val + (x_step_size)*5).ToString("0.##") + s1,
                    new Font("Arial", fontSize), Brushes.White, (x_width*5) - 5, m_BitMapHeight - Y_offset);

                eyeGraph.DrawString((x_min_val + (x_step_size)*7).ToString("0.##") + s1,
                    new Font("Arial", fontSize), Brushes.White, (x_width*7) - 5,  m_BitMapHeight -Y_offset);

                eyeGraph.DrawString((x_min_val + (x_step_size)*9).ToString("0.##") + s1,
                    new Font("Arial", fontSize), Brushes.White, (x_width*9) - 5, m_BitMapHeight - Y_offset);

                return;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Turns the hit matrix into a bitmap of the requested size, or of the matrix size when
        /// either argument is 0. It returns null when the voltage range or bit interval gives a
        /// non-positive increment, or when an exception is caught. Masks are painted before hits
        /// because mask violation is found by reading pixel colours.
        /// </summary>
        public Bitmap DrawEyeDiagramBitMap(int eyeHeight = 0, int eyeWidth = 0)
        {
            try
            {
                // Reset so the flag reports only hits found in this drawing.
                m_MaskViolated = false;

                int e_eightH = eyeHeight;
                int e_eightW = eyeWidth;

                // A zero in either dimension falls back to the full matrix size, which also avoids
                // a division by zero in the ratios below.
                if (eyeWidth == 0 || eyeHeight == 0)
                {//if zero then take default values
                    eyeHeight = m_MatrixHeightPixels;
                    eyeWidth = m_MatrixWidthPixels;
                }

                // Ratios above 1 mean shrinking; a 600 × 300 matrix drawn at 300 × 150 gives 2 for
                // both.
                double ewAR = m_MatrixWidthPixels / (double)eyeWidth;
                double ehAR = m_MatrixHeightPixels / (double)eyeHeight;

                // This part of the code set the outer width size to 'bitmap' as well as compress,stretch or let it be the
                // same as the original 2D array.
                // region: if (eyeWidth != 0 && eyeHeight != 0) STARTS.
                if (eyeWidth != 0 && eyeHeight != 0)
                {
                    #region Display matrix resize
                    // Shrinking only happens when both dimensions shrink; in that case each matrix
                    // cell (j, k) maps to display cell (j/2, k/2) in the example above. The values
                    // are assigned and not summed, so the last matrix cell mapped to a display
                    // cell decides its value.
                    if (ehAR > 1 && ewAR > 1) // add line to the existing pixel.
                    {
                        // resize display
                        eyePlot = new int[eyeWidth, eyeHeight];
                        MaskPlot = new int[eyeWidth, eyeHeight];


                        for (int j = 0; j < m_MatrixWidthPixels; j++)
                        {
                            for (int k = 0; k < m_MatrixHeightPixels; k++)
                            {
                                // map new display pixel to matrix pixel and set value
                                int hh = (int)Math.Floor(k / ehAR);
                                int ww = (int)Math.Floor(j / ewAR);
                                try
                                {
                                    // Any index error is logged per cell and the loop goes on.
                                    eyePlot[ww, hh] = m_EyeDiagramHitMatrix[j, k];
                                }
                                catch (Exception ex)
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "DrawEyeDiagramBitMap() - Error while resizing bitmap matrix" + ex.Message.ToString());
                                }
                            }
                        }
                    }
                    else if (ehAR < 1 && ewAR < 1)
                    {

                        // resize display
                        eyePlot = new int[eyeWidth, eyeHeight];
                        MaskPlot = new int[eyeWidth, eyeHeight];


                        for (int j = 0; j < eyeWidth; j++)
                        {
                            for (int k = 0; k < eyeHeight; k++)
                            {
                                // map new display pixel to matrix pixel and set value
                                int hh = (int)Math.Floor(k * ehAR);
                                // When both dimensions grow, each display cell copies the matrix
                                // cell at its scaled-down position, a nearest-lower-neighbour
                                // stretch; a ratio of 0.5 maps display column 7 to matrix column
                                // 3.
                                int ww = (int)Math.Floor(j * ewAR);
                                try
                                {
                                    // Out-of-range cells are logged and left at zero.
                                    eyePlot[j, k] = m_EyeDiagramHitMatrix[ww, hh];
                                }
                                catch (Exception ex)
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "DrawEyeDiagramBitMap() - Error while resizing bitmap matrix" + ex.Message.ToString());
                                }
                            }
                        }
                    }
                    else
                    {
                        // no resize necessary
                        eyePlot = m_EyeDiagramHitMatrix;
                        // Mixed or equal ratios skip scaling, and the requested size is replaced
                        // by the matrix size.
                        eyeWidth = m_MatrixWidthPixels;
                        eyeHeight = m_MatrixHeightPixels;


                    }

                    #endregion

                }
                else
                {
                    // This branch is reached only if a size is still zero, which the fallback
                    // above prevents.
                    eyePlot = m_EyeDiagramHitMatrix;
                    eyeWidth = m_MatrixWidthPixels;
                    eyeHeight = m_MatrixHeightPixels;

                }
                // region: if (eyeWidth != 0 && eyeHeight != 0) ENDS.


                m_AxisLinesOffset = m_OffsetToStartDrawing;
                // Bitmap dimensions include the drawing offset on one side.
                m_BitMapHeight = eyeHeight + m_OffsetToStartDrawing;
                m_BitMapWidth = eyeWidth + m_OffsetToStartDrawing;


                //Create bitmap and draw plots on it. Set height accoriding to the difference between the max and min voltage levels.
                Bitmap bmp = new Bitmap(m_BitMapWidth, m_BitMapHeight);
                // Clearing to black gives a known background, so the later colour check only finds
                // blue where a mask was painted.
                Graphics graphic = Graphics.FromImage(bmp);
                graphic.Clear(Color.Black);
                graphic.Flush();

                // get value for m_YAxisIncrementValue;
                m_YAxisIncrementValue = (m_MaxVoltageLevel - m_MinVoltageLevel) / m_BitMapHeight;

                // get value for m_XAxisIncrementValue;
                m_XAxisIncrementValue = (m_AvgBitInterval * m_TotalUIComponetUsedForPloting) / m_BitMapWidth;

                // A zero voltage range or zero bit interval makes an increment zero or negative;
                // drawing stops here and null is returned.
                if (m_YAxisIncrementValue <= 0 || m_XAxisIncrementValue <= 0)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("ERROR: XIncrementValue : {0}, YIncrementValue: {1}", m_XAxisIncrementValue, m_YAxisIncrementValue));
                    return null;
                }

                // The extension width is recomputed against the bitmap width;
                // CreatePolygonVertexList uses it to place mask vertices.
                m_PlotPointsUsedForUIExtenstion =
                    (int)(m_UIExtensionFactor * m_AvgBitInterval * 2.0 * (1 / m_XAxisIncrementValue));

                // Publishes the padded range and its pixel span, with the minimum at pixel 0 and
                // the maximum at the bitmap height.
                m_VoltageLevelData.m_SignalMaxVoltage = m_MaxVoltageLevel;
                m_VoltageLevelData.m_SignalMinVoltage = m_MinVoltageLevel;

                m_VoltageLevelData.m_SignalMaxVoltageIndex = m_BitMapHeight;
                m_VoltageLevelData.m_SignalMinVoltageIndex = 0;
                // Vertical grid spacing is a tenth of the matrix width, so it doesn't follow a
                // resized bitmap width.
                m_XAxisStepSize = m_MatrixWidthPixels / 10;


                // Method which draws the grids.

                DrawGridLines(bmp);

                // Mask polygons are rebuilt from the vertex data on each draw, so the list is
                // cleared first to avoid stacking old polygons.
                if (m_MaskVertexdata.ListOfMaskVertex.Count > 0)
                {
                    MaskVertexList.Clear();
                    SetMaskData(m_BitMapWidth, m_BitMapHeight);
                    //Draw polygon.
                    graphic = Graphics.FromImage(bmp);
                    for (int i = 0; i < MaskVertexList.Count; i++)
                    {
                        // Blue is used as a marker: the hit loop below treats any exactly blue
                        // pixel as inside a mask.
                        graphic.FillPolygon(Brushes.Blue, MaskVertexList[i].ToArray());
                    }
                    graphic.Flush();
                }


                // Code Description: Please read/understand before changing.

                // 1.) Check each data point, if there is any hit on the location of eyePlot and MaskPlot matrix.
                // 2.) Based on the result of that hit, then we do the coloring on the my picture/ bitmap. (Hits inside the mask - red, other hits - yellow)
                // 3.) For each hit, we find a pixel using XandY points of pictures.

                for (int x = 0; x < eyePlot.GetLength(0); x++)
                {
                    for (int y = 0; y < eyePlot.GetLength(1); y++)
                    {
                        // Draw data hits
                        if (eyePlot[x, y] != 0)

                        {
                            // A hit on a blue mask pixel counts as a violation and is painted red;
                            // any other hit is yellow. The cell's count only decides whether a
                            // cell is drawn, not its colour.
                            if (bmp.GetPixel(x + m_OffsetToStartDrawing, y + m_OffsetToStartDrawing).ToArgb() == Color.Blue.ToArgb())
                            {
                                // Once set, the flag stays true for the rest of this drawing.
                                m_MaskViolated = true;
                                bmp.SetPixel(x + m_OffsetToStartDrawing, y + m_OffsetToStartDrawing, Color.FromArgb(255, Color.Red));
                            }
                            else
                            {
                                bmp.SetPixel(x + m_OffsetToStartDrawing, y + m_OffsetToStartDrawing, Color.FromArgb(255, Color.Yellow));
                            }
                        }

                    }
                }

                // Rotating 180° and flipping on X together give a vertical flip, putting row 0
                // (lowest voltage) at the bottom; labels are drawn afterwards so their text isn't
                // mirrored.
                bmp.RotateFlip(RotateFlipType.Rotate180FlipX); // changing the order of the y axis to correct one.


                // Both label passes use the flipped coordinates, so the Y labels count upward from
                // the bottom edge.
                DrawYAxisLables(bmp);
                DrawXAxisLables(bmp);

                Image imgLogo = null;

                #region Draw image logo

                // Used to draw logo with specified resolution
                double Hipotenusa;
                int heightImage = 0, widthImage = 0;

                // The logo size follows the longer side of the bitmap.
                if (m_BitMapHeight > m_BitMapWidth)
                {
                    Hipotenusa = m_BitMapHeight;
                }
                else
                {
                    Hipotenusa = m_BitMapWidth;
                }
                // A fifteenth of the longer side, at least 30 pixels; a 600 × 300 bitmap gives 40
                // × 40.
                heightImage = (int)(Hipotenusa / 15);
                widthImage = heightImage;

                if (heightImage < 30)
                {
                    heightImage = 30;
                    widthImage = 30;
                }
               
                int offsetLogoXAxis = 2;   // I just want to separate a few pixels from the edge
                // Places the square logo in the top-right corner, inset by two pixels.
                int coordinateXLogo = bmp.Width - widthImage - offsetLogoXAxis;
                int offsetLogoYAxis = offsetLogoXAxis;
                int coordinateYLogo = offsetLogoYAxis;

                #endregion DrawImageLogo

                // The logo is drawn only when an image is available.
                if (imgLogo != null)
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.DrawImage(imgLogo, coordinateXLogo, coordinateYLogo, widthImage, heightImage);
                    }
                }

                return bmp;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
                return null;
            }
        }

        /// <summary>
        /// Wraps polygon creation so a failure is logged and drawing goes on without masks.
        /// </summary>
        private void SetMaskData(int bitMapWidth, int bitMapHeight)
        {
            try
            {
                CreatePolygonVertexList(bitMapWidth, bitMapHeight);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        // Not being used.
        private void FillTheMaskMatrix()
        {
            // For each column, every cell after a nonzero cell is set to 1 up to the next nonzero
            // cell or the second-to-last row; the resulting mask matrix is then written to CSV.
            try
            {
                for (int i = 0; i < m_MaskMatrix.GetLength(0); i++)
                {
                    for (int j = 0; j < m_MaskMatrix.GetLength(1); j++)
                    {
                        // The inner j is advanced inside the scan, so the outer loop picks up
                        // after the run that was filled.
                        if (m_MaskMatrix[i, j] != 0)
                        {
                            j++;
                            while (m_MaskMatrix[i, j] == 0 && j < m_MaskMatrix.GetLength(1) - 1)
                            {
                                m_MaskMatrix[i, j] = 1;
                                j++;
                            }
                        }
                    }
                }

                SaveEyeDiagram("E:\\");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Turns each mask's vertices into pixel points, in the same unflipped orientation as the
        /// hit matrix so that the later flip moves masks and hits together.
        /// </summary>
        private void CreatePolygonVertexList(int bitMapWidth, int bitMapHeight)
        {
            try
            {
                for (int k = 1; k <= m_MaskVertexdata.ListOfMaskVertex.Count; k++)
                {
                    List<Point> TempPoints = new List<Point>();
                    for (int l = 0; l < m_MaskVertexdata.ListOfMaskVertex[k].Count; l++)
                    {
                        double VoltageCoordinate = m_MaskVertexdata.ListOfMaskVertex[k][l].YCoordinate;

                        // Normalises the vertex voltage to 0–1 across the padded range; with
                        // -0.165 to 3.465, a vertex at 1.65 gives 0.5.
                        double VoltageCoordinatePixels =
                            (VoltageCoordinate - m_MinVoltageLevel) / (m_MaxVoltageLevel - m_MinVoltageLevel);

                        // That fraction times the drawable height gives the row, so 0.5 on a
                        // 300-pixel bitmap is row 150.
                        int voltOffSet = (int)(VoltageCoordinatePixels * (m_BitMapHeight - m_OffsetToStartDrawing));

                        // X is a fraction of the unextended UI: with 600 pixels and 120 used by
                        // extensions, X = 0.5 maps to 240.
                        int xCoordinate =
                            (int)(m_MaskVertexdata.ListOfMaskVertex[k][l].XCoordinate * (bitMapWidth - m_PlotPointsUsedForUIExtenstion));

                        // Shifting by the left extension (0.125 × 102 / 0.2125 = 60 pixels) moves
                        // 240 to 300, the centre of the plot.
                        xCoordinate += (int)(m_UIExtensionFactor * m_AvgBitInterval * (1 / m_XAxisIncrementValue));

                        TempPoints.Add(
                            new Point(xCoordinate + m_OffsetToStartDrawing, voltOffSet + m_OffsetToStartDrawing));
                        
                    }
                    MaskVertexList.Add(TempPoints);
                    
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Eye diagram hit matrix will be a matrix of ones and zero. If we found one, its a hit.
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        private void SetEyeDiagramHitMatrix(double startIndex, double endIndex)
        {
            // Remembers the signal's display-buffer flag so it can be restored after sampling.
            bool oldCreateDisplayBufferFlag = false;
            try
            {
                // Buffer creation is switched off while many individual samples are read.
                oldCreateDisplayBufferFlag = m_Signal.CreateDisplayBuffer;

                if (m_Signal != null)
                {
                    m_Signal.CreateDisplayBuffer = false;
                }

                int prevYposition = -1;

                // Below 1 sample per column, each column is given its own interpolated sample;
                // otherwise samples are walked and mapped onto columns.
                if (m_XAxisIncrementValue < 1)
                {
                    for (int i = 0; i < m_MatrixWidthPixels; i++)
                    {
                        // Fractional sample position of this column; for a start of 987.25 and a
                        // step of 0.2125, column 4 reads position 988.1.
                        double d_TempIndex = startIndex + i * m_XAxisIncrementValue;

                        // The samples on either side of the position; for an integer position both
                        // indices are equal.
                        long startInd = (long)Math.Floor(d_TempIndex);
                        long endInd = (long)Math.Ceiling(d_TempIndex);

                        double V1, V2;
                        GetSafeData_Avg(startInd, endInd, out V1, out V2);

                        // Linear interpolation between the two samples: at 988.1, Vcross = V2 -
                        // 0.9 × (V2 - V1), which is 10% of the way from V1 to V2. With equal
                        // indices it is just V2.
                        double Vcross = V2 - ((endInd - d_TempIndex) * (V2 - V1));

                        // Row for the voltage, truncated toward zero; the padded range keeps the
                        // signal inside the matrix.
                        int yPosition = (int)((Vcross - m_MinVoltageLevel) / m_YAxisIncrementValue);

                        // Only rows strictly between 0 and the height count; row 0 and values
                        // outside the range are dropped and don't update prevYposition.
                        if (yPosition > 0 && yPosition < m_MatrixHeightPixels)
                        {
                            ++m_EyeDiagramHitMatrix[i, yPosition];

                            // The vertical jump from the previous row is filled so steep edges
                            // draw as a continuous line; the first counted point has no
                            // predecessor, since prevYposition starts at -1.
                            if (prevYposition > 0 && prevYposition < m_MatrixHeightPixels) // if between min max for eye diag
                            {
                                // Half the jump goes to the previous column and half to the
                                // current one; from row 100 to 110 the gap is 5.
                                int gap = (Math.Abs(yPosition - prevYposition) / 2);

                                int Start_i_minus_1 = yPosition + gap;
                                int End_i_minus_1 = prevYposition - 1;
                                int Start = yPosition + 1;
                                int End = Start_i_minus_1;

                                // Falling from 110 to 100: the previous column gets rows 105–109
                                // and this column gets rows 100–104.
                                if (prevYposition > yPosition)
                                {
                                    Start_i_minus_1 = yPosition + gap;
                                    End_i_minus_1 = prevYposition;
                                    Start = yPosition;
                                    End = yPosition + gap;
                                }
                                else if (prevYposition < yPosition)
                                {
                                    // Rising from 100 to 110: the previous column gets rows
                                    // 100–104 and this column gets rows 105–109.
                                    Start_i_minus_1 = prevYposition;
                                    End_i_minus_1 = prevYposition + gap;
                                    Start = End_i_minus_1;
                                    End = yPosition;
                                }

                                // Equal rows need no fill. Column i - 1 exists here because
                                // prevYposition can only be set once column 0 has been handled.
                                if (prevYposition != yPosition)
                                {
                                    // The fill goes into column i - 1 even when the previous
                                    // counted point came from an earlier column.
                                    for (int j = Start_i_minus_1; j < End_i_minus_1; j++)
                                    {
                                        ++m_EyeDiagramHitMatrix[i - 1, j];
                                    }

                                    for (int j = Start; j < End; j++)
                                    {
                                        ++m_EyeDiagramHitMatrix[i, j];
                                    }
                                }
                            }
                            // Stores the last in-range row as the starting point of the next fill.
                            prevYposition = yPosition;
                        }


                    }

                }
                else
                {
                    // Function to derive the XAxis increment: divide the m_MatrixWidth
                    // with the total number of bits per Chunk              
                    // this use avg bit interval length, hence can use strat and stop and hence width to derive pixel per sample

                    double widthpixelsperSample = m_MatrixWidthPixels / (m_AvgBitInterval * m_TotalUIComponetUsedForPloting);


                    // Steps two samples at a time across the 1.25 UI window, so with 1250 samples
                    // in the window this is 625 iterations.
                    for (int i = 0; i < (m_AvgBitInterval * m_TotalUIComponetUsedForPloting); i+=2)
                    {
                                              
                        // The start index keeps its fractional part, so interpolation still uses
                        // the true sample position.
                        double d_TempIndex = startIndex + i;

                        long startInd = (long)Math.Floor(d_TempIndex);
                        long endInd = (long)Math.Ceiling(d_TempIndex);

                        double V1, V2;
                        GetSafeData_Avg(startInd, endInd, out V1, out V2);

                        double Vcross = V2 - ((endInd - d_TempIndex) * (V2 - V1));

                        int yPosition = (int)((Vcross - m_MinVoltageLevel) / m_YAxisIncrementValue);

                        if (yPosition > 0 && yPosition < m_MatrixHeightPixels)
                        {
                            // Column is the sample offset times pixels per sample; with 1250
                            // samples over 600 pixels (0.48 each), samples 0, 2 and 4 map to
                            // columns 0, 0 and 1.
                            ++m_EyeDiagramHitMatrix[(int)(i * widthpixelsperSample), yPosition];

                            if (prevYposition > 0 && prevYposition < m_MatrixHeightPixels) // if between min max for eye diag
                            {
                                int gap = (Math.Abs(yPosition - prevYposition) / 2);

                                int Start_i_minus_1 = yPosition + gap;
                                int End_i_minus_1 = prevYposition - 1;
                                int Start = yPosition + 1;
                                int End = Start_i_minus_1;

                                if (prevYposition > yPosition)
                                {
                                    Start_i_minus_1 = yPosition + gap;
                                    End_i_minus_1 = prevYposition;
                                    Start = yPosition;
                                    End = yPosition + gap;
                                }
                                else if (prevYposition < yPosition)
                                {
                                    Start_i_minus_1 = prevYposition;
                                    End_i_minus_1 = prevYposition + gap;
                                    Start = End_i_minus_1;
                                    End = yPosition;
                                }

                                if (prevYposition != yPosition)
                                {
                                    for (int j = Start_i_minus_1; j < End_i_minus_1; j++)
                                    {
                                        // The previous column is one to the left, except near the
                                        // left edge where the current column is used so the index
                                        // doesn't go negative.
                                        if (i * widthpixelsperSample > 1)
                                        {
                                            ++m_EyeDiagramHitMatrix[(int)(i * widthpixelsperSample) - 1, j];
                                        }
                                        else
                                        {
                                            ++m_EyeDiagramHitMatrix[(int)(i * widthpixelsperSample), j];
                                        }

                                    }

                                    // The rest of the gap goes into this sample's own column.
                                    for (int j = Start; j < End; j++)
                                    {
                                        ++m_EyeDiagramHitMatrix[(int)(i * widthpixelsperSample), j];
                                    }
                                }
                            }
                            // The vertical-gap fill below uses the same half-and-half split as the
                            // per-column branch above.
                            prevYposition = yPosition;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            try
            {
                // The restore sits in its own try, so the flag is set back even when collecting
                // hits threw.
                if (m_Signal != null)
                {
                    m_Signal.CreateDisplayBuffer = oldCreateDisplayBufferFlag;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// When set, each read averages five consecutive samples.
        /// </summary>
        bool enableAvg = false;
    
        /// <summary>
        /// Returns the samples at both indices. When an exception is caught, the outputs stay at 0,
        /// which puts the point at the minimum voltage row.
        /// </summary>
        private void GetSafeData_Avg(long x1, long x2, out double y1, out double y2)
        {
            y1 = 0;
            y2 = 0;

            try
            {
                // The direct path reads one sample per index.
                if (!enableAvg)
                {
                    y1 = m_Signal.GetSafeData(x1);
                    y2 = m_Signal.GetSafeData(x2);
                }
                else
                {
                    // Averaged path: reads x1 to x1 + 4 and x2 to x2 + 4 and returns the mean of
                    // each group, smoothing noise at the cost of shifting toward later samples.
                    int av_count = 5;
                    long[] index_x1 = new long[av_count];
                    long[] index_x2 = new long[av_count];

                    double[] y1_temp = new double[av_count];
                    double[] y2_temp = new double[av_count];

                    for (int i = 0; i < av_count; i++)
                    {
                        y1_temp[i] = m_Signal.GetSafeData(x1 + i);
                        y2_temp[i] = m_Signal.GetSafeData(x2 + i);
                    }


                    // Average comes from LINQ over the five collected samples.
                    y1 = y1_temp.Average();
                    y2 = y2_temp.Average();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }


        /// <summary>
        /// Marks a polyline of voltages in the given matrix: the first point in column 0, later
        /// points in columns offset from Xaxis1, with vertical gaps between neighbouring rows
        /// filled in.
        /// </summary>
        private void SetMatrixCellValues(int[,] matrixToBeUsed, List<double> InterpolatedVoltage,
            double Xaxis1, double Xaxis2)
        {
            try
            {
                // calculate the voltage coordinate in pixels
                double voltageCoordinatePixels =
                    Math.Abs((InterpolatedVoltage[0] - m_MinVoltageLevel) / (m_MaxVoltageLevel - m_MinVoltageLevel));

                // Row is the absolute normalised voltage times the height; Math.Abs folds values
                // below the minimum back into positive rows.
                int voltoffSet = (int)(voltageCoordinatePixels * m_MatrixHeightPixels);

                // The first point is always placed in column 0, whatever Xaxis1 is.
                ++matrixToBeUsed[0, voltoffSet];

                // Draw a line between the points

                for (int i = 1; i < InterpolatedVoltage.Count; i++)
                {
                    double voltageCoordinatePixelsLoop =
                        Math.Abs((InterpolatedVoltage[i] - m_MinVoltageLevel) / (m_MaxVoltageLevel - m_MinVoltageLevel));

                    int voltoffSetLoop = (int)(voltageCoordinatePixelsLoop * m_MatrixHeightPixels);
                    int Xposition = 0;

                    // The column goes right of Xaxis1 when the line runs forward and is mirrored
                    // as |i - Xaxis1| otherwise.
                    if (Xaxis2 > Xaxis1)
                        Xposition = (int)Math.Abs(i + Xaxis1);
                    else
                        Xposition = (int)Math.Abs(i - Xaxis1);

                    ++matrixToBeUsed[Xposition, voltoffSetLoop];

                    // Jumps of more than one row fill the rows strictly between; from row 10 to
                    // 14, rows 11, 12 and 13 are added.
                    int gapLoop = voltoffSetLoop - voltoffSet;
                    if (gapLoop > 1 || gapLoop < -1)
                    {
                        int minGap = Math.Min(voltoffSetLoop, voltoffSet);
                        int maxGap = Math.Max(voltoffSetLoop, voltoffSet);

                        // The end rows are excluded because each endpoint gets its own increment.
                        for (int j = minGap + 1; j < maxGap; j++)
                        {
                            ++matrixToBeUsed[Xposition, j];
                        }
                    }
                    voltoffSet = voltoffSetLoop;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Returns linearly spaced voltages from voltageV1 toward voltageV2, one per unit of X; the
        /// loop variable i is advanced but only count decides when to stop.
        /// </summary>
        private List<double> InterpolateValueBtwn(double voltageV1, double Xaxis1, double voltageV2, double Xaxis2)
        {
            List<double> InterpolatedList = new List<double>();
            try
            {
                double MinXaxis = Math.Min(Xaxis1, Xaxis2);
                double MaxXaxis = Math.Max(Xaxis1, Xaxis2);

                int count = 0;

                // The loop runs while count is at most the X span, so a span of 4 gives five
                // values.
                for (double i = MinXaxis + m_XAxisIncrementValue; count <= (MaxXaxis - MinXaxis);
                    i += m_XAxisIncrementValue)
                {
                    // Each value is V1 plus count times the slope; V1 = 0, V2 = 4 over X 0 to 4
                    // gives 0, 1, 2, 3, 4.
                    double tempInterpolatedValue = count * ((voltageV2 - voltageV1) / (MaxXaxis - MinXaxis)) + voltageV1;

                    InterpolatedList.Add(tempInterpolatedValue);

                    count++;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return InterpolatedList;
        }
        #endregion

        #region Not Being Used Yet

        /// <summary>
        /// Returns false without using its arguments.
        /// </summary>
        private bool AddUI(int signalStart, double bitDuration)
        {
            bool status = false;
            return status;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Adds one vertex to the mask with this id; the mask appears on the next call to
        /// DrawEyeDiagramBitMap.
        /// </summary>
        public void AddMaskRegionVertexData(int maskId, double X, double Y)
        {
            m_MaskVertexdata.AddVertexData(maskId, X, Y);
        }

        /// <summary>
        /// Clears the double-list of vertices and zeroes the mask matrix; the vertex data in
        /// m_MaskVertexdata, which drawing reads, is not touched here.
        /// </summary>
        private bool ClearMask()
        {
            bool status = false;
            m_ListOfMaskVertex.Clear();
            ClearMatrix(m_MaskMatrix);
            return status;
        }

        /// <summary>
        /// Zeroes the accumulated hits so the next PlotEyeDiagram starts from an empty diagram;
        /// returns false.
        /// </summary>
        public bool ClearEyeDiagram()
        {
            bool status = false;
            ClearMatrix(m_EyeDiagramHitMatrix);
            return status;
        }

        /// <summary>
        /// Writes the mask matrix to EyeDiagram.csv under the given folder, overwriting any
        /// existing file; failures are logged and false is returned either way.
        /// </summary>
        private bool SaveEyeDiagram(string path)
        {
            bool status = false;
            try
            {
                string resultCsv = path + "\\EyeDiagram.csv";

                // Encodes the file with the windows-1250 code page.
                using (StreamWriter outputFile = new StreamWriter(resultCsv, false, Encoding.GetEncoding("windows-1250")))
                {
                    string lineToWrite = "";
                    // save the result
                    for (int i = 0; i < m_MaskMatrix.GetLength(0); i++)
                    {
                        for (int j = 0; j < m_MaskMatrix.GetLength(1); j++)
                        {
                            // Each row of the file is one matrix column (first index), and every
                            // value, including the last, is followed by a comma.
                            lineToWrite += m_MaskMatrix[i, j].ToString() + ',';
                        }
                        // The line buffer is reset after writing so rows don't run together.
                        outputFile.WriteLine(lineToWrite);
                        lineToWrite = "";
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return status;
        }
        #endregion
    }
}
