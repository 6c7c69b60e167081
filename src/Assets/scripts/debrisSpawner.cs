/*
 * While the game is playing, this spawner follows the player in x only and counts physics steps.
 * Once the count passes nextSpawnT, it spawns one debrisObj at a random offset with a random
 * rotation and schedules the next spawn spawnInterval ticks later. Each piece is enlarged by a
 * random factor and destroyed after 16 seconds.
 */
using System;
using UnityEngine;

[Serializable]
public class debrisSpawner : MonoBehaviour
{
	public Transform player;

	public float posOffset_x;

	public GameObject debrisObj;

	public int spawnInterval;

	public int spawnRange_x = 5;

	public int spawnRange_y = 5;

	public int spawnRange_z = 5;

	public float randomScaleMax = 3f;

	public int timer;

	public int nextSpawnT;

	private gameCtrl gameCtrl;

	public virtual void Awake()
	{
		gameCtrl = (gameCtrl)GameObject.Find("00_gameCtrl").GetComponent("gameCtrl");
	}

	public virtual void FixedUpdate()
	{
		if (gameCtrl.gameState == gameStates.playing)
		{
			float targetX = player.position.x - posOffset_x;
			Vector3 position = base.transform.position;
			position.x = targetX;
			base.transform.position = position;
			timer++;
			// Timer and nextSpawnT both start at 0, so the first spawn comes on the first playing
			// tick.
			if (timer > nextSpawnT)
			{
				Spawn();
				nextSpawnT = timer + spawnInterval;
			}
		}
	}

	public virtual void Spawn()
	{
		// Integer Random.Range excludes its maximum, so a range of 5 places debris 0 to 4 units
		// from the spawner on each axis.
		float x = base.transform.position.x + UnityEngine.Random.Range(0, spawnRange_x);
		float y = base.transform.position.y + UnityEngine.Random.Range(0, spawnRange_y);
		Vector3 position = new Vector3(x, y, base.transform.position.z + UnityEngine.Random.Range(0, spawnRange_z));
		// This factor, between 1 and randomScaleMax, multiplies the prefab's own scale rather than
		// replacing it, so a prefab of scale 2 with factor 1.5 ends at scale 3.
		float scale = UnityEngine.Random.Range(1f, randomScaleMax);
		GameObject result = (GameObject)UnityEngine.Object.Instantiate(debrisObj, position, UnityEngine.Random.rotation);
		Vector3 localScale = result.transform.localScale;
		localScale.x = result.transform.localScale.x * scale;
		result.transform.localScale = localScale;
		Vector3 localScale2 = result.transform.localScale;
		localScale2.y = result.transform.localScale.y * scale;
		result.transform.localScale = localScale2;
		Vector3 localScale3 = result.transform.localScale;
		localScale3.z = result.transform.localScale.z * scale;
		result.transform.localScale = localScale3;
		UnityEngine.Object.Destroy(result, 16f);
	}
}
