/*
 * Fits a parabola y = ax² + bx + c to sampled points by least squares and finds the x position of
 * its vertex. FitQuadratic builds the 3×3 normal equations from sums of powers of x.
 * SolveLinearSystem solves them by Gaussian elimination followed by back substitution. The
 * coefficients come back as a list ordered a, b, c, which GetAxisCenter can take to locate the
 * vertex. CheckQuadraticEq runs the fit on a fixed sample set and saves a parabola image to a
 * fixed path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace QiDataModel
{
    public class QuadraticEquation
    {
        public void CheckQuadraticEq()
        {
            // The fixed x samples are symmetric about 0, from -2.5 to 2.5.
            double[] y = { 174, 176, 177, 179, 181, 181, 181, 180, 179, 177, 175 };
            double[] x = { -2.5,-2.25, -2, -1.6, -1.2, 0, 1.2, 1.6, 2 ,2.25,2.5};

            GetOptimumCoilQuadratiCoefficients(x, y);

            PlotParabolaImage draw = new PlotParabolaImage();
            draw.SaveParabolaImage(@"C:\BRIVATRA\BRIVATRA-C3-MP-TPR\parabola_with_axes.png");
        }

        /// <summary>
        /// Returns the vertex x = -b/(2a), rounded to one decimal place with Math.Round's default
        /// to-even rule; for example, a = -2 and b = 1 give 0.25, which rounds to 0.2. A straight
        /// line (a = 0) returns 0.
        /// </summary>
        public double GetAxisCenter(double a , double b , double c)
        {
            if(a != 0)
            {
                return Math.Round(-b / (2 * a), 1);
            }
            return 0;
        }

        //Quadratic equation
        public List<double> GetOptimumCoilQuadratiCoefficients(double[] dPositionData , double[] dSSvaluesData)
        {
            List<double> quadraticEquCoeff = GetQuadratiCoefficients(dPositionData, dSSvaluesData);
            return quadraticEquCoeff;
        }

        //least-squares quadratic fitting of the data points, inbuilt implementation
        private List<double> GetQuadratiCoefficients(double[] dXaxisValues , double[] dYaxisValues)
        {
            var coeffs = FitQuadratic(dXaxisValues, dYaxisValues);
            List<double> quadraticEquCoeff = new List<double>();
            double A = coeffs[0];
            double B = coeffs[1];
            double C = coeffs[2];

            quadraticEquCoeff.Add(A);
            quadraticEquCoeff.Add(B);
            quadraticEquCoeff.Add(C);

            return quadraticEquCoeff;
        }

        // Function to fit a quadratic curve (y = ax^2 + bx + c)
        private double[] FitQuadratic(double[] xValues, double[] yValues)
        {
            int n = xValues.Length;

            // Powers of x
            double[] x2 = xValues.Select(x => x * x).ToArray();
            double[] x3 = xValues.Select(x => x * x * x).ToArray();
            double[] x4 = xValues.Select(x => x * x * x * x).ToArray();

            double[] xy = xValues.Zip(yValues, (x, y) => x * y).ToArray();
            double[] x2y = x2.Zip(yValues, (xSquared, y) => xSquared * y).ToArray();

            // Sums for normal equations
            double sumX = xValues.Sum();
            double sumX2 = x2.Sum();
            double sumX3 = x3.Sum();
            double sumX4 = x4.Sum();
            double sumY = yValues.Sum();
            double sumXY = xy.Sum();
            double sumX2Y = x2y.Sum();

            // Each row is one normal equation, from setting the derivative of the squared error to
            // zero with respect to a, b and c in turn.
            double[,] matrix =
            {
                {sumX4, sumX3, sumX2},
                {sumX3, sumX2, sumX},
                {sumX2, sumX, n}
            };

            double[] b = { sumX2Y, sumXY, sumY };

            // Calculate the solution vector [a, b, c]
            double[] result = SolveLinearSystem(matrix, b);
            return result;
        }

        // Function to solve a system of linear equations
        private double[] SolveLinearSystem(double[,] A, double[] B)
        {
            int n = B.Length;
            double[] result = new double[n];

            for (int i = 0; i < n; i++)
            {
                result[i] = B[i] / A[i, i];
                // Subtracts multiples of row i from every row below it so that column i is zero
                // below the diagonal. In the example above, row 3 minus row 1 becomes [0,0,1] with
                // right-hand side 1.
                for (int j = i + 1; j < n; j++)
                {
                    double factor = A[j, i] / A[i, i];
                    for (int k = i; k < n; k++)
                    {
                        A[j, k] -= factor * A[i, k];
                    }
                    B[j] -= factor * B[i];
                }
            }

            // Back substitution starts from the last row and works upward, using the already
            // solved result[j] for every j > i. In the example this gives c=1, then b=0, then
            // a=(4-2·1)/2=1.
            for (int i = n - 1; i >= 0; i--)
            {
                for (int j = i + 1; j < n; j++)
                {
                    B[i] -= A[i, j] * result[j];
                }
                result[i] = B[i] / A[i, i];
            }

            return result;
        }
    }
}
