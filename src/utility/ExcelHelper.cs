/*
 * Builds an .xlsx in memory with NPOI: a header row from the first row of columns, then every
 * JObject of every JArray in data, then an optional total row, all written by WriteRow using the
 * keys in the second row of columns. The workbook is saved under the temp directory and the path
 * is returned; nothing here deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace CydeDex.utility
{
    /// <summary>
    /// Excel 导出
    /// </summary>
    public static class ExcelHelper
    {
        /// <summary>
        /// 导出 .xlsx 到临时目录，返回文件完整路径
        /// </summary>
        /// <param name="data">数据行（JObject）数组</param>
        /// <param name="columns">第 0 行为表头，第 1 行为对应的 JSON 键，按位置对应</param>
        /// <param name="total">合计行，按相同的键取值；为 null 时不写</param>
        /// <param name="sheetName">工作表名</param>
        public static string Export(List<JArray> data, string[,] columns, JObject total, string sheetName)
        {
            // columns is a 2×N array: [0, i] is the header text and [1, i] the JSON key for column
            // i.
            int columnCount = columns.GetLength(1);
            IWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(sheetName);
            IRow header = sheet.CreateRow(0);
            for (int i = 0; i < columnCount; i++)
                header.CreateCell(i).SetCellValue(columns[0, i]);

            int rowIndex = 1;
            // The JArrays are written one after another with no gap, so row numbers continue
            // across them.
            foreach (JArray rows in data)
            {
                foreach (JToken row in rows)
                    WriteRow(sheet.CreateRow(rowIndex++), row as JObject, columns);
            }
            if (total != null)
            {
                IRow totalRow = sheet.CreateRow(rowIndex);
                WriteRow(totalRow, total, columns);
                // Only a missing key yields null here; a key present with a JSON null value gives
                // a null JValue, and the label is not written.
                if (total[columns[1, 0]] == null)
                    totalRow.GetCell(0).SetCellValue("合计");
            }

            // The Guid part keeps repeated exports with the same sheetName from overwriting each
            // other.
            string path = Path.Combine(Path.GetTempPath(), sheetName + "_" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(fs);
            }
            return path;
        }

        /// <summary>
        /// 按第 1 行的键写一行；能解析为数字的写为数值单元格
        /// </summary>
        private static void WriteRow(IRow row, JObject json, string[,] columns)
        {
            for (int i = 0; i < columns.GetLength(1); i++)
            {
                // A token that is not a JObject, and a missing key, both give an empty cell.
                JToken token = json == null ? null : json[columns[1, i]];
                string text = token == null ? "" : token.ToString();
                decimal number;
                ICell cell = row.CreateCell(i);
                // Any text that parses as a number becomes a numeric cell, so "00123" is stored as
                // 123 and loses its leading zeros.
                if (decimal.TryParse(text, out number))
                    cell.SetCellValue((double)number);
                else
                    cell.SetCellValue(text);
            }
        }
    }
}
