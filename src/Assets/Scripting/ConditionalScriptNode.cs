/*
 * Builds an if/else block from tagged (type, text) pairs that run from an IF through its matching
 * ENDIF, then tests the condition at run time and runs one branch. parseIf reads the opening IF as
 * the condition and sorts the rest into the main or else list, building a new node for each nested
 * IF. runNode asks inMain which branch applies and joins that branch's output into finalText, the
 * same way Passage.runLogic does for a whole passage.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ConditionalScriptNode : ScriptNode {
	/// <summary>
	/// leftC, operatorC and rightC are parallel arrays with one entry per comparison; blockOperator
	/// has the same count and holds the connector before each comparison, with a leading AND for
	/// the first.
	/// </summary>
	private string[] leftC;
	private string[] operatorC;
	private string[] rightC;
	private string[] blockOperator;

	/// <summary>
	/// Nodes for the true branch; elseBlock stays null unless an ELSE tag appears at this block's
	/// own depth.
	/// </summary>
	private List<ScriptNode> mainBlock;
	private List<ScriptNode> elseBlock;

	/// <summary>
	/// Output of the latest runNode; it is reset to empty at the start of each run, so it stays
	/// empty when the condition fails and there is no else branch.
	/// </summary>
	public string finalText;

	private static Dictionary<string, int> er;

	public ConditionalScriptNode(List<Tuple<string, string>> ifBlock) {
		parseIf(ifBlock);
	}

	public string printNode() {return "Conditional Node ";}

	private void parseIf(List<Tuple<string, string>> ifBlock) {
		mainBlock = new List<ScriptNode>();

		Tuple<string, string> ifLine = ifBlock[0];
		// The condition is parsed before the IF pair is removed; the removal changes the list the
		// caller passed in.
		parseIfCondition(ifLine);
		ifBlock.RemoveAt(0);

		bool nested = false;
		List<Tuple<string, string>> nestedIf = null;
		int nCounter = 0;
		List<ScriptNode> workingList = mainBlock;
		// Tags at this depth become nodes in the current list. An IF opens a nested collection
		// that gathers every pair, ELSE included, until nCounter falls back to zero, so an inner
		// ELSE lands in the inner node. This block's own closing ENDIF matches no branch and is
		// dropped.
		foreach (Tuple<string, string> tp in ifBlock) {
			if (!nested) {
				if (tp.Item1 == "TEXT") {
					workingList.Add(new TextScriptNode(tp.Item2));
				}
				else if (tp.Item1 == "ELSE") {
					elseBlock = new List<ScriptNode>();
					workingList = elseBlock;
				}
				else if (tp.Item1 == "IF") {
					nested = true;
					nestedIf = new List<Tuple<string, string>>();
					nestedIf.Add(tp);
					nCounter++;
					
				}
				else if (tp.Item1 == "SET") {
					workingList.Add(new SetVariableScriptNode(tp.Item2));
				}
				else if (tp.Item1 == "READ") {
					workingList.Add(new ReadVariableScriptNode(tp.Item2));
				}
			}
			else {
				if (tp.Item1 != "ENDIF") {
					nestedIf.Add(tp);
					if (tp.Item1 == "IF") {
						nCounter++;
					}
				}
				else {
					nestedIf.Add(tp);
					nCounter--;
					if (nCounter == 0) {
						// The nested list still holds its IF and ENDIF, so the child node parses
						// it the same way.
						ConditionalScriptNode nNode = new ConditionalScriptNode(nestedIf);
						workingList.Add(nNode);
						nested = false;
					}
				}
			}
		}
	}

	private void parseIfCondition(Tuple<string, string> ifc) {
		// Strips the four characters <<if and the trailing '>' characters, so "<<if $a gt 2 AND $b
		// eq x>>" becomes "$a gt 2 AND $b eq x".
		string full = ifc.Item2.Remove(0, 4);
		full = full.TrimEnd('>');
		full = full.Trim();

		//parse by and/or
		string[] splits = full.Split(new string[] {" AND ", " OR "}, System.StringSplitOptions.RemoveEmptyEntries);

		List<string> blockO = new List<string>();
		blockO.Add("AND");
		// Records connectors left to right by always taking the earliest remaining one; for the
		// example above blockO becomes [AND, AND], where the first AND is the seed that combines
		// the first comparison with true.
		while (full.Contains(" AND ") || full.Contains(" OR ")) {
			int iAnd = full.IndexOf(" AND ");
			int iOr = full.IndexOf(" OR ");

			if (iAnd < 0) {
				iAnd = int.MaxValue;
			}
			if (iOr < 0) {
				iOr = int.MaxValue;
			}

			if (iAnd < iOr) {
				blockO.Add("AND");
				full = full.Remove(full.IndexOf(" AND "), 5);
			}
			else {
				blockO.Add("OR");
				full = full.Remove(full.IndexOf(" OR "), 4);
			}
		}

		blockOperator = blockO.ToArray();


		//parse one conditional
		List<string> l = new List<string>();
		List<string> r = new List<string>();
		List<string> o = new List<string>();

		// Each piece is split into words, and a run of spaces counts as one gap. The first three
		// words are left, operator and right, and any further words are ignored. A piece with
		// fewer than three words, such as "$a gt", throws.
		for (int i = 0; i < splits.Length; i++) {
			splits[i] = splits[i].Trim();
			List<char> cl = splits[i].ToList();
			List<string> prArray = new List<string>();
			string sWord = string.Empty;
			bool previousSpace = false;

			foreach (char c in cl) {
				switch (c) {
					case ' ':
						if (!previousSpace) {
							prArray.Add(sWord);
							sWord = string.Empty;
							previousSpace = true;
						}


						break;
					default:
						previousSpace = false;
						sWord += c;
						break;
				}
			}


			prArray.Add(sWord);

			if (prArray.Count < 3) {
				throw new ScriptParseException("Error in conditional: " + prArray[0]);
			}
			else {
				l.Add(prArray[0]);
				o.Add(prArray[1]);
				r.Add(prArray[2]);
			}
		}
	
		leftC = l.ToArray();
		operatorC = o.ToArray();
		rightC = r.ToArray();
	}

	public void runNode() {
		finalText = string.Empty;

		List<ScriptNode> wChain;
		if (inMain()) {
			wChain = mainBlock;
		}
		else {
			
			if (elseBlock == null) {
				return;
			}
			else {
				wChain = elseBlock;
			}
		}

		// Dispatch matches exact types, so a subclass of these node types reaches the unknown-type
		// exception; SET nodes change variables but add no text.
		for (int i=0; i<wChain.Count; i++) {

			ScriptNode n = wChain[i];

			if (n.GetType() == typeof(TextScriptNode)) {
				TextScriptNode tsn = (TextScriptNode)n;

				finalText += tsn.nodeText;
			}
			else if (n.GetType() == typeof(SetVariableScriptNode)) {
				SetVariableScriptNode nvsn = (SetVariableScriptNode)n;

				nvsn.runNode();
			}
			else if (n.GetType() == typeof(ReadVariableScriptNode)) {
				ReadVariableScriptNode rvsn = (ReadVariableScriptNode)n;
				rvsn.runNode();

				finalText += rvsn.finalText;
			}
			else if (n.GetType() == typeof(ConditionalScriptNode)) {
				ConditionalScriptNode cs = (ConditionalScriptNode)n;
				cs.runNode();

				finalText += cs.finalText;
			}
			else {
				throw new ScriptParseException("Unknown node type in execution: " + n.printNode());
			}
		}
	}

	/// <summary>
	/// A null or empty operand counts as 0; any other non-numeric text makes float.Parse throw
	/// FormatException.
	/// </summary>
	private static float toNumber(string value) {
		return string.IsNullOrEmpty(value) ? 0 : float.Parse(value);
	}

	//w/ or logic
	private bool inMain() {
		// Folds comparisons left to right with no precedence, starting from true. For example, "A
		// AND B OR C" with A true, B false and C true gives (true AND false) OR true, which is
		// true.
		bool retval = true;
		for (int i = 0; i < leftC.Length; i++) {
			string left = leftC[i];
			string right = rightC[i];
			// Operands starting with $ are replaced by their stored value, looked up with the $
			// included; other operands are compared as written.
			if (left.StartsWith("$")) {
				left = VariableMemory.GetVariable(left);
			}

			if (right.StartsWith("$")) {
				right = VariableMemory.GetVariable(right);
			}

			bool bThis;

			// eq and neq compare text exactly, so "5" and "5.0" are unequal; the four ordering
			// operators compare as numbers through toNumber.
			if (operatorC[i] == "eq" || operatorC[i]=="==") {
				bThis = (left == right);
			}
			else if (operatorC[i] == "gt" || operatorC[i]==">") {
				bThis = (toNumber(left) > toNumber(right));
			}
			else if (operatorC[i] == "lt" || operatorC[i]=="<") {
				bThis = (toNumber(left) < toNumber(right));
			}
			else if (operatorC[i] == "gte" || operatorC[i]==">=") {
				bThis = (toNumber(left) >= toNumber(right));
			}
			else if (operatorC[i] == "lte" || operatorC[i]=="<=") {
				bThis = (toNumber(left) <= toNumber(right));
			}
			else if (operatorC[i] == "neq" || operatorC[i]=="!=") {
				bThis = (left != right);
			}
			else {
				throw new ScriptParseException("Invalid Parse error. No comparison operator " + operatorC[i] + " exists in in.");
			}

			switch (blockOperator[i]) {
				case "AND":
					retval = retval && bThis;
					// Array.IndexOf searches from i+1, so only an OR later in the chain keeps a
					// false result going; the i != 0 test lets a false first comparison continue.
					if (!retval && i != 0 && System.Array.IndexOf(blockOperator, "OR", i + 1) < 0) {
						return retval;
					}
					break;
				case "OR":
					retval = retval || bThis;
					break;
			}
		}

		return retval;
	}
}
