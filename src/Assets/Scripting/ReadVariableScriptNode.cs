/*
 * Evaluates a bracketed expression such as <<$name>> and keeps the resulting text in finalText.
 */
using UnityEngine;

public class ReadVariableScriptNode : VariableNode, ScriptNode {

	public string finalText;

	public ReadVariableScriptNode(string data) {
		commandLine = data;
		commandLine = VariableNode.clearBraces(commandLine);
		ParseTarget(commandLine);
	}

	public string printNode() {return "Read Variable Script Node: "+commandLine;}

	public override void runNode() {
		finalText = evalTargetList();

		// Removes the quotes that a CONCAT result carries; TrimStart and TrimEnd drop all leading
		// and trailing quote marks, not just one.
		if (finalText.StartsWith("\"") && finalText.EndsWith("\"")) {
			finalText = finalText.TrimStart('\"');
			finalText = finalText.TrimEnd('\"');
		}

	}

}
