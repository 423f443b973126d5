using UnityEngine;
using System.Collections;

namespace Wisdom
{
    /// <summary>
    /// Campaign waves. Clearing the last wave wins the stage.
    /// </summary>
    public class WaveManager : MonoBehaviour
    {
        public Wave[] Waves; //we store the waves inside this array

        private int currentRush;
        private Transform spawnPoint;
        private GameManager gameManager;

        private bool lastWave;

        private bool waveStarted; //allows us to check if the wave is started or has finished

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
                    gameManager.Gold += Waves[gameManager.Wave].GoldReward;
                    gameManager.Wave++; //increase the wave index
                    StartCoroutine(StartNewWave(gameManager.Wave)); //start new wave
                }
            }
            //if we reach the last wave
            else if (lastWave && !waveStarted && GameObject.FindGameObjectWithTag("Monster") == null)
            {
                // GameOver is set here, so this branch runs only once.
                gameManager.FinalizeGame(true);
                Invoke("ShowVictoryWindow", 1f); //wait with opening the window a bit in order to make the player felt accomplished
            }
        }

        private void ShowVictoryWindow()
        {
            gameManager.ShowVictoryWindow();
        }

        private IEnumerator StartNewWave(int waveIndex)
        {
            waveStarted = true; //this wave has started

            if (waveIndex == Waves.Length - 1)
            {
                lastWave = true;
            }

            if (waveIndex < Waves.Length)
            {
                //get the wave from the array
                Wave wave = Waves[waveIndex];

                float waveInterval = wave.WaveInterval;
                while (waveInterval > 0)
                {
                    waveInterval--;
                    gameManager.SetStaticWaveText($"Incoming: {waveInterval}s");
                    yield return new WaitForSeconds(1f);
                }

                gameManager.SetStaticWaveText($"Wave: {gameManager.Wave + 1}/{Waves.Length}");
                gameManager.ShowAnimatedWaveText("Wave Started!", 1f);

                foreach (Rush rush in wave.Rushes)
                {
                    yield return new WaitForSeconds(rush.RushInterval);

                    for (int i = 0; i < rush.MaxMonsters; i++)
                    {
                        Instantiate(rush.MonsterPrefab, spawnPoint.position, Quaternion.identity);
                        yield return new WaitForSeconds(rush.SpawnInterval);
                    }
                }
            }
            
            waveStarted = false; //the current wave has finished
        }
    }
}
