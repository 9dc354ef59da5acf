/*
 * Builds two fixed sweep paths of coil positions and can save them as JSON under the host's app
 * data folder. The x path comes first and the y path second, each with 11 points running from -2.5
 * to 2.5 through the origin. Positions records each point's measured values, and
 * OptimumChartPoints reduces a point to one axis coordinate plus its SSV for charting.
 * QuadraticCoefficientsData holds a coefficient set and its own point list for each axis, together
 * with final SSV and Vrect results.
 */
using AppFrameWork;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;

namespace QiDataModel
{
    public class SweepPositions
    {
        /// <summary>
        /// Plain string concatenation adds no separator, so AppDataFolder must already end with
        /// one. The path is fixed when the instance is built.
        /// </summary>
        private string m_OptimumFileLoc = FWAppObj.FWHost.AppDataFolder + "AppData\\OptimumCoilPositions.json";
        /// <summary>
        /// The positions field initializer runs before this body, so the list exists when the Add
        /// methods append to it. After construction, index 0 holds the x sweep and index 1 the y
        /// sweep.
        /// </summary>
        public SweepPositions()
        {
            //creating positions list for both x and y axis
            AddXPositions();
            AddYPositions();
        }
        /// <summary>
        /// adding initial x and y positions
        /// </summary>
        public void AddXPositions()
        {
            List<Positions> temp = new List<Positions>();
            temp.Add(new Positions(-2.5, 0));
            temp.Add(new Positions(-2.2, 0));
            temp.Add(new Positions(-2.0, 0));
            temp.Add(new Positions(-1.6, 0));
            temp.Add(new Positions(-1.2, 0));
            temp.Add(new Positions(0, 0));
            temp.Add(new Positions(1.2, 0));
            temp.Add(new Positions(1.6, 0));
            temp.Add(new Positions(2.0, 0));
            temp.Add(new Positions(2.2, 0));
            temp.Add(new Positions(2.5, 0));
            positions.Add(temp);
        }
        public void AddYPositions()
        {
            List<Positions> temp = new List<Positions>();
            temp.Add(new Positions(0, -2.5));
            temp.Add(new Positions(0, -2.2));
            temp.Add(new Positions(0, -2.0));
            temp.Add(new Positions(0, -1.6));
            temp.Add(new Positions(0, -1.2));
            temp.Add(new Positions(0, 0));
            temp.Add(new Positions(0, 1.2));
            temp.Add(new Positions(0, 1.6));
            temp.Add(new Positions(0, 2.0));
            temp.Add(new Positions(0, 2.2));
            temp.Add(new Positions(0, 2.5));
            positions.Add(temp);
        }
        /// <summary>
        /// Serializes every sweep list with all fields of each point, including measured values and
        /// SSVList, and overwrites any earlier file.
        /// </summary>
        public void FileSerilization()
        {
            if (File.Exists(m_OptimumFileLoc))
                File.Delete(m_OptimumFileLoc);

            var json = JsonConvert.SerializeObject(positions);
            using (StreamWriter sw = new StreamWriter(m_OptimumFileLoc, false))
            {
                sw.Write(json);
            }
        }
        /// <summary>
        /// The outer list holds one list per sweep axis.
        /// </summary>
        public List<List<Positions>> positions = new List<List<Positions>>();
    }


    public class OptimumChartPoints
    {
        public double points;
        public double ssvalue;
        /// <summary>
        /// For any axis other than x_axis or y_axis, points stays at 0 while ssvalue is still
        /// copied.
        /// </summary>
        public OptimumChartPoints(Positions pos,OptimumAxis axis)
        {
            if (axis == OptimumAxis.x_axis)
                points = pos.X;
            else if (axis == OptimumAxis.y_axis)
                points = pos.Y;
            ssvalue = pos.SSV;
        }
    }

    public class Positions
    {
        public double sigAssertionStarttime = 0;
        /// <summary>
        /// This constructor leaves SSVList null, unlike the other two constructors, which create an
        /// empty list.
        /// </summary>
        public Positions()
        {
        }
        public double X = 0;
        public double Y = 0;
        public double Z = 0;
        public double SSV = 0;
        public double Vrect = 0;
        public string KestValues = "";
        public List<double> SSVList = null;
        public Positions(double x, double y)
        {
            X = x;
            Y = y;
            Z = 0;
            SSV = 0;
            Vrect = 0;
            KestValues = "";
            SSVList = new List<double>();
            sigAssertionStarttime = 0;
        }
        public Positions(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
            SSV = 0;
            Vrect = 0;
            KestValues = "";
            SSVList = new List<double>();
            sigAssertionStarttime = 0;
        }
    }
    public class QuadraticCoefficientsData
    {        
        /// <summary>
        /// FinalSSValue starts at -1 and FinalVrect at 0 until results are assigned.
        /// </summary>
        public QuadraticCoefficientsData()
        {
            XCoefficients = new QudraticCoeff();
            YCoefficients = new QudraticCoeff();
            FinalSSValue = -1;
            FinalVrect = 0;
        }

        public QudraticCoeff XCoefficients = null;
        public QudraticCoeff YCoefficients = null;  
        public double FinalSSValue = -1;
        public double FinalVrect = 0;
    }
    /// <summary>
    /// The a, b and c fields default to 0, and the Positions list starts empty.
    /// </summary>
    public class QudraticCoeff
    {
        public QudraticCoeff()
        { }
        public double a;
        public double b;
        public double c;
        public double AxisCenter; // value that we have to find after Sweep Processing
        public List<Positions> Positions = new List<Positions>();
    }
}
