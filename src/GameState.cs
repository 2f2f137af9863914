/*
 * Top-level game states; MAIN_MENU is 0, so it is the default value.
 */
using UnityEngine;

public enum GameState {
	MAIN_MENU,
	INTRO,
	NEW_GAME,
	LOAD_GAME
}
