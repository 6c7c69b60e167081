/*
 * Moves the object along its own forward axis by bulletSpeed every physics step, turning toward
 * target first when following is on and a target is set.
 */
using System;
using UnityEngine;

[Serializable]
public class bulletMovement : MonoBehaviour
{
	public int bulletDamage = 1;

	public float bulletSpeed = 0.5f;

	public Transform target;

	public bool followTarget;

	public bool increaseSpeed;

	public float speedIncrease = 0.01f;

	private float maxSpeed = 40f;

	public virtual void Start()
	{
		// Accelerating bullets always start from 0.005, whatever speed was set, and then gain
		// speedIncrease each step until they reach maxSpeed.
		if (increaseSpeed)
		{
			bulletSpeed = 0.005f;
		}
	}

	public virtual void FixedUpdate()
	{
		if (followTarget && target != null)
		{
			base.transform.LookAt(target.position);
		}
		if (increaseSpeed && bulletSpeed < maxSpeed)
		{
			bulletSpeed += speedIncrease;
		}
		base.transform.Translate(Vector3.forward * bulletSpeed);
	}
}
