/*
 * Builds simple SELECT statements from strings and runs them through the shared Get helper,
 * logging the SQL and returning null when that helper returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Revolve.DbModels;
using Revolve.DbModels.Abstract;
using Revolve.ModelData;
using Revolve.Utility;
using UnityEngine;
namespace Revolve.DbModels
{
    public class DbModel : DbModelAbstract
    {
        public static List<T> SimpleSelect<T>(String table, String key, String value) where T : class,new()
        {

            // Only the value is escaped, by doubling single quotes so O'Neil becomes 'O''Neil';
            // table and key go in unchanged and must already be valid names. A null value formats
            // as empty quotes.
            var escapedValue = value == null ? value : value.Replace("'", "''");
            var sql = String.Format("SELECT * from {0} where {1} = '{2}';", table, key, escapedValue);
            var result = DbModelAbstract.Get<T>(sql);

            if (result == null) {
                Debug.LogError(String.Format("SELECT * from {0} where {1} = '{2}';", table, key, escapedValue));
                return null;
            }
            return result;
        }
        
        public static List<T> SimpleSelectAll<T>(String table ) where T : class,new()
        {

            var sql = String.Format("SELECT * from {0};", table);
            var result = DbModelAbstract.Get<T>(sql);

            if (result == null) {
                Debug.LogError(String.Format("SELECT * from {0};", table));
                return null;
            }
            return result;
        }

    }
}
