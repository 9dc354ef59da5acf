/*
 * One calibration segment: a gradient and offset that apply between a start and a stop value,
 * stored by CalibrationData under an integer start key.
 */
using System;

namespace AppFrameWork
{
    [Serializable]
    public class Gradientinfo
    {
        public double Gradient;
        public double dStartVal = 0;
        public double dStopVal = 0;
        public double Offset = 0;

        public Gradientinfo(double gradient, double startval, double stopval,double ofset)
        {
            Gradient = gradient;
            dStartVal = startval;
            dStopVal = stopval;
            Offset = ofset;
        } 
    }
}
