/*
 * Collects load settings: initial and current load numbers, a list of load value strings, an ilim
 * string, and a slew flag with two sr config strings. The constructor starts the numbers at zero,
 * the strings empty and the flag false.
 */
using System.Collections.Generic;

namespace MelreVan
{
    public class SetLoadValues
    {
        public double InitialLoad;
        public double Load;
        public List<string> LoadValues;
        public string ilim;
        public bool isSlew;
        public string srConfigAmp;
        public string srConfigSec;

        public SetLoadValues()
        {
            InitialLoad = 0.0;
            Load = 0.0;
            LoadValues = new List<string>();
            ilim = "";
            isSlew = false;
            srConfigAmp = "";
            srConfigSec = "";
        }
    }
}
