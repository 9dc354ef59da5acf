using System.IO;
using System;
using System.Collections.Generic;
using CalibLibrary;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace AppFrameWork
{
    /// <summary>
    /// This class represents eye diagram metrics voltage level data. This structure
    /// is part of the EYE DIAGRAM data structure.
    /// </summary>
    public class EyeDiagramVoltageLevelData
    {
        /// <summary>
        /// The index fields use the same sentinels as the voltages, so an unchanged sentinel means
        /// no sample has been recorded yet.
        /// </summary>
        public int m_SignalMaxVoltageIndex = int.MinValue;
        public int m_SignalMinVoltageIndex = int.MaxValue;
        public int m_MaxVoltageIndex = int.MinValue;
        public int m_MinVoltageIndex = int.MaxValue;
        /// <summary>
        /// Starts at int.MinValue so the first real sample always replaces it when searching for a
        /// maximum.
        /// </summary>
        public double m_SignalMaxVoltage = int.MinValue;
        /// <summary>
        /// Starts at int.MaxValue so the first real sample always replaces it when searching for a
        /// minimum.
        /// </summary>
        public double m_SignalMinVoltage = int.MaxValue;
        public double m_MaxVoltage = int.MinValue;
        public double m_MinVoltage = int.MaxValue;
    }

    /// <summary>
    /// This class represents a mask vertex points. This structure is part of the EYE DIAGRAM data structure.
    /// </summary>
    public class EyeDiagramMaskVertexData
    {
        public Dictionary<int, List<EyeDiagramMaskVertex>> ListOfMaskVertex;

        public EyeDiagramMaskVertexData()
        {
            this.ListOfMaskVertex = new Dictionary<int, List<EyeDiagramMaskVertex>>();
        }
/// <summary>
/// This method adds a vertex data into the mask vertex dictionary( containing key value pair where the key is
/// a mask Id and the corresponding value is a list of EyeDiagramMaskVertex. It is used to plot a mask on a eye diagram plot
/// </summary>
/// <param name="maskId"></param>
/// <param name="xCoordinate"></param>
/// <param name="yCoordiante"></param>
        public void AddVertexData(int maskId,double xCoordinate,double yCoordiante)
        {
            try
            {
                // Vertices keep their insertion order within each mask. A repeated point is stored
                // again and never merged.
                if (ListOfMaskVertex.ContainsKey(maskId))
                {
                    ListOfMaskVertex[maskId].Add(new EyeDiagramMaskVertex(xCoordinate, yCoordiante));
                }
                else
                {
                    List<EyeDiagramMaskVertex> maskPoint = new List<EyeDiagramMaskVertex>();
                    maskPoint.Add(new EyeDiagramMaskVertex(xCoordinate, yCoordiante));
                    ListOfMaskVertex.Add(maskId, maskPoint);
                }
            }
            catch (System.Exception exc)
            {
                // A failure is logged and not rethrown, so the caller cannot tell whether the
                // vertex was added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,StaticHelpers.GetCurrentClassMethodName(exc));
            }
        }

    }

    /// <summary>
    /// This class represents a mask vertex point which comprises of an XCoordinate and a Ycoordinate.
    /// </summary>
    public class EyeDiagramMaskVertex
    {
        public double XCoordinate;
        public double YCoordinate;
        public EyeDiagramMaskVertex(double xCoordinate, double yCoordiante)
        {
            XCoordinate = xCoordinate;
            YCoordinate = yCoordiante;
        }
    }
    /// <summary>
    /// This class is a common data structure that gets passed around all the applications that uses the framework 
    /// </summary>
    public class FWAppObj
    {
        public FWAppObj()
        {
        }

        /// <summary>
        /// Must be assigned before any constructor or method here that logs or writes the status
        /// message; otherwise those calls throw.
        /// </summary>
        public static Host FWHost = null;
        private static string mAppPath = String.Empty;
    }

    public class BrivatraFileFormat
    {
        private string m_FileName;
        public BrivatraFileFormat(string fileName)
        {
            // Checks existence once, here. GetSignalObject does not check again, so a file removed
            // later only shows up as a null result.
            if (File.Exists(fileName) == false)
            {
                FWAppObj.FWHost.StatusMessage = fileName + "is not a valid file format";
                // Keeps the status message on screen for five seconds before the exception is
                // thrown. This blocks the calling thread for that time.
                System.Threading.Thread.Sleep(5000);
                throw new System.IO.FileNotFoundException("File Not Found", fileName);
            }
            m_FileName = fileName;
        }

        /// <summary>
        /// Tries each vendor format in a fixed order and returns the first whose constructor does
        /// not throw. The order matters: a file one reader accepts is never offered to the readers
        /// after it. Returns null when every reader rejects the file.
        /// </summary>
        public ISignal GetSignalObject()
        {
            ISignal signalObj = null;
            try
            {
                // Any exception, including an I/O error, is treated only as "not this format", and
                // the next reader is tried.
                signalObj = new AgilentBINFormat(m_FileName, true);
                return signalObj;
            }
            catch (Exception)
            {
                //Do Nothing    
            }
            try
            {
                signalObj = new TekWfmFormat(m_FileName, true);
                return signalObj;
            }
            catch (Exception)
            {
                //Do Nothing
            }
            try
            {
                signalObj = new TekISFFormat(m_FileName, true);
                return signalObj;
            }
            catch (Exception)
            {
                //Do Nothing
            }
            try
            {
                signalObj = new KeySightHD5Format(m_FileName, true);
                return signalObj;
            }
            catch(Exception)
            {
                //Do Nothing
            }
            try
            {
                signalObj = new LecroyTrcFormat(m_FileName, true);
                return signalObj;
            }
            catch (Exception)
            {
                //Do Nothing
            }
            try
            {
                signalObj = new RnSBinFormat(m_FileName, true);
                return signalObj;
            }
            catch (Exception)
            {
                //Do Nothing
            }
            return signalObj;
        }
    }
}
