/*
 * Controls the player's craft. While playing, it moves along its negative local x every physics
 * step and adds upward thrust while space is held, with thruster particles shown. Trigger and
 * collision contacts with pickups, enemies and bullets add child turrets or armor parts, or remove
 * armor. They can also end the game by writing gameOver or gameWon into the shared gameCtrl state,
 * and that state then decides what FixedUpdate does. Armor is kept both as armorCount and as child
 * objects tagged armorPart, which LoseArmor and DeathEffects release as loose physics objects.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class droneFlyCtrl : MonoBehaviour
{
	public float forwardSpeed = 1f;

	public float upwardThrust = 1f;

	public bool controlsReady;

	public ParticleEmitter thrusters;

	public ParticleEmitter finalThruster;

	public int armorCount = 1;

	public textUpgradeEffect effectObj;

	public GameObject impactExplosion;

	public GameObject prefab_armor;

	public GameObject prefab_turret;

	public GameObject prefab_turret_homing;

	public int turretCount;

	private int lastInstanceID;

	private gameCtrl gameCtrl;

	public virtual void Awake()
	{
		gameCtrl = (gameCtrl)GameObject.Find("00_gameCtrl").GetComponent("gameCtrl");
	}

	public virtual void FixedUpdate()
	{
		if (gameCtrl.gameState == gameStates.playing)
		{
			// Translate works in local space, so forwardSpeed moves the craft along its own
			// negative x axis.
			base.transform.Translate(new Vector3(-forwardSpeed, 0f, 0f));
			if (Input.GetKey("space"))
			{
				base.rigidbody.AddRelativeForce(Vector3.up * upwardThrust);
				thrusters.emit = true;
			}
			else
			{
				thrusters.emit = false;
			}
		}
		else if (gameCtrl.gameState == gameStates.gameWon)
		{
			// After a win, a leftward relative force is applied on every step, so the craft keeps
			// speeding away.
			HyperSpeed();
		}
		else if (thrusters.emit)
		{
			// In any other state, the thrusters are switched off if they are still emitting.
			thrusters.emit = false;
		}
	}

	public virtual void OnCollisionEnter(Collision col)
	{
		// Touching level geometry ends the game no matter how much armor is left.
		if (col.gameObject.tag == "level")
		{
			DeathEffects();
			gameCtrl.gameState = gameStates.gameOver;
		}
		if (col.gameObject.tag == "enemy")
		{
			// A physical hit by an enemy destroys that enemy and costs one armor. With armorCount
			// 1 the first hit is fatal; with 3 the craft survives two hits and drops one armor
			// part on each.
			UnityEngine.Object.Instantiate(impactExplosion, base.transform.position, base.transform.rotation);
			UnityEngine.Object.Destroy(col.gameObject);
			armorCount--;
			if (armorCount < 1)
			{
				DeathEffects();
				gameCtrl.gameState = gameStates.gameOver;
			}
			else
			{
				LoseArmor();
			}
		}
	}

	public virtual void OnTriggerEnter(Collider hit)
	{
		// Only the most recent trigger object's ID is kept, so the same object cannot apply its
		// effect twice in a row.
		int instanceID = hit.gameObject.GetInstanceID();
		if (instanceID != lastInstanceID)
		{
			lastInstanceID = instanceID;
			if (hit.gameObject.tag == "winTrigger")
			{
				DisableDrone();
				gameCtrl.gameState = gameStates.gameWon;
				// Turning the craft's own collider into a trigger stops further physical
				// collisions after the win.
				base.collider.isTrigger = true;
				finalThruster.emit = true;
			}
			if (hit.gameObject.tag == "upgradeArmor")
			{
				UnityEngine.Object.Destroy(hit.gameObject);
				UpgradeArmor();
			}
			if (hit.gameObject.tag == "addTurret")
			{
				UnityEngine.Object.Destroy(hit.gameObject);
				AddTurret();
			}
			if (hit.gameObject.tag == "addTurretHoming")
			{
				UnityEngine.Object.Destroy(hit.gameObject);
				AddTurretHoming();
			}
			if (hit.gameObject.tag == "enemy")
			{
				UnityEngine.Object.Instantiate(impactExplosion, base.transform.position, base.transform.rotation);
				UnityEngine.Object.Destroy(hit.gameObject);
				armorCount--;
				if (armorCount < 1)
				{
					DeathEffects();
					gameCtrl.gameState = gameStates.gameOver;
				}
				else
				{
					LoseArmor();
				}
			}
			// Enemy bullets are handled like enemies: each one is destroyed and removes one armor.
			if (hit.gameObject.tag == "enemy_bullet")
			{
				UnityEngine.Object.Instantiate(impactExplosion, base.transform.position, base.transform.rotation);
				UnityEngine.Object.Destroy(hit.gameObject);
				armorCount--;
				if (armorCount < 1)
				{
					DeathEffects();
					gameCtrl.gameState = gameStates.gameOver;
				}
				else
				{
					LoseArmor();
				}
			}
		}
	}

	public virtual void AddTurret()
	{
		GameObject turret = (GameObject)UnityEngine.Object.Instantiate(prefab_turret, base.transform.position, base.transform.rotation);
		turret.transform.parent = base.transform;
		// Integer ranges exclude their maximum, so pitch is 270 to 449 degrees and yaw is -90 to
		// 89. Pitch is set first, and then yaw is written into the resulting Euler angles.
		int pitch = UnityEngine.Random.Range(270, 450);
		Quaternion rotation = turret.transform.rotation;
		Vector3 eulerAngles = rotation.eulerAngles;
		eulerAngles.x = pitch;
		rotation.eulerAngles = eulerAngles;
		turret.transform.rotation = rotation;
		int yaw = UnityEngine.Random.Range(-90, 90);
		Quaternion rotation2 = turret.transform.rotation;
		Vector3 eulerAngles2 = rotation2.eulerAngles;
		eulerAngles2.y = yaw;
		rotation2.eulerAngles = eulerAngles2;
		turret.transform.rotation = rotation2;
		// The first turret sits at the craft's centre. Later ones move out along their own forward
		// axis by turretCount / 2.8; for example, the fourth turret (count 3) moves about 1.07
		// units.
		if (turretCount >= 1)
		{
			float offset = turretCount / 2.8f;
			turret.transform.Translate(Vector3.forward * offset);
		}
		// This repeats AddTurret step for step, differing only in the prefab it instantiates.
		effectObj.StartEffect("Turret Added!");
		turretCount++;
	}

	public virtual void AddTurretHoming()
	{
		GameObject turret = (GameObject)UnityEngine.Object.Instantiate(prefab_turret_homing, base.transform.position, base.transform.rotation);
		turret.transform.parent = base.transform;
		int pitch = UnityEngine.Random.Range(270, 450);
		Quaternion rotation = turret.transform.rotation;
		Vector3 eulerAngles = rotation.eulerAngles;
		eulerAngles.x = pitch;
		rotation.eulerAngles = eulerAngles;
		turret.transform.rotation = rotation;
		int yaw = UnityEngine.Random.Range(-90, 90);
		Quaternion rotation2 = turret.transform.rotation;
		Vector3 eulerAngles2 = rotation2.eulerAngles;
		eulerAngles2.y = yaw;
		rotation2.eulerAngles = eulerAngles2;
		turret.transform.rotation = rotation2;
		if (turretCount >= 1)
		{
			float offset = turretCount / 2.8f;
			turret.transform.Translate(Vector3.forward * offset);
		}
		effectObj.StartEffect("Turret Added!");
		turretCount++;
	}

	public virtual void UpgradeArmor()
	{
		armorCount++;
		// Each armor part becomes a child with a random rotation. It is then moved 1.1 units along
		// its own rotated left axis, so parts scatter around the craft.
		GameObject armor = (GameObject)UnityEngine.Object.Instantiate(prefab_armor, base.transform.position, UnityEngine.Random.rotation);
		armor.transform.parent = base.transform;
		armor.transform.Translate(Vector3.left * 1.1f);
		effectObj.StartEffect("Armor Upgrade!");
	}

	public virtual void LoseArmor()
	{
		// Walks the craft's direct children and releases only the first one tagged armorPart. If
		// that part has no Rigidbody it gets one, so it falls away once unparented.
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(base.gameObject.transform);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is Transform))
			{
				current = RuntimeServices.Coerce(current, typeof(Transform));
			}
			Transform transform = (Transform)current;
			if (transform.gameObject.tag == "armorPart")
			{
				if (transform.gameObject.GetComponent(typeof(Rigidbody)) == null)
				{
					transform.gameObject.AddComponent(typeof(Rigidbody));
					UnityRuntimeServices.Update(enumerator, transform);
				}
				transform.parent = null;
				UnityRuntimeServices.Update(enumerator, transform);
				break;
			}
		}
	}

	public virtual void DeathEffects()
	{
		// Stops the particle emitter on every direct child that has one. Children tagged
		// detachOnDeath or armorPart also get a Rigidbody and a non-trigger collider, adding a
		// BoxCollider if they have none, so they tumble as debris.
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(base.gameObject.transform);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is Transform))
			{
				current = RuntimeServices.Coerce(current, typeof(Transform));
			}
			Transform transform = (Transform)current;
			ParticleEmitter particleEmitter = (ParticleEmitter)transform.gameObject.GetComponent(typeof(ParticleEmitter));
			UnityRuntimeServices.Update(enumerator, transform);
			if (particleEmitter)
			{
				particleEmitter.emit = false;
			}
			if (!transform.gameObject.CompareTag("detachOnDeath") && !transform.gameObject.CompareTag("armorPart"))
			{
				continue;
			}
			if (transform.gameObject.GetComponent(typeof(Rigidbody)) == null)
			{
				transform.gameObject.AddComponent(typeof(Rigidbody));
				UnityRuntimeServices.Update(enumerator, transform);
			}
			if (transform.gameObject.collider == null)
			{
				transform.gameObject.AddComponent(typeof(BoxCollider));
				UnityRuntimeServices.Update(enumerator, transform);
			}
			if (transform.gameObject.collider.isTrigger)
			{
				transform.gameObject.collider.isTrigger = false;
				UnityRuntimeServices.Update(enumerator, transform);
			}
		}
		// Every child, tagged or not, is unparented after the loop. Clearing the constraints then
		// lets the hull rotate and move freely.
		base.transform.DetachChildren();
		base.rigidbody.constraints = RigidbodyConstraints.None;
		UnityEngine.Object.Instantiate(impactExplosion, base.transform.position, base.transform.rotation);
	}

	public virtual void HyperSpeed()
	{
		base.rigidbody.AddRelativeForce(Vector3.left * 10f);
	}

	public virtual void DisableDrone()
	{
		// Runs when the win trigger is reached. With gravity off and forwardSpeed at zero, the
		// craft then moves only through the HyperSpeed force.
		base.rigidbody.useGravity = false;
		forwardSpeed = 0f;
		controlsReady = false;
	}
}
