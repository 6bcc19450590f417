/*
 * Builds a new model list from an existing one by copying each model's data with DataCopy and
 * wrapping the copy in a fresh model.
 */
using Revolve.Models.Abstract;
using System.Collections.Generic;

// Modelに対してのUtility用のクラス
namespace Revolve.Models
{
    static public class ModelsUtility
    {
        // ModelListのデータをCopyして新しいModelListを取得
        static public List<T> ModelListCopy<T, U>(List<T> list) where T: ModelAbstract<U>,new() where U: ModelData.Abstract.ModelDataAbstract
        {
            List<T> res = new List<T>();

            foreach (var item in list)
            {
                // The output keeps the input's order and count.
                var copy = item.DataCopy();
                var newItem = copy.ToModel<T, U>();
                res.Add(newItem);
            }
            
            return res;
        }
    }
}
