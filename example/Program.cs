// The host's part, which Unity plays in the game: builds the level with its inspector values, calls Awake, holds the
// space key in turns, sends the contacts when two objects meet, runs the fixed steps and prints what happens.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Level;

// Build resets the scene, held keys and frame count first, so the second run starts from step zero
// on a fresh level.
Console.WriteLine("-- a flight without thrust: the drone falls onto the ground");
Build();
// Under gravity alone the drone, starting at y 5, gains 0.1962 of downward speed per step and has
// dropped 0.003924·n(n+1)/2 after n steps, which first passes 5 at n = 50, so 55 steps are enough
// to reach the ground.
Run(false, 55);
Console.WriteLine("-- the level, space held and released in turns");
Build();
Run(true, 650);

// Each step it picks the space key, runs Scene.Step, sends the contacts the stub cannot detect
// (ground, pickups, bullets), fires shots and prints what changed.
static void Run(bool thrust, int steps)
{
	var drone = GameObject.Find("01_player");
	var fly = Get<droneFlyCtrl>(drone);
	var ctrl = Get<gameCtrl>(GameObject.Find("00_gameCtrl"));
	var text = GameObject.Find("upgradeText");
	var ground = GameObject.Find("ground");
	var turret = GameObject.Find("groundTurret");
	// Pickups and the win trigger in the order the drone meets them flying left (x -4, -8, -12,
	// -50); each is removed once touched, so its trigger is sent only once.
	var path = new[] { "armorPickup", "turretPickup", "homingPickup", "winTrigger" }.Select(GameObject.Find).ToList();
	// Maps each shot in flight to its target; it delivers the hits below, and Wanted reads it to
	// keep at most one shot aimed at any target.
	var flying = new Dictionary<GameObject, GameObject>();
	// Looked up by name each step until the first copy appears; ?? tests the reference, not the
	// object's bool, so a destroyed one is kept and the checks below then treat it as gone.
	GameObject enemy = null, rock = null;
	var seen = Scene.objects.ToList();
	var said = new Dictionary<string, string>();
	// Prints a labelled value only when its text differs from the last one printed under that
	// label; the first call for a label always prints, since a missing key gives null.
	void Say(string what, object value)
	{
		var now = value.ToString();
		if (said.GetValueOrDefault(what) != now)
		{
			said[what] = now;
			Console.WriteLine($"{Time.time:0.00}s {what}: {now}");
		}
	}
	void Fire(GameObject prefab, Vector3 from, GameObject target)
	{
		var shot = (GameObject)UnityEngine.Object.Instantiate(prefab, from, default);
		Get<bulletMovement>(shot).target = target.transform;
		flying[shot] = target;
	}
	// A target is worth a shot while it exists, has no shot already flying at it and lies within
	// 16 units of the drone.
	bool Wanted(GameObject target, Vector3 at) => target && !flying.ContainsValue(target) && Vector3.Distance(target.transform.position, at) < 16f;
	for (int step = 0; step < steps; step++)
	{
		var body = Get<Rigidbody>(drone);
		// Holds space while the height projected 0.3 s ahead is below 5: at y 4.8 rising at 1 this
		// gives 5.1 and releases, at y 5.2 falling at 1 it gives 4.9 and holds, keeping the drone
		// near the pickups' height.
		if (thrust && drone.transform.position.y + body.velocity.y * 0.3f < 5f)
		{
			Input.held.Add("space");
		}
		else
		{
			Input.held.Remove("space");
		}
		Scene.Step();
		var at = drone.transform.position;
		if (step % 25 == 0)
		{
			Console.WriteLine($"{Time.time:0.00}s drone at {at}, velocity {body.velocity}, space held: {Input.GetKey("space")}, thrusters on: {fly.thrusters.emit}, camera at {GameObject.Find("camera").transform.position}, spawners at {GameObject.Find("asteroidSpawner").transform.position} and {GameObject.Find("debrisSpawner").transform.position}");
		}
		// The stub detects no collisions, so reaching y 0 counts as touching the ground; the
		// message is sent on every such step while the state is still playing.
		if (at.y <= 0f && ctrl.gameState == gameStates.playing)
		{
			drone.SendMessage("OnCollisionEnter", new Collision { gameObject = ground });
		}
		foreach (var p in path.Where(p => Vector3.Distance(at, p.transform.position) < 1.5f).ToList())
		{
			drone.SendMessage("OnTriggerEnter", p.collider);
			path.Remove(p);
		}
		enemy = enemy ?? GameObject.Find("enemy");
		rock = rock ?? GameObject.Find("rock");
		// One enemy bullet from the ground turret at the drone, once Time.time has reached 1.22 s.
		if (step == 60)
		{
			Fire(enemyBullet, turret.transform.position, drone);
		}
		if (Wanted(turret, at))
		{
			Fire(bullet, at, turret);
		}
		if (Wanted(enemy, at) && !Get<enemyBehavior_dumb>(enemy).death)
		{
			Fire(bullet, at, enemy);
		}
		if (Wanted(rock, at) && !GameObject.Find("impact"))
		{
			Fire(bullet, at, rock);
		}
		// Copied with ToList because entries are removed while walked; within 1 unit both sides
		// get OnTriggerEnter with the other's collider, as a trigger pair would, and an entry is
		// dropped once its shot or target is destroyed.
		foreach (var (shot, target) in flying.ToList())
		{
			if (shot && target && Vector3.Distance(shot.transform.position, target.transform.position) < 1f)
			{
				target.SendMessage("OnTriggerEnter", shot.collider);
				shot.SendMessage("OnTriggerEnter", target.collider);
			}
			if (!shot || !target)
			{
				flying.Remove(shot);
			}
		}
		foreach (var g in Scene.objects.Except(seen))
		{
			Console.WriteLine($"{Time.time:0.00}s spawned {g.name} at {g.transform.position}, scale {g.transform.localScale}, turned {g.transform.rotation.eulerAngles}");
		}
		foreach (var g in seen.Except(Scene.objects))
		{
			Console.WriteLine($"{Time.time:0.00}s destroyed {g.name}");
		}
		seen = Scene.objects.ToList();
		Say("game state", ctrl.gameState);
		Say("armour", fly.armorCount);
		Say("turrets", fly.turretCount);
		Say("drone's parts", string.Join(", ", drone.transform.Cast<Transform>().Select(t => t.gameObject.name)));
		Say("loose parts with a Rigidbody", string.Join(", ", seen.Where(g => g != drone && g != turret && Get<Rigidbody>(g)).Select(g => g.name)));
		Say("final thruster", fly.finalThruster.emit);
		Say("upgrade text", Get<Renderer>(text).enabled ? Get<TextMesh>(text).text : "hidden");
		foreach (var foe in new[] { turret, enemy }.Where(f => f))
		{
			Say(foe.name, $"health {Get<enemyHP>(foe).health}, colour {Get<Renderer>(foe).material.color}");
		}
		Say("barrel colour", Get<Renderer>(GameObject.Find("barrel")).material.color);
	}
	Console.WriteLine($"game state: {ctrl.gameState}");
}

