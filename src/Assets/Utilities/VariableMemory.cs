/*
 * Routes script variable reads and writes to Memory's string storage, using each name with its $
 * prefix as the key.
 */
using UnityEngine;

public class VariableMemory {

	public VariableMemory () {
	}

	public static string GetVariable(string vName) {
		return Memory.GetString (vName);
	}

	public static void SetVariable(string vName, string vVal) {
		Memory.SetString (vName, vVal, false);
	}
}
