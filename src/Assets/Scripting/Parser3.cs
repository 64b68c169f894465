/*
 * Turns a passage's raw text into a flat chain of script nodes in four steps. RunFirstPass cuts
 * the text into plain-text pieces and <<...>> commands, and ConvertToTypes tags each piece as
 * TEXT, SET, IF, ELSE, ENDIF or READ. CheckIfBalance throws unless every IF has a later matching
 * ENDIF. ConvertToNodes then builds the nodes, handing each top-level IF through its matching
 * ENDIF to one ConditionalScriptNode, which handles any nesting inside it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

public class Parser3 {
	
	public Parser3() {
	}
	
	public static List<ScriptNode> ParsePassageBlock(string fullText) {
		string fullCompare = fullText;
		// For example, "Hi <<if $a eq 1>>yes<<endif>>" gives ["Hi ", "<<if $a eq 1>>", "yes",
		// "<<endif>>"].
		List<string> firstPassList = RunFirstPass(fullCompare);
		List<Tuple<string,string>> typed = ConvertToTypes(firstPassList);
		
		bool isBalanced = false;
		// CheckIfBalance throws ScriptParseException on unbalanced input rather than returning
		// false.
		isBalanced = CheckIfBalance(typed);
		
		//now we are going to reprocess the text to include multiline ifs back into a single node
		if (isBalanced == true) {
			//lets convert the list of tuples to a node chain
			List<ScriptNode> rc = ConvertToNodes(typed);
			return rc;
			
			
		}
		
		return null;
		
	}
	
	/// <summary>
	/// While a block is being collected, ifCounter is the IF depth, and inner IF and ENDIF pairs
	/// are copied into ifBlock unchanged. Outside a block, every tag other than TEXT, SET and IF
	/// becomes a read node.
	/// </summary>
	private static List<ScriptNode> ConvertToNodes(List<Tuple<string, string>> typedList) {
		List<ScriptNode> rc = new List<ScriptNode>();
		
		List<Tuple<string, string>> ifBlock = null;
		bool inIf = false;
		int ifCounter = 0;
		
		foreach (Tuple<string, string> tp in typedList) {
			if (!inIf) {
				
				ScriptNode sn = null;
				if (tp.Item1 == "TEXT") {
					sn = new TextScriptNode(tp.Item2);
				}
				else if (tp.Item1 =="SET") {
					sn = new SetVariableScriptNode(tp.Item2);
				}
				else if (tp.Item1 == "IF") {
					inIf = true;
					ifBlock = new List<Tuple<string, string>>();
					ifBlock.Add(tp);
					ifCounter++;
					// Skips the shared rc.Add below, so no node is added for the IF itself.
					continue;
				}
				else {
					sn = new ReadVariableScriptNode(tp.Item2);
				}
				
				rc.Add(sn);
			}
			else {
				if (tp.Item1 != "ENDIF") {
					if (tp.Item1 == "IF") {
						ifCounter++;
					}
					
					ifBlock.Add(tp);
				}
				else {
					ifCounter--;
					ifBlock.Add(tp);
					// Depth back at zero closes the top-level block; ConditionalScriptNode removes
					// the IF from this list while parsing it.
					if (ifCounter == 0) {
						inIf = false;
						ConditionalScriptNode cn = new ConditionalScriptNode(ifBlock);
						rc.Add(cn);
					}
				}
			}
		}
		
		return rc;
	}
	
	private static bool CheckIfBalance(List<Tuple<string, string>> typedList) {
		bool rc = false;
		int NumIfs = 0;
		int NumElse = 0;
		int NumEndifs = 0;
		
		int NestedImbalance = 0;
		
		// NestedImbalance is the open-IF depth. If it goes negative, an ENDIF came before its IF,
		// so "<<endif>><<if x>>" throws here even though the counts match.
		foreach (Tuple<string, string> tp in typedList) {
			if (tp.Item1 == "IF") {
				NestedImbalance++;
				NumIfs++;
			}
			else if (tp.Item1 == "ELSE") {
				NumElse++;
			}
			else if (tp.Item1 == "ENDIF") {
				NumEndifs++;
				NestedImbalance--;
				if (NestedImbalance < 0) {
					throw new ScriptParseException("Nested If Misbalance");
				}
			}
		}
		
		if (NumIfs != NumEndifs) {
			// The text of the first piece is appended to the message as context.
			throw new ScriptParseException("Mismatch in Number of If("+NumIfs+") and ENDIF("+NumEndifs+")" + typedList[0].Item2);
		}
		
		if (NestedImbalance != 0) {
			throw new ScriptParseException("Nested If Misbalance");
		}
		
		rc = true;
		
		return rc;
	}
	
	private static List<Tuple<string,string>> ConvertToTypes(List<string> firstPassList) {
		List<Tuple<string, string>> rc = new List<Tuple<string, string>>(firstPassList.Count);
		
		for (int i=0; i<firstPassList.Count; i++) {
			string fpe = firstPassList[i];
			Tuple<string, string> work = null;
			
			// Tags by prefix only and case-sensitively, so "<<settings>>" is also SET; every other
			// command becomes READ.
			if (fpe.StartsWith("<<")) {
				
				if (fpe.StartsWith("<<set"))
				{
					work = Tuple.Create<string, string>("SET", fpe);
				}
				else if (fpe.StartsWith("<<if"))
				{
					work = Tuple.Create<string, string>("IF", fpe);
				}
				else if (fpe.StartsWith("<<else"))
				{
					work = Tuple.Create<string, string>("ELSE", fpe);
				}
				else if (fpe.StartsWith("<<endif"))
				{
					work = Tuple.Create<string, string>("ENDIF", fpe);
				}
				else
				{
					work = Tuple.Create<string, string>("READ", fpe);
				}
				
			}
			else {
				work = Tuple.Create<string, string>("TEXT", fpe);
			}
			
			rc.Add(work);
		}
		
		return rc;
	}
	
	private static List<string> RunFirstPass(string workString) {
		
		
		// The lazy match takes the shortest <<...>> span. Because '.' does not match a newline, a
		// command broken across lines stays in the plain text.
		Regex ssr = new Regex(@"<<(.*?)>>");
		
		MatchCollection mc = ssr.Matches(workString);
		
		List<string> rc = new List<string>();
		
		//did not find anything, just return whole string
		if (mc.Count == 0) {
			rc.Add(workString);
		}
		else {
			//yes, we found stuff
			//iterate through and grab what we find
			int lastIndex = 0;
			for (int t = 0; t < mc.Count; t++) {
				
				// Text between commands is emitted only when it is nonempty, and its whitespace is
				// kept.
				if (lastIndex != mc[t].Index) {
					string raw = workString.Substring(lastIndex, mc[t].Index - lastIndex);
					rc.Add(raw);
				}
				
				string withCmd = workString.Substring(mc[t].Index, mc[t].Length);
				lastIndex = mc[t].Index + mc[t].Length;
				
				
				rc.Add(withCmd);
			}
			
			// Trailing text is trimmed at the end and dropped if only whitespace remains. Text
			// before or between commands is not trimmed, and neither is the input in the no-match
			// case, which is returned untouched.
			if (lastIndex != workString.Length) {
				string remains = workString.Substring(lastIndex);
				remains = remains.TrimEnd();
				
				if (!string.IsNullOrEmpty(remains)) {
					rc.Add(remains);
				}
			}
		}
		return rc;
	}
}
