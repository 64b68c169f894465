/*
 * Parses a small story and checks each passage's rendered text and the variables it leaves in
 * Memory. It also checks that malformed scripts throw ScriptParseException, some when the passage
 * is created and an unknown comparison only when it runs.
 */
using Xunit;

public class ScriptTests : SceneTest {
	const string STORY = ":: Root\n" +
		"<<set $x = 2 + 3>><<set $y = 1>><<set $t = \"b\">><<set $s = \"a\" & $t>>x=<<$x>> s=<<$s>> // a note\n" +
		"<<if $x gt 3 AND $y eq 1>>big<<if $s eq \"ab\">> ab<<else>> other<<endif>><<else>>small<<endif>>\n" +
		":: Next\n" +
		"<<if $x lt 3>>low<<else>>high<<endif>>\n" +
		":: Either\n" +
		"<<if $x lt 3 AND $y eq 1 OR $s eq \"ab\">>either<<endif>> <<if $unset gt 0>>some<<else>>none<<endif>>\n";

	[Fact]
	public void PassagesRunTheirScript() {
		Tale tale = Tale.parseTaleFile(STORY);
		TalePointer pointer = tale.createPointer();

		// $x = 2 + 3 = 5 and $s = "a" & "b" = "ab". The // note is dropped, leaving the space
		// before the newline, and since 5 gt 3 AND 1 eq 1 holds, big is printed, followed by "
		// ab".
		Assert.Equal("x=5 s=ab \nbig ab", pointer.getCurrentPassage().runLogic());
		// String values are stored with their quotes.
		Assert.Equal("\"ab\"", Memory.GetString("$s"));
		Assert.True(pointer.containsNode("Next"));
		Assert.Equal("high", pointer.movePointerTo("Next").runLogic());
		// $x lt 3 is false but $s eq "ab" is true, giving either; the never-set $unset is not gt
		// 0, giving none.
		Assert.Equal("either none", pointer.movePointerTo("Either").runLogic());
	}

	[Fact]
	public void BadScriptsRaiseParseErrors() {
		// Unclosed if, stray endif and a missing left operand all fail at creation.
		Assert.Throws<ScriptParseException>(() => Passage.createPassage("Open", "<<if $x eq 1>>one"));
		Assert.Throws<ScriptParseException>(() => Passage.createPassage("Close", "one<<endif>>"));
		Assert.Throws<ScriptParseException>(() => Passage.createPassage("Operator", "<<set $x = + 3>>"));

		Passage unknown = Passage.createPassage("Compare", "<<if $x is 1>>one<<endif>>");
		Assert.Throws<ScriptParseException>(() => unknown.runLogic());
	}
}
