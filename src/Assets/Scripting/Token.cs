/// <summary>
/// A token that can render itself as a string through printToken.
/// </summary>
public interface Token {
	string printToken();
}
