using CalibLibrary;
using System;
using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// Attribute whose argument lists spec notes joined by '&amp;', parsed case-insensitively into
    /// ValmedexNumber values.
    /// </summary>
    public class VALMEDEX : Attribute
    {
        List<ValmedexNumber> applicableValmedex = new List<ValmedexNumber>();
        public VALMEDEX(string valmedexString)
        {
            try
            {
                applicableValmedex = new List<ValmedexNumber>();
                var lNotalchs = valmedexString.Split('&');
                foreach (var item in lNotalchs)
                {
                    ValmedexNumber valmedexNumber = ValmedexNumber.none;
                    // A part that does not parse is logged and skipped, so the list holds only the
                    // parts that parsed.
                    if (Enum.TryParse(item, true, out valmedexNumber))
                        applicableValmedex.Add(valmedexNumber);
                    else
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "VALMEDEX Ciritical Exception unexpected valmedex string " + valmedexString);
                }
            }
            catch (Exception ex)
            {
                // A null argument ends up here through Split and leaves the list empty.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, String.Format("VALMEDEX Ciritical Exception {0}", ex));
            }
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<ValmedexNumber> GetValmedexNumbers()
        {
            return applicableValmedex;
        }
    }
    class CustomAttributes
    {
    }
}
