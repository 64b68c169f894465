/*
 * Holds a plain-text piece of a passage. nodeText returns it with each // comment removed up to
 * the end of its line, and recomputes this on every read.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class TextScriptNode : ScriptNode {

	public string nodeTextWithComments;

	public TextScriptNode(string text) {
		nodeTextWithComments = text;
	}

	public string printNode() {return "TextNode: "+nodeText;}

	public string nodeText {
		get{
			string line = nodeTextWithComments;
			Regex wholeReg = new Regex(@"//.*");
			MatchCollection wComments = wholeReg.Matches(line);
			
			// Removes matches from last to first so the indices of earlier matches stay valid.
			for (int i=wComments.Count-1; i>-1; i--) {
				line = line.Remove(wComments[i].Index, wComments[i].Length);
			}
			
			return line;

		}
	}
}
