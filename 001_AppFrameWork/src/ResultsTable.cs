/*
 * Keeps the rows in memory as a list guarded by a lock. The constructor either names a new table
 * or, in read mode, loads rows from a file at once. Rows are then added, edited, swapped or
 * removed in memory, and the file changes only when CreateFile empties it or SaveLastChunk
 * rewrites it in full. File errors are logged through the host, and the method returns false or
 * stops early rather than throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace AppFrameWork
{
    /// <summary>
    /// A results table (property list, packet list, ...) that the ResultsKeeper holds by name:
    /// rows of cells in the order of ColumsMetaData. A table backed by a file (RefFileName)
    /// writes its rows there on SaveLastChunk, one JSON array per row; read mode loads such a
    /// file, where the first argument is the file and the second the table's name.
    /// </summary>
    public class ResultsTable : IResultsTable
    {
        /// <summary>
        /// Every public method that touches the rows locks this list. ReadFile adds to it without
        /// the lock because it runs inside the constructor.
        /// </summary>
        private readonly List<ArrayList> m_Rows = new List<ArrayList>();
        private readonly Host m_Host;
        /// <summary>
        /// When set, SaveLastChunk writes nothing, so a table loaded from a file never overwrites
        /// that file.
        /// </summary>
        private readonly bool m_ReadMode;

        public bool IsBusResult { get; set; }
        public long ChunkLength { get; set; }
        public List<ResultsColumnMetaData> ColumsMetaData { get; set; } = new List<ResultsColumnMetaData>();
        public string DisplayName { get; set; }
        public string Name { get; set; }
        public int PARTIAL_CHUNK_COUNT { get; set; }
        public string RefFileName { get; set; } = "";

        /// <summary>
        /// In read mode the arguments change roles: name is the file path, and displayName becomes
        /// both Name and DisplayName. count caps how many rows are read, and 0 means no cap.
        /// </summary>
        public ResultsTable(string name, string displayName, Host host, bool readMode = false, long count = 0)
        {
            m_Host = host;
            m_ReadMode = readMode;
            ChunkLength = count;
            if (readMode)
            {
                RefFileName = name;
                Name = displayName;
                DisplayName = displayName;
                ReadFile();
            }
            else
            {
                Name = name;
                DisplayName = displayName;
            }
        }

        private void ReadFile()
        {
            try
            {
                foreach (string line in File.ReadLines(RefFileName))
                {
                    // With ChunkLength 100, reading stops once 100 rows are held; 0 or a negative
                    // value reads the whole file.
                    if (ChunkLength > 0 && m_Rows.Count >= ChunkLength)
                        break;
                    // Blank lines are skipped. Any other line must hold a JSON array, and a line
                    // that does not throws, which ends the read with the earlier rows kept.
                    if (line.Trim().Length > 0)
                        m_Rows.Add(new ArrayList(JsonConvert.DeserializeObject<List<object>>(line)));
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and not rethrown, so the table is built with whatever rows
                // were read before it.
                m_Host?.WriteToDebugLogger(DebugModeType.STATUS, "ResultsTable -> ReadFile", ex);
            }
        }

        public bool AddColumnMetaData(ResultsColumnMetaData metaData)
        {
            ColumsMetaData.Add(metaData);
            return true;
        }

        public bool AddRowData(ArrayList rowData)
        {
            lock (m_Rows)
                m_Rows.Add(rowData);
            return true;
        }

        public bool EditRowData(ArrayList rowData, int index)
        {
            lock (m_Rows)
            {
                // An index outside the rows returns false and leaves the table unchanged.
                if (index < 0 || index >= m_Rows.Count)
                    return false;
                m_Rows[index] = rowData;
            }
            return true;
        }

        public bool CreateFile()
        {
            try
            {
                // A table without a file path reports false and writes nothing.
                if (string.IsNullOrEmpty(RefFileName))
                    return false;
                // Creates the file, or empties an existing one, so rows saved there earlier are
                // lost.
                File.WriteAllText(RefFileName, "");
                return true;
            }
            catch (Exception ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.STATUS, "ResultsTable -> CreateFile", ex);
                return false;
            }
        }

        public bool CloseFile()
        {
            return true;
        }

        /// <summary>
        /// The row whose first cell (the signal index of a bus result) is the first at or after
        /// the given index; -1 when there is none.
        /// </summary>
        public long GetBusRowIndex(double signalIndex)
        {
            // Scans from row 0 and returns the first row whose first cell parses as a double at or
            // above signalIndex. With first cells 0.5, 1.0 and 2.0 and signalIndex 0.8, the result
            // is 1. Rows with an empty or unparsable first cell are skipped.
            lock (m_Rows)
            {
                for (int i = 0; i < m_Rows.Count; i++)
                {
                    double rowIndex;
                    if (m_Rows[i].Count > 0 && double.TryParse(Convert.ToString(m_Rows[i][0]), out rowIndex) && rowIndex >= signalIndex)
                        return i;
                }
            }
            return -1;
        }

        public ArrayList GetTableRow(int index)
        {
            // An out-of-range index yields null instead of throwing.
            lock (m_Rows)
                return index >= 0 && index < m_Rows.Count ? m_Rows[index] : null;
        }

        public long GetTotalRows()
        {
            lock (m_Rows)
                return m_Rows.Count;
        }

        public bool SaveLastChunk()
        {
            try
            {
                // Read-mode tables and tables without a file report success without writing
                // anything.
                if (m_ReadMode || string.IsNullOrEmpty(RefFileName))
                    return true;
                // Rewrites the whole file with every row on each call, one JSON array per line,
                // under the lock so rows cannot change mid-write. Three rows give a three-line
                // file.
                lock (m_Rows)
                    File.WriteAllLines(RefFileName, m_Rows.Select(x => JsonConvert.SerializeObject(x)));
                return true;
            }
            catch (Exception ex)
            {
                // The error is logged, and false tells the caller that nothing was saved.
                m_Host?.WriteToDebugLogger(DebugModeType.STATUS, "ResultsTable -> SaveLastChunk", ex);
                return false;
            }
        }

        public bool Interchange(int index1, int index2)
        {
            lock (m_Rows)
            {
                ArrayList row = m_Rows[index1];
                m_Rows[index1] = m_Rows[index2];
                m_Rows[index2] = row;
            }
            return true;
        }

        public bool RemoveAll(ArrayList rowData)
        {
            lock (m_Rows)
                m_Rows.Clear();
            return true;
        }

        public bool RemoveRowData(ArrayList rowData, int index)
        {
            lock (m_Rows)
            {
                if (index < 0 || index >= m_Rows.Count)
                    return false;
                // Rows after the removed one move down, so each of their indexes drops by one.
                m_Rows.RemoveAt(index);
            }
            return true;
        }
    }
}
