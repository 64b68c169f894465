/*
 * Tags one binary operator inside a parsed expression. VariableNode applies these strictly left to
 * right, and printToken returns the operator's name, or ERROR for a value outside the enum.
 */
using UnityEngine;

public class OperatorToken : Token {

	public enum OperatorType {
		MUL,
		ADD,
		DIV,
		SUB,
		CONCAT
	}

	public OperatorType oppType;

	public OperatorToken(OperatorType otype) {
		oppType = otype;
	}
	
	public string printToken() {
		switch (oppType) {
			case OperatorType.ADD:
				return "ADD";
			case OperatorType.DIV:
				return "DIV";
			case OperatorType.MUL:
				return "MUL";
			case OperatorType.SUB:
				return "SUB";
			case OperatorType.CONCAT:
				return "CONCAT";
			default:
				return "ERROR";
		}
	}
}
