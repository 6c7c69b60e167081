/*
 * The game's three states; playing is 0, so a new field starts there.
 */
using System;

[Serializable]
public enum gameStates
{
	playing,
	gameOver,
	gameWon
}
