using UnityEngine;
using System.Collections;
using System.Linq;

namespace Wisdom
{
    /// <summary>
    /// Endless mode. After the last wave it starts round+1 from wave 0, with the gold reward and
    /// monster counts multiplied by the round.
    /// </summary>
    public class SurvivalWaveManager : MonoBehaviour
    {
        public Wave[] Waves; //we store the waves inside this array
        [SerializeField]
        private Rush bossRush;

        private Transform spawnPoint;
        private GameManager gameManager;

        private int bossCount = 0;

        private bool lastWave;

        private bool waveStarted; //allows us to check if the wave is started or has finished
        private int currentRound = 1;

        private void Awake()
        {
            spawnPoint = GameObject.FindGameObjectWithTag("SpawnPoint").transform;
            gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        }

        private void Start()
        {
            StartCoroutine(StartNewWave(gameManager.Wave));
        }

        private void Update()
        {
            if (gameManager.GameOver) {
                return;
            }

            //execute while we haven't run out of waves, the current wave is not started and the game is not lost
            if (!lastWave && !waveStarted && gameManager.Wave < Waves.Length)
            {
                //if there are no more active enemies in the scene
                if (GameObject.FindGameObjectWithTag("Monster") == null)
                {
                    //give golds from the wave
                    gameManager.Gold += Waves[gameManager.Wave].GoldReward * currentRound;
                    gameManager.Wave++; //increase the wave index
                    StartCoroutine(StartNewWave(gameManager.Wave)); //start new wave
                }
            }
            //if we reach the last wave
            else if (lastWave && !waveStarted && GameObject.FindGameObjectWithTag("Monster") == null)
            {
                gameManager.Gold += Waves[gameManager.Wave].GoldReward * currentRound;
                currentRound++;
                lastWave = false;
                gameManager.Wave = 0;
                StartCoroutine(StartNewWave(gameManager.Wave));
            }
        }

        private void ShowVictoryWindow()
        {
            gameManager.ShowVictoryWindow();
        }

        /// <summary>
        /// waveStarted stays true until every rush has spawned, which blocks Update from advancing.
        /// </summary>
        private IEnumerator StartNewWave(int waveIndex)
        {
            waveStarted = true; //this wave has started
            if (waveIndex == Waves.Length - 1)
            {
                lastWave = true;
            }

            // The round banner is shown only before wave 0.
            if (waveIndex == 0)
            {
                gameManager.ShowAnimatedWaveText("New Round Started!", 1f);
                yield return new WaitForSeconds(1f);
            }

            if (waveIndex < Waves.Length)
            {
                //get the wave from the array
                Wave wave = Waves[waveIndex];

                float waveInterval = wave.WaveInterval;
                // Counts down in whole seconds. A fractional interval such as 2.5 shows 1.5 and
                // then 0.5.
                while (waveInterval > 0)
                {
                    waveInterval--;
                    gameManager.SetStaticWaveText($"Incoming: {waveInterval}s");
                    yield return new WaitForSeconds(1f);
                }
                
                // Score counts completed waves across rounds. For example, with 5 waves, round 2,
                // wave 3 gives 10 - (5 - 3) = 8.
                int score = currentRound * Waves.Length;
                score -= Waves.Length - (gameManager.Wave + 1);
                PlayServicesManager.Instance.SendToLeaderboard(score);
                gameManager.SetStaticWaveText($"Round {currentRound} - Wave: {gameManager.Wave + 1}/{Waves.Length}");
                gameManager.ShowAnimatedWaveText("Wave Started!", 1f);
                // Every fifth round, the boss rush joins the last wave's rushes for this round only;
                // the shared wave data is left as it is.
                var rushes = wave.Rushes.ToList();
                if (currentRound % 5 == 0 && lastWave)
                {
                    rushes.Add(bossRush);
                }

                foreach (Rush rush in rushes)
                {
                    yield return new WaitForSeconds(rush.RushInterval);
                    int maxMonsters = rush.MaxMonsters * currentRound;
                    if (rush == bossRush)
                    {
                        // Boss count is a fifth of the scaled count. For example, 3 × round 5 =
                        // 15, divided by 5 is 3. This uses integer division, so low values can
                        // round down to 0.
                        maxMonsters /= 5;
                    }

                    for (int i = 0; i < maxMonsters; i++)
                    {
                        Instantiate(rush.MonsterPrefab, spawnPoint.position, Quaternion.identity);
                        yield return new WaitForSeconds(rush.SpawnInterval);
                    }
                }
            }
            
            waveStarted = false; //the current wave has finished
        }
    }

    [System.Serializable]
    public class Rush
    {
        public int MaxMonsters; //how many monsters are going to be in the current rush
        public float RushInterval; //how many time to wait until spawning next rush
        public float SpawnInterval; //how many time to wait until spawning next monster
        public GameObject MonsterPrefab; //the monster that we're going to create
    }

    [System.Serializable]
    public class Wave
    {
        public int GoldReward; //golds that are going to be given to the player after this wave finishes
        public float WaveInterval; //how many time to wait until spawning next wave
        public Rush[] Rushes; //the rushes that are going to be in this wave
    }
}
