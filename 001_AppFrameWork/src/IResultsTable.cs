/*
 * Contract for a table of result rows, each an untyped ArrayList, paired with column metadata and
 * a backing file named by RefFileName. Rows are reached by int index while GetTotalRows returns
 * long. The add, edit, remove and file operations report their outcome as bool.
 */
using System.Collections;
using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// Table of result rows kept in chunks and backed by a file.
    /// </summary>
    public interface IResultsTable
    {
        bool IsBusResult { get; set; }
        long ChunkLength { get; set; }
        List<ResultsColumnMetaData> ColumsMetaData { get; set; }
        string DisplayName { get; set; }
        string Name { get; set; }
        int PARTIAL_CHUNK_COUNT { get; set; }
        string RefFileName { get; set; }

        bool AddColumnMetaData(ResultsColumnMetaData metaData);
        bool AddRowData(ArrayList rowData);
        bool EditRowData(ArrayList rowData, int index);
        bool CloseFile();
        bool CreateFile();
        long GetBusRowIndex(double signalIndex);
        ArrayList GetTableRow(int index);
        long GetTotalRows();
        bool SaveLastChunk();
        bool Interchange(int index1, int index2);
        bool RemoveAll(ArrayList rowData);
        bool RemoveRowData(ArrayList rowData, int index);
    }
}
