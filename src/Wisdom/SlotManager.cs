using UnityEngine;

namespace Wisdom
{
    /// <summary>
    /// One hero placement spot. It spawns the selected hero when empty, otherwise it upgrades the
    /// hero already there.
    /// </summary>
    public class SlotManager : MonoBehaviour
    {
        private GameManager gameManager;
        private GameObject hero; //reference to our hero
        [SerializeField]
        private Transform spawnPoint;
        [SerializeField]
        private GameObject slotParticle;
        [SerializeField]
        private GameObject upgradeParticle;
        [SerializeField]
        private GameObject spawnEffectPrefab;
        private AudioSource slotAudioSource;
        private SpriteRenderer slotSpriteRenderer;
        private float checkParticleTime = 0;
        private float checkParticleInterval = 0.3f;

        private void Awake()
        {
            gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

            this.slotAudioSource = GetComponent<AudioSource>();
            this.slotSpriteRenderer = GetComponent<SpriteRenderer>();
        }

        private void Start()
        {
            this.checkParticleTime = Time.time;
        }

        private void Update()
        {
            // The slot state is refreshed every 0.3 s rather than every frame. Spawning takes
            // priority over upgrading in the display, just as it does in SpawnHero.
            if (Time.time - this.checkParticleTime > this.checkParticleInterval)
            {
                if (CanSpawnHero())
                {
                    slotParticle.SetActive(true);
                    upgradeParticle.SetActive(false);
                    slotSpriteRenderer.color = Color.white;
                }
                else if (CanUpgradeHero())
                {
                    slotParticle.SetActive(false);
                    upgradeParticle.SetActive(true);
                    slotSpriteRenderer.color = Color.green;
                }
                else
                {
                    slotParticle.SetActive(false);
                    upgradeParticle.SetActive(false);
                    slotSpriteRenderer.color = Color.gray;
                }

                this.checkParticleTime = Time.time;
            }
        }

        //use this funciton to instantiate the selected hero
        public void SpawnHero()
        {
            //check if we can spawn (no hero in the slot, there is hero selected and there are available gold to buy him)
            if (CanSpawnHero())
            {
                //instantiate the new hero and assign it to the hero variable
                hero = Instantiate(gameManager.SelectedHero.HeroPrefab, spawnPoint.position, Quaternion.identity);
                // Cost is read from CurrentLevel after instantiation, which CanSpawnHero assumes
                // is Levels[0].
                HeroController heroController = hero.GetComponent<HeroController>();

                slotAudioSource.PlayOneShot(heroController.CurrentLevel.SpawnSound);
                // Instantiate the spawn effect
                GameObject spawnEffect = Instantiate(spawnEffectPrefab, this.transform.position, Quaternion.identity);
                Destroy(spawnEffect, 1.5f); // Destroy the effect after 1.5 seconds

                gameManager.Gold -= heroController.CurrentLevel.Cost;
            }
            //check if we can upgrade the hero (there is a hero in the slot, the hero level is lower than the maximum, the hero is later in the inspector than the new
            //and there are sufficient gold to buy it)
            else if (CanUpgradeHero())
            {
                HeroController heroController = hero.GetComponent<HeroController>();
                // Levelled up before charging, so the gold removed is the new level's cost, which
                // is the cost CanUpgradeHero checked.
                heroController.IncreaseLevel();
                slotAudioSource.PlayOneShot(heroController.CurrentLevel.SpawnSound);
                // Instantiate the spawn effect
                GameObject spawnEffect = Instantiate(spawnEffectPrefab, this.transform.position, Quaternion.identity);
                Destroy(spawnEffect, 1.5f); // Destroy the effect after 1.5 seconds

                gameManager.Gold -= heroController.CurrentLevel.Cost;
            }
        }

        //check if there is no hero in this slot already and if the gold value is more than or same as the needed
        private bool CanSpawnHero()
        {
            // Nothing is spawned without a selected hero.
            if (gameManager.SelectedHero == null)
            {
                return false;
            }

            int cost = gameManager.SelectedHero.HeroPrefab.GetComponent<HeroController>().Levels[0].Cost;
            // The slot must be empty and gold must be at least the level-0 cost.
            return hero == null && !(gameManager.Gold < cost);
        }

        //check if there is a hero in the slot already and do chech is his level lower than the maximum one and is there enough golds
        private bool CanUpgradeHero()
        {
            //if the hero object exists
            if (hero != null)
            {
                HeroController heroController = hero.GetComponent<HeroController>();
                HeroLevel nextHeroLevel = heroController.GetNextLevel();
                int heroNextLevelIndex = heroController.GetNextLevelIndex();

                if (
                    //check if the next hero is available
                    nextHeroLevel != null
                    //if we didn't reach the top level
                    && heroNextLevelIndex < gameManager.MaxHeroLevel
                )
                {
                    //and we can buy it
                    return gameManager.Gold >= nextHeroLevel.Cost;
                }
            }
            return false;
        }
    }
}
