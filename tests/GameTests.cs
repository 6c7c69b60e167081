/*
 * Asserts on the game's scripts through component fields and the scene list after messages and
 * fixed steps. The scene, held keys, frame count and Level's prefab fields are all static, so test
 * parallelization is turned off; xUnit makes a new class instance per test, and the constructor's
 * Build resets that shared state before each test.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Level;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the example's level afresh and drives it as the host does: messages, keys, fixed steps.
public class GameTests
{
	readonly GameObject drone;

	readonly droneFlyCtrl fly;

	readonly gameCtrl ctrl;

	public GameTests()
	{
		Build();
		drone = GameObject.Find("01_player");
		fly = Get<droneFlyCtrl>(drone);
		ctrl = Get<gameCtrl>(GameObject.Find("00_gameCtrl"));
	}

	static void Steps(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Scene.Step();
		}
	}

	/// <summary>
	/// Instantiate copies the prefab into the scene at that point and calls Awake on the copy and
	/// its children before returning.
	/// </summary>
	static GameObject Spawn(GameObject prefab, float x, float y) => (GameObject)Object.Instantiate(prefab, new Vector3(x, y, 0f), default);

	/// <summary>
	/// Delivers a trigger contact by message, since the stub detects none; only the target's side
	/// receives it.
	/// </summary>
	static void Hit(GameObject target, GameObject by) => target.SendMessage("OnTriggerEnter", by.collider);

	[Fact]
	public void FlightThrustsWhileSpaceIsHeldAndStopsWhenNotPlaying()
	{
		Input.held.Add("space");
		Scene.Step();
		Assert.True(fly.thrusters.emit);
		Assert.True(Get<Rigidbody>(drone).velocity.y > 0f);
		Assert.Equal(-fly.forwardSpeed, drone.transform.position.x, 4);
		Input.held.Clear();
		Scene.Step();
		Assert.False(fly.thrusters.emit);
		Input.held.Add("space");
		Scene.Step();
		ctrl.gameState = gameStates.gameOver;
		Scene.Step();
		Assert.False(fly.thrusters.emit);
		// Four steps have run but only three while playing, so the drone has moved three times
		// forwardSpeed: 0.3 with the level's 0.1.
		Assert.Equal(-3f * fly.forwardSpeed, drone.transform.position.x, 4);
	}

	[Fact]
	public void EnemyHPShowsTheHitForItsStepsThenItsOwnColourAndNothingOnceDisabled()
	{
		var foe = Spawn(enemy, -100f, 0f);
		var hp = Get<enemyHP>(foe);
		var material = Get<Renderer>(foe).material;
		var own = material.color;
		hp.inEffect = true;
		// With the default 5 effect steps the hit colour holds through step 5; the sixth step
		// restores the colour and clears the flag.
		Steps(hp.effectSteps);
		Assert.Equal(hp.hitColor, material.color);
		Scene.Step();
		Assert.Equal(own, material.color);
		Assert.False(hp.inEffect);
		hp.enabled = false;
		hp.inEffect = true;
		Scene.Step();
		Assert.Equal(own, material.color);
	}

	[Fact]
	public void UpgradeTextShowsTheMessageForItsStepsAfreshOnEachStart()
	{
		var text = GameObject.Find("upgradeText");
		var effect = Get<textUpgradeEffect>(text);
		effect.StartEffect("first");
		Steps(effect.showSteps - 1);
		// After 74 of 75 steps the first message has one step left; StartEffect resets the count
		// to 75, so the text stays for 74 more steps and hides on the 75th.
		effect.StartEffect("second");
		Steps(effect.showSteps - 1);
		Assert.Equal("second", Get<TextMesh>(text).text);
		Assert.True(Get<Renderer>(text).enabled);
		Scene.Step();
		Assert.False(Get<Renderer>(text).enabled);
	}

	[Fact]
	public void CrashIntoTheLevelLetsThePartsGoAndEndsTheGame()
	{
		Input.held.Add("space");
		Scene.Step();
		var armor = GameObject.Find("armorPart");
		// Set true first, so the assertion below shows the crash makes the freed part's collider
		// solid again.
		armor.collider.isTrigger = true;
		drone.SendMessage("OnCollisionEnter", new Collision { gameObject = GameObject.Find("ground") });
		Assert.Equal(gameStates.gameOver, ctrl.gameState);
		Assert.False(fly.thrusters.emit);
		Assert.Empty(drone.transform);
		Assert.NotNull(Get<Rigidbody>(armor));
		Assert.False(armor.collider.isTrigger);
		Assert.Equal(RigidbodyConstraints.None, Get<Rigidbody>(drone).constraints);
		Assert.NotNull(GameObject.Find("explosion"));
	}

	[Fact]
	public void EnemyBulletCostsOneArmourPart()
	{
		fly.armorCount = 2;
		var armor = GameObject.Find("armorPart");
		var shot = Spawn(enemyBullet, 0f, 5f);
		Hit(drone, shot);
		Scene.Step();
		// Destroy takes effect at the end of the step; the stub's == treats a destroyed object as
		// null while the reference itself is not null, hence == and not Assert.Null.
		Assert.True(shot == null);
		Assert.NotNull(GameObject.Find("explosion"));
		Assert.Equal(1, fly.armorCount);
		Assert.Null(armor.transform.parent);
		Assert.NotNull(Get<Rigidbody>(armor));
		Assert.Equal(gameStates.playing, ctrl.gameState);
	}

	[Fact]
	public void DamageCountsAnObjectOnceLetsOnePartGoAndEndsTheGameWithoutArmour()
	{
		Hit(drone, GameObject.Find("armorPickup"));
		var foe = Spawn(enemy, 0f, 5f);
		Hit(drone, foe);
		// The second hit by the same enemy counts no more: armour goes from the pickup's 2 to 1,
		// and one part stays attached.
		Hit(drone, foe);
		Assert.Equal(1, fly.armorCount);
		Assert.Single(drone.transform.Cast<Transform>(), t => t.gameObject.tag == "armorPart");
		drone.SendMessage("OnCollisionEnter", new Collision { gameObject = Spawn(enemy, 0f, 5f) });
		Assert.Equal(0, fly.armorCount);
		Assert.Equal(gameStates.gameOver, ctrl.gameState);
	}

	[Fact]
	public void ArmourPickupAddsAPartToTheLeft()
	{
		var pickup = GameObject.Find("armorPickup");
		Hit(drone, pickup);
		var part = drone.transform.Cast<Transform>().Last();
		Assert.Equal("armorPart", part.gameObject.tag);
		Assert.Equal(1.1f, Vector3.Distance(drone.transform.position, part.position), 4);
		Assert.Equal(2, fly.armorCount);
		Assert.Equal("Armor Upgrade!", Get<TextMesh>(GameObject.Find("upgradeText")).text);
		Scene.Step();
		Assert.True(pickup == null);
	}

	[Fact]
	public void TurretPickupsAttachTurretsAimedAtRandomAndSpacedForward()
	{
		Hit(drone, GameObject.Find("turretPickup"));
		Hit(drone, GameObject.Find("homingPickup"));
		Hit(drone, Make("anotherTurretPickup", "addTurret", 0f, 0f, typeof(BoxCollider)));
		Assert.Equal(3, fly.turretCount);
		Assert.Equal("Turret Added!", Get<TextMesh>(GameObject.Find("upgradeText")).text);
		// Skips the thrusters, final thruster and armour part that Build attached first.
		var turrets = drone.transform.Cast<Transform>().Skip(3).ToArray();
		Assert.Equal(new[] { "turret", "homingTurret", "turret" }, turrets.Select(t => t.gameObject.name));
		for (int i = 0; i < turrets.Length; i++)
		{
			Assert.InRange(turrets[i].rotation.eulerAngles.x, 270f, 450f);
			Assert.InRange(turrets[i].rotation.eulerAngles.y, -90f, 90f);
			// Turret i sits i / 2.8 from the drone: 0, about 0.357 and about 0.714 units.
			Assert.Equal(i / 2.8f, Vector3.Distance(drone.transform.position, turrets[i].position), 4);
		}
	}

	[Fact]
	public void WinTriggerStopsTheDroneAndPushesItLeft()
	{
		Hit(drone, GameObject.Find("winTrigger"));
		Assert.Equal(gameStates.gameWon, ctrl.gameState);
		Assert.False(Get<Rigidbody>(drone).useGravity);
		Assert.Equal(0f, fly.forwardSpeed);
		Assert.True(drone.collider.isTrigger);
		Assert.True(fly.finalThruster.emit);
		Scene.Step();
		var speed = Get<Rigidbody>(drone).velocity.x;
		Scene.Step();
		Assert.True(speed < 0f && Get<Rigidbody>(drone).velocity.x < speed);
	}

	[Fact]
	public void CameraFollowsTheDroneKeepingItsDepth()
	{
		var camera = GameObject.Find("camera");
		var depth = camera.transform.position.z;
		Steps(3);
		var at = drone.transform.position;
		// After three steps the camera is xOffset (3) behind the drone in x, at its height, and
		// still at depth -10.
		Assert.Equal(new Vector3(at.x - Get<cameraCtrl>(camera).xOffset, at.y, depth), camera.transform.position);
	}

	[Fact]
	public void AsteroidSpawnerFollowsThePlayerAndSpawnsInItsRanges()
	{
		var spawner = Get<asteroidSpawner>(GameObject.Find("asteroidSpawner"));
		spawner.transform.position = new Vector3(0f, 0f, 10f);
		spawner.spawnObj = new[] { spawner.spawnObj[0] };
		// Read before the step: Scene.Step moves Rigidbodies only after every FixedUpdate, so this
		// is the height in place while FixedUpdate runs.
		var y = drone.transform.position.y;
		Scene.Step();
		var at = spawner.transform.position;
		Assert.Equal(new Vector3(drone.transform.position.x - spawner.posOffset_x, y, 10f), at);
		var rock = GameObject.Find("rock").transform;
		Assert.All(new[] { rock.position.x - at.x, rock.position.y - at.y, rock.position.z - at.z }, d => Assert.InRange(d, 0f, 4f));
		Assert.Equal(rock.localScale.x, rock.localScale.y);
		Assert.Equal(rock.localScale.x, rock.localScale.z);
		Assert.InRange(rock.localScale.x, spawner.randomScaleMin, spawner.randomScaleMax);
		spawner.spawnObj = new[] { enemy };
		// With only the enemy left nothing appears for spawnInterval (50) steps; the next step
		// spawns it at z 0, though the spawner is at z 10.
		Steps(spawner.spawnInterval);
		Assert.Null(GameObject.Find("enemy"));
		Scene.Step();
		Assert.Equal(0f, GameObject.Find("enemy").transform.position.z);
	}

	[Fact]
	public void DebrisSpawnerFollowsThePlayerAndSpawnsTurnedScaledDebrisFor16Seconds()
	{
		var spawner = Get<debrisSpawner>(GameObject.Find("debrisSpawner"));
		Scene.Step();
		Assert.Equal(drone.transform.position.x - spawner.posOffset_x, spawner.transform.position.x);
		var debris = GameObject.Find("debris");
		Assert.NotEqual(default, debris.transform.rotation);
		Assert.InRange(debris.transform.localScale.x, 1f, spawner.randomScaleMax);
		Assert.Equal(debris.transform.localScale.x, debris.transform.localScale.z);
		// After 1 + 798 steps it is still there; the 800th step, 16 s at 0.02 s a step, removes
		// it.
		Steps(798);
		Assert.False(debris == null);
		Scene.Step();
		Assert.True(debris == null);
	}

	[Fact]
	public void BulletsFlyForwardHomeOnTheirTargetAndAccelerate()
	{
		var target = GameObject.Find("winTrigger").transform.position;
		var homing = Get<bulletMovement>(Spawn(bullet, 0f, 0f));
		homing.target = GameObject.Find("winTrigger").transform;
		var fast = Get<bulletMovement>(Spawn(bullet, 0f, 0f));
		fast.followTarget = false;
		fast.increaseSpeed = true;
		var distance = Vector3.Distance(target, homing.transform.position);
		Scene.Step();
		// In one step the homing bullet closes bulletSpeed of its distance to the win trigger.
		Assert.Equal(distance - homing.bulletSpeed, Vector3.Distance(target, homing.transform.position), 3);
		// With zero rotation the non-homing bullet moves along z by its new speed of 0.015; set to
		// 40, one more step leaves the speed unchanged.
		Assert.Equal(0.015f, fast.bulletSpeed);
		Assert.Equal(new Vector3(0f, 0f, 0.015f), fast.transform.position);
		fast.bulletSpeed = 40f;
		Scene.Step();
		Assert.Equal(40f, fast.bulletSpeed);
	}

	[Fact]
	public void BulletTouchingTheLevelLeavesItsImpact()
	{
		var shot = Spawn(bullet, -3f, 2f);
		Hit(shot, GameObject.Find("ground"));
		Scene.Step();
		Assert.True(shot == null);
		Assert.Equal(new Vector3(-3f, 2f, 0f), GameObject.Find("impact").transform.position);
	}

	[Fact]
	public void DumbEnemyChasesTheDroneUntilBulletsKillIt()
	{
		var foe = Spawn(enemy, -5f, 5f);
		var start = foe.transform.position;
		Scene.Step();
		Assert.Equal(Get<enemyBehavior_dumb>(foe).speed, Vector3.Distance(start, foe.transform.position), 4);
		// The drone is about 5 units to the right at the same z, so the yaw toward it, atan2(dx,
		// dz) as the stub's LookAt computes it, is close to 90 degrees.
		Assert.InRange(foe.transform.rotation.eulerAngles.y, 80f, 100f);
		// enemyHP starts at 3, so three bullets are fired.
		for (int i = Get<enemyHP>(foe).health; i > 0; i--)
		{
			Hit(foe, Spawn(bullet, 0f, 0f));
		}
		Assert.True(Get<enemyBehavior_dumb>(foe).death);
		Assert.NotNull(GameObject.Find("explosion"));
		Assert.False(Get<enemyHP>(foe).enabled);
		Assert.Equal(Color.white, Get<Renderer>(foe).material.color);
		var at = foe.transform.position;
		Scene.Step();
		Assert.Equal(at, foe.transform.position);
	}

	[Fact]
	public void DumbEnemyStaysOutOfRangeShowsAHitAndDiesOnTheLevel()
	{
		var foe = Spawn(enemy, -30f, 5f);
		Scene.Step();
		Assert.Equal(new Vector3(-30f, 5f, 0f), foe.transform.position);
		var shot = Spawn(bullet, 0f, 0f);
		Hit(foe, shot);
		Assert.True(Get<enemyHP>(foe).inEffect);
		Assert.False(Get<enemyBehavior_dumb>(foe).death);
		Scene.Step();
		Assert.True(shot == null);
		var other = Spawn(enemy, -30f, 5f);
		Hit(other, GameObject.Find("ground"));
		Assert.True(Get<enemyBehavior_dumb>(other).death);
	}

	[Fact]
	public void GroundTurretTakesTheBlockColourAndFallsApartWhenShot()
	{
		var turret = GameObject.Find("groundTurret");
		var barrel = GameObject.Find("barrel");
		// The barrel starts white; after Awake it carries the ground's colour.
		Assert.Equal(Get<Renderer>(GameObject.Find("ground")).material.color, Get<Renderer>(barrel).material.color);
		Hit(turret, Spawn(bullet, 0f, 0f));
		Hit(turret, Spawn(bullet, 0f, 0f));
		// Two hits match the turret's health of 2; the turret goes at the end of the step while
		// the detached barrel stays.
		Scene.Step();
		Assert.True(turret == null);
		Assert.NotNull(GameObject.Find("explosion"));
		Assert.False(barrel == null);
		Assert.Null(barrel.transform.parent);
		Assert.NotNull(Get<Rigidbody>(barrel));
		Assert.False(barrel.collider.isTrigger);
	}

	[Fact]
	public void GroundTurretGivesRigidbodiesOnlyToTaggedPartsThatLackOne()
	{
		var turret = GameObject.Find("groundTurret");
		var plate = Make("plate", "Untagged", 0f, 0f);
		var weight = Make("weight", "detachOnDeath", 0f, 0f, typeof(Rigidbody));
		plate.transform.parent = turret.transform;
		weight.transform.parent = turret.transform;
		// plate lacks the tag and weight already has a Rigidbody, so the test expects no Rigidbody
		// on plate and no collider on weight.
		Get<enemyBehavior_groundTurret>(turret).Die();
		Assert.Null(Get<Rigidbody>(plate));
		Assert.Null(weight.collider);
	}

	[Fact]
	public void SpawnIntervalShrinksWithSpawnsDownToTheMinimum()
	{
		var spawner = Get<asteroidSpawner>(GameObject.Find("asteroidSpawner"));
		spawner.increaseSpawnRate = true;
		spawner.spawnInterval = 20;
		spawner.minSpawnRate = 15;
		spawner.spawnedAmount = 8;
		Scene.Step();
		// With 8 spawns, the gap set after this step's spawn is 18 steps instead of 20.
		Assert.Equal(18, spawner.nextSpawnT - spawner.timer);
		spawner.spawnedAmount = 40;
		spawner.nextSpawnT = 0;
		Scene.Step();
		// With 40 spawns the gap stops at minSpawnRate, 15.
		Assert.Equal(15, spawner.nextSpawnT - spawner.timer);
	}

	[Fact]
	public void AfterGameOverOnlyDumbEnemiesMove()
	{
		var foe = Spawn(enemy, -5f, 5f);
		ctrl.gameState = gameStates.gameOver;
		var still = Scene.objects.Where(g => g != foe && g != drone).ToDictionary(g => g, g => g.transform.position);
		var start = foe.transform.position;
		Steps(60);
		Assert.All(still, p => Assert.Equal(p.Value, p.Key.transform.position));
		// Adding 2 counts the foe and the drone back in, so in 60 steps nothing was spawned or
		// removed.
		Assert.Equal(still.Count + 2, Scene.objects.Count);
		Assert.NotEqual(start, foe.transform.position);
	}

	[Fact]
	public void SpawnedAsteroidsLast25SecondsAndDeadEnemies6()
	{
		var spawner = Get<asteroidSpawner>(GameObject.Find("asteroidSpawner"));
		spawner.spawnObj = new[] { spawner.spawnObj[0] };
		Scene.Step();
		var rock = GameObject.Find("rock");
		var foe = Spawn(enemy, -100f, 0f);
		Get<enemyBehavior_dumb>(foe).Die();
		// The foe's Destroy, made after the first step, is due at frame 1 + 6/0.02 = 301, so 299
		// more steps leave it and the next one removes it; the rock's is due at frame 1250,
		// 25/0.02 counted from frame 0.
		Steps(299);
		Assert.False(foe == null);
		Scene.Step();
		Assert.True(foe == null);
		Steps(1249 - 301);
		Assert.False(rock == null);
		Scene.Step();
		Assert.True(rock == null);
	}
}
