/*
 * Holds the current game state, which starts at playing, the enum's value 0.
 */
using System;
using UnityEngine;

[Serializable]
public class gameCtrl : MonoBehaviour
{
	public gameStates gameState;
}
