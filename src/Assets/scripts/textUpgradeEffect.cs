/*
 * Shows a message on the TextMesh for showSteps fixed steps; each StartEffect resets the count, so
 * only the latest message's time matters.
 */
using System;
using UnityEngine;

[Serializable]
public class textUpgradeEffect : MonoBehaviour
{
	public int showSteps = 75;

	private int timer;

	public virtual void StartEffect(string message)
	{
		((TextMesh)GetComponent("TextMesh")).text = message;
		base.renderer.enabled = true;
		timer = showSteps;
	}

	public virtual void FixedUpdate()
	{
		if (timer > 0)
		{
			timer--;
			if (timer == 0)
			{
				base.renderer.enabled = false;
			}
		}
	}
}
