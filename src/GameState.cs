/// <summary>
/// One global game mode, read and set by any script, starting at MENU.
/// </summary>
public enum STATE { MENU, GAME, GAME_OVER, RATE }

public class GameState {
	public static STATE CurrentState = STATE.MENU;

	public static void SetState(STATE state) {
		CurrentState = state;
	}
}
