/*
 * Contract for a captured waveform that is read in chunks. ChunkStartIndex and ChunkEndIndex
 * describe the window of samples held in DataChunkBuffer, and ReadNextChunk and the ReadWaveform
 * overloads load that window by start index, length or signal index. Sample positions are long
 * indices, while edge results come back as double through ref parameters or an EdgeData list, with
 * a bool reporting success. Edge searches take an Edge reference, which SetEdgeReference can also
 * set, and can run forwards or backwards from a start index, optionally bounded by an end index.
 */
using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// Captured waveform with chunked reading and edge search.
    /// </summary>
    public interface ISignal
    {
        string Name { get; set; }
        List<Legends> LegendList { get; set; }
        double TriggerPosition { get; set; }
        long RecordLength { get; set; }
        Units Unit_AxisY { get; set; }
        Units Unit_AxisX { get; set; }
        double SampleRate { get; set; }
        long ChunkLength { get; set; }
        long ChunkStartIndex { get; set; }
        long ChunkEndIndex { get; set; }
        long SignalIndex { get; set; }
        bool CreateDisplayBuffer { get; set; }
        double[] DataChunkBuffer { get; set; }
        double[] DisplayBuffer { get; set; }
        double MinValue { get; set; }
        double MaxValue { get; set; }
        double HighValue { get; set; }
        double LowValue { get; set; }
        double Signal_St_time { get; set; }

        bool CalculateVHighVLow();
        double GetSafeData(long index);
        double GetUnsafeData(long index);
        bool Initialize();
        bool Initialize(bool displayBufferReq, bool calculateStatistics);
        bool ReadWaveform();
        bool ReadNextChunk();
        bool ReadWaveform(long readStartIndex, long readLength);
        bool ReadWaveform(long signalIndex);
        bool SetEdgeReference(Edge objEdge);
        EdgeType FindNextEdge(double signalIndex, EdgeType presentEdgeType, ref double nextEdge);
        bool FindEdgeCrossings(int reqNumberOfEdges, Edge edgeRef, ref List<EdgeData> edgeCrossing, ref int numberOfEdgesFound);
        /// <summary>
        /// Unlike the other FindEdgeCrossings overloads, this one takes the list by value and
        /// returns the count through edgeLength. It can only fill a list the caller has already
        /// created, not replace it.
        /// </summary>
        bool FindEdgeCrossings(int reqNumberOfEdges, long startIndex, EdgeType prevEdge, Edge edgeRef, ref EdgeType firstEdge, List<EdgeData> edgeCrossing, ref int edgeLength);
        bool FindEdgeCrossings(long lStIndex, long lSpIndex, Edge edgeRef, ref List<EdgeData> edgeCrossing);
        bool FindEdgeCrossings(long lStIndex, Edge edgeRef, ref List<EdgeData> edgeCrossing, long dMaxIdleTime);
        bool FindNextEdge(long startIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType);
        bool FindPreviousEdge(long startIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType);
        bool FindNextEdge(long startIndex, long endIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType);
        bool FindPreviousEdge(long startIndex, long endIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType);
        bool ReadWaveFormHW(List<double> data);
    }
}
