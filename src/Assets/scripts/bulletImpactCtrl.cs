/*
 * When this object touches anything tagged level, by physical collision or by trigger, it spawns
 * impactObj at its own position and rotation and destroys itself.
 */
using System;
using UnityEngine;

[Serializable]
public class bulletImpactCtrl : MonoBehaviour
{
	public GameObject impactObj;

	public virtual void OnCollisionEnter(Collision col)
	{
		if (col.gameObject.tag == "level")
		{
			Die();
		}
	}

	public virtual void OnTriggerEnter(Collider hit)
	{
		if (hit.gameObject.tag == "level")
		{
			Die();
		}
	}

	public virtual void Die()
	{
		UnityEngine.Object.Instantiate(impactObj, base.transform.position, base.transform.rotation);
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
