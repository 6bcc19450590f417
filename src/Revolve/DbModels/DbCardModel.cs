/*
 * Runs a caller-supplied SQL query and returns the rows as CardModelData objects through the
 * inherited Get helper.
 */
using System;
using System.Collections.Generic;
using Revolve.DbModels.Abstract;
using Revolve.ModelData;

namespace Revolve.DbModels
{
    public class DbCardModel : DbModelAbstract
    { 
        public DbCardModel() {}

        public List<CardModelData> GetCard(String sql)
        {
            return Get<CardModelData>(sql);
        }
    }
}
