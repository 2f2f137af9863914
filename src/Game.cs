/*
 * Holds the current GameState globally, starting as NEW_GAME until other code changes it.
 */
using UnityEngine;

public static class Game
{
	public static GameState State = GameState.NEW_GAME;
}
