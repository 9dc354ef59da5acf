/*
 * Holds load settings: an initial and a target load, a list of load values, a current limit string
 * and slew options, with isSlew defaulting to true.
 */
using System.Collections.Generic;

namespace QiDataResultsModel.Models
{
    public class SetLoadValues
    {
        public double InitialLoad = 0;
        public double Load = 0;
        public List<string> LoadValues = new List<string>();
        public string ilim = "";
        public bool isSlew = true;
        public string srConfigAmp = "";
        public string srConfigSec = "";
    }

}
