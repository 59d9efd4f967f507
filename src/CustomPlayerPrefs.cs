/*
 * Keeps integer preferences in a static in-memory dictionary created on first use, so values last
 * only as long as the process.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomPlayerPrefs
{
	protected static Dictionary<string, int> intStorage = null;

	protected static bool isInitialized = false;

	protected static void Initialize()
	{
		intStorage = new Dictionary<string, int>();
		isInitialized = true;
	}

	public static int GetInt(string key, int defaultValue = 0)
	{
		int newValue = defaultValue;
		if (!isInitialized)
		{
			Initialize();
			// The store is empty on the first call, so the default is returned directly.
			return newValue;
		}
		if (intStorage.TryGetValue(key, out newValue))
		{
			return newValue;
		}
		return defaultValue;
    }

	public static void SetInt(string key, int newValue)
	{
		if (!isInitialized)
		{
			Initialize();
		}
		intStorage[key] = newValue;
    }
}
