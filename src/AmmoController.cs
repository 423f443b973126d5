/*
 * Flies a projectile from a fixed start point toward a possibly moving target, turns it to face
 * that direction, and applies damage when it arrives. StartPosition and TargetPosition must be set
 * before Start runs, because Start computes the flight distance from them. On arrival the
 * projectile hits either the target alone or several Monster-layer colliders within damageRadius.
 * It also attaches condition prefabs, pays kill rewards into the GameManager's Gold, and then
 * destroys itself.
 */
using UnityEngine;
using Wisdom;

public class AmmoController : MonoBehaviour {

	[SerializeField]
	private float speed, angle;
	
	[SerializeField]
	private int targets;

	[SerializeField]
	private float damageRadius;
	
	[SerializeField]
	private GameObject hitEffectPrefab;
	
	[SerializeField]
	private GameObject[] conditionPrefabs;
	
	[HideInInspector]
	public HeroLevel heroLevel;

	[HideInInspector]
	public GameObject Target;

	[HideInInspector]
	public Vector3 StartPosition;

	[HideInInspector]
	public Vector3 TargetPosition;

	private float distance;

	private float startTime;

	private GameManager gameManager;

	void Awake () {
		// Requires a scene object tagged GameManager; kill rewards are added to its Gold.
		this.gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
	}

	// Use this for initialization
	void Start () {
		this.startTime = Time.time;
		// Distance is fixed at spawn, so the flight time stays distance / speed even if the target
		// later moves.
		this.distance = Vector3.Distance(this.StartPosition, this.TargetPosition);
	}
	
	// Update is called once per frame
	void Update () {
		// A projectile whose target has already been destroyed is removed without dealing damage.
		if (this.Target == null) {
			Destroy(this.gameObject);
			return;
		}
		// Only the end point follows the target; StartPosition stays fixed.
		this.TargetPosition = this.Target.transform.position;

		float elapsedTime = Time.time - this.startTime;

		// Example: speed 10 and distance 5 give a Lerp factor of 0.5 after 0.25 s, and the factor
		// reaches 1 at 0.5 s; Lerp clamps factors above 1.
		this.transform.position = Vector3.Lerp(this.StartPosition, this.TargetPosition, elapsedTime * this.speed / this.distance);

		Vector3 diff = this.TargetPosition - this.StartPosition;
		diff.Normalize();

		float rot_z = Mathf.Atan2 (diff.y, diff.x)*Mathf.Rad2Deg;
		// angle offsets the sprite's own facing. A target straight above the start gives rot_z =
		// 90.
		this.transform.rotation = Quaternion.Euler (0,0,angle + rot_z);

		if (this.transform.position.Equals(this.TargetPosition)) {
			// A targets value of 0 or 1 selects the single-target path.
			if (this.targets <= 1) {
				ApplyDamageSingleTarget();
			} else {
				ApplyDamageMultipleTargets();
			}

			Destroy(this.gameObject);
		}
	}

	void ApplyDamageMultipleTargets () {
		if (this.Target != null) {
			if (this.hitEffectPrefab != null) {
				GameObject hitEffect = Instantiate (this.hitEffectPrefab, this.transform.position, Quaternion.identity);
				Destroy(hitEffect, 1.5f);
			}

			// Only colliders on the Monster layer are gathered.
			LayerMask mask = 1 << LayerMask.NameToLayer("Monster");
			Collider2D[] hitColliders = Physics2D.OverlapCircleAll(this.transform.position, this.damageRadius, mask);
			// The hit makes one damage roll, and every monster it reaches takes that same amount.
			float finalAttack = Random.Range(this.heroLevel.MinPower, this.heroLevel.MaxPower);

			// Hits at most targets colliders, taken in the order OverlapCircleAll returns them.
			for (int i = 0, il = Mathf.Min(this.targets, hitColliders.Length); i < il; i++) {
				GameObject monster = hitColliders[i].gameObject;

				AddConditionsToMonster(monster);

				MonsterController monsterController = monster.GetComponent<MonsterController>();
				Transform healthBarTr = monster.transform.Find ("HealthBarHolder/HealthBar");
				HealthBar healthBar = healthBarTr.GetComponent<HealthBar> ();

				bool wasAlive = healthBar.CurrentHealth > 0;
				healthBar.CurrentHealth -= finalAttack;
				
				// Corpse and gold are granted only on the hit that brings health to zero or below,
				// not again for a monster that an earlier hit this frame left awaiting its destroy.
				if (wasAlive && healthBar.CurrentHealth <= 0) {
					Instantiate(monsterController.Corpse, monster.transform.position, Quaternion.identity);
					Destroy(monster);
					this.gameManager.Gold += monsterController.GoldReward;
				}
			}
		}
	}

	void ApplyDamageSingleTarget () {
		if (this.Target != null) {
			if (this.hitEffectPrefab != null) {
				GameObject hitEffect = Instantiate (this.hitEffectPrefab, this.transform.position, Quaternion.identity);
				Destroy(hitEffect, 1.5f);
			}

			MonsterController monsterController = this.Target.GetComponent<MonsterController>();

			AddConditionsToMonster(monsterController.gameObject);

			Transform healthBarTr = this.Target.transform.Find ("HealthBarHolder/HealthBar");
			HealthBar healthBar = healthBarTr.GetComponent<HealthBar> ();
			
			float finalAttack = Random.Range(this.heroLevel.MinPower, this.heroLevel.MaxPower);
			bool wasAlive = healthBar.CurrentHealth > 0;
			healthBar.CurrentHealth -= finalAttack;
			
			// The kill is paid only on the hit that takes health from above zero to zero or below.
			if (wasAlive && healthBar.CurrentHealth <= 0) {
				Instantiate(monsterController.Corpse, this.Target.transform.position, Quaternion.identity);
				Destroy(this.Target);
				this.gameManager.Gold += monsterController.GoldReward;
			}
		}
	}

	void AddConditionsToMonster (GameObject monster) {
		foreach (GameObject prefab in this.conditionPrefabs) {
			// Any existing Slow child is destroyed before the condition is parented, so a new hit
			// replaces the slow instead of stacking another.
			Slow currentSlow = monster.GetComponentInChildren <Slow> ();
			if (currentSlow != null) {
				 Destroy(currentSlow.gameObject);
			}
			
			Instantiate (prefab, monster.transform.position, Quaternion.identity, monster.transform);
		}
	}
}
