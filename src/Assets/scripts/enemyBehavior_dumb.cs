/*
 * Flies toward the player whenever the player is within engageRange, and keeps doing so after game
 * over. Bullets reduce the health held on its enemyHP component. Running out of health or touching
 * level geometry makes it explode and vanish six seconds later.
 */
using System;
using UnityEngine;

[Serializable]
public class enemyBehavior_dumb : MonoBehaviour
{
	private Transform player;

	public float engageRange = 20f;

	public float speed = 2f;

	public bool death;

	public GameObject explosionObj;

	private float distToPlayer;

	private gameCtrl gameCtrl;

	private int lastInstanceID;

	private enemyHP hp;

	public virtual void Awake()
	{
		gameCtrl = (gameCtrl)GameObject.Find("00_gameCtrl").GetComponent("gameCtrl");
		player = GameObject.Find("01_player").transform;
		hp = (enemyHP)GetComponent("enemyHP");
	}

	public virtual void FixedUpdate()
	{
		if (death)
		{
			return;
		}
		if (gameCtrl.gameState == gameStates.playing || gameCtrl.gameState == gameStates.gameOver)
		{
			distToPlayer = Vector3.Distance(base.transform.position, player.position);
			if (distToPlayer < engageRange)
			{
				// The enemy steps forward before turning, so each move uses the heading chosen on
				// the previous step.
				base.transform.Translate(Vector3.forward * speed);
				base.transform.LookAt(player.position);
			}
		}
	}

	public virtual void OnCollisionEnter(Collision col)
	{
		if (col.gameObject.tag == "level")
		{
			Die();
		}
	}

	public virtual void OnTriggerEnter(Collider hit)
	{
		int instanceID = hit.gameObject.GetInstanceID();
		// Contact with the same object as last time is ignored, so one bullet deals its damage
		// only once.
		if (instanceID != lastInstanceID)
		{
			lastInstanceID = instanceID;
			if (hit.gameObject.tag == "bullet")
			{
				int damage = ((bulletMovement)hit.gameObject.GetComponent("bulletMovement")).bulletDamage;
				hp.health -= damage;
				UnityEngine.Object.Destroy(hit.gameObject);
				if (hp.health <= 0)
				{
					Die();
				}
				else
				{
					// A hit the enemy survives sets inEffect on enemyHP. Die later disables that
					// component.
					hp.inEffect = true;
				}
			}
			if (hit.gameObject.tag == "level")
			{
				Die();
			}
		}
	}

	public virtual void Die()
	{
		// The death flag stops movement in FixedUpdate, while the whitened wreck stays visible
		// until it is destroyed.
		death = true;
		UnityEngine.Object.Instantiate(explosionObj, base.transform.position, base.transform.rotation);
		hp.enabled = false;
		base.renderer.material.color = Color.white;
		UnityEngine.Object.Destroy(base.gameObject, 6f);
	}
}
