using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Data;
using System.IO;

namespace Elvevo.Cloud.Comm
{
    /// <summary>
    /// Excel读取帮助类
    /// </summary>
    public class ExcelHelper
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="file"></param>
        /// <param name="sheetName"></param>
        /// <returns></returns>
        public static DataTable ExcelToDataTable(Stream file, string sheetName)
        {
            try
            {
                // Only the xlsx format is opened here; any other format raises an error that the
                // catch turns into a null result.
                XSSFWorkbook workbook = new XSSFWorkbook(file);  //新建对象，打开Excel文件（excel2007 文件类型为XSSFWorkbook对象）
                ISheet sheet = null;
                DataTable data = new DataTable();
                // An unknown or empty sheet name falls back to the first sheet rather than
                // failing.
                if (!string.IsNullOrEmpty(sheetName))
                {
                    sheet = workbook.GetSheet(sheetName);
                    if (sheet == null) //如果没有找到指定的sheetName对应的sheet，则尝试获取第一个sheet
                    {
                        sheet = workbook.GetSheetAt(0);
                    }
                }
                else
                {
                    sheet = workbook.GetSheetAt(0);
                }
                // Row 0 is taken as the header row; every header cell present must hold text, or
                // StringCellValue throws and the whole read returns null. A missing header cell
                // gets a default column name.
                IRow firstRow = sheet.GetRow(0);
                int cellCount = firstRow.LastCellNum; //一行最后一个cell的编号 即总的列数

                for (int j = firstRow.FirstCellNum; j < cellCount; j++)
                {
                    data.Columns.Add(firstRow.GetCell(j)?.StringCellValue);
                }
                // Data starts one row after the first row; rows that do not exist in the sheet are
                // skipped, not added as blanks.
                for (int i = (sheet.FirstRowNum + 1); i <= sheet.LastRowNum; i++)
                {
                    IRow row = sheet.GetRow(i);
                    if (row == null)
                        continue;
                    DataRow dataRow = data.NewRow();
                    int icolIndex = 0;
                    // Cells are read over the header's columns, so each value lands under its own
                    // header; cells outside them are not read.
                    for (int j = firstRow.FirstCellNum, colsSize = cellCount; j < colsSize; j++, icolIndex++)
                    {
                        ICell cell = row.GetCell(j);
                        if (cell != null)
                        {
                            switch (cell.CellType)
                            {
                                case CellType.String:
                                    dataRow[icolIndex] = cell.StringCellValue;
                                    break;
                                case CellType.Numeric:
                                    dataRow[icolIndex] = cell.NumericCellValue;
                                    break;
                                case CellType.Boolean:
                                    dataRow[icolIndex] = cell.BooleanCellValue;
                                    break;
                                // Formula, blank and error cells are stored as an empty string.
                                default:
                                    dataRow[icolIndex] = "";
                                    break;
                            }
                        }
                    }
                    data.Rows.Add(dataRow);
                }

                return data;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as null, so callers must null-check the
                // result.
                Log.WriteLog("Excel读取错误", "Excel读取错误:" + ex.Message);
                return null;
            }
        }
    }
}
