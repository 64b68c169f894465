/// <summary>
/// A node that can render itself as a string through printNode.
/// </summary>
public interface ScriptNode {
	string printNode();
}
