/*
 * Static utilities over System.Data tables and data sets, with no state beyond three static
 * defaults. Export methods write a data set or table as indented XML to a file, or as
 * separator-delimited text to a stream or file. The selection helpers add a non-null boolean
 * column and set or flip it on each row. Two byte formats are produced: Serialize* writes XML with
 * inline schema and pairs with Deserialize*, while the chain DataSetToBuf, CompressToStream and
 * CompressToBuf or CompressToFile gzips schema-less XML, which DecompressFromFile,
 * DecompressFromBuf and DecompressFromStream undo in reverse. DataTableToCrossTable pivots
 * category/item/amount rows into one row per category.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Lanrevex.Data
{
    /// <summary>
    /// <see cref="DataSet"/> 操作辅助类。
    /// </summary>
    public class DataSetHelper
    {
        #region 对 SpreadSheet 支持的代码

        /// <summary>
        /// The column name that the one-argument overloads of DataTableAddSelectedCol,
        /// DataTableSelectAll, DataTableDeSelectAll and DataTableInvertSelect pass on.
        /// </summary>
        private static string DefaultSelectedColName = "Selected";
        /// <summary>
        /// The caption DataTableAddSelectedCol gives each column it creates, whatever name is
        /// passed.
        /// </summary>
        private static string DefaultSelectedColCaption = "选择";
        /// <summary>
        /// Byte size of each chunk read from the GZipStream in DecompressFromStream. It bounds the
        /// read buffer, not the amount of data.
        /// </summary>
        private static int _defaultBufferSize = 8192;


        #endregion 对 SpreadSheet 支持的代码

        #region 新的导出相关函数

        /// <summary>
        /// 将数据集内容保存到 Xml 文件。
        /// </summary>
        /// <param name="aDataSet">数据集对象</param>
        /// <param name="aFileName">Xml 文件名</param>
        /// <param name="aEncoding">文件编码方式</param>
        /// <param name="aWithSchema">是否包含数据模式</param>
        public static void SaveDataSetToXmlFile(DataSet aDataSet, string aFileName, Encoding aEncoding, bool aWithSchema)
        {
            // A null encoding falls back to Encoding.Default, the platform default, which the
            // shorter overloads also pass.
            if (aEncoding == null)
                aEncoding = Encoding.Default;

            // The writer creates or overwrites aFileName, and WriteStartDocument declares the
            // encoding passed here.
            XmlTextWriter w = new XmlTextWriter(aFileName, aEncoding);
            try
            {
                w.Formatting = Formatting.Indented;
                // The XML declaration is written before DataSet.WriteXml so that it stays the
                // first thing in the file.
                w.WriteStartDocument();

                // WriteSchema puts an inline XSD before the data so a reader can restore column
                // types and relations; IgnoreSchema writes the data only.
                if (aWithSchema)
                    aDataSet.WriteXml(w, XmlWriteMode.WriteSchema);
                else
                    aDataSet.WriteXml(w, XmlWriteMode.IgnoreSchema);
                w.Flush();
            }
            finally
            {
                // Closing in finally releases the file even when WriteXml throws, but a partly
                // written file is left on disk.
                w.Close();
            }
        }

        /// <summary>
        /// 将数据集内容保存到 Xml 文件，并包含数据模式。
        /// </summary>
        /// <param name="aDataSet">数据集对象</param>
        /// <param name="aFileName">Xml 文件名</param>
        /// <param name="aEncoding">文件编码方式</param>
        public static void SaveDataSetToXmlFile(DataSet aDataSet, string aFileName, Encoding aEncoding)
        {
            SaveDataSetToXmlFile(aDataSet, aFileName, aEncoding, true);
        }

        /// <summary>
        /// 将数据集内容保存到 Xml 文件，采用默认编码方式。
        /// </summary>
        /// <param name="aDataSet">数据集对象</param>
        /// <param name="aFileName">Xml 文件名</param>
        /// <param name="aWithSchema">是否包含数据模式</param>
        public static void SaveDataSetToXmlFile(DataSet aDataSet, string aFileName, bool aWithSchema)
        {
            SaveDataSetToXmlFile(aDataSet, aFileName, Encoding.Default, aWithSchema);
        }

        /// <summary>
        /// 将数据集内容保存到 Xml 文件，采用默认编码方式，并包含数据模式。
        /// </summary>
        /// <param name="aDataSet">数据集对象</param>
        /// <param name="aFileName">Xml 文件名</param>
        public static void SaveDataSetToXmlFile(DataSet aDataSet, string aFileName)
        {
            SaveDataSetToXmlFile(aDataSet, aFileName, Encoding.Default, true);
        }

        /// <summary>
        /// 将数据表中的记录保存到 Xml 文件。
        /// </summary>
        /// <param name="aTable">数据表对象</param>
        /// <param name="aFileName">Xml 文件名</param>
        /// <param name="aEncoding">文件编码方式</param>
        /// <param name="aWithSchema">是否包含数据模式</param>
        /// <param name="aDataSetName">要创建的数据集名</param>
        public static void SaveDataTableToXmlFile(DataTable aTable, string aFileName, Encoding aEncoding, bool aWithSchema, string aDataSetName)
        {
            //如果数据表对象已属于另外一个数据集对象，则对其进行克隆
            DataSet ds = aTable.DataSet;
            // A DataTable can belong to only one DataSet, and Tables.Add throws for a table that
            // already has one, so an owned table is copied with its rows. An unowned table is
            // added itself and then belongs to this new DataSet, so a second call with the same
            // table takes the copy branch.
            DataSet myDataSet = new DataSet(aDataSetName);
            if (ds == null)
                myDataSet.Tables.Add(aTable);
            else
                myDataSet.Tables.Add(aTable.Copy());

            // aDataSetName becomes the root element of the XML; the overloads without a name use
            // "EmptyDataSet".
            SaveDataSetToXmlFile(myDataSet, aFileName, aEncoding, aWithSchema);
        }

        /// <summary>
        /// 将数据表中的记录保存到 Xml 文件，并包含本身数据模式。
        /// </summary>
        /// <param name="aTable">数据表对象</param>
        /// <param name="aFileName">Xml 文件名</param>
        /// <param name="aEncoding">文件编码方式</param>
        /// <param name="aWithSchema">是否包含数据模式</param>
        public static void SaveDataTableToXmlFile(DataTable aTable, string aFileName, Encoding aEncoding, bool aWithSchema)
        {
            SaveDataTableToXmlFile(aTable, aFileName, aEncoding, aWithSchema, "EmptyDataSet");
        }

        /// <summary>
        /// 将数据表中的记录保存到 Xml 文件，保持数据模式。
        /// </summary>
        /// <param name="aTable">数据表对象</param>
        /// <param name="aFileName">Xml 文件名</param>
        /// <param name="aEncoding">文件编码方式</param>
        /// <param name="aDataSetName">要创建的数据集名</param>
        public static void SaveDataTableToXmlFile(DataTable aTable, string aFileName, Encoding aEncoding, string aDataSetName)
        {
            SaveDataTableToXmlFile(aTable, aFileName, aEncoding, true, aDataSetName);
        }

        /// <summary>
        /// 将数据表中的记录保存到 Xml 文件，保持数据模式，默认数据集名为 EmptyDataSet。
        /// </summary>
        /// <param name="aTable">数据表对象</param>
        /// <param name="aFileName">Xml 文件名</param>
        /// <param name="aEncoding">文件编码方式</param>
        public static void SaveDataTableToXmlFile(DataTable aTable, string aFileName, Encoding aEncoding)
        {
            SaveDataTableToXmlFile(aTable, aFileName, aEncoding, true, "EmptyDataSet");
        }

        /// <summary>
        /// 将数据表中的记录保存到 Xml 文件，采用系统默认编码，
        /// 保持数据模式，默认数据集名为 EmptyDataSet。
        /// </summary>
        /// <param name="aTable">数据表对象</param>
        /// <param name="aFileName">Xml 文件名</param>
        public static void SaveDataTableToXmlFile(DataTable aTable, string aFileName)
        {
            SaveDataTableToXmlFile(aTable, aFileName, Encoding.Default, true, "EmptyDataSet");
        }

        /// <summary>
        /// 将采用制表符作为分割符，带标题，可使用 Excel 软件打开的数据文件
        /// </summary>
        public static void ExportToCsv(DataTable aTable, Stream aStream, char aSpliter, bool aWithHeader)
        {
            // Each line is built by appending every value followed by aSpliter and then removing
            // the last character. For example, the values 1, "a" and null with ',' build "1,a,,"
            // and write "1,a,".
            string LineString = string.Empty;
            // Closing this writer in finally also closes aStream, so callers cannot keep writing
            // to the stream after the export.
            StreamWriter sw = new StreamWriter(aStream, Encoding.Default, 8192);
            try
            {
                //写表头
                if (aWithHeader)
                {
                    // The header uses Caption, which equals ColumnName unless a caption was set.
                    foreach (DataColumn c in aTable.Columns)
                    {
                        LineString += c.Caption + aSpliter;
                    }
                    // With no columns the line is empty and Remove(-1) throws
                    // ArgumentOutOfRangeException, so the table needs at least one column.
                    sw.WriteLine(LineString.Remove(LineString.Length - 1));
                }

                //写数据
                foreach (DataRow r in aTable.Rows)
                {
                    LineString = string.Empty;
                    // ItemArray follows column order, so each data line lines up with the header.
                    foreach (object o in r.ItemArray)
                    {

                        // Null and DBNull both become an empty field between separators.
                        if (o == null || o == DBNull.Value)
                        {
                            LineString += aSpliter;
                        }
                        else
                        {
                            // ToString uses the current culture, so numbers and dates follow the
                            // machine's format settings.
                            LineString += o.ToString() + aSpliter;
                        }
                    }
                    sw.WriteLine(LineString.Remove(LineString.Length - 1));
                }
                sw.Flush();
            }
            finally
            {
                sw.Close();
                sw.Dispose();
            }
        }

        /// <summary>
        /// Defaults to writing a header row.
        /// </summary>
        public static void ExportToCsv(DataTable aTable, Stream aStream, char aSpliter)
        {
            ExportToCsv(aTable, aStream, aSpliter, true);
        }

        /// <summary>
        /// Defaults to a tab separator and a header row.
        /// </summary>
        public static void ExportToCsv(DataTable aTable, Stream aStream)
        {
            ExportToCsv(aTable, aStream, '\t', true);
        }

        //导出为字符分割的文件，csv
        public static void ExportToCsv(DataTable aTable, string aFileName, char aSpliter, bool aWithHeader)
        {
            // FileMode.Create truncates an existing file. The inner call already closes the
            // stream, so closing it again here has no further effect.
            FileStream fs = new FileStream(aFileName, FileMode.Create);
            try
            {
                ExportToCsv(aTable, fs, aSpliter, aWithHeader);
            }
            finally
            {
                fs.Close();
                fs.Dispose();
            }
        }

        public static void ExportToCsv(DataTable aTable, string aFileName, char aSpliter)
        {
            ExportToCsv(aTable, aFileName, aSpliter, true);
        }

        public static void ExportToCsv(DataTable aTable, string aFileName)
        {
            ExportToCsv(aTable, aFileName, '\t', true);
        }

        /// <summary>
        /// 为目标表增加显示行选择的字段
        /// </summary>
        /// <param name="aTable">目标表</param>
        /// <param name="aColName">要增加的选择字段名</param>
        public static void DataTableAddSelectedCol(DataTable aTable, string aColName)
        {
            // The column is Boolean, non-null and defaults to false. Rows already in the table and
            // rows added later therefore start unselected, and the inverting cast never meets
            // DBNull.
            DataColumn c = new DataColumn(aColName, typeof(System.Boolean));
            c.Caption = DefaultSelectedColCaption;
            c.DefaultValue = false;
            c.AllowDBNull = false;
            // Adding a name already used in the table throws DuplicateNameException.
            aTable.Columns.Add(c);
        }

        /// <summary>
        /// 为目标表增加显示行选择的字段,字段名为默认的行选择字段
        /// </summary>
        /// <param name="aTable">目标表</param>
        public static void DataTableAddSelectedCol(DataTable aTable)
        {
            DataTableAddSelectedCol(aTable, DefaultSelectedColName);
        }

        /// <summary>
        /// 使目标表全选
        /// </summary>
        /// <param name="aTable">目标表</param>
        /// <param name="aSelectedColName">行选择列</param>
        public static void DataTableSelectAll(DataTable aTable, string aSelectedColName)
        {
            foreach (DataRow r in aTable.Rows)
            {
                // Writing through the indexer changes unchanged rows to RowState Modified, which a
                // later adapter Update would see.
                r[aSelectedColName] = true;
            }
        }

        /// <summary>
        /// 使目标表全选
        /// </summary>
        /// <param name="aTable">目标表</param>
        public static void DataTableSelectAll(DataTable aTable)
        {
            DataTableSelectAll(aTable, DefaultSelectedColName);
        }

        /// <summary>
        /// 使目标表全不选
        /// </summary>
        /// <param name="aTable">目标表</param>
        /// <param name="aSelectedColName">行选择列</param>
        public static void DataTableDeSelectAll(DataTable aTable, string aSelectedColName)
        {
            foreach (DataRow r in aTable.Rows)
            {
                r[aSelectedColName] = false;
            }
        }

        /// <summary>
        /// 使目标表全不选
        /// </summary>
        /// <param name="aTable">目标表</param>
        public static void DataTableDeSelectAll(DataTable aTable)
        {
            DataTableDeSelectAll(aTable, DefaultSelectedColName);
        }

        /// <summary>
        /// 使目标表反选
        /// </summary>
        /// <param name="aTable">目标表</param>
        /// <param name="aSelectedColName">行选择列</param>
        public static void DataTableInvertSelect(DataTable aTable, string aSelectedColName)
        {
            foreach (DataRow r in aTable.Rows)
            {
                // The (bool) cast throws InvalidCastException on DBNull, which columns created by
                // DataTableAddSelectedCol cannot hold.
                r[aSelectedColName] = !(bool)r[aSelectedColName];
            }
        }

        /// <summary>
        /// 使目标表反选
        /// </summary>
        /// <param name="aTable">目标表</param>
        public static void DataTableInvertSelect(DataTable aTable)
        {
            DataTableInvertSelect(aTable, DefaultSelectedColName);
        }

        #endregion 新的导出相关函数

        #region 序列化相关函数

        /// <summary>
        /// 将数据表对象转换为二进制缓冲区
        /// </summary>
        /// <param name="aTable">需要转换的数据表对象</param>
        /// <param name="aBuf">转换后的缓冲区</param>
        public static void SerializeDataTable(DataTable aTable, ref byte[] aBuf)
        {
            // aBuf is cleared first, so if WriteXml throws, the caller's array is already null.
            aBuf = null;
            aTable.RemotingFormat = SerializationFormat.Binary;
            using (MemoryStream buf = new MemoryStream())
            {
                string tableName = aTable.TableName;
                // DataTable.WriteXml throws for a table with an empty TableName, so the temporary
                // name "Table" is used and the original name, even null or empty, is restored in
                // finally.
                if (string.IsNullOrEmpty(tableName))
                    aTable.TableName = "Table";
                try
                {
                    // The output is XML with an inline schema, which DeserializeDataTable needs to
                    // rebuild the columns without a prior schema.
                    aTable.WriteXml(buf, XmlWriteMode.WriteSchema);
                }
                finally
                {
                    aTable.TableName = tableName;
                }
                aBuf = buf.ToArray();
                buf.Close();
            }
        }

        /// <summary>
        /// 将数据集对象转换为二进制缓冲区
        /// </summary>
        /// <param name="aDataSet">需要转换的数据集对象</param>
        /// <param name="aBuf">转换后的数据缓冲区</param>
        public static void SerializeDataSet(DataSet aDataSet, ref byte[] aBuf)
        {
            aBuf = null;
            aDataSet.RemotingFormat = SerializationFormat.Binary;
            using (MemoryStream buf = new MemoryStream())
            {
                // Uses the same format as SerializeDataTable but for a whole DataSet, so relations
                // and constraints are written in the schema too.
                aDataSet.WriteXml(buf, XmlWriteMode.WriteSchema);
                aBuf = buf.ToArray();
                buf.Close();
            }
        }

        /// <summary>
        /// 将二进制缓冲区还原为数据表对象
        /// </summary>
        /// <param name="aBuf">需要回原的二进制缓冲区</param>
        /// <param name="aTable">回原后的数据表对象</param>
        public static void DeserializeDataTable(byte[] aBuf, ref DataTable aTable)
        {
            using (MemoryStream buf = new MemoryStream(aBuf))
            {
                // The table is filled first and only then assigned, so the caller's reference is
                // replaced only on success.
                DataTable table = new DataTable();
                // ReadXml on a DataTable relies on the inline schema that SerializeDataTable
                // writes; an originally unnamed table comes back named "Table".
                table.ReadXml(buf);
                aTable = table;
                buf.Close();
            }
        }

        /// <summary>
        /// 将二进制缓冲区还原为数据集对象
        /// </summary>
        /// <param name="aBuf">需要回原的二进制缓冲区</param>
        /// <param name="aDataSet">回原后的数据集对象</param>
        public static void DeserializeDataSet(byte[] aBuf, ref DataSet aDataSet)
        {
            using (MemoryStream buf = new MemoryStream(aBuf))
            {
                DataSet dataSet = new DataSet();
                // ReadSchema builds tables from the inline schema before loading rows. The new
                // data set replaces the caller's reference only after loading succeeds.
                dataSet.ReadXml(buf, XmlReadMode.ReadSchema);
                aDataSet = dataSet;
                buf.Close();
            }
        }
        #endregion 序列化相关函数

        #region 压缩相关函数

        /// <summary>
        /// 将数据集对象转换为二进制缓冲区
        /// </summary>
        /// <param name="aDataSet">需要转换的数据集对象</param>
        public static byte[] DataSetToBuf(DataSet aDataSet)
        {
            MemoryStream stream = new MemoryStream();
            try
            {
                // WriteXml without a mode writes data only, with no schema. The compressed form
                // therefore carries values as text, and the reading side relies on the destination
                // schema or on inference.
                aDataSet.WriteXml(stream);
                return stream.ToArray();
            }
            finally
            {
                stream.Close();
                stream.Dispose();
                // Forces a full garbage collection after every call.
                GC.Collect();
            }
        }

        /// <summary>
        /// 将数据集压缩后放到指定的文件
        /// </summary>
        /// <param name="aDataSet">需要压缩的数据集对象</param>
        /// <param name="aFileName">压缩后保存的文件的名称</param>
        /// <returns>返回压缩后文件的大小</returns>
        public static long CompressToFile(DataSet aDataSet, string aFileName)
        {
            // An existing file is deleted first, because FileMode.CreateNew below throws if the
            // file exists.
            if (File.Exists(aFileName))
                File.Delete(aFileName);

            FileStream fileOut = new FileStream(aFileName, FileMode.CreateNew);
            try
            {
                //使用 GZipStream 对象压缩
                byte[] buffer = CompressToBuf(aDataSet);
                // The whole gzip image is built in memory before writing, so peak memory holds
                // both the XML and its compressed copy.
                fileOut.Write(buffer, 0, buffer.Length);
                fileOut.Flush();
                buffer = null;
                // After the write, Length is the compressed byte count, and that count is
                // returned.
                return fileOut.Length;
            }
            finally
            {
                fileOut.Close();
                fileOut.Dispose();
                GC.Collect();
            }
        }

        /// <summary>
        /// 将数据集转换为压缩后的内存流
        /// </summary>
        /// <param name="aDataSet">需转换的数据集</param>
        public static MemoryStream CompressToStream(DataSet aDataSet)
        {
            // The uncompressed XML bytes from DataSetToBuf are compressed in a single Write.
            byte[] buffer = DataSetToBuf(aDataSet);
            MemoryStream streamMemory = new MemoryStream();
            // With leaveOpen set to true, closing the GZipStream writes the gzip trailer without
            // closing streamMemory, which is returned to the caller.
            GZipStream streamZip = new GZipStream(streamMemory, CompressionMode.Compress, true);
            try
            {
                streamZip.Write(buffer, 0, buffer.Length);
            }
            finally
            {
                // The gzip data is complete only after this Close, so streamMemory is read
                // afterwards.
                streamZip.Close();
                streamZip.Dispose();
                GC.Collect();
            }
            // Rewinding lets the returned stream be read from its first byte, as
            // DecompressFromStream expects. The caller owns and disposes it.
            streamMemory.Position = 0;
            return streamMemory;
        }

        /// <summary>
        /// 将数据集转换为压缩后的缓冲区
        /// </summary>
        /// <param name="aDataSet">需转换的数据集</param>
        public static byte[] CompressToBuf(DataSet aDataSet)
        {
            MemoryStream stream = CompressToStream(aDataSet);
            try
            {
                // ToArray copies the whole buffer whatever the stream's Position is.
                return stream.ToArray();
            }
            finally
            {
                stream.Close();
                stream.Dispose();
                GC.Collect();
            }
        }

        /// <summary>
        /// 将制定压缩后的文件读入到指定的数据集
        /// </summary>
        /// <param name="aFileName">要读取的文件的名称</param>
        /// <param name="aDestDataSet">用于保存数据的数据集</param>
        public static void DecompressFromFile(string aFileName, DataSet aDestDataSet)
        {
            // A missing file returns without error and leaves aDestDataSet unchanged.
            if (!File.Exists(aFileName))
                return;

            FileStream fileIn = new FileStream(aFileName, FileMode.Open);
            try
            {
                //读压缩文件
                byte[] buffer = new byte[fileIn.Length];
                // The buffer is sized to the whole file and filled by a single Read call.
                fileIn.Read(buffer, 0, buffer.Length);

                // Note the argument order: data set first, compressed bytes second.
                DecompressFromBuf(aDestDataSet, buffer);
            }
            finally
            {
                fileIn.Close();
                fileIn.Dispose();
            }
        }

        /// <summary>
        /// 将压缩的内存流解压缩到数据集
        /// </summary>
        public static void DecompressFromStream(DataSet aResultDataSet, MemoryStream aStream)
        {
            // Decompression starts at aStream's current position, which is why CompressToStream
            // rewinds. leaveOpen set to true keeps aStream open for the caller to dispose.
            GZipStream streamZip = new GZipStream(aStream, CompressionMode.Decompress, true);
            try
            {
                //读压缩文件
                byte[] buffer = new byte[_defaultBufferSize];
                MemoryStream memory = new MemoryStream();
                try
                {
                    int readBytes;
                    do
                    {
                        // Read returns 0 only at the end of the decompressed data, which ends the
                        // loop. Each chunk holds at most _defaultBufferSize bytes.
                        readBytes = streamZip.Read(buffer, 0, buffer.Length);
                        if (readBytes > 0)
                            memory.Write(buffer, 0, readBytes);
                    } while (readBytes > 0);
                    // The collected XML is rewound because ReadXml would otherwise start reading
                    // at its end.
                    memory.Position = 0;
                    // ReadXml merges into the given data set. Existing tables and schema are used,
                    // and missing ones are inferred from the XML with string columns.
                    aResultDataSet.ReadXml(memory);
                }
                finally
                {
                    memory.Close();
                    memory.Dispose();
                }
            }
            finally
            {
                streamZip.Close();
                streamZip.Dispose();
                GC.Collect();
            }
        }

        /// <summary>
        /// 将压缩的缓冲区解压缩到数据集
        /// </summary>
        public static void DecompressFromBuf(DataSet aResultDataSet, byte[] aBuffer)
        {
            // The buffer is read from position 0, so it must begin with the gzip header written by
            // CompressToBuf or CompressToFile.
            MemoryStream streamMemory = new MemoryStream(aBuffer);
            try
            {
                //读压缩文件
                DecompressFromStream(aResultDataSet, streamMemory);
            }
            finally
            {
                streamMemory.Close();
                streamMemory.Dispose();
                GC.Collect();
            }
        }
        #endregion 压缩相关函数

        #region 交叉表转换

        /// <summary>
        /// 数据集间报表传换
        /// </summary>
        /// <param name="aSource">原始数据集</param>
        /// <param name="aItemDict">列项目字典</param>
        /// <returns>转换后的数据集</returns>
        public static DataTable DataTableToCrossTable(DataTable aSource, DataTable aItemDict,
            string aCategoryCodeFieldName, string aCategoryNameFieldName, string aItemIdFieldName,
            string aItemNameFieldName, string aTotalFieldName)
        {
            // Each value column is named "V" plus the item id, so item ids must be unique in
            // aItemDict, and every item id in the source must appear there.
            string valueColPrefix = "V";    //数据列名前缀
            string category_name_name = "CategoryName";
            string total_name = "Total";

            DataTable dt = new DataTable();
            // Column 0 holds the category name, and targ_dr[0] below depends on it staying first.
            dt.Columns.Add(category_name_name, typeof(string));

            //增加数据列
            foreach (DataRow item_dr in aItemDict.Rows)
            {
                // For example, dictionary rows (3, "Apples") and (7, "Pears") give the columns
                // CategoryName, V3, V7 and Total. A repeated id throws DuplicateNameException.
                DataColumn c = dt.Columns.Add(valueColPrefix + item_dr[aItemIdFieldName], typeof(double));
                // The item name goes into Caption for display; the column itself is keyed by id.
                c.Caption = item_dr[aItemNameFieldName].ToString();
                // The default of 0 fills the cells of items a category never receives.
                c.DefaultValue = 0;
            }

            // Total has no default; it is set when each category row is created.
            dt.Columns.Add(total_name, typeof(double));

            // Maps each category code to its output row, so each code yields one row, in
            // first-seen order.
            Dictionary<string, DataRow> hashDict = new Dictionary<string, DataRow>();
            foreach (DataRow dr in aSource.Rows)
            {
                string category_code = dr[aCategoryCodeFieldName].ToString();
                string category_name = dr[aCategoryNameFieldName].ToString();
                // aItemIdFieldName is read both from aItemDict above and from aSource here, so
                // both tables must use that field name.
                string item_id = dr[aItemIdFieldName].ToString();
                string item_name = dr[aItemNameFieldName].ToString();
                double item_total = Convert.ToDouble(dr[aTotalFieldName]);

                DataRow targ_dr;
                // For example, the source rows (C1, North, 3, 10), (C1, North, 7, 5) and (C1,
                // North, 3, 2) give one row North with V3 = 12, V7 = 5 and Total = 17.
                if (!hashDict.TryGetValue(category_code, out targ_dr))
                {
                    targ_dr = dt.NewRow();
                    // The name comes from the first row seen for a code; later rows with the same
                    // code but another name do not change it.
                    targ_dr[0] = category_name;
                    // An item id missing from aItemDict has no column, so the indexer throws
                    // ArgumentException.
                    targ_dr[valueColPrefix + item_id] = item_total;
                    targ_dr[total_name] = item_total;
                    hashDict.Add(category_code, targ_dr);

                    dt.Rows.Add(targ_dr);
                }
                else
                {
                    // Adds onto the existing cell, which is 0 by default for an item first seen in
                    // a later row.
                    targ_dr[valueColPrefix + item_id] = Convert.ToDouble(targ_dr[valueColPrefix + item_id]) + item_total;
                    targ_dr[total_name] = Convert.ToDouble(targ_dr[total_name]) + item_total;
                }
            }
            return dt;
        }

        /// <summary>
        /// 数据集间报表传换
        /// </summary>
        public static DataTable DataTableToCrossTable(DataTable aSource, DataTable aItemDict,
            string aCategoryCodeFieldName, string aCategoryNameFieldName, string aItemIdFieldName,
            string aItemNameFieldName)
        {
            return DataTableToCrossTable(aSource, aItemDict, aCategoryCodeFieldName, aCategoryNameFieldName,
                aItemIdFieldName, aItemNameFieldName, "Total");
        }

        /// <summary>
        /// Defaults the item field names to "ItemId" and "ItemName".
        /// </summary>
        public static DataTable DataTableToCrossTable(DataTable aSource, DataTable aItemDict,
            string aCategoryCodeFieldName, string aCategoryNameFieldName, string aTotalFieldName)
        {
            return DataTableToCrossTable(aSource, aItemDict, aCategoryCodeFieldName, aCategoryNameFieldName,
                "ItemId", "ItemName", aTotalFieldName);
        }

        public static DataTable DataTableToCrossTable(DataTable aSource, DataTable aItemDict,
            string aCategoryCodeFieldName, string aCategoryNameFieldName)
        {
            return DataTableToCrossTable(aSource, aItemDict, aCategoryCodeFieldName, aCategoryNameFieldName,
                "ItemId", "ItemName", "Total");
        }

        /// <summary>
        /// 数据集间报表传换
        /// </summary>
        /// <param name="aSource">原始数据集</param>
        /// <param name="aItemDict">列项目字典</param>
        /// <returns>转换后的数据集</returns>
        public static DataTable DataTableToCrossTable(DataTable aSource, DataTable aItemDict, string aTotalFieldName)
        {
            return DataTableToCrossTable(aSource, aItemDict, "CategoryCode", "CategoryName", "ItemId", "ItemName",
                aTotalFieldName);
        }

        /// <summary>
        /// 数据集间报表传换
        /// </summary>
        /// <param name="aSource">原始数据集</param>
        /// <param name="aItemDict">列项目字典</param>
        /// <returns>转换后的数据集</returns>
        public static DataTable DataTableToCrossTable(DataTable aSource, DataTable aItemDict)
        {
            return DataTableToCrossTable(aSource, aItemDict, "CategoryCode", "CategoryName", "ItemId", "ItemName", "Total");
        }


        #endregion 交叉表转换

        #region 其它

        public static bool TableExists(DataSet aDataSet, string aTableName)
        {
            for (int i = 0; i < aDataSet.Tables.Count; i++)
            {
                // Compares names with ==, an exact case-sensitive match, unlike
                // DataTableCollection.Contains, which can also match a name differing only in
                // case.
                if (aTableName == aDataSet.Tables[i].TableName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 设置数据表中的数据字段（Column）是否允许为空
        /// </summary>
        /// <param name="aTable">数据表</param>
        public static void DataTableSetColumnsAllowDBNull(DataTable aTable, bool aValue)
        {
            foreach (DataColumn c in aTable.Columns)
            {
                // Setting false on a column that already holds DBNull values throws DataException.
                c.AllowDBNull = aValue;
            }
        }

        /// <summary>
        /// 是数据表中的数据字段（Column）只读
        /// </summary>
        /// <param name="aTable">数据表</param>
        public static void DataTableSetColumnsReadOnly(DataTable aTable, bool aValue)
        {
            foreach (DataColumn c in aTable.Columns)
            {
                c.ReadOnly = aValue;
            }
        }

        /// <summary>
        /// 结束数据集中所有的数据表状态的编辑
        /// </summary>
        /// <param name="aDataSet">数据集</param>
        public static void EndEdit(DataSet aDataSet)
        {
            foreach (DataTable table in aDataSet.Tables)
            {
                // Delegates per table, so EndEdit is called on every row of every table in the
                // set.
                EndEdit(table);
            }
        }

        /// <summary>
        /// 结束数据表中所有的行状态的编辑
        /// </summary>
        /// <param name="aTable">数据表</param>
        public static void EndEdit(DataTable aTable)
        {
            foreach (DataRow r in aTable.Rows)
            {
                // EndEdit commits a pending BeginEdit on the row and does nothing for a row not
                // being edited. A constraint exception stops the loop with earlier rows already
                // committed.
                r.EndEdit();
            }
        }

        #endregion 其它
    }
}
