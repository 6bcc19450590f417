/*
 * Base for row data: Clone makes a shallow member-by-member copy, and ToModel wraps the row in a
 * new model of type T.
 */
using System;

namespace Revolve.ModelData.Abstract
{
	public abstract class ModelDataAbstract : ICloneable
	{
		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>汎用的なToModelメソッド</summary>
		public virtual T ToModel<T, U>()
			where T : Models.Abstract.ModelAbstract<U>, new()
			where U : ModelDataAbstract
		{
			T model = new T();
			// If this row is not a U, the as-cast yields null and the model holds no data.
			model.ModelData = this as U;
			return model;
		}
	}
}
