using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

namespace SQLiteTool
{
    /// <summary>
    /// Maps a field to a column whose name differs from the field name.
    /// </summary>
    public class SQLColumnName : Attribute
    {
        public SQLColumnName(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }

    public static class Utility
    {
        /// <summary>
        /// Runs the query and builds one T per result row by setting fields through reflection.
        /// Non-public and static fields are matched too.
        /// </summary>
        public static List<T> Get<T>(string sql) where T : class, new()
        {
            var ret = new List<T>();

            SQLiteWrapper db = SQLiteWrapper.GetInstance;
            List<Dictionary<string, object>> list;
            int count = db.SelectQuery(sql, out list);

            string name = string.Empty;

            System.Type type = typeof(T);
            FieldInfo[] fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);

            foreach (Dictionary<string, object> row in list)
            {
                T data = new T();

                // Get instance fields.
                foreach (FieldInfo field in fields)
                {
                    var attributes = Attribute.GetCustomAttributes(field);
                    SQLColumnName att = attributes.FirstOrDefault(x => x is SQLColumnName) as SQLColumnName;

                    object rowdata = null;

                    // The attribute's column name is tried first. The field name is the fallback
                    // when that column is missing or holds null.
                    if (att != null && row.ContainsKey(att.Name))
                        rowdata = row[att.Name];

                    // 属性名でもチェック
                    if (rowdata == null && row.ContainsKey(field.Name))
                        rowdata = row[field.Name];

                    // A missing column or a null value leaves the field at its default.
                    if (rowdata != null)
                    {
                        System.Type dataType = field.FieldType;

                        //型毎にデータを取得する
                        if (dataType == typeof(string))
                        {
                            string value = Convert.ToString(rowdata);
                            field.SetValue(data, value);
                        }
                        else if (dataType == typeof(int))
                        {
                            // Only int falls back to 0 on a bad value. The other numeric
                            // conversions below throw FormatException or OverflowException.
                            try
                            {
                                int value = Convert.ToInt32(rowdata);
                                field.SetValue(data, value);
                            }
                            catch
                            {
                                field.SetValue(data, 0);
                            }
                        }
                        else if (dataType == typeof(float))
                        {
                            float value = Convert.ToSingle(rowdata);
                            field.SetValue(data, value);
                        }
                        else if (dataType == typeof(double))
                        {
                            double value = Convert.ToDouble(rowdata);
                            field.SetValue(data, value);
                        }
                        else if (dataType == typeof(long))
                        {
                            long value = Convert.ToInt64(rowdata);
                            field.SetValue(data, value);
                        }
                        else if (dataType == typeof(short))
                        {
                            short value = Convert.ToInt16(rowdata);
                            field.SetValue(data, value);
                        }
                        else if (dataType == typeof(bool))
                        {
                            // A string converts only from "True" or "False" (any case). A number
                            // converts as true when nonzero.
                            bool value = Convert.ToBoolean(rowdata);
                            field.SetValue(data, value);
                        }
                        else if (dataType == typeof(DateTime?))
                        {
                            try
                            {
                                // An unparsable date is stored as null.
                                DateTime? value = DateTime.Parse(Convert.ToString(rowdata));
                                field.SetValue(data, value);
                            }
                            catch
                            {
                                field.SetValue(data, null);
                            }
                        }
                        else
                        {
                            // The raw value is assigned, so the field type must match it exactly
                            // or SetValue throws.
                            field.SetValue(data, rowdata);
                        }
                    }
                }

                ret.Add(data);
            }

            return ret;
        }

        /// <summary>
        /// Returns the raw rows and discards the row count.
        /// </summary>
        public static List<Dictionary<string, object>> GetDictionary(string sql)
        {
            SQLiteWrapper db = SQLiteWrapper.GetInstance;
            List<Dictionary<string, object>> list;
            int count = db.SelectQuery(sql, out list);
            return list;
        }

        static void DropTable(string tableName)
        {
            // tableName is placed into the SQL as is, so it must be a valid identifier.
            string query = string.Format("DROP TABLE IF EXISTS {0}", tableName);
            SQLiteWrapper.GetInstance.ExecuteNonQuery(query);
        }

        static void CreateTable(string tableName, List<string> columns)
        {
            // Columns get no declared type. Example: ["id", "name"] gives CREATE TABLE t(id,
            // name).
            string query = string.Format("CREATE TABLE {0}(", tableName);

            columns.ForEach(str =>
            {
                query += str + ", ";
            }
            );
            // Drops the trailing ", " left after the last column.
            query = query.Substring(0, query.Length - 2);
            query += ')';

            SQLiteWrapper.GetInstance.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Replaces the whole table: it drops the table, recreates it from the first row's keys,
        /// then inserts all rows. An empty name does nothing. An empty list leaves the table
        /// dropped and not recreated.
        /// </summary>
        public static void Insert(string tableName, List<Dictionary<string, string>> values)
        {
            if (tableName == string.Empty)
                return;

            DropTable(tableName);
            if (values.Count == 0)
                return;



            // Every row must have the same keys in the same order, because values are inserted by
            // position.
            CreateTable(tableName, values[0].Keys.ToList());

            int len = values.Count;
            // Up to 100 rows go in one statement. Example: 250 rows give statements of 100, 100
            // and 50.
            int step = 100;
            int index = 0;

            while (index < len)
            {
                string query = string.Format("insert into {0} values", tableName);
                values.GetRange(index, Math.Min(step, len - index)).ForEach(row =>
                {
                    query += "(";
                    row.Values.ToList().ForEach(str =>
                    {
                        // Single quotes are doubled. A null value becomes the empty string ''
                        // because concatenating null adds nothing.
                        query += "'" + (str == null ? null : str.Replace("'", "''")) + "', ";
                    }
                    );
                    query = query.Substring(0, query.Length - 2);
                    query += "),";
                }
                );
                // Drops the trailing comma after the last row group.
                query = query.Substring(0, query.Length - 1);
                SQLiteWrapper.GetInstance.ExecuteNonQuery(query);
                index += step;
            }
        }
    }
}
