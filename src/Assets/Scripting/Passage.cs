/*
 * Holds one named passage and its parsed node chain. createPassage sets the name and code, then
 * parses at once. runLogic runs the chain in order and returns the joined text of text, read and
 * conditional nodes, while SET nodes only update variables; each call runs the SET nodes again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Passage {

	private string _name;
	private string _rawCode;
	private List<ScriptNode> nodeChain = new List<ScriptNode>();

	public Passage() { }


	public string Name {
		get{
			return _name;
		}
		set {
			_name = value;
		}
	}

	public string Code {
		get{
			return _rawCode;
		}
		set {
			_rawCode = value;
		}
	}

	public static Passage createPassage(string name, string code) {
		Passage retval = new Passage();
		retval.Name = name;
		retval.Code = code;
		retval.parseCode();
		return retval;
	}

	public void parseCode() {
		// Replaces the whole chain; setting Code alone does not reparse.
		nodeChain = Parser3.ParsePassageBlock(_rawCode);
			
	}

	public string runLogic() {
		string finalRes = string.Empty;

		for (int i=0; i<nodeChain.Count; i++) {

			ScriptNode n = nodeChain[i];

			// Exact-type dispatch, as in ConditionalScriptNode.runNode; any other type throws.
			if (n.GetType() == typeof(TextScriptNode)) {
				TextScriptNode tsn = (TextScriptNode)n;

				finalRes += tsn.nodeText;
			}
			else if (n.GetType() == typeof(SetVariableScriptNode)) {
				SetVariableScriptNode nvsn = (SetVariableScriptNode)n;
				
				nvsn.runNode();
			}
			else if (n.GetType() == typeof(ReadVariableScriptNode)) {
				ReadVariableScriptNode rvsn = (ReadVariableScriptNode)n;
				rvsn.runNode();

				finalRes += rvsn.finalText;
			}
			else if (n.GetType() == typeof(ConditionalScriptNode)) {
				ConditionalScriptNode cs = (ConditionalScriptNode)n;
				cs.runNode();

				finalRes += cs.finalText;
			}
			else {
				throw new ScriptParseException("Unknown node type in execution: " + n.printNode());
			}
		}

		return finalRes;
	}
}
