/// <summary>
/// Tracks a current passage within a Tale. The constructor and movePointerTo look names up through
/// getPassageNamed, so an unknown name throws, and movePointerTo then leaves the pointer unchanged;
/// containsNode lets a caller check first.
/// </summary>
public class TalePointer
{
    private Tale _theTale;
    private Passage _currentPassage;

    public TalePointer(Tale tl, string node = "Root")
    {
        _theTale = tl;
        _currentPassage = _theTale.getPassageNamed(node);
    }

    public Passage getCurrentPassage() {
        return _currentPassage;
    }

    public Passage movePointerTo(string pName) {
        _currentPassage = _theTale.getPassageNamed(pName);
        return _currentPassage;
    }

    public bool containsNode(string node)
    {
        return _theTale.passageDict.ContainsKey(node);
    }
}
