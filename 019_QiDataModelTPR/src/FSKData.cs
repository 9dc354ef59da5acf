/*
 * Splits a sampled FSK signal lane into one and zero bits, samples voltages and threshold
 * crossings inside each bit, and derives vertical eye statistics, with polygon masks for an eye
 * diagram alongside. EyeSignalDataFSK is built from a QISignalLane and an expected FSK cycle
 * length, and it rebuilds its QIBitList entries from the lane's edge array straight away. Its
 * Get_SHi_SLo_FSK method returns high and low sample lists of the kind EyeVerticalMeasurementsFSK
 * takes to compute means, sigmas, eye height and SNR. Get_SLeft_SRight_FSK returns crossing
 * offsets near each bit's start, middle and stop. BISTEyeMask is separate from these and pushes
 * numbered polygon regions, vertex by vertex, into an EyeDiagramMaker.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QiDataModelTPR;
using AppFrameWork;

namespace QiDataModelTPR
{
    /// <summary>
    /// Holds fixed Tx and Rx mask coordinates plus two voltage limits, and writes them as numbered
    /// regions into an EyeDiagramMaker. Horizontal values lie in 0..1, with neighbouring copies
    /// shifted one unit left or right out to -2 and 2.
    /// </summary>
    public class BISTEyeMask
    {

        /// <summary>
        /// The constructor always overwrites these two defaults, choosing between the amplitude and
        /// non-amplitude pair.
        /// </summary>
        public double MaskmMinVoltage = 1.3;
        public double MaskmMaxVoltage = 2.3;

        /// <summary>
        /// The constructor resets these four values to the same numbers they start with here.
        /// </summary>
        public double samplingWindow = 100;
        public double Thershold_Yth = 0;
        public double MeanofgreaterYth_SH = 0;
        public double MeanofLesserYth_SL = 0;

        public bool IsAMPMask = true;

        // Tx Eye
        private double dTxX1 = 15e-3;
        /// <summary>
        /// Tx X values are symmetric about 0.5 (X1+X14 = 0.015+0.985 = 1, X7+X8 = 0.485+0.515 = 1),
        /// and X8..X14 equal X1..X7 plus 0.5, so the second half-bit shape is the first shifted
        /// right.
        /// </summary>
        private double dTxX2 = 70e-3;
        private double dTxX3 = 150e-3;
        private double dTxX4 = 250e-3;
        private double dTxX5 = 350e-3;
        private double dTxX6 = 430e-3;
        private double dTxX7 = 485e-3;
        private double dTxX8 = 515e-3;
        private double dTxX9 = 570e-3;
        private double dTxX10 = 650e-3;
        private double dTxX11 = 750e-3;
        private double dTxX12 = 850e-3;
        private double dTxX13 = 930e-3;
        private double dTxX14 = 985e-3;

        /// <summary>
        /// Y3/Y7 and Y4/Y6 are symmetric about Y5 = 0.5625, e.g. (0.325+0.8)/2 = 0.5625, so the Tx
        /// shapes mirror top and bottom around that level.
        /// </summary>
        private double dTxY1 = -80e-3;
        private double dTxY2 = 80e-3;
        private double dTxY3 = 150e-3;
        private double dTxY4 = 325e-3;
        private double dTxY5 = 562.5e-3;
        private double dTxY6 = 800e-3;
        private double dTxY7 = 975e-3;
        private double dTxY8 = 1035e-3;
        private double dTxY9 = 1200e-3;
        // Rx Eye
        private double dRxX1 = 70e-3;
        /// <summary>
        /// Rx X values mirror about 0.5 as well (X1+X8 = 0.07+0.93 = 1), and X5..X8 are X1..X4 plus
        /// 0.5.
        /// </summary>
        private double dRxX2 = 150e-3;
        private double dRxX3 = 350e-3;
        private double dRxX4 = 430e-3;
        private double dRxX5 = 570e-3;
        private double dRxX6 = 650e-3;
        private double dRxX7 = 850e-3;
        private double dRxX8 = 930e-3;

        /// <summary>
        /// These sums give Y1 = -0.3325, Y2 = 0.2325, Y3 = 0.5625, Y4 = 0.8925 and Y5 = 1.5325. Y2
        /// and Y4 are symmetric about Y3, and Y1 and Y5 match the non-amplitude voltage limits set
        /// in the constructor.
        /// </summary>
        private double dRxY1 = -120e-3 - 212.5e-3;
        private double dRxY2 = 110e-3 + 122.5e-3;
        private double dRxY3 = 467.5e-3 + 95e-3;
        private double dRxY4 = 702.5e-3 + 190e-3;
        private double dRxY5 = 182.5e-3 + (150e-3 + 1200e-3);

        /// <summary>
        /// Sets the voltage limits used by the top and bottom rectangle regions: 2.1 and 2.4 for an
        /// amplitude mask, otherwise -0.3325 and 1.5325. The remaining state is reset to its field
        /// defaults.
        /// </summary>
        public BISTEyeMask(bool IsAmplitudeMask, List<QIBitList> Bits)
        {
            IsAMPMask = IsAmplitudeMask;
            Thershold_Yth = 0d;
            MeanofgreaterYth_SH = 0;
            MeanofLesserYth_SL = 0;
            samplingWindow = 100;
            try
            {
                if (IsAmplitudeMask)
                {
                    MaskmMinVoltage = 2.1;
                    MaskmMaxVoltage = 2.4;
                }
                else
                {
                    MaskmMinVoltage = -0.3325;
                    MaskmMaxVoltage = 1.5325;
                }

            }
            catch (Exception ee)
            {
                // Failures are logged and not rethrown, so construction always returns an object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BISTEyeMask() : ", ee);
            }
        }

        /// <summary>
        /// Adds six regions in order. Regions 1 and 2 outline the two half-bit shapes, 3 and 4 are
        /// rectangles above MaskmMaxVoltage up to 5 and below MaskmMinVoltage down to -5, and 5 and
        /// 6 are the neighbouring bits' shapes on each side. If a call throws, the error is logged
        /// and the regions already added stay in the maker.
        /// </summary>
        public void AddTxOneMaskVertexData(EyeDiagramMaker EyeDigramEng)
        {
            try
            {
                // Top Rail
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX1, dTxY5);
                // Region 1 runs clockwise from the left point (0.015, 0.5625) across the top and
                // back along the bottom. Repeating the first vertex at the end closes the outline,
                // so 13 calls give 12 distinct corners.
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX2, dTxY6);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX3, dTxY7);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX4, dTxY8);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX5, dTxY8);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX6, dTxY6);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX7, dTxY5);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX6, dTxY4);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX5, dTxY2);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX4, dTxY2);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX3, dTxY3);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX2, dTxY4);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX1, dTxY5);
                //Mid Rail
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX8, dTxY5);
                // Region 2 uses the same Y sequence as region 1 with X8..X14, which places it 0.5
                // to the right.
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX9, dTxY6);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX10, dTxY7);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX11, dTxY8);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX12, dTxY8);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX13, dTxY6);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX14, dTxY5);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX13, dTxY4);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX12, dTxY2);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX11, dTxY2);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX10, dTxY3);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX9, dTxY4);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX8, dTxY5);
                // Top L1 Rail
                EyeDigramEng.AddMaskRegionVertexData(3, 0d, MaskmMaxVoltage);
                // Region 3 spans the full 0..1 width between MaskmMaxVoltage and 5, so its height
                // depends on which limits the constructor chose.
                EyeDigramEng.AddMaskRegionVertexData(3, 1d, MaskmMaxVoltage);
                EyeDigramEng.AddMaskRegionVertexData(3, 1d, 5d);
                EyeDigramEng.AddMaskRegionVertexData(3, 0d, 5d);
                // Top L0 Rail
                EyeDigramEng.AddMaskRegionVertexData(4, 0d, MaskmMinVoltage);
                EyeDigramEng.AddMaskRegionVertexData(4, 1d, MaskmMinVoltage);
                EyeDigramEng.AddMaskRegionVertexData(4, 1d, -5d);
                EyeDigramEng.AddMaskRegionVertexData(4, 0d, -5d);
                // Upper Left Rail
                EyeDigramEng.AddMaskRegionVertexData(5, -2d, dTxY8);
                // x = -(1 - X) moves the right-hand edge of the second shape one unit left:
                // -(1-0.85) = -0.15, -(1-0.93) = -0.07, -(1-0.985) = -0.015. The region then
                // extends flat out to x = -2.
                EyeDigramEng.AddMaskRegionVertexData(5, -0d - (1 - dTxX12), dTxY8);
                EyeDigramEng.AddMaskRegionVertexData(5, -0d - (1 - dTxX13), dTxY6);
                EyeDigramEng.AddMaskRegionVertexData(5, -0d - (1 - dTxX14), dTxY5);
                EyeDigramEng.AddMaskRegionVertexData(5, -0d - (1 - dTxX13), dTxY4);
                EyeDigramEng.AddMaskRegionVertexData(5, -0d - (1 - dTxX12), dTxY2);
                EyeDigramEng.AddMaskRegionVertexData(5, -2d, dTxY2);
                // Top Right Rail
                EyeDigramEng.AddMaskRegionVertexData(6, 1d + dTxX1, dTxY5);
                // The first half-bit shape shifted one unit right (1.015, 1.07, ...), closed by a
                // flat extension out to x = 2 along Y8 and Y2.
                EyeDigramEng.AddMaskRegionVertexData(6, 1d + dTxX2, dTxY6);
                EyeDigramEng.AddMaskRegionVertexData(6, 1d + dTxX3, dTxY7);
                EyeDigramEng.AddMaskRegionVertexData(6, 1d + dTxX4, dTxY8);
                EyeDigramEng.AddMaskRegionVertexData(6, 2d, dTxY8);
                EyeDigramEng.AddMaskRegionVertexData(6, 2d, dTxY2);
                EyeDigramEng.AddMaskRegionVertexData(6, 1d + dTxX4, dTxY2);
                EyeDigramEng.AddMaskRegionVertexData(6, 1d + dTxX3, dTxY3);
                EyeDigramEng.AddMaskRegionVertexData(6, 1d + dTxX2, dTxY4);
                EyeDigramEng.AddMaskRegionVertexData(6, 1d + dTxX1, dTxY5);

            }
            catch (Exception eb)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "AddMaskVertexData() : ", eb);
            }
        }

        /// <summary>
        /// The same layout as the Tx one mask, but with a single centre region spanning 0.015 to
        /// 0.985, so the rails are numbered 2 to 5 instead of 3 to 6.
        /// </summary>
        public void AddTxZeroMaskVertexData(EyeDiagramMaker EyeDigramControl)
        {
            try
            {
                // Top Rail One Bit
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX1, dTxY5);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX2, dTxY6);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX3, dTxY7);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX4, dTxY8);
                // The top edge jumps from X4 (0.25) straight to X12 (0.85), which merges the two
                // half-bit shapes into one wide outline.
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX12, dTxY8);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX13, dTxY6);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX14, dTxY5);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX13, dTxY4);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX12, dTxY2);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX4, dTxY2);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX3, dTxY3);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX2, dTxY4);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX1, dTxY5);
                // Top L1 Rail
                EyeDigramControl.AddMaskRegionVertexData(2, 0d, MaskmMaxVoltage);
                EyeDigramControl.AddMaskRegionVertexData(2, 1d, MaskmMaxVoltage);
                EyeDigramControl.AddMaskRegionVertexData(2, 1d, 5d);
                EyeDigramControl.AddMaskRegionVertexData(2, 0d, 5d);
                // Top L0 Rail
                EyeDigramControl.AddMaskRegionVertexData(3, 0d, MaskmMinVoltage);
                EyeDigramControl.AddMaskRegionVertexData(3, 1d, MaskmMinVoltage);
                EyeDigramControl.AddMaskRegionVertexData(3, 1d, -5d);
                EyeDigramControl.AddMaskRegionVertexData(3, 0d, -5d);
                // Upper Left Rail
                EyeDigramControl.AddMaskRegionVertexData(4, -2d, dTxY8);
                EyeDigramControl.AddMaskRegionVertexData(4, -0d - (1 - dTxX12), dTxY8);
                EyeDigramControl.AddMaskRegionVertexData(4, -0d - (1 - dTxX13), dTxY6);
                EyeDigramControl.AddMaskRegionVertexData(4, -0d - (1 - dTxX14), dTxY5);
                EyeDigramControl.AddMaskRegionVertexData(4, -0d - (1 - dTxX13), dTxY4);
                EyeDigramControl.AddMaskRegionVertexData(4, -0d - (1 - dTxX12), dTxY2);
                EyeDigramControl.AddMaskRegionVertexData(4, -2d, dTxY2);
                // Top Right Rail
                EyeDigramControl.AddMaskRegionVertexData(5, 1d + dTxX1, dTxY5);
                EyeDigramControl.AddMaskRegionVertexData(5, 1d + dTxX2, dTxY6);
                EyeDigramControl.AddMaskRegionVertexData(5, 1d + dTxX3, dTxY7);
                EyeDigramControl.AddMaskRegionVertexData(5, 1d + dTxX4, dTxY8);
                EyeDigramControl.AddMaskRegionVertexData(5, 2d, dTxY8);
                EyeDigramControl.AddMaskRegionVertexData(5, 2d, dTxY2);
                EyeDigramControl.AddMaskRegionVertexData(5, 1d + dTxX4, dTxY2);
                EyeDigramControl.AddMaskRegionVertexData(5, 1d + dTxX3, dTxY3);
                EyeDigramControl.AddMaskRegionVertexData(5, 1d + dTxX2, dTxY4);
                EyeDigramControl.AddMaskRegionVertexData(5, 1d + dTxX1, dTxY5);
            }
            catch (Exception ee)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "AddTxZeroMaskVertexData() : ", ee);
            }
        }

        /// <summary>
        /// The Rx counterpart of the Tx one mask. Regions 1 and 2 are hexagons of six distinct
        /// corners, over x 0.07..0.43 and 0.57..0.93 and y 0.2325..0.8925, followed by the same
        /// four rail regions.
        /// </summary>
        public void AddRxOneMaskVertexData(EyeDiagramMaker EyeDigramEng)
        {
            try
            {
                // L0 Rail
                EyeDigramEng.AddMaskRegionVertexData(1, dRxX1, dRxY3);
                // The hexagon has its pointed ends at Y3 = 0.5625 and its flat top and bottom at
                // Y4 and Y2.
                EyeDigramEng.AddMaskRegionVertexData(1, dRxX2, dRxY4);
                EyeDigramEng.AddMaskRegionVertexData(1, dRxX3, dRxY4);
                EyeDigramEng.AddMaskRegionVertexData(1, dRxX4, dRxY3);
                EyeDigramEng.AddMaskRegionVertexData(1, dRxX3, dRxY2);
                EyeDigramEng.AddMaskRegionVertexData(1, dRxX2, dRxY2);
                EyeDigramEng.AddMaskRegionVertexData(1, dRxX1, dRxY3);
                // L1 Rail
                EyeDigramEng.AddMaskRegionVertexData(2, dRxX5, dRxY3);
                EyeDigramEng.AddMaskRegionVertexData(2, dRxX6, dRxY4);
                EyeDigramEng.AddMaskRegionVertexData(2, dRxX7, dRxY4);
                EyeDigramEng.AddMaskRegionVertexData(2, dRxX8, dRxY3);
                EyeDigramEng.AddMaskRegionVertexData(2, dRxX7, dRxY2);
                EyeDigramEng.AddMaskRegionVertexData(2, dRxX6, dRxY2);
                EyeDigramEng.AddMaskRegionVertexData(2, dRxX5, dRxY3);
                // Top L1 Rail
                EyeDigramEng.AddMaskRegionVertexData(3, 0d, MaskmMaxVoltage);
                EyeDigramEng.AddMaskRegionVertexData(3, 1d, MaskmMaxVoltage);
                EyeDigramEng.AddMaskRegionVertexData(3, 1d, 5d);
                EyeDigramEng.AddMaskRegionVertexData(3, 0d, 5d);
                // Top L0 Rail
                EyeDigramEng.AddMaskRegionVertexData(4, 0d, MaskmMinVoltage);
                EyeDigramEng.AddMaskRegionVertexData(4, 1d, MaskmMinVoltage);
                EyeDigramEng.AddMaskRegionVertexData(4, 1d, -5d);
                EyeDigramEng.AddMaskRegionVertexData(4, 0d, -5d);
                // Upper Left Rail
                EyeDigramEng.AddMaskRegionVertexData(5, -2d, dRxY4);
                // The left neighbour's corners lie at -(1-0.85) = -0.15 and -(1-0.93) = -0.07.
                EyeDigramEng.AddMaskRegionVertexData(5, -0d - (1 - dRxX7), dRxY4);
                EyeDigramEng.AddMaskRegionVertexData(5, -0d - (1 - dRxX8), dRxY3);
                EyeDigramEng.AddMaskRegionVertexData(5, -0d - (1 - dRxX7), dRxY2);
                EyeDigramEng.AddMaskRegionVertexData(5, -2d, dRxY2);

                // Upper Right Rail
                EyeDigramEng.AddMaskRegionVertexData(6, 1d + dRxX1, dRxY3);
                // The right neighbour's corners lie at 1.07 and 1.15, which is the first hexagon
                // shifted one unit right.
                EyeDigramEng.AddMaskRegionVertexData(6, 1d + dRxX2, dRxY4);
                EyeDigramEng.AddMaskRegionVertexData(6, 2d, dRxY4);
                EyeDigramEng.AddMaskRegionVertexData(6, 2d, dRxY2);
                EyeDigramEng.AddMaskRegionVertexData(6, 1d + dRxX2, dRxY2);
                EyeDigramEng.AddMaskRegionVertexData(6, 1d + dRxX1, dRxY3);

            }
            catch (Exception EE)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "AddRxOneMaskVertexData() : ", EE);
            }
        }

        /// <summary>
        /// The Rx zero mask uses a single hexagon from 0.07 to 0.93 in place of the two half-bit
        /// hexagons, so the rail regions are numbered 2 to 5.
        /// </summary>
        public void AddRxZeroMaskVertexData(EyeDiagramMaker EyeDigramControl)
        {
            try
            {
                // L0 Rail
                EyeDigramControl.AddMaskRegionVertexData(1, dRxX1, dRxY3);
                EyeDigramControl.AddMaskRegionVertexData(1, dRxX2, dRxY4);
                EyeDigramControl.AddMaskRegionVertexData(1, dRxX7, dRxY4);
                EyeDigramControl.AddMaskRegionVertexData(1, dRxX8, dRxY3);
                EyeDigramControl.AddMaskRegionVertexData(1, dRxX7, dRxY2);
                EyeDigramControl.AddMaskRegionVertexData(1, dRxX2, dRxY2);
                EyeDigramControl.AddMaskRegionVertexData(1, dRxX1, dRxY3);
                // Top L1 Rail
                EyeDigramControl.AddMaskRegionVertexData(2, 0d, MaskmMaxVoltage);
                EyeDigramControl.AddMaskRegionVertexData(2, 1d, MaskmMaxVoltage);
                EyeDigramControl.AddMaskRegionVertexData(2, 1d, 5d);
                EyeDigramControl.AddMaskRegionVertexData(2, 0d, 5d);
                // Top L0 Rail
                EyeDigramControl.AddMaskRegionVertexData(3, 0d, MaskmMinVoltage);
                EyeDigramControl.AddMaskRegionVertexData(3, 1d, MaskmMinVoltage);
                EyeDigramControl.AddMaskRegionVertexData(3, 1d, -5d);
                EyeDigramControl.AddMaskRegionVertexData(3, 0d, -5d);
                // Upper Left Rail
                EyeDigramControl.AddMaskRegionVertexData(4, -2d, dRxY4);
                EyeDigramControl.AddMaskRegionVertexData(4, -0d - (1 - dRxX7), dRxY4);
                EyeDigramControl.AddMaskRegionVertexData(4, -0d - (1 - dRxX8), dRxY3);
                EyeDigramControl.AddMaskRegionVertexData(4, -0d - (1 - dRxX7), dRxY2);
                EyeDigramControl.AddMaskRegionVertexData(4, -2d, dRxY2);

                // Upper Right Rail
                EyeDigramControl.AddMaskRegionVertexData(5, 1d + dRxX1, dRxY3);
                EyeDigramControl.AddMaskRegionVertexData(5, 1d + dRxX2, dRxY4);
                EyeDigramControl.AddMaskRegionVertexData(5, 2d, dRxY4);
                EyeDigramControl.AddMaskRegionVertexData(5, 2d, dRxY2);
                EyeDigramControl.AddMaskRegionVertexData(5, 1d + dRxX2, dRxY2);
                EyeDigramControl.AddMaskRegionVertexData(5, 1d + dRxX1, dRxY3);
            }
            catch (Exception eb)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "AddRxZeroMaskVertexData() : ", eb);
            }
        }
    }

    /// <summary>
    /// Wraps one signal lane with the bit list decoded from its edges, and extracts per-bit voltage
    /// samples and crossing offsets from the lane's DataChunkBuffer.
    /// </summary>
    public class EyeSignalDataFSK
    {
        public QISignalLane QISignal = null;

        public double SampleingWindowStartFSK = 2750.0;
        /// <summary>
        /// The expected FSK cycle length in the same units as the differences between EdgeValue
        /// entries. The constructor overwrites it.
        /// </summary>
        public double SampleFSKcycle = 512;
        public double dAvgBitInt_32Bits = 0;
        public double dSampleInt = 0;

        /// <summary>
        /// UpdateFSKBitList replaces this with a new list each time, so a reference taken earlier
        /// keeps the old bits.
        /// </summary>
        public List<QIBitList> BitList = null;

        public EyeVerticalMeasurementsFSK VerticalEyeMeas = null;

        public EyeHorizontalMeasurementsFSK HorizontalEyeMeas = null;

        /// <summary>
        /// Decodes bits immediately, so the lane's edge array must be filled before construction. A
        /// null lane leaves BitList empty, and both sampling methods then return empty lists.
        /// </summary>
        public EyeSignalDataFSK(QISignalLane signal, double expcetedfskcycle)
        {
            QISignal = signal;
            SampleFSKcycle = expcetedfskcycle;
            BitList = new List<QIBitList>();
            UpdateFSKBitList();
        }

        /// <summary>
        /// Edge intervals shorter than half a cycle plus 20 open a pair: that interval and the next
        /// one, whatever its length, form one bit. Any other interval is a zero bit on its own. A
        /// first pass decides whether pairing should start at edge 0 or edge 1, and a second pass
        /// builds the list.
        /// </summary>
        public void UpdateFSKBitList()
        {
            BitList = new List<QIBitList>();

            bool IsLowBit = false;
            double lowBitStartIndex = 0.0;

            if (QISignal != null)
            {
                // For an expected cycle of 512 the limit is 256 + 20 = 276, so any interval under
                // 276 counts as half of a one bit.
                int FSKTimeSampleDelta = (int)(SampleFSKcycle / 2);
                FSKTimeSampleDelta += 20;

                // Becomes 1 only when the first pass finds a badly sized pair, which shifts the
                // second pass by one edge.
                int skipSamples = 0;

                List<double> BitIntervals = new List<double>();

                // The first pass only inspects the leading run of paired intervals. It stops at
                // the first standalone long interval or at the first pair that fails the length
                // check.
                for (int i = 0; i < (QISignal.m_EdgeArray.Count - 1); i++)
                {
                    double bitLen = QISignal.m_EdgeArray[i + 1].EdgeValue - QISignal.m_EdgeArray[i].EdgeValue;

                    // While IsLowBit is true the next interval closes the pair regardless of its
                    // length.
                    if ((bitLen < FSKTimeSampleDelta) || IsLowBit)
                    {
                        IsLowBit = (!IsLowBit);

                        if (!IsLowBit)
                        {
                            // if the interval deviates more than 5% from the average, skip the first edge
                            double samplelen = QISignal.m_EdgeArray[i + 1].EdgeValue - lowBitStartIndex;
                            // For example, with an average of 500 the accepted range is 475..525.
                            // A pair of length 540 triggers the skip, while the first pair is
                            // always accepted because there is no average yet.
                            double avglength = 0;
                            if (BitIntervals.Count > 0)
                            {
                                avglength = BitIntervals.Average();
                                if ((samplelen < avglength - avglength * 0.05) || (samplelen > avglength + avglength * 0.05))
                                {
                                    skipSamples = 1;
                                    break;
                                }
                            }
                            BitIntervals.Add(samplelen);

                        }
                        else
                        {
                            lowBitStartIndex = QISignal.m_EdgeArray[i].EdgeValue;
                        }
                    }
                    else
                    {
                        // A long interval outside a pair ends the check, so pairs after the first
                        // zero bit never affect skipSamples.
                        break;
                    }

                }

                // The first pass changed these two values, so they are reset to let the second
                // pass pair edges from a clean state.
                IsLowBit = false;
                lowBitStartIndex = 0.0;

                for (int i = skipSamples; i < (QISignal.m_EdgeArray.Count - 1); i++)
                {
                    double bitLen = QISignal.m_EdgeArray[i + 1].EdgeValue - QISignal.m_EdgeArray[i].EdgeValue;
                    
                    if ((bitLen < FSKTimeSampleDelta) || IsLowBit)
                    {
                        IsLowBit = (!IsLowBit);

                        if (!IsLowBit)
                        {
                            // Get a One Bit
                            BitList.Add(new QIBitList(1, lowBitStartIndex, QISignal.m_EdgeArray[i + 1].EdgeValue, QISignal.m_Signal.SampleRate));
                        }
                        else
                        {
                            lowBitStartIndex = QISignal.m_EdgeArray[i].EdgeValue;
                        }
                    }
                    else
                    {
                        // The zero bit covers a single interval from edge i to edge i+1.
                        IsLowBit = false;
                        // Get a Zero Bit

                        BitList.Add(new QIBitList(0, QISignal.m_EdgeArray[i].EdgeValue, QISignal.m_EdgeArray[i + 1].EdgeValue, QISignal.m_Signal.SampleRate));
                    }
                }

                // If the edges ran out in the middle of a pair, a one bit is appended from the
                // open pair's start, with the same index length as the last bit. A start of 0 or
                // an empty list skips this.
                if (IsLowBit && lowBitStartIndex > 0 && (BitList.Count > 0))
                {
                    QIBitList LastBit = BitList.Last();
                    BitList.Add(new QIBitList(1, lowBitStartIndex, lowBitStartIndex + (LastBit.StopBitIndex - LastBit.StartBitIndex), QISignal.m_Signal.SampleRate));
                }
                else if ((BitList.Count > 0) && !(BitList.Count > 7))
                {
                    QIBitList LastBit = BitList.Last();
                    BitList.Add(new QIBitList(0, LastBit.StopBitIndex, LastBit.StopBitIndex + (LastBit.StopBitIndex - LastBit.StartBitIndex), QISignal.m_Signal.SampleRate));
                }
            }
        }
        /// <summary>
        /// For each bit it takes two 16-sample windows, centred a quarter and three quarters into
        /// the bit. The average of each window decides whether the whole window goes to SHi
        /// (average &gt;= Yth) or to SLo.
        /// </summary>
        public bool Get_SHi_SLo_FSK(double Yth, out List<double> SHi, out List<double> SLo)
        {
            bool retval = false;
            SHi = new List<double>();
            SLo = new List<double>();

            QISignalLane s = QISignal;
            if (BitList.Count > 0)
            {
                for (int k = 0; k < BitList.Count; k++)
                {
                    List<double> sampleLstL = new List<double>();
                    List<double> sampleLstH = new List<double>();
                    int startbit = (int)BitList[k].StartBitIndex;
                    int stopbit = (int)BitList[k].StopBitIndex;

                    int samplewidth = 8;

                    // For a bit from 1000 to 1512: S = 1000 + 512/4 = 1128 and E = 1000 + 3*512/4
                    // = 1384. The windows are then 1120..1135 and 1376..1391.
                    int S = startbit + (stopbit - startbit) / 4;
                    int E = startbit + 3 * (stopbit - startbit) / 4;

                    // Samples are only taken between the bit's start and stop, so on very short
                    // bits a window can be cut short or empty.
                    for (int n = startbit; n < stopbit; n++)
                    {
                        if (n >= S - samplewidth && n < S + samplewidth)
                        {
                            sampleLstL.Add(s.m_Signal.DataChunkBuffer[n]);
                        }
                        if (n >= E - samplewidth && n < E + samplewidth)
                        {
                            sampleLstH.Add(s.m_Signal.DataChunkBuffer[n]);
                        }
                    }

                    if (sampleLstL.Count > 0)
                    {
                        if (sampleLstL.Average() >= Yth)
                            SHi.AddRange(sampleLstL);
                        else
                            SLo.AddRange(sampleLstL);

                    }

                    if (sampleLstH.Count > 0)
                    {
                        if (sampleLstH.Average() >= Yth)
                            SHi.AddRange(sampleLstH);
                        else
                            SLo.AddRange(sampleLstH);

                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Collects Yth crossing positions near each bit's start, middle and stop, given as sample
        /// offsets from that bit's start. S1 can therefore hold negative values, Smid values near
        /// half the bit length, and S2 values near the full length.
        /// </summary>
        public bool Get_SLeft_SRight_FSK( double Yth, out List<double> S1, out List<double> Smid, out List<double> S2)
        {
            bool retval = false;
            
            S1 = new List<double>();
            Smid = new List<double>();
            S2 = new List<double>();

            QISignalLane s = QISignal;
            if (BitList.Count > 0)
            {
                // The window half-width is 10% of the first bit's length and is reused for every
                // bit. For example, a first bit of 512 samples gives (int)51.2 = 51.
                int samplewidth = (int)((BitList[0].StopBitIndex - BitList[0].StartBitIndex) * 0.1);
                foreach (QIBitList bit in BitList)
                {
                    int startOffset = (int)(bit.StartBitIndex - samplewidth);
                    int stopOffset = (int)(bit.StartBitIndex + samplewidth);

                    // Starting at 1 keeps n-1 a valid index for the pairwise crossing test.
                    if (startOffset < 1)
                        startOffset = 1;

                    // Clamping to the buffer length stops windows from reading past the end of
                    // DataChunkBuffer.
                    if (stopOffset >= s.m_Signal.DataChunkBuffer.Length)
                        stopOffset = s.m_Signal.DataChunkBuffer.Length;


                    for (int n = startOffset; n < stopOffset; n++)
                    {
                        if (s.m_Signal.DataChunkBuffer.Length > n)
                        {
                            if (FindFirstCrossingIndex(s.m_Signal.DataChunkBuffer[n - 1], s.m_Signal.DataChunkBuffer[n], Yth))
                            {
                                // This is relative to the bit's start, so a crossing 3 samples
                                // before the start is stored as -3.
                                double outPos = n - bit.StartBitIndex;
                                S1.Add(outPos);
                            }
                        }
                    }


                    // The midpoint of the bit; e.g. 1000..1512 gives 1256, so the window runs from
                    // 1205 to 1306.
                    double mid = (bit.StartBitIndex + bit.StopBitIndex) / 2;

                    startOffset = (int)(mid - samplewidth);
                    stopOffset = (int)(mid + samplewidth);

                    if (startOffset < 1)
                        startOffset = 1;

                    if (stopOffset >= s.m_Signal.DataChunkBuffer.Length)
                        stopOffset = s.m_Signal.DataChunkBuffer.Length;

                    for (int n = startOffset; n < stopOffset; n++)
                    {
                        if (s.m_Signal.DataChunkBuffer.Length > n)
                        {
                            if (FindFirstCrossingIndex(s.m_Signal.DataChunkBuffer[n - 1], s.m_Signal.DataChunkBuffer[n], Yth))
                            {
                                Smid.Add(n - bit.StartBitIndex);
                            }
                        }
                    }

                    // The stop window is centred on the bit's end, but offsets are still measured
                    // from its start.
                    startOffset = (int)(bit.StopBitIndex - samplewidth);
                    stopOffset = (int)(bit.StopBitIndex + samplewidth);

                    if (startOffset < 1)
                        startOffset = 1;

                    if (stopOffset >= s.m_Signal.DataChunkBuffer.Length)
                        stopOffset = s.m_Signal.DataChunkBuffer.Length;

                    for (int n = startOffset; n < stopOffset; n++)
                    {
                        if (s.m_Signal.DataChunkBuffer.Length > n)
                        {
                            if (FindFirstCrossingIndex(s.m_Signal.DataChunkBuffer[n - 1], s.m_Signal.DataChunkBuffer[n], Yth))
                            {
                                double outPos = n - bit.StartBitIndex;
                                S2.Add(outPos);
                            }
                        }
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Returns the lane passed to the constructor, or null if none was given.
        /// </summary>
        public QISignalLane GetSignalData()
        {
            return QISignal;
        }

        /// <summary>
        /// Reports whether the step from the previous to the current sample crosses the threshold
        /// in either direction.
        /// </summary>
        public bool FindFirstCrossingIndex(double previousSigVal, double currentSigVal, double thresholdValue)
        {
            double center = Convert.ToDouble(thresholdValue);

            // With a threshold of 0.5, going 0.4 to 0.6 counts as rising and 0.6 to 0.4 as
            // falling. Starting exactly at 0.5 and moving away counts, but two samples both at 0.5
            // do not.
            bool IsEdgePositive = (previousSigVal <= center) && (currentSigVal > center);
            bool IsEdgeNegative = (previousSigVal >= center) && (currentSigVal < center);
            return (IsEdgePositive | IsEdgeNegative);
        }
    }

    /// <summary>
    /// One decoded bit: its value and its start and stop positions as indices and as times.
    /// </summary>
    public class QIBitList
    {
        public short BitValue = 0;
        public double StartBitIndex = 0;
        public double StartBitTime_s = 0;
        public double StopBitIndex = 0;
        public double StopBitTime_s = 0;
        public double BitInterval_s = 0;

        public QIBitList(short bitVal, double startIndex, double stopIndex, double sampleinterval_s)
        {
            BitValue = bitVal;
            StartBitIndex = startIndex;
            // Each time is the index multiplied by the fourth constructor argument, so
            // BitInterval_s is (stop - start) times that argument.
            StartBitTime_s = startIndex * sampleinterval_s;
            StopBitIndex = stopIndex;
            StopBitTime_s = StopBitIndex * sampleinterval_s;
            BitInterval_s = StopBitTime_s - StartBitTime_s;
        }

        public override string ToString()
        {
            // Prints only the bit value, "0" or "1".
            return BitValue.ToString();
        }
    }

    /// <summary>
    /// Computes eye statistics from high and low sample lists. A value of -1 in any field means it
    /// has not been computed.
    /// </summary>
    public class EyeVerticalMeasurementsFSK
    {
        public double Yth = -1;
        public List<double> SHi = null;
        public List<double> SLo = null;
        public double uHi = -1;
        public double uLo = -1;
        public double SigmaHi = -1;
        public double SigmaLo = -1;
        public double fop = -1;
        public double uHi_Inverse = -1;
        public double SNR_Ratio = -1;
        public double SNR = -1;
        public double EyeAmplitude = -1;
        public double EyeHeight = -1;
        public double Amplitudehigh = -1;
        public double AmplitudeLow = -1;

        /// <summary>
        /// The lists are stored by reference, so UpdateEyeParameters sees any later changes the
        /// caller makes to them.
        /// </summary>
        public EyeVerticalMeasurementsFSK(double yth, List<double> Shi, List<double> Sho)
        {
            Yth = yth;
            SHi = Shi;
            SLo = Sho;
            uHi = -1;
            uLo = -1;
            SigmaHi = -1;
            SigmaLo = -1;
            fop = -1;
            uHi_Inverse = -1;
            SNR_Ratio = -1;
            SNR = -1;
            EyeAmplitude = -1;
            EyeHeight = -1;

            UpdateEyeParameters();
        }

        /// <summary>
        /// Fills in every statistic only when both lists have samples. Otherwise all fields keep -1
        /// and Yth keeps the value passed in.
        /// </summary>
        public void UpdateEyeParameters()
        {
            try
            {
                if ((SHi.Count > 0) && (SLo.Count > 0))
                {
                    uHi = SHi.Average();
                    uLo = SLo.Average();

                    // Replaces the caller's threshold with the midpoint of the two means; e.g.
                    // means of 2.0 and 1.0 give 1.5.
                    Yth = (uHi + uLo) / 2;

                    SigmaHi = ModuleHelperTPR.GetStandardDeviation(SHi);
                    SigmaLo = ModuleHelperTPR.GetStandardDeviation(SLo);

                    // For example, uLo = 0.5 gives round(2e6, 2) = 2000000. A mean of exactly 0
                    // yields infinity because this is double division.
                    fop = (Math.Round((1 / uLo) * 1e6, 2));
                    uHi_Inverse = (Math.Round((1 / uHi) * 1e6, 2));
                    EyeAmplitude = uHi - uLo;
                    // With uHi 2.0, uLo 1.0 and both sigmas 0.05: amplitude 1.0, height 1.0 -
                    // 3*0.1 = 0.7, ratio 10, SNR 20 dB. If the sigmas sum to 0, the ratio becomes
                    // infinity or NaN.
                    EyeHeight = uHi - uLo - 3 * (SigmaHi + SigmaLo);
                    SNR_Ratio = (uHi - uLo) / (SigmaHi + SigmaLo);
                    SNR = 20 * Math.Log10(SNR_Ratio);
                    Amplitudehigh = uHi;
                    AmplitudeLow = uLo;
                }
            }
            catch (Exception ess)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("EyeVerticalMeasurements : UpdateEyeParameters : {0}", ess));
            }
        }
    }
}
