/*
 * Base for database models; its static Get hands raw SQL to SQLiteTool and returns the rows as T
 * objects.
 */
using System;
using System.Collections.Generic;
using Revolve.Utility;

namespace Revolve.DbModels.Abstract
{
    public class DbModelAbstract
    {

        public DbModelAbstract()
        {
        }

        public static List<T> Get<T>(String sql) where T : class, new()
        {
            return SQLiteTool.Utility.Get<T>(sql);
        }
        

    }
}
