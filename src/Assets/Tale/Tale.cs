/*
 * Splits a story file into named passages kept in passageDict by name. Text before the first "::"
 * is skipped, and each ":: " starts a passage whose first line is its name and whose remaining
 * lines are its code. Each passage is parsed as it is read, and TalePointer reads passages through
 * this dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tale {

	private string raw;

	public Dictionary<string, Passage> passageDict = new Dictionary<string, Passage>();

	public Tale() {
	
	}

	//this will return a tale. For existing references you can also call refresh
	public static Tale parseTaleFile(string fullText) {
		Tale t = new Tale();
		t.parseTaleInternal(fullText);
		return t;
	}

	private void parseTaleInternal (string fullText) {
		raw = fullText;

		string[] splitNames = new string[]{":: "};
		// For example, ":: Root\nHi\n:: End\nBye" gives Root with code "Hi\n" and End with code
		// "Bye". Text with no "::" makes IndexOf return -1 and Substring throw.
		string[] passageNameArray = fullText.Substring(fullText.IndexOf("::")).Split(splitNames, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < passageNameArray.Length; i++)
		{
			int indexR = passageNameArray[i].IndexOf('\n');
			// A chunk with no newline is all name and gets empty code.
			if (indexR < 0)
			{
				passageNameArray[i] += "\n";
				indexR = passageNameArray[i].Length - 1;
			}

			string nodeName = passageNameArray[i].Substring(0, indexR).Trim();
			string nodeCode = passageNameArray[i].Substring(indexR + 1);

			Passage np = Passage.createPassage(nodeName, nodeCode);

			// On a duplicate name the first passage stays, and the later one, already parsed, is
			// only logged.
			if (!passageDict.ContainsKey(np.Name))
			{
				passageDict.Add(np.Name, np);
			}
			else
			{
				Debug.LogError("Duplicate Node Name: " + np.Name + ". Please make sure all node names are unique per file. - Signed, Sam");
			}
		}
	}

	public void Refresh() {
		// Clear empties the old dictionary, which any holder of it also sees, before a freshly
		// parsed one replaces it; TalePointers keep the Passage objects they already hold.
		passageDict.Clear();
		passageDict = parseTaleFile(raw).passageDict;
	}

	public Passage getPassageNamed (string pname) {
		// Throws KeyNotFoundException for an unknown name; HasPassage can check first.
		return passageDict[pname];
	}

	public bool HasPassage(string passage) {
		return passageDict.ContainsKey (passage);
	}


	public TalePointer createPointer(string node = "Root") {
		// The pointer looks the name up at once, so a missing passage throws here.
		TalePointer rc = new TalePointer(this, node);
		return rc;
	}
}