/// <summary>
/// Builds the scene with its inspector values, wiring fields between objects, and keeps the bullet
/// and enemy prefabs in static fields that Program and the tests read.
/// </summary>
public static class Level
{
	public static GameObject bullet, enemyBullet, enemy;

	public static T Get<T>(GameObject g) where T : Component => (T)g.GetComponent(typeof(T));

	public static GameObject Make(string name, string tag, float x, float y, params Type[] components)
	{
		var g = new GameObject(name) { tag = tag };
		g.transform.position = new Vector3(x, y, 0f);
		foreach (var type in components)
		{
			g.AddComponent(type);
		}
		return g;
	}

	/// <summary>
	/// Only links the transforms: the stub keeps world positions, so a child's position must be
	/// given where it should end up, for example thrusters at x 0.5 beside a drone at x 0.
	/// </summary>
	static GameObject Child(GameObject parent, GameObject child)
	{
		child.transform.parent = parent.transform;
		return child;
	}

	/// <summary>
	/// Scene.Reset comes first so a rebuild starts empty; every prefab leaves the scene through
	/// Scene.Prefab; Scene.Awake goes last, once all fields are set, and reaches scene objects
	/// only.
	/// </summary>
	public static void Build()
	{
		Scene.Reset();
		Make("00_gameCtrl", "Untagged", 0f, 0f, typeof(gameCtrl));
		var explosion = Scene.Prefab(Make("explosion", "Untagged", 0f, 0f));
		var drone = Make("01_player", "Player", 0f, 5f, typeof(Rigidbody), typeof(BoxCollider), typeof(droneFlyCtrl));
		Get<Rigidbody>(drone).constraints = RigidbodyConstraints.FreezeRotation;
		var fly = Get<droneFlyCtrl>(drone);
		fly.forwardSpeed = 0.1f;
		fly.upwardThrust = 20f;
		fly.thrusters = Get<ParticleEmitter>(Child(drone, Make("thrusters", "Untagged", 0.5f, 5f, typeof(ParticleEmitter))));
		fly.finalThruster = Get<ParticleEmitter>(Child(drone, Make("finalThruster", "Untagged", 0.5f, 5f, typeof(ParticleEmitter))));
		Child(drone, Make("armorPart", "armorPart", -1.1f, 5f, typeof(BoxCollider)));
		var text = Make("upgradeText", "Untagged", 0f, 8f, typeof(TextMesh), typeof(Renderer), typeof(textUpgradeEffect));
		Get<Renderer>(text).enabled = false;
		fly.effectObj = Get<textUpgradeEffect>(text);
		fly.impactExplosion = explosion;
		fly.prefab_armor = Scene.Prefab(Make("armorPart", "armorPart", 0f, 0f, typeof(BoxCollider)));
		fly.prefab_turret = Scene.Prefab(Make("turret", "Untagged", 0f, 0f));
		fly.prefab_turret_homing = Scene.Prefab(Make("homingTurret", "Untagged", 0f, 0f));
		var camera = Make("camera", "MainCamera", 0f, 5f, typeof(cameraCtrl));
		camera.transform.position = new Vector3(0f, 5f, -10f);
		Get<cameraCtrl>(camera).target = drone.transform;
		Get<cameraCtrl>(camera).xOffset = 3f;
		enemy = Scene.Prefab(Make("enemy", "enemy", 0f, 0f, typeof(Renderer), typeof(BoxCollider), typeof(enemyHP), typeof(enemyBehavior_dumb)));
		Get<Renderer>(enemy).material.color = new Color(0f, 0.6f, 0f);
		Get<enemyBehavior_dumb>(enemy).speed = 0.05f;
		Get<enemyBehavior_dumb>(enemy).explosionObj = explosion;
		var asteroids = Get<asteroidSpawner>(Make("asteroidSpawner", "Untagged", 0f, 0f, typeof(asteroidSpawner)));
		asteroids.player = drone.transform;
		asteroids.posOffset_x = 20f;
		asteroids.spawnObj = new[] { Scene.Prefab(Make("rock", "level", 0f, 0f, typeof(BoxCollider))), enemy };
		asteroids.spawnInterval = 50;
		var debris = Get<debrisSpawner>(Make("debrisSpawner", "Untagged", 0f, 8f, typeof(debrisSpawner)));
		debris.player = drone.transform;
		debris.posOffset_x = 20f;
		debris.debrisObj = Scene.Prefab(Make("debris", "Untagged", 0f, 0f));
		debris.spawnInterval = 150;
		var ground = Make("ground", "level", -25f, -1f, typeof(Renderer), typeof(BoxCollider));
		Get<Renderer>(ground).material.color = new Color(0.5f, 0.3f, 0.1f);
		// Gravity off so the stub's Rigidbody step leaves the turret in place; health 2 means two
		// bullets destroy it in the tests.
		var turret = Child(ground, Make("groundTurret", "enemy", -25f, 0f, typeof(Renderer), typeof(BoxCollider), typeof(Rigidbody), typeof(enemyHP), typeof(enemyBehavior_groundTurret)));
		Get<Rigidbody>(turret).useGravity = false;
		Get<enemyHP>(turret).health = 2;
		Get<enemyBehavior_groundTurret>(turret).explosionObj = explosion;
		// Tagged detachOnDeath: the turret test expects it to be let go with a Rigidbody when the
		// turret dies, and its white default colour to be replaced by the ground's.
		Child(turret, Make("barrel", "detachOnDeath", -25f, 0.5f, typeof(Renderer)));
		bullet = Scene.Prefab(Make("bullet", "bullet", 0f, 0f, typeof(BoxCollider), typeof(bulletMovement), typeof(bulletImpactCtrl)));
		Get<bulletMovement>(bullet).followTarget = true;
		Get<bulletImpactCtrl>(bullet).impactObj = Scene.Prefab(Make("impact", "Untagged", 0f, 0f));
		enemyBullet = Scene.Prefab(Make("enemy_bullet", "enemy_bullet", 0f, 0f, typeof(BoxCollider), typeof(bulletMovement)));
		Get<bulletMovement>(enemyBullet).followTarget = true;
		Make("armorPickup", "upgradeArmor", -4f, 5f, typeof(BoxCollider));
		Make("turretPickup", "addTurret", -8f, 5f, typeof(BoxCollider));
		Make("homingPickup", "addTurretHoming", -12f, 5f, typeof(BoxCollider));
		Make("winTrigger", "winTrigger", -50f, 5f, typeof(BoxCollider));
		Scene.Awake();
	}
}
