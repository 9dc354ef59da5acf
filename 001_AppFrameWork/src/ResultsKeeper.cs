using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AppFrameWork
{
    public class ResultsKeeper
    {
        #region Instance variables
        /// <summary>
        /// Tables are keyed by their Name, so each name holds at most one table and lookups are
        /// case-sensitive.
        /// </summary>
        private Dictionary<string, IResultsTable> m_ResultsTables;
        public DelegateUpdateFrmFromImage objDeleUpdateFrameinfo = null;
        private Host m_Host;
        #endregion

        #region Public events
        public event EventHandler UpdateResult;
        #endregion

        #region Constructors
        public ResultsKeeper(Host host)
        {
            m_Host = host;
            m_ResultsTables = new Dictionary<string, IResultsTable>();
        }
        #endregion

        #region Public methods

        public void ClearResults()
        {
            try
            {
                // Removes the tables from the keeper only; their files are not saved or closed
                // here, so CloseResultTablesFile should run first if pending data matters.
                m_ResultsTables.Clear();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ResultsKeeper -> ClearResults", ex);
            }
        }
       /// <summary>
       /// This method clears the event handlers for the declared events
       /// </summary>
        public void UnRegisterEvent()
        {
            try
            {
                // Clearing the event and the delegate drops every subscriber, so a form that was
                // closed is no longer called after this.
                UpdateResult = null;
                objDeleUpdateFrameinfo = null;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ResultsKeeper -> UnRegisterEvent", ex);
            }
        }
        /// <summary>
        /// This method Invokes the event UpdateResult
        /// </summary>
        public bool InvokeEventUpdateResult()
        {
            bool retval = true;
            try
            {
                // With no subscriber UpdateResult is null, so this throws, gets logged, and the
                // method returns false; false therefore also means nobody was listening.
                UpdateResult.Invoke(null, null);
            }
            catch (Exception ex)
            {
                retval = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ResultsKeeper -> InvokeEventUpdateResult", ex);
            }
            return retval;
        }
        /// <summary>
        /// this method is used to get the table corresponding to the table name
        /// </summary>
        public IResultsTable GetTable(string tableName)
        {
            try
            {
                // An unknown name, or a null name that makes ContainsKey throw, ends in a null
                // return, so callers must check for null.
                if (m_ResultsTables.ContainsKey(tableName))
                {
                    return m_ResultsTables[tableName];
                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ResultsKeeper->GetTable()" + ex?.ToString());
            }
                return null;
        }

        /// <summary>
        /// this method is used to remove the table corresponding to the input table name
        /// </summary>
        public void ClearTable(string tableName)
        {
            // A missing name is ignored, but a null name throws because there is no try block
            // here.
            if (m_ResultsTables.ContainsKey(tableName))
            {
                m_ResultsTables.Remove(tableName);
            }
        }

        /// <summary>
        /// this method is used to close the file containing the results table in all the resultstable's objects
        /// </summary>
        public bool CloseResultTablesFile()
        {
            try
            {
                // Iterate through Dictionary
                foreach (KeyValuePair<string, IResultsTable> kvp in m_ResultsTables)
                {
                    // The last chunk is saved before the file is closed, since writing after
                    // CloseFile would fail. If any table throws, the loop stops, the remaining
                    // tables stay open and false is returned.
                    kvp.Value.SaveLastChunk();
                    kvp.Value.CloseFile();
                }
                return true;
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ResultsKeeper -> AddTable", ex);
                return false;
            }
        }
        /// <summary>
        /// This method adds the results table in the dictionary of resultstables
        /// </summary>
        public void AddTable(IResultsTable resultTable)
        {
            try
            {
                // A table whose Name is already present makes Add throw, so the exception is
                // logged and the first table stays in place.
                m_ResultsTables.Add(resultTable.Name, resultTable);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ResultsKeeper -> AddTable", ex);
            }
        }
        /// <summary>
        /// This method updates the flash panel associated with the table
        /// </summary>
        public void LoadFlashPanel(string tabelname)
        {
            try
            {

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ResultsKeeper -> LoadFlashPanel", ex);
            }
        }
        /// <summary>
        /// This method is used to add the rows to the daattable of the corresponding input table
        /// </summary>
        public bool AddRow(string tableName, ArrayList rowData)
        {
            try
            {
                // The indexer throws for an unknown table name, so a missing table gives false,
                // not a new table.
                m_ResultsTables[tableName].AddRowData(rowData);
                return true;
            }
            catch(Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "ResultsKeeper : AddRow() -> ", ex);
                return false;
            }
        }
        /// <summary>
        /// This method is used to edit the rows to the daattable of the corresponding input table
        /// </summary>
        public bool EditRow(string tableName, ArrayList rowData, int index)
        {
            try
            {
                m_ResultsTables[tableName].EditRowData(rowData, index);
                return true;
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "ResultsKeeper : EditRow() -> ", ex);
                return false;
            }
        }
        /// <summary>
        /// This method is used to input the columnmetadata object for the corrresponding table
        /// </summary>
        public bool AddTableColumnMetaData(string tableName, ResultsColumnMetaData columMdata)
        {
            if (m_ResultsTables.ContainsKey(tableName))
            {
                // This adds to the table's metadata list without checking for duplicate columns.
                m_ResultsTables[tableName].ColumsMetaData.Add(columMdata);
                return true;
            }
            return false;
        }
        /// <summary>
        /// This method is used to interchange the rows in the datatable
        /// </summary>
        public bool Interchange(string tableName, int index1, int index2)
        {
            // Unlike AddRow, there is no try block, so an unknown name or a bad index throws to
            // the caller, and true is returned only when no exception occurs.
            m_ResultsTables[tableName].Interchange(index1, index2);
            return true;
            
        }
        
        /// <summary>
        /// This method is used to remove all the rows in the datatble
        /// </summary>
        public bool RemoveAll(string tableName, ArrayList rowData)
        {
            // An unknown table name throws KeyNotFoundException here and it is not caught.
            m_ResultsTables[tableName].RemoveAll(rowData);
            return true;

        }
        /// <summary>
        /// this method is used to remove the row of input index in the datatable
        /// </summary>
        public bool RemoveAt(string tableName, ArrayList rowData, int index)
        {
            // The index is passed on without a range check, so the table's own RemoveRowData
            // decides what happens when it is out of range.
            m_ResultsTables[tableName].RemoveRowData(rowData, index);
            return true;
        } 
        #endregion
    }
} 
