/*
 * Scores how well columns match one kind of field, with a double per column name. Input can be a
 * whole table with chosen column names, or value and frequency pairs per column. It can also be
 * one column by name or index, or indexed raw values. IsMatch tests a single value, and GetInfo
 * describes the recognizer.
 */
using System.Collections.Generic;
using System.Data;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services
{
    /// <summary>
    /// WHONET的细菌数据字段识别器
    /// </summary>
    public interface IFieldRecognizer
    {
        FieldRecognizerInfo GetInfo();

        IDictionary<string, double> Recognize(DataTable table, string[] colNames);

        IDictionary<string, double> Recognize(IDictionary<string, IEnumerable<(string value, int frequency)>> valuesPerColumn);

        double RecognizeByColumnName(DataTable table, string colName);

        double RecognizeColumnIndex(DataTable table, int colIndex);

        double RecognizeValues(IEnumerable<(string value, int valIdx)> values);

        bool IsMatch(string value);
    }
}
