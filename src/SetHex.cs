/*
 * Places Count copies of a hidden template evenly on a circle under this object, clockwise from
 * the top. Each frame it reapplies the stored unit positions scaled by size.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SetHex : MonoBehaviour
{
	[SerializeField]
	GameObject HexPrefab;
	[SerializeField]
	int Count = 3;
	[SerializeField]
	float size = 10;

	List<GameObject> HexObjList = new List<GameObject>();
	List<Vector2> HexPositons = new List<Vector2>();

	void Start()
	{
		HexPrefab.SetActive(false);

		// For example, Count 3 gives 120-degree steps: (0,1), about (0.87,-0.5) and (-0.87,-0.5)
		// before scaling.
		var angleStep = 360f / Count;

		for (int i = 0; i < Count; i++)
		{
			float degree = i * angleStep;                      // 度数値
			float x = (float)Math.Sin(degree * System.Math.PI / 180);     // 三角関数Sinで座標値Xを生成
			float y = (float)Math.Cos(degree * System.Math.PI / 180);     // 三角関数Cosで座標値Yを生成
			HexPositons.Add(new Vector3(x, y));
		}

		for (int i = 0; i < Count; i++)
		{
			var obj = Instantiate(HexPrefab);
			obj.SetActive(true);
			var tr = obj.GetComponent<RectTransform>();
			tr.SetParent(transform, false);
			tr.anchoredPosition = HexPositons[i] * size;
			HexObjList.Add(obj);
		}

	}

	void Update()
	{
		// Because size is read here every frame, changing it at runtime moves the copies.
		for (int i = 0; i < HexObjList.Count; i++)
		{
			((RectTransform)HexObjList[i].transform).anchoredPosition = HexPositons[i] * size;
		}
	}
}
