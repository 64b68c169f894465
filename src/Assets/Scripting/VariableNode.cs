/*
 * Shared base for SET and READ nodes that tokenizes an expression and evaluates it against
 * VariableMemory. A subclass stores its raw command in commandLine and calls ParseTarget on the
 * expression part. ParseTarget fills targetList with operand tokens separated by operator tokens.
 * The subclass's runNode then calls evalTargetList, which replaces each variable with its stored
 * value and folds the list left to right with no operator precedence. clearBraces and clearSpaces
 * prepare the command text before tokenizing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public abstract class VariableNode {

	protected string commandLine;

	/// <summary>
	/// Set true at the end of ParseTarget; a parse that throws leaves it false.
	/// </summary>
	public bool valid = false;
	/// <summary>
	/// Operands and operators in source order. For example, "$a+2*3" gives [$a, ADD, 2, MUL, 3],
	/// which evaluates as ($a+2)*3.
	/// </summary>
	protected List<Token> targetList;
	
	/// <summary>
	/// Kind of operand being built in strBuilder; it is NULL until the first operand starts and is
	/// not reset after an operator.
	/// </summary>
	private enum WorkingOn {
		VARIABLE,
		CONSTANT,
		NULL
	}

	public abstract void runNode();

	protected VariableNode() {
	}
	
	/// <summary>
	/// Removes only the first "&lt;&lt;" and the first "&gt;&gt;", wherever they occur, so
	/// "&lt;&lt;$a&gt;&gt;" becomes "$a".
	/// </summary>
	public static string clearBraces(string txt) {
		int sFi = txt.IndexOf("<<");
		if (sFi != -1) {
			txt = txt.Remove(sFi, 2);
		}
		
		sFi = txt.IndexOf(">>");
		if (sFi != -1) {
			txt = txt.Remove(sFi, 2);
		}
		
		return txt;
	}

	//clear spaces
	public static string clearSpaces(string txt) {
		// Drops spaces except between double quotes or while more '<' than '>' have been seen, and
		// quote and bracket characters are counted even inside each other. For example, $a & "x y"
		// becomes $a&"x y", while a whole "<<set $x = 1>>" keeps its spaces.
		List<char> clist = txt.ToList();
		string strArray = string.Empty;
		bool betweenQ = false;
		int openBraceCounter = 0;
		
		for (int i=0; i<clist.Count; i++) {
			
			switch (clist[i]) {
				case '<':
					openBraceCounter++;
					strArray += clist[i];
					break;
				case '>':
					// The counter is clamped at zero, so a stray '>' cannot cancel a later '<'.
					if (openBraceCounter > 0) {
						openBraceCounter--;
					}
					
					strArray += clist[i];
					break;
				case '\"':
					if (betweenQ) {
						betweenQ = false;
					}
					else {
						betweenQ = true;
					}
					strArray += clist[i];
					break;
				case ' ':
					//if between quotes, we can keep it
					if (betweenQ || openBraceCounter > 0) {
						strArray += clist[i];
					}
					
					break;
				default:
					strArray += clist[i];
					break;
			}
		}
		
		return strArray;
	}

	/// <summary>
	/// Reads the spaceless text one character at a time. A run of characters forms an operand, with
	/// $ starting a variable and anything else a constant. Each operator character ends the current
	/// operand and appends it, followed by the operator. The parse throws when an operator other
	/// than '-' has no operand before it, or when a $ follows another operand with no operator
	/// between, as in "+1", "1**2" or "$a$b".
	/// </summary>
	protected void ParseTarget(string text) {
		
		
		//clear spaces for easier parsing
		string work = text;
		work = clearSpaces(work);
		//store runnable data here
		targetList = new List<Token>();
		List<char> buildOn = work.ToList();
		
		string strBuilder = string.Empty;
		//are we in a string building process
		bool createString = false;
		//is this the first round through
		bool firstRT = true;
		//set false if a string was found to be constant
		bool variableDef = true;
		
		
		WorkingOn onThis = WorkingOn.NULL;
		
		bool inQuotes = false;
		
		
		//the easiest thing to do is want to go from left to right...
		//so basically if a new token is found, we will just evaluate left to right since order of operations
		//is excluded
		while (buildOn.Count != 0) {
			char first = buildOn[0];
			
			// Inside quotes every character, operators included, goes into the constant, and the
			// quotes themselves are kept, so "a+b" in quotes gives one constant with its quotes.
			if (inQuotes) {
				
				//the constant can contain anything =]
				//as long as you put it in between quotes
				if (createString) {
					strBuilder += first;
					buildOn.RemoveAt(0);
				}
				else {
					strBuilder = string.Empty + first;
					buildOn.RemoveAt(0);
					onThis = WorkingOn.CONSTANT;
					createString = true;
				}
				
				if (first == '\"') {
					// The opening quote leaves strBuilder at length 1, so quoted mode continues;
					// any later quote ends the quoted part.
					inQuotes = strBuilder.Length == 1;
				}
				
				
			}
			else {
				switch (first) {
					case '\"':
						// Only switches modes; the quote itself is consumed on the next pass,
						// through the quoted branch.
						inQuotes = true;
						break;
					case '$':
						// "5$a" throws here, and so does "-$a", whose leading '-' has already
						// started a constant.
						if (!createString || firstRT) {
							createString = true;
							buildOn.RemoveAt(0);
							strBuilder = "$";
							onThis = WorkingOn.VARIABLE;
						}
						else {
							throw new ScriptParseException("set variable: A $ must follow an operator or the statment start.  A $ can not follow a $. Found in: " + text);
							
						}
						break;
					case '*':
						if (createString) {
							createString = false;
							if (onThis == WorkingOn.VARIABLE) {
								VariableToken vt = new VariableToken(strBuilder);
								targetList.Add(vt);
							}
							else {
								ConstantToken ct = new ConstantToken(strBuilder);
								targetList.Add(ct);
							}
							
							OperatorToken ot = new OperatorToken(OperatorToken.OperatorType.MUL);
							targetList.Add(ot);
							buildOn.RemoveAt(0);
						}
						else {
							throw new ScriptParseException("Set Variable: A Operator can not start a statment, or can not follow another operator. "
							                               + text);
						}
						break;
					case '/':
						if (createString) {
							createString = false;
							if (onThis == WorkingOn.VARIABLE) {
								VariableToken vt = new VariableToken(strBuilder);
								targetList.Add(vt);
							}
							else {
								ConstantToken ct = new ConstantToken(strBuilder);
								targetList.Add(ct);
							}
							
							OperatorToken ot = new OperatorToken(OperatorToken.OperatorType.DIV);
							targetList.Add(ot);
							buildOn.RemoveAt(0);
						}
						else {
							throw new ScriptParseException("Set Variable: A Operator can not start a statment, or can not follow another operator. "
							                               + text);
						}
						break;
					case '-':
						if (createString) {
							createString = false;
							if (onThis == WorkingOn.VARIABLE) {
								VariableToken vt = new VariableToken(strBuilder);
								targetList.Add(vt);
							}
							else {
								ConstantToken ct = new ConstantToken(strBuilder);
								targetList.Add(ct);
							}
							
							OperatorToken ot = new OperatorToken(OperatorToken.OperatorType.SUB);
							targetList.Add(ot);
							buildOn.RemoveAt(0);
						}
						else {
							// a minus that starts a statement or follows an operator begins a negative constant
							goto default;
						}
						break;
					case '+':
						if (createString) {
							createString = false;
							if (onThis == WorkingOn.VARIABLE) {
								VariableToken vt = new VariableToken(strBuilder);
								targetList.Add(vt);
							}
							else {
								ConstantToken ct = new ConstantToken(strBuilder);
								targetList.Add(ct);
							}
							
							OperatorToken ot = new OperatorToken(OperatorToken.OperatorType.ADD);
							targetList.Add(ot);
							buildOn.RemoveAt(0);
						}
						else {
							throw new ScriptParseException("Set Variable: A Operator can not start a statment, or can not follow another operator. "
							                               + text);
						}
						break;

						case '&':
							if (createString) {
								createString = false;
								if (onThis == WorkingOn.VARIABLE) {
									VariableToken vt = new VariableToken(strBuilder);
									targetList.Add(vt);
								}
								else {
									ConstantToken ct = new ConstantToken(strBuilder);
									targetList.Add(ct);
								}
								
								OperatorToken ot = new OperatorToken(OperatorToken.OperatorType.CONCAT);
								targetList.Add(ot);
								buildOn.RemoveAt(0);
							}
							else {
								throw new ScriptParseException("Set Variable: A Operator can not start a statment, or can not follow another operator. "
									+ text);
							}
							break;

					default:
						
						// Any other character extends the current operand, so a variable name runs
						// until the next operator; "$hp.max" is one variable.
						if (createString) {
							strBuilder += first;
							buildOn.RemoveAt(0);
						}
						else {
							strBuilder = string.Empty + first;
							buildOn.RemoveAt(0);
							onThis = WorkingOn.CONSTANT;
							createString = true;
						}
						
						break;
				}
				
				firstRT = false;
			}
			
			
			
		}
		
		//special case for if we ended, and not finished
		switch (onThis) {
			// The last operand has no operator after it, so it is flushed here; empty text leaves
			// targetList empty.
			case WorkingOn.CONSTANT:
				ConstantToken vc = new ConstantToken(strBuilder);
				targetList.Add(vc);
				break;
			case WorkingOn.VARIABLE:
				VariableToken vv = new VariableToken(strBuilder);
				targetList.Add(vv);
				break;
		}
		
		valid = true;
	}

	/// <summary>
	/// An empty targetList returns an empty string. Each operator is remembered in ot and applied
	/// when the next operand arrives, so [10, SUB, 3, MUL, 2] gives 14.
	/// </summary>
	protected string evalTargetList() {
		//go through the list: all variables are replaced with their constants
		//assuming all variables are valid.
		//then we go step through, then the output will be the left most and next available operator is used
		string finalVal = string.Empty;
		
		List<Token> vReplaced = new List<Token>();
		for (int i=0; i<targetList.Count; i++) {
			if (targetList[i].GetType() == typeof(VariableToken)) {
				VariableToken vt = (VariableToken)targetList[i];
				string val = VariableMemory.GetVariable(vt.variableName);
				// A variable with no stored value is replaced by a marker text that begins with
				// [NDEF and carries the variable's name; CONCAT drops this marker when it is the
				// left side.
				if (val == null) {
					val = "[NDEF <addText timePerCharacter=0><color=255,0,0>"+vt.variableName+"</color><addText>]";
				}
				
				ConstantToken ct = new ConstantToken(val);
				vReplaced.Add(ct);
			}
			else {
				vReplaced.Add(targetList[i]);
			}
		}
		
		//step through and do actions
		OperatorToken ot=null;
		for (int i=0; i<vReplaced.Count; i++) {
			if (i==0) {
				//we know we are NOT a variable
				ConstantToken first = (ConstantToken)vReplaced[i];
				finalVal = first.data;
			}
			else {
				Token innerI = vReplaced[i];
				if (innerI.GetType() == typeof(OperatorToken)) {
					ot = (OperatorToken)innerI;
				}
				else {
					ConstantToken second = (ConstantToken)vReplaced[i];
					switch (ot.oppType) {
						case OperatorToken.OperatorType.ADD:
							// CheckTyping turns any operand that does not start with a digit or
							// '-' into "0", so "abc" + 2 gives "2". second.data is passed by ref,
							// so the rewrite lands on the token itself, which for a literal is the
							// one kept in targetList. An operand such as "5abc" passes the check,
							// and float.Parse then throws FormatException.
							CheckTyping(ref finalVal);
							CheckTyping(ref second.data);
							
							// float.Parse and ToString use the current culture's number format.
							float rv1 = float.Parse(finalVal) + float.Parse(second.data);
							finalVal = rv1.ToString();
							break;
						case OperatorToken.OperatorType.DIV:
							CheckTyping(ref finalVal);
							CheckTyping(ref second.data);
							
							// Float division by zero gives infinity or NaN rather than throwing.
							float rv2 = float.Parse(finalVal) / float.Parse(second.data);
							finalVal = rv2.ToString();
							break;
						case OperatorToken.OperatorType.MUL:
							CheckTyping(ref finalVal);
							CheckTyping(ref second.data);
							
							float rv3 = float.Parse(finalVal) * float.Parse(second.data);
							finalVal = rv3.ToString();
							break;
						case OperatorToken.OperatorType.SUB:
							CheckTyping(ref finalVal);
							CheckTyping(ref second.data);
							
							float rv4 = float.Parse(finalVal) - float.Parse(second.data);
							finalVal = rv4.ToString();
							break;
						case OperatorToken.OperatorType.CONCAT:
							
							// The running value comes out wrapped in quotes. For example, "Hi " &
							// $name with name Bo gives Hi Bo in quotes, and a later arithmetic
							// operator then sees the leading quote and treats the value as 0.
							if (!finalVal.StartsWith("[NDEF")) {
								if (finalVal.StartsWith("\"") && finalVal.EndsWith("\"")) {
									finalVal = finalVal.Substring(1, finalVal.Length-2);
								}
							}
							else {
								// null plus a string gives just the right side, so the marker is
								// dropped.
								finalVal = null;
							}

							string nData = second.data;
							if (nData.StartsWith("\"") && nData.EndsWith("\"")) {
								nData = nData.Substring(1, nData.Length-2);
							}
							
							finalVal += nData;
							finalVal = '\"'+finalVal+'\"';
							break;
					}
				}
			}
		}
		
		return finalVal;
		
	}

	/// <summary>
	/// null becomes "0", as does any text whose first character is not a digit or '-', such as
	/// ".5"; an empty string throws IndexOutOfRangeException at data[0].
	/// </summary>
	private void CheckTyping(ref string data) {
		if (data == null || (data[0] != '-' && (data[0] - '0' < 0 || (data[0] - '0') > 9))) {
			data = "0";
		}
	}

}
