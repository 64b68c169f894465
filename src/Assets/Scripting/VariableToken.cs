/*
 * Names one variable, $ prefix included, inside a parsed expression; evaluation swaps it for the
 * stored value.
 */
using UnityEngine;

public class VariableToken : Token {
	public string variableName;

	public VariableToken(string vToken) {
		variableName = vToken;
	}

	public string printToken() {return "VARIABLE: "+variableName;}
}
