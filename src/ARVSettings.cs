/*
 * Keeps a list of extension strings as a ScriptableObject; Instance calls Init whenever the cached
 * static instance is null before returning it.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;
using FileSystem = System.IO.File;

public class ARVSettings : ScriptableObject
{
	public List<string> ignoreExtentionList;

	private static ARVSettings instance = null;

	public static ARVSettings Instance {
			get {
			if (instance == null)
				Init ();
			return instance;
			}
	}

	private static void Init() {
	}

}
