/*
 * Parses <<set $target = expression>> into a target name and an expression, and on run stores the
 * evaluated value under that name.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class SetVariableScriptNode : VariableNode, ScriptNode {
	public string target;
	private string tValue;

	public SetVariableScriptNode(string data) {
		commandLine = data;

		string work = commandLine;
		work = VariableNode.clearSpaces(work);
		work = VariableNode.clearBraces(work);

		// clearSpaces keeps the spaces here because they sit inside << >>, so "<<set $x = $y +
		// 1>>" becomes "set $x = $y + 1". The regex takes $x up to the first '=' and "$y + 1"
		// after it, and ParseTarget then removes those spaces. If nothing matches, target stays
		// null and no expression is parsed.
		Regex ssr = new Regex(@"set.*?(\$.*?)=(.*)");

		Match sm = ssr.Match(work);
		if (sm.Success) {
			target = sm.Groups[1].Value.Trim();
			tValue = sm.Groups[2].Value.Trim();
			ParseTarget(tValue);
		}
	}

	public string printNode() {return "SET Variable: TARGET: "+target+" ~ VALUE: "+tValue;}

	public override void runNode() {
		string eval = evalTargetList();
		VariableMemory.SetVariable(target, eval);
	}
}
