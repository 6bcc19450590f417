/*
 * Looks up string values in the defines table by id, and GetIntOrDefault parses them as integers.
 * The two constants hold key names as strings.
 */
using System;
using Revolve.DbModels;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Models.Abstract;
using UnityEngine;

namespace Revolve.Models
{
	/// <summary>
	/// 定数マスター定義テーブルモデル
	/// </summary>
	class MasterDefineModel : ModelAbstract<MasterDefineModelData>
	{
		public const string TableName = "defines";

		public const string MultiBattleLifePoint = "MultiBattleLifePoint"; // マルチバトルのリアルタイム対戦のライフポイント
		public const string MultiBattleLimitTurn = "MultiBattleLimitTurn"; // マルチバトルのターン制限

		public MasterDefineModel() : base() { }

		/// <summary>
		/// 定義データを取得
		/// </summary>
		public static string GetDefineData(string key)
		{
			var selectDatas = DbModel.SimpleSelect<MasterDefineModelData>(TableName, "id", key);

			// A missing key is logged at normal level rather than as an error, and gives null.
			if(selectDatas.Count <= 0) {
				Debug.Log("Not Found defines id = " + key);
				return null;
			}
			return selectDatas[0].DefineData;
		}

		public static int GetIntOrDefault(string key, int defaultValue) {
			string value = GetDefineData(key);
			// A missing key or a null or empty value gives defaultValue. Otherwise int.Parse is
			// used, so "30" gives 30, and text that is not an integer or is out of int range
			// throws.
			if(string.IsNullOrEmpty(value)) {
				return defaultValue;
			}

			return int.Parse(value);
		}
	}

	

}
