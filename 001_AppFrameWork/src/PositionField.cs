using System;
using System.Linq;

namespace AppFrameWork
{
    /// <summary>
    /// Members are numbered 0 to 7 by position; the trailing comments describe each placement.
    /// </summary>
    public enum PositionField
    {
        PTx_P0,//PTx_P0 - HORIZONTAL POSITON ON PTX PAD
        PTx_P1,//PTx_P1 - VERTICAL POSITION ON PTX PAD
        PTxCoil_P0,//PTxCoil_P0 - HORIZONTAL POSITION ON PTx COIL
        PTxCoil_P2,//PTxCoil_P2 - INTERSPACE BETWEEN TX AN THE PRx'
        PTx_Coil_P3,//PTx_Coil_P3 - PTx Coil should aligned to PRx(+/-1.5mm) from Top View,
        PTx_PRx_P0,//PTx_PRx_P0 - HORIZONTAL POSITON ON PRx ON B3S or Center arrow for B2BP
        PRx_Coil_P2,//PRx_Coil_P2 - INTERSPACE BETWEEN PRx FOR B3S
        PRx_P1,//PRx_P1 - VERTICAL POSITION ON PRx for B3S , RC2H, Half elastomer 
    }
}
