/*
 * Exception thrown for malformed script text while passage nodes are parsed or run.
 */
using UnityEngine;

[System.Serializable]
public class ScriptParseException : System.Exception {
	
	public ScriptParseException() { }
	public ScriptParseException( string message ) : base( message ) { }
}
