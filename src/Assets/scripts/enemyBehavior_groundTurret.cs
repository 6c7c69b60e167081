/*
 * A stationary enemy that takes bullet damage through its enemyHP component. When health reaches
 * zero it explodes and breaks apart: children tagged detachOnDeath become loose physics objects,
 * and all children are unparented before the turret object itself goes. When the turret is placed
 * under a parent, Awake first paints its rendered children with the parent's material colour.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class enemyBehavior_groundTurret : MonoBehaviour
{
	private Transform player;

	private gameCtrl gameCtrl;

	public bool death;

	public float distToPlayer;

	public float engageRange = 15f;

	public float minDist = 15f;

	private float speed;

	private float playerSpeed;

	public GameObject explosionObj;

	public int recheckInterval = 25;

	private int recheckTimer;

	private int nextRecheckT;

	private int lastInstanceID;

	private enemyHP hp;

	public virtual void Awake()
	{
		gameCtrl = (gameCtrl)GameObject.Find("00_gameCtrl").GetComponent("gameCtrl");
		player = GameObject.Find("01_player").transform;
		hp = (enemyHP)GetComponent("enemyHP");
		// A turret with no parent skips the tinting loop. A parented turret needs its parent to
		// have a renderer for the colour copy below.
		if (base.transform.parent == null)
		{
			return;
		}
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(base.transform);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is Transform))
			{
				current = RuntimeServices.Coerce(current, typeof(Transform));
			}
			Transform transform = (Transform)current;
			if (transform.renderer != null)
			{
				// Only direct children are visited, and each one with a renderer takes the
				// parent's current material colour.
				transform.renderer.material.color = base.transform.parent.renderer.material.color;
				UnityRuntimeServices.Update(enumerator, transform);
			}
		}
	}

	public virtual void FixedUpdate()
	{
	}

	public virtual void OnTriggerEnter(Collider hit)
	{
		int instanceID = hit.gameObject.GetInstanceID();
		// Only the last contact's ID is kept, so the same bullet cannot deal damage twice in a
		// row.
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
					hp.inEffect = true;
				}
			}
		}
	}

	public virtual void Die()
	{
		death = true;
		UnityEngine.Object.Instantiate(explosionObj, base.transform.position, base.transform.rotation);
		// Destroy takes effect at the end of the frame, so the loop over children and the
		// detaching below still run on the live object.
		UnityEngine.Object.Destroy(base.gameObject);
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(base.transform);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is Transform))
			{
				current = RuntimeServices.Coerce(current, typeof(Transform));
			}
			Transform transform = (Transform)current;
			// Children that already have a Rigidbody are skipped entirely, collider included.
			// Other detachOnDeath children get a Rigidbody, a BoxCollider if they have no
			// collider, and a non-trigger collider, so they collide as debris.
			if (transform.gameObject.CompareTag("detachOnDeath") && transform.gameObject.GetComponent(typeof(Rigidbody)) == null)
			{
				transform.gameObject.AddComponent(typeof(Rigidbody));
				UnityRuntimeServices.Update(enumerator, transform);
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
		}
		// Unparenting every child lets the detached parts outlive this object, which would
		// otherwise take them with it when destroyed.
		base.transform.DetachChildren();
		base.rigidbody.constraints = RigidbodyConstraints.None;
	}
}
