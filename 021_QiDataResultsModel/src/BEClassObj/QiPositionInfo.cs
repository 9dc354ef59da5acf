/*
 * Holds four position strings for one Qi setup (coil, MCPM, MCPE and APP). Each starts as an empty
 * string, so a fresh instance never hands out null.
 */
using System;

namespace QiDataResultsModel.BEClassObj
{
    public class QiPositionInfo
    {
        public String CoilPosition { get; set; }
        public String MCPMPosition { get; set; }
        public String MCPEPosition { get; set; }
        public String APPPosition { get; set; }

        public QiPositionInfo()
        {
            CoilPosition = System.String.Empty;
            MCPMPosition = System.String.Empty;
            MCPEPosition = System.String.Empty;
            APPPosition = System.String.Empty;
        }
    }
}
