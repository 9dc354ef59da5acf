// STAND-IN: a plain replacement for the chart of System.Windows.Forms.DataVisualization, whose
// Chart throws NotImplementedException under Mono. It holds only the members the code calls, and
// SaveImage really draws the line series, axes and titles with System.Drawing.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Point, FastPoint, Line, FastLine }

    public enum ChartValueType { Auto, Double, Single, Int32, Int64, UInt32, UInt64, String, DateTime, Date, Time, DateTimeOffset }

    public enum AxisType { Primary, Secondary }

    public enum Docking { Top, Right, Bottom, Left }

    public enum MarkerStyle { None, Square, Circle, Diamond, Triangle, Cross, Star4, Star5, Star6, Star10 }

    public enum ChartImageFormat { Jpeg, Png, Bmp, Tiff, Gif, Emf, EmfDual, EmfPlus }

    public class SmartLabelStyle
    {
        public bool Enabled { get; set; } = true;
    }

    public class Title
    {
        public string Text { get; set; } = "";
        public Docking Docking { get; set; } = Docking.Top;
        public Font Font { get; set; } = new Font("Arial", 10f, FontStyle.Bold);
        public Color ForeColor { get; set; } = Color.Black;

        public Title()
        {
        }

        public Title(string text)
        {
            Text = text;
        }

        public Title(string text, Docking docking)
        {
            Text = text;
            Docking = docking;
        }
    }

    public class LabelStyle
    {
        public string Format { get; set; } = "";
        public Font Font { get; set; } = new Font("Arial", 8f);
        public Color ForeColor { get; set; } = Color.Black;
    }

    public class Grid
    {
        public bool Enabled { get; set; } = true;
        public Color LineColor { get; set; } = Color.Black;
        public double Interval { get; set; } = double.NaN;
    }

    public class Axis
    {
        public string Title { get; set; } = "";
        public Font TitleFont { get; set; } = new Font("Arial", 8f);
        public Color TitleForeColor { get; set; } = Color.Black;
        public LabelStyle LabelStyle { get; } = new LabelStyle();
        /// <summary>
        /// MajorGrid and MinorGrid settings are never drawn in this stub, whereas the library draws
        /// the major grid by default.
        /// </summary>
        public Grid MajorGrid { get; } = new Grid();
        public Grid MinorGrid { get; } = new Grid { Enabled = false };
        public double Minimum { get; set; } = double.NaN;
        public double Maximum { get; set; } = double.NaN;
        public double Interval { get; set; } = double.NaN;

        internal string Label(double value)
        {
            string format = LabelStyle.Format;
            if (string.IsNullOrEmpty(format))
                return value.ToString();
            return format.Contains("{") ? string.Format(format, value) : value.ToString(format);
        }
    }

    public class ChartArea
    {
        public string Name { get; set; } = "";
        public Color BackColor { get; set; } = Color.White;
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
        public Axis AxisY2 { get; } = new Axis();
    }

    public class DataPoint
    {
        public double XValue { get; set; }
        public double[] YValues { get; set; }

        public DataPoint(double x, double y)
        {
            XValue = x;
            YValues = new[] { y };
        }
    }

    public class DataPointCollection : List<DataPoint>
    {
        public void AddXY(double x, double y)
        {
            Add(new DataPoint(x, y));
        }

        /// <summary>
        /// Pairs the X values with the first list of Y values by position, replacing the points.
        /// </summary>
        public void DataBindXY(IEnumerable xValue, params IEnumerable[] yValues)
        {
            Clear();
            List<double> xs = xValue.Cast<object>().Select(Convert.ToDouble).ToList();
            // Only the first Y list is read and any further lists are ignored, whereas the library
            // gives each point one Y value per list.
            List<double> ys = yValues[0].Cast<object>().Select(Convert.ToDouble).ToList();
            for (int i = 0; i < Math.Min(xs.Count, ys.Count); i++)
                AddXY(xs[i], ys[i]);
        }
    }

    public class Series
    {
        public Series()
        {
        }

        public Series(string name)
        {
            Name = name;
        }

        public string Name { get; set; } = "";
        /// <summary>
        /// Defaults to Line in this stub, whereas the library's Series defaults to Column.
        /// </summary>
        public SeriesChartType ChartType { get; set; } = SeriesChartType.Line;
        /// <summary>
        /// Never read in this stub; the library uses it to format X labels as dates or times.
        /// </summary>
        public ChartValueType XValueType { get; set; } = ChartValueType.Auto;
        public int BorderWidth { get; set; } = 1;
        public AxisType YAxisType { get; set; } = AxisType.Primary;
        /// <summary>
        /// A fixed Blue default here; the library starts from an empty colour and fills it from the
        /// chart's palette, so series left unset all draw blue in this stub.
        /// </summary>
        public Color Color { get; set; } = Color.Blue;
        public MarkerStyle MarkerStyle { get; set; } = MarkerStyle.None;
        public SmartLabelStyle SmartLabelStyle { get; } = new SmartLabelStyle();
        public DataPointCollection Points { get; } = new DataPointCollection();
    }

    public class SeriesCollection : List<Series>
    {
        /// <summary>
        /// An unknown name throws InvalidOperationException from First in this stub, whereas the
        /// library throws ArgumentException.
        /// </summary>
        public Series this[string name] => this.First(s => s.Name == name);

        /// <summary>Position of the series with that name, or -1.</summary>
        public int IndexOf(string name)
        {
            return FindIndex(s => s.Name == name);
        }

        /// <summary>The series with that name, or null.</summary>
        public Series FindByName(string name)
        {
            return Find(s => s.Name == name);
        }
    }

    public class Chart : IDisposable
    {
        public System.Drawing.Size Size { get; set; } = new System.Drawing.Size(300, 300);
        public int BorderlineWidth { get; set; } = 1;
        public List<ChartArea> ChartAreas { get; } = new List<ChartArea>();
        public SeriesCollection Series { get; } = new SeriesCollection();
        public List<Title> Titles { get; } = new List<Title>();

        public int Width
        {
            get { return Size.Width; }
            set { Size = new System.Drawing.Size(value, Size.Height); }
        }

        public int Height
        {
            get { return Size.Height; }
            set { Size = new System.Drawing.Size(Size.Width, value); }
        }

        /// <summary>
        /// Does nothing in this stub; the library's Chart repaints the control.
        /// </summary>
        public void Invalidate()
        {
        }

        /// <summary>Nothing is cached between saves, so there is nothing to bring up to date.</summary>
        public void Update()
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Draws the chart at its Size and saves it in the given format.
        /// </summary>
        public void SaveImage(string imageFileName, ImageFormat format)
        {
            using (Bitmap bitmap = new Bitmap(Size.Width, Size.Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    Draw(g);
                bitmap.Save(imageFileName, format);
            }
        }

        public void SaveImage(string imageFileName, ChartImageFormat format)
        {
            ImageFormat imageFormat;
            switch (format)
            {
                case ChartImageFormat.Jpeg: imageFormat = ImageFormat.Jpeg; break;
                case ChartImageFormat.Bmp: imageFormat = ImageFormat.Bmp; break;
                case ChartImageFormat.Tiff: imageFormat = ImageFormat.Tiff; break;
                case ChartImageFormat.Gif: imageFormat = ImageFormat.Gif; break;
                case ChartImageFormat.Emf:
                case ChartImageFormat.EmfDual:
                case ChartImageFormat.EmfPlus: imageFormat = ImageFormat.Emf; break;
                default: imageFormat = ImageFormat.Png; break;
            }
            SaveImage(imageFileName, imageFormat);
        }

        private void Draw(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Color.White);
            ChartArea area = ChartAreas.FirstOrDefault() ?? new ChartArea();
            int top = 20, bottom = 0;
            foreach (Title title in Titles)
            {
                SizeF size = g.MeasureString(title.Text, title.Font);
                float y = title.Docking == Docking.Bottom ? Size.Height - bottom - size.Height : top - 20;
                using (Brush brush = new SolidBrush(title.ForeColor))
                    g.DrawString(title.Text, title.Font, brush, (Size.Width - size.Width) / 2, Math.Max(y, 0));
                if (title.Docking == Docking.Bottom)
                    bottom += (int)size.Height;
                else
                    top += (int)size.Height;
            }
            Rectangle plot = new Rectangle(70, top, Math.Max(Size.Width - 140, 10), Math.Max(Size.Height - 50 - top - bottom, 10));
            using (Brush back = new SolidBrush(area.BackColor))
                g.FillRectangle(back, plot);
            g.DrawRectangle(Pens.Black, plot);

            Range xRange = Range.Of(area.AxisX, Series.SelectMany(s => s.Points).Select(p => p.XValue));
            Range yRange = Range.Of(area.AxisY, Series.Where(s => s.YAxisType == AxisType.Primary).SelectMany(s => s.Points).Select(p => p.YValues[0]));
            Range y2Range = Range.Of(area.AxisY2, Series.Where(s => s.YAxisType == AxisType.Secondary).SelectMany(s => s.Points).Select(p => p.YValues[0]));

            DrawXAxis(g, area.AxisX, xRange, plot);
            DrawYAxis(g, area.AxisY, yRange, plot, plot.Left, false);
            if (Series.Any(s => s.YAxisType == AxisType.Secondary))
                DrawYAxis(g, area.AxisY2, y2Range, plot, plot.Right, true);

            foreach (Series series in Series)
            {
                Range yr = series.YAxisType == AxisType.Secondary ? y2Range : yRange;
                PointF[] points = series.Points.Select(p => new PointF(xRange.ToPixel(p.XValue, plot.Left, plot.Right), yr.ToPixel(p.YValues[0], plot.Bottom, plot.Top))).ToArray();
                using (Pen pen = new Pen(series.Color, series.BorderWidth))
                {
                    g.SetClip(plot);
                    bool pointChart = series.ChartType == SeriesChartType.Point || series.ChartType == SeriesChartType.FastPoint;
                    if (points.Length > 1 && !pointChart)
                        g.DrawLines(pen, points);
                    if (series.MarkerStyle != MarkerStyle.None || pointChart || points.Length == 1)
                        foreach (PointF p in points)
                            DrawMarker(g, pen, series.MarkerStyle, p);
                    g.ResetClip();
                }
            }
        }

        private static void DrawMarker(Graphics g, Pen pen, MarkerStyle style, PointF p)
        {
            const float r = 3f;
            switch (style)
            {
                case MarkerStyle.Square:
                    g.DrawRectangle(pen, p.X - r, p.Y - r, 2 * r, 2 * r);
                    break;
                case MarkerStyle.Diamond:
                    g.DrawPolygon(pen, new[] { new PointF(p.X, p.Y - r), new PointF(p.X + r, p.Y), new PointF(p.X, p.Y + r), new PointF(p.X - r, p.Y) });
                    break;
                case MarkerStyle.Triangle:
                    g.DrawPolygon(pen, new[] { new PointF(p.X, p.Y - r), new PointF(p.X + r, p.Y + r), new PointF(p.X - r, p.Y + r) });
                    break;
                case MarkerStyle.Cross:
                    g.DrawLine(pen, p.X - r, p.Y - r, p.X + r, p.Y + r);
                    g.DrawLine(pen, p.X - r, p.Y + r, p.X + r, p.Y - r);
                    break;
                default:
                    g.DrawEllipse(pen, p.X - r, p.Y - r, 2 * r, 2 * r);
                    break;
            }
        }

        private static void DrawXAxis(Graphics g, Axis axis, Range range, Rectangle plot)
        {
            using (Brush brush = new SolidBrush(axis.LabelStyle.ForeColor))
            {
                foreach (double v in range.Ticks(axis.Interval))
                {
                    float x = range.ToPixel(v, plot.Left, plot.Right);
                    g.DrawLine(Pens.Black, x, plot.Bottom, x, plot.Bottom + 4);
                    string label = axis.Label(v);
                    SizeF size = g.MeasureString(label, axis.LabelStyle.Font);
                    g.DrawString(label, axis.LabelStyle.Font, brush, x - size.Width / 2, plot.Bottom + 5);
                }
            }
            using (Brush brush = new SolidBrush(axis.TitleForeColor))
            {
                SizeF size = g.MeasureString(axis.Title, axis.TitleFont);
                g.DrawString(axis.Title, axis.TitleFont, brush, plot.Left + (plot.Width - size.Width) / 2, plot.Bottom + 25);
            }
        }

        private static void DrawYAxis(Graphics g, Axis axis, Range range, Rectangle plot, int xPos, bool right)
        {
            using (Brush brush = new SolidBrush(axis.LabelStyle.ForeColor))
            {
                foreach (double v in range.Ticks(axis.Interval))
                {
                    float y = range.ToPixel(v, plot.Bottom, plot.Top);
                    g.DrawLine(Pens.Black, xPos, y, right ? xPos + 4 : xPos - 4, y);
                    string label = axis.Label(v);
                    SizeF size = g.MeasureString(label, axis.LabelStyle.Font);
                    g.DrawString(label, axis.LabelStyle.Font, brush, right ? xPos + 5 : xPos - 5 - size.Width, y - size.Height / 2);
                }
            }
            using (Brush brush = new SolidBrush(axis.TitleForeColor))
            {
                GraphicsState state = g.Save();
                SizeF size = g.MeasureString(axis.Title, axis.TitleFont);
                g.TranslateTransform(right ? xPos + 50 : xPos - 50, plot.Top + (plot.Height + size.Width) / 2);
                g.RotateTransform(-90);
                g.DrawString(axis.Title, axis.TitleFont, brush, 0, -size.Height / 2);
                g.Restore(state);
            }
        }

        /// <summary>
        /// An axis range: the axis Minimum/Maximum when set, else the data's own range.
        /// </summary>
        private struct Range
        {
            public double Min;
            public double Max;

            /// <summary>
            /// Without Minimum or Maximum set, the range is the exact data minimum and maximum,
            /// whereas the library widens the automatic range to rounded values.
            /// </summary>
            public static Range Of(Axis axis, IEnumerable<double> values)
            {
                List<double> list = values.ToList();
                Range r = new Range
                {
                    Min = !double.IsNaN(axis.Minimum) ? axis.Minimum : (list.Count > 0 ? list.Min() : 0),
                    Max = !double.IsNaN(axis.Maximum) ? axis.Maximum : (list.Count > 0 ? list.Max() : 1)
                };
                if (r.Max <= r.Min)
                    r.Max = r.Min + 1;
                return r;
            }

            public float ToPixel(double value, int from, int to)
            {
                return (float)(from + (value - Min) / (Max - Min) * (to - from));
            }

            public IEnumerable<double> Ticks(double interval)
            {
                // An unset or unusable interval becomes a fifth of the range, so for 0 to 7 the
                // ticks fall at 0, 1.4, 2.8, 4.2, 5.6 and 7, whereas the library picks rounded
                // intervals.
                if (double.IsNaN(interval) || interval <= 0 || (Max - Min) / interval > 100)
                    interval = (Max - Min) / 5;
                for (int i = 0; Min + i * interval <= Max + interval * 1e-9; i++)
                    yield return Min + i * interval;
            }
        }
    }
}
