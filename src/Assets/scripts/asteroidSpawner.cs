/*
 * While the game is playing, this spawner follows the player every physics step and counts ticks.
 * When the count passes nextSpawnT, Spawn creates a random prefab near the spawner and the next
 * spawn is scheduled. Each spawned object is destroyed after 25 seconds. When increaseSpawnRate is
 * set, spawnedAmount shortens later intervals, down to a floor of minSpawnRate.
 */
using System;
using UnityEngine;

[Serializable]
public class asteroidSpawner : MonoBehaviour
{
	public Transform player;

	public float posOffset_x;

	public GameObject[] spawnObj;

	public int spawnInterval;

	public int spawnRange_x = 5;

	public int spawnRange_y = 5;

	public int spawnRange_z = 5;

	public float randomScaleMax = 3f;

	public float randomScaleMin = 0.5f;

	public int timer;

	public int nextSpawnT;

	public int spawnedAmount;

	public bool increaseSpawnRate;

	public int minSpawnRate = 15;

	private gameCtrl gameCtrl;

	public virtual void Awake()
	{
		gameCtrl = (gameCtrl)GameObject.Find("00_gameCtrl").GetComponent("gameCtrl");
	}

	public virtual void FixedUpdate()
	{
		if (gameCtrl.gameState != gameStates.playing)
		{
			return;
		}
		// Follows the player in x with posOffset_x subtracted and in y exactly, while z stays
		// where it was placed.
		float targetX = player.position.x - posOffset_x;
		Vector3 position = base.transform.position;
		position.x = targetX;
		base.transform.position = position;
		float targetY = player.position.y;
		Vector3 position2 = base.transform.position;
		position2.y = targetY;
		base.transform.position = position2;
		timer++;
		// Because nextSpawnT starts at 0, the first spawn happens on the first playing tick.
		if (timer > nextSpawnT)
		{
			Spawn();
			if (increaseSpawnRate)
			{
				// spawnedAmount / 4 is integer division, so the interval drops by one tick for
				// every four spawns. For example, spawnInterval 60 after 20 spawns gives 60 - 5 =
				// 55, and the clamp below keeps it at or above minSpawnRate.
				int interval = spawnInterval - Mathf.RoundToInt(spawnedAmount / 4);
				if (interval < minSpawnRate)
				{
					interval = minSpawnRate;
				}
				nextSpawnT = timer + interval;
			}
			else
			{
				nextSpawnT = timer + spawnInterval;
			}
		}
	}

	public virtual void Spawn()
	{
		GameObject prefab = spawnObj[UnityEngine.Random.Range(0, spawnObj.Length)];
		// Integer Random.Range excludes its maximum, so a range of 5 adds an offset of 0 to 4
		// units.
		float x = base.transform.position.x + UnityEngine.Random.Range(0, spawnRange_x);
		float y = base.transform.position.y + UnityEngine.Random.Range(0, spawnRange_y);
		Vector3 position = new Vector3(x, y, base.transform.position.z + UnityEngine.Random.Range(0, spawnRange_z));
		float scale = UnityEngine.Random.Range(randomScaleMin, randomScaleMax);
		GameObject result = (GameObject)UnityEngine.Object.Instantiate(prefab, position, base.transform.rotation);
		// Objects tagged level get a uniform random scale between randomScaleMin and
		// randomScaleMax. Any other prefab keeps its own scale but is moved onto z = 0.
		if (result.tag == "level")
		{
			Vector3 localScale = result.transform.localScale;
			localScale.x = scale;
			result.transform.localScale = localScale;
			Vector3 localScale2 = result.transform.localScale;
			localScale2.y = scale;
			result.transform.localScale = localScale2;
			Vector3 localScale3 = result.transform.localScale;
			localScale3.z = scale;
			result.transform.localScale = localScale3;
		}
		else
		{
			Vector3 position2 = result.transform.position;
			position2.z = 0f;
			result.transform.position = position2;
		}
		UnityEngine.Object.Destroy(result, 25f);
		spawnedAmount++;
	}
}
