/*
 * Static wrappers around UnityEngine.Debug, gated by ConditionalAttribute. Calls to them are
 * dropped unless a matching symbol is defined where they are called.
 */
using System;
using System.Diagnostics;

using UnityEngine;

/// <summary>
/// Social debug, wrapper class on Unity's debugging service.
/// All indifitual debugging methods will only be called if the
/// appropriate debug define flag is set in Player Settings.
/// </summary>

public class SocialDebug : MonoBehaviour
{
	#region Static Methods
	/// <summary>
	/// Info logs need SocialDebugAll.
	/// </summary>
	[Conditional("SocialDebugAll")]
	public static void Log(string msg)
	{
		UnityEngine.Debug.Log(msg);
	}

	[Conditional("SocialDebugAll")]
	public static void Log(object objContext, string msg)
	{
		// The prefix is the context's runtime type name, or <NULL> when the context is null.
		UnityEngine.Debug.Log(string.Format("[{0}] {1}", objContext == null ? "<NULL>" : objContext.GetType().Name, msg));
	}

	/// <summary>
	/// Warnings need SocialDebugWarning or SocialDebugAll.
	/// </summary>
	[Conditional("SocialDebugWarning"), Conditional("SocialDebugAll")]
	public static void LogWarning(string msg)
	{
		UnityEngine.Debug.LogWarning(msg);
	}

	[Conditional("SocialDebugWarning"), Conditional("SocialDebugAll")]
	public static void LogWarning(object objContext, string msg)
	{
		UnityEngine.Debug.LogWarning(string.Format("[{0}] {1}", objContext == null ? "<NULL>" : objContext.GetType().Name, msg));
	}

	/// <summary>
	/// Errors log under any of the three symbols.
	/// </summary>
	[Conditional("SocialDebugError"), Conditional("SocialDebugWarning"), Conditional("SocialDebugAll")]
	public static void LogError(string msg, Exception ex = null)
	{
		// With a null ex, the message still ends with "=> Exception: " followed by nothing.
		UnityEngine.Debug.LogError(string.Format("{0} => Exception: {1}", msg, ex == null ? string.Empty : ex.Message));
	}

	[Conditional("SocialDebugError"), Conditional("SocialDebugWarning"), Conditional("SocialDebugAll")]
	public static void LogError(object objContext, string msg, Exception ex = null)
	{
		UnityEngine.Debug.LogError(string.Format("[{0}] {1} => Exception: {2}", objContext == null ? "<NULL>" : objContext.GetType().Name, msg, ex == null ? string.Empty : ex.Message));
	}
	#endregion
}
