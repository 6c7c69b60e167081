/*
 * While inEffect is set, each fixed step paints the material hitColor for effectSteps steps (steps
 * 1 to 5 with the default), then the next step restores the colour read in Awake and clears the
 * flag.
 */
using System;
using UnityEngine;

[Serializable]
public class enemyHP : MonoBehaviour
{
	public int health = 3;

	public bool inEffect;

	public Color hitColor = Color.red;

	public int effectSteps = 5;

	private Color ownColor;

	private int effectTimer;

	public virtual void Awake()
	{
		ownColor = base.renderer.material.color;
	}

	public virtual void FixedUpdate()
	{
		if (!inEffect)
		{
			return;
		}
		effectTimer++;
		if (effectTimer <= effectSteps)
		{
			base.renderer.material.color = hitColor;
		}
		else
		{
			base.renderer.material.color = ownColor;
			effectTimer = 0;
			inEffect = false;
		}
	}
}
