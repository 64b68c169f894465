/*
 * Holds one literal operand, or a variable's looked-up value, inside a parsed expression.
 */
using UnityEngine;

public class ConstantToken : Token {
	public string data;

	public ConstantToken(string data) {
		this.data = data;
	}

	public string printToken() {return data;}
}
