/*
 * Maps each row of a DataTable onto a new T by copying column values into public properties whose
 * names match column names. The result holds one object per row, in row order. A null table gives
 * null, and a table with no rows gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Elvevo.Cloud.Comm
{
    /// <summary>
    /// 数据转换帮助
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ModelConvertHelper<T> where T : new()
    {
        /// <summary>
        /// 将DataTable格式
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static List<T> ConvertToModel(DataTable dt)
        {
            // 定义集合
            if (dt == null)
            {
                return null;
            }
            List<T> ts = new List<T>();
            // 获得此模型的类型
            foreach (DataRow dr in dt.Rows)
            {
                T t = new T();
                // 获得此模型的公共属性
                PropertyInfo[] propertys = t.GetType().GetProperties();

                for (int i = 0; i < propertys.Length; i++)
                {
                    PropertyInfo pi = propertys[i];

                    string tempName = pi.Name;

                    // A property with no matching column or no setter keeps the value new T() gave
                    // it.
                    if (dt.Columns.Contains(tempName) && pi.CanWrite)
                    {
                        // Apart from the date names below, values are assigned without conversion.
                        // A double from an Excel numeric cell written to an int property makes
                        // SetValue throw.
                        object value = dr[tempName];
                        // DBNull cells are skipped, so the property keeps its default.
                        if (value != DBNull.Value)
                        {
                            // Properties named CreateDate, ToDate or FromDate receive the cell's
                            // text form from ToString.
                            if (tempName.Equals("CreateDate") || tempName.Equals("ToDate") || tempName.Equals("FromDate")
                                || tempName.Equals("CreateDate") || tempName.Equals("CreateDate") || tempName.Equals("CreateDate")
                                || tempName.Equals("CreateDate") || tempName.Equals("CreateDate") || tempName.Equals("ToDate")
                                || tempName.Equals("CreateDate"))
                            {
                                pi.SetValue(t, value.ToString(), null);
                            }
                            else
                                pi.SetValue(t, value, null);
                        }
                    }
                }
                ts.Add(t);
            }
            return ts;
        }
    }
}
