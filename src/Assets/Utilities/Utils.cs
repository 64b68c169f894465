/*
 * Static helpers for reflection calls, act labels, quote stripping, first-match replacement and
 * position truncation.
 */
using UnityEngine;
using System.Reflection;

public class Utils {

	public Utils () {
	}

	public static object InvokeToTarget(string methodName, object target, object[] parameters, BindingFlags binding)
	{
		// Returns null when the name is null, when no method matches the binding flags, or when
		// the method itself returns null or void, so a null result does not tell these cases
		// apart.
		if (methodName==null) { return null; }
		
		MethodInfo mi = target.GetType().GetMethod(methodName, binding);
		if (mi!=null) 
		{
			return mi.Invoke(target, parameters);
		}
		else 
		{
			return null;
		}
	}

	public static string ActNameFromInt(int act) {
		// 0 is Prologue, 1 to 6 are chapters and 7 is Epilogue; any other value, negatives
		// included, gives MAX.
		switch (act) {
			case 0:
				return "Prologue";
			case 1:
				return "Chapter 1";
			case 2:
				return "Chapter 2";
			case 3:
				return "Chapter 3";
			case 4:
				return "Chapter 4";
			case 5:
				return "Chapter 5";
			case 6:
				return "Chapter 6";
			case 7:
				return "Epilogue";
		}

		return "MAX";
	}

	public static string StripQuotes (string entry) {
		if (entry.Length == 0) { return entry; }
		
		// Removes one pair of quotes only when both ends are quotes, so "a" in quotes becomes a,
		// while text with only a leading quote is returned as is.
		if (entry[0]=='"' && entry[entry.Length-1]=='"') 
		{
			entry = entry.Substring(1, entry.Length-2);            
		}
		
		return entry;
	}

	public static string ReplaceFirst(string text, string search, string replace) {
		// ReplaceFirst("a-b-c", "-", "+") gives "a+b-c"; with no match the text is returned
		// unchanged.
		int pos = text.IndexOf(search);
		if (pos < 0) {
			return text;
		}

		return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
	}

	//truncates each component of a position to an integer value
	public static Vector3 SnapToInt(Vector3 pos) {
		// The int cast truncates toward zero, so (1.7, -1.7, 0.2) becomes (1, -1, 0).
		return new Vector3((int)pos.x, (int)pos.y, (int)pos.z);
	}

	public static void CheckUnlock() {

	}
}
