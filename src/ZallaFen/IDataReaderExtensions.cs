using System;
using System.Data;

namespace ZallaFen
{
    /// <summary>
    /// Class of helper methods for data readers
    /// </summary>
    public class IDataReaderExtensions
    {
        /// <summary>
        /// Check if the reader contains the desired column
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="columnIndex"></param>
        /// <returns></returns>
        public static bool ContainsColumn(IDataReader reader, int columnIndex)
        {
            // The indexer throws for an out-of-range position, so any exception means the column
            // is absent. A present column holding a database null still counts, since the reader
            // returns DBNull.Value rather than null.
            try { return reader[columnIndex] != null; }
            catch (Exception e) { return false; }
        }

        /// <summary>
        /// Check if the reader contains the desired column
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static bool ContainsColumn(IDataReader reader, string columnName)
        {
            // A missing name makes the indexer throw, which is reported as false; a column holding
            // a database null still returns true.
            try { return reader[columnName] != null; }
            catch (Exception e) { return false; }
        }

        /// <summary>
        /// Check if the reader contains a valid value
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool IsDBNull(IDataReader reader, string name)
        {
            // GetOrdinal throws for an unknown name, so check ContainsColumn first when the column
            // may be absent.
            return reader.IsDBNull(reader.GetOrdinal(name));
        }

        /// <summary>
        /// Parse the reader into a new datatable
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static DataTable ToDataTable(IDataReader reader)
        {
            DataTable dt = new DataTable();
            // Load reads the reader to the end of its result set, so the reader cannot be iterated
            // again afterwards.
            dt.Load(reader);
            return dt;
        }
    }
}
