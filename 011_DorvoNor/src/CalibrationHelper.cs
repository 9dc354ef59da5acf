/*
 * Exposes one shared dictionary from CoilType to RPPOffsettable values.
 */
using AppFrameWork;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DorvoNor
{
    public class CalibrationHelper
    {
        /// <summary>
        /// Starts empty, and any code may fill or replace it.
        /// </summary>
        public static Dictionary<CoilType, RPPOffsettable> LossTableDefaultVals = new Dictionary<CoilType, RPPOffsettable>() { };
    }
}
