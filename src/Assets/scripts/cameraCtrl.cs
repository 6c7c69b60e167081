/*
 * While the game is playing, the camera is placed at the target's x minus xOffset and at the
 * target's y, keeping its own z. In any other state it stays where it last was.
 */
using System;
using UnityEngine;

[Serializable]
public class cameraCtrl : MonoBehaviour
{
	public Transform target;

	public float xOffset;

	public bool following = true;

	private gameCtrl gameCtrl;

	public virtual void Awake()
	{
		gameCtrl = (gameCtrl)GameObject.Find("00_gameCtrl").GetComponent("gameCtrl");
	}

	public virtual void Update()
	{
		if (gameCtrl.gameState != gameStates.playing)
		{
			return;
		}
		Vector3 vector = new Vector3(target.position.x - xOffset, target.position.y, base.transform.position.z);
		base.transform.position = vector;
	}
}
