using UnityEngine;

/// <summary>
/// Root script of a hero prefab, which is named as the hero. Shows its current level's object and,
/// every AttackSpeed seconds, takes a monster within HeroRadius as its target and triggers the
/// attack animation, whose event comes back as Attack through AttackMonsterHelper.
/// </summary>
public class HeroController : MonoBehaviour
{
    public string HeroName;
    public string Description;
    public int GemPrice;
    public HeroLevel[] Levels;

    private int currentLevelIndex;
    private GameObject heroObject;
    private GameObject target;
    private float lastAttackTime;
    private AudioSource audioSource;

    public HeroLevel CurrentLevel => Levels[currentLevelIndex];

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        heroObject = Instantiate(CurrentLevel.HeroObject, transform);
    }

    private void Update()
    {
        if (Time.time - lastAttackTime < CurrentLevel.AttackSpeed)
            return;
        Collider2D[] monsters = Physics2D.OverlapCircleAll(transform.position, CurrentLevel.HeroRadius,
            1 << LayerMask.NameToLayer("Monster"));
        if (monsters.Length > 0)
        {
            target = monsters[0].gameObject;
            lastAttackTime = Time.time;
            heroObject.GetComponent<Animator>().SetTrigger("Attack");
        }
    }

    public int GetNextLevelIndex()
    {
        return currentLevelIndex + 1;
    }

    /// <summary>
    /// Null past the last level.
    /// </summary>
    public HeroLevel GetNextLevel()
    {
        return GetNextLevelIndex() < Levels.Length ? Levels[GetNextLevelIndex()] : null;
    }

    public void IncreaseLevel()
    {
        if (GetNextLevel() == null)
            return;
        currentLevelIndex++;
        Destroy(heroObject);
        heroObject = Instantiate(CurrentLevel.HeroObject, transform);
    }

    private void Attack()
    {
        if (target == null)
            return;
        audioSource.PlayOneShot(CurrentLevel.AttackSound);
        GameObject ammo = Instantiate(CurrentLevel.HeroAmmo, transform.position, Quaternion.identity);
        AmmoController ammoController = ammo.GetComponent<AmmoController>();
        ammoController.heroLevel = CurrentLevel;
        ammoController.Target = target;
        ammoController.StartPosition = transform.position;
        ammoController.TargetPosition = target.transform.position;
    }
}
