/*
 * Picks a waveform reader from a file's extension, compared in upper case, and returns it as an
 * ISignal. It returns null when the file does not exist or its extension is not recognised, and
 * the first matching branch wins.
 */
using System.IO;
using System;

namespace AppFrameWork
{
    public class SignalClassFactory
    {
        public ISignal GetSignalObject(string fileName)
        {
            if (!File.Exists(fileName)) return null;
            fileName = fileName.Trim();
            // This test must come before the plain ".BIN" test, because such names also end in
            // ".BIN".
            if (fileName.ToUpper().EndsWith(".WFM.BIN"))
            {
                return new RnSBinFormat(fileName, false);
            }
            else if (fileName.ToUpper().EndsWith(".BIN"))
            {
                return new AgilentBINFormat(fileName, false);
            }
            else if (fileName.ToUpper().EndsWith(".WFM"))
            {
                return new TekWfmFormat(fileName, false);
            }
            else if (fileName.ToUpper().EndsWith(".CSV"))
            {
                return new CsvWfmFormat(fileName);
            }
            else if (fileName.ToUpper().EndsWith(".ISF"))
            {
                return new TekISFFormat(fileName, false);
            }
            else if (fileName.ToUpper().EndsWith(".HD5") || fileName.ToUpper().EndsWith(".H5"))
            {
                return new KeySightHD5Format(fileName, false);
            }
            else if (fileName.ToUpper().EndsWith(".TRC"))
            {
                return new LecroyTrcFormat(fileName, false);
            }
            else if (fileName.ToUpper().EndsWith(".BRIVATRA") || fileName.ToUpper().EndsWith(".brivatra"))
            {
                fileName = fileName.Trim();
                BrivatraFileFormat brivatraFileObj = new BrivatraFileFormat(fileName);
                // A BRIVATRA container chooses the inner reader itself. That reader is returned in
                // place of the container object.
                return brivatraFileObj.GetSignalObject();
            }
            else if (fileName.ToUpper().EndsWith(".GWFM"))
            {
                fileName = fileName.Trim();
                // The extra arguments are passed through unchanged to the BRIVATRAWfm constructor.
                return new BRIVATRAWfm(fileName, false, false, 0.000001, 10.0, BRIVATRAWfmType.ScopeWaveForm);
            }
            else if (fileName.ToUpper().EndsWith(".GPD"))
            {
                fileName = fileName.Trim();
                return new ADCWfmReader(fileName);
            }
            else return null;
        }
        /// <summary>
        /// Returns a CSV reader constructed without a file name.
        /// </summary>
        public ISignal GetSignalObject()
        {
            return new CsvWfmFormat();
        }
    }
}
