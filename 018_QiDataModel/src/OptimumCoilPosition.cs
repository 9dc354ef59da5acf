using AppFrameWork;
using AppFrameWork.MOIConfiguration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TelroTra;

namespace QiDataModel
{
    /// <summary>
    /// Finds the optimum coil position of the DUT on the selected coil: the operator places the DUT at each
    /// position of the X sweep and then of the Y sweep (SweepPositions); the tester's signal strength is read
    /// at each, a parabola is fitted per axis (QuadraticEquation) and its vertex is the axis centre.
    /// The result (maximum signal strength, centre "x,y") is stored in AppController.CoilOptimumPosition for the coil.
    /// </summary>
    public class OptimumCoilPosition
    {
        private const int SignalStrengthReadings = 5;
        private readonly SweepPositions m_Sweep;
        private readonly QuadraticEquation m_Equation = new QuadraticEquation();
        public QuadraticCoefficientsData CoefficientsData = new QuadraticCoefficientsData();

        public OptimumCoilPosition(CoilOptimumModel coilOptimum)
        {
            m_Sweep = new SweepPositions();
        }

        public void GetoptimumPosition(CoilOptimumModel coilOptimum)
        {
            QudraticCoeff[] axisCoefficients = { CoefficientsData.XCoefficients, CoefficientsData.YCoefficients };
            for (int axis = 0; axis < axisCoefficients.Length; axis++)
            {
                foreach (Positions position in m_Sweep.positions[axis])
                {
                    DialogResult placed = FWAppObj.FWHost.ShowMessage($"Place the DUT on the {coilOptimum.coilType} coil at X = {position.X} mm, Y = {position.Y} mm and click OK.", null, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                    if (placed != DialogResult.OK)
                        return;
                    for (int reading = 0; reading < SignalStrengthReadings; reading++)
                    {
                        Thread.Sleep(200);
                        position.SSVList.Add(QIAPIEngine.GetQIAPIEngine(false).qiApiLib_TPR.ObjTesterAPI.ObjCommonAPILib.ReadInstantSignalStrengthValue());
                    }
                    position.SSV = position.SSVList.Max();
                    axisCoefficients[axis].Positions.Add(position);
                }
                OptimumAxis optimumAxis = axis == 0 ? OptimumAxis.x_axis : OptimumAxis.y_axis;
                List<OptimumChartPoints> chartPoints = axisCoefficients[axis].Positions.Select(p => new OptimumChartPoints(p, optimumAxis)).ToList();
                List<double> coefficients = m_Equation.GetOptimumCoilQuadratiCoefficients(chartPoints.Select(p => p.points).ToArray(), chartPoints.Select(p => p.ssvalue).ToArray());
                axisCoefficients[axis].a = coefficients[0];
                axisCoefficients[axis].b = coefficients[1];
                axisCoefficients[axis].c = coefficients[2];
                axisCoefficients[axis].AxisCenter = m_Equation.GetAxisCenter(coefficients[0], coefficients[1], coefficients[2]);
            }
            CoefficientsData.FinalSSValue = m_Sweep.positions.SelectMany(p => p).Max(p => p.SSV);
            m_Sweep.FileSerilization();

            string optimumPosition = $"{CoefficientsData.XCoefficients.AxisCenter},{CoefficientsData.YCoefficients.AxisCenter}";
            AppController.CoilOptimumPosition.AddOrUpdate(coilOptimum.coilType, CoefficientsData.FinalSSValue, optimumPosition, !string.IsNullOrEmpty(coilOptimum.position) ? coilOptimum.position : AppController.defaultOptimumCoilPosition);
            StatusWindow.Status = $"Optimum coil position of {coilOptimum.coilType}: {optimumPosition} (max signal strength {CoefficientsData.FinalSSValue})";
        }
    }
}
