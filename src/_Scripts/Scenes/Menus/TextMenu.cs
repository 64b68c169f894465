// a set item that is a menu of its own: directions lead back to the menus linked to it
public class TextMenu : Menu {
	public override void HandleInput(InputEvent inputEvent) {
		CheckMenuLinks(inputEvent);
	}
}
