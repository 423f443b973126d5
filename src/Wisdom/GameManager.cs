using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Wisdom
{
    /// <summary>
    /// Per-stage state for gold, health and waves, plus input, speed and result windows.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        [HideInInspector]
        public bool GamePaused = false;
        public bool GameOver = false;
        public int MaxHeroLevel = 0;
        public bool HealthRecoveredWithAd = false;

        [SerializeField]
        private string stageId;

        [SerializeField]
        private int startGold;
        [SerializeField]
        private int startHealth;
        [SerializeField]
        private Image selectedHeroImage;
        [SerializeField]
        private GameObject heroButtonsHolder;
        [SerializeField]
        private GameObject heroButtonPrefab;
        [SerializeField]
        private Text goldLabel;
        [SerializeField]
        private Text waveLabel;
        [SerializeField]
        private Text healthLabel;
        [SerializeField]
        private Text gameSpeedButtonText;
        [SerializeField]
        private GameObject[] nextWaveLabels;
        [SerializeField]
        private GameObject[] victoryStars;
        [SerializeField]
        private GameObject victoryWindow;
        [SerializeField]
        private GameObject pauseWindow;
        [SerializeField]
        private GameObject defeatWindow;
        [SerializeField]
        private AudioClip victorySound;
        [SerializeField]
        private AudioClip defeatSound;
        [SerializeField]
        private AudioClip pauseSound;

        private int _gold;
        private int _wave;
        private int _health;
        private Hero _selectedHero;

        private AudioSource audioSource;
        private AudioSource cameraAudioSource;

        private const int MaxHealth = 20;

        private int gameSpeedBeforePause = 1;
        private Hero[] availableHeroes;

        public int Gold
        {
            get { return _gold; }
            set
            {
                _gold = value;
                //don't let the gold go lower than 0
                _gold = Mathf.Max(0, value);
                goldLabel.text = _gold.ToString();
            }
        }

        public int Wave
        {
            get { return _wave; }
            set
            {
                _wave = value;
                //don't let the wave go lower than 0
                _wave = Mathf.Max(0, value);
            }
        }

        public int Health
        {
            get { return _health; }

            set
            {
                _health = value;
                //don't let the health go lower than 0
                _health = Mathf.Max(0, _health);
                healthLabel.text = _health.ToString();

                //game over
                if (_health < 1)
                {
                    this.FinalizeGame(false);
                    this.ShowDefeatWindow();
                }
            }
        }

        public Hero SelectedHero
        {
            get
            {
                return _selectedHero;
            }

            set
            {
                _selectedHero = value;
                //set the ui selected image
                this.selectedHeroImage.sprite = _selectedHero.HeroAvatar;
                this.selectedHeroImage.color = Color.white;
            }
        }

        private void Awake()
        {
            this.audioSource = GetComponent<AudioSource>();
            this.cameraAudioSource = Camera.main.GetComponent<AudioSource>();
            this.cameraAudioSource.volume = 0f;

            // Needs GameDataManager loaded first. An empty hero list makes Start fail at index 0.
            this.availableHeroes = GameDataManager.Instance.GetAvailableHeroes().ToArray();
        }

        private void Start()
        {
            //reset the wave value to 0
            Wave = 0;
            //set the starting gold
            Gold = startGold;
            Health = startHealth;
            //reset the game speed to x1
            Time.timeScale = 1f;

            // Must come before the buttons and before any slot spawns, because CanSpawnHero reads
            // it.
            this.SelectedHero = availableHeroes[0];
            this.CreateHeroButtons();
            StartCoroutine(IncreaseCameraSound());
        }

        private void Update()
        {
            // The paused flag alone blocks input, since timeScale 0 does not stop Update.
            if (GamePaused) return;

            //if the application runs on a mobile platform
            if (Application.isMobilePlatform)
            {
                //loop trough all of the existing touches
                for (int i = 0; i < Input.touchCount; i++)
                {
                    //if this touch has ended
                    if (Input.GetTouch(i).phase == TouchPhase.Ended)
                    {
                        //get the position of the touch on screen
                        Vector3 touchPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);
                        //check if it hits anything
                        Collider2D hitCollider = Physics2D.OverlapCircle(touchPosition, 0.08f);
                        //if it does and the object is one of our slots
                        if (hitCollider != null && hitCollider.CompareTag("Slot"))
                        {
                            //spawn the selected hero in it
                            hitCollider.GetComponent<SlotManager>().SpawnHero();
                        }
                    }
                }
            }

            //if the mouse button 0 is being pressed
            else if (Input.GetButtonDown("Fire1"))
            {
                //get the position of the mouse on screen
                Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                //check if it hits anything
                Collider2D hitCollider = Physics2D.OverlapCircle(mousePosition, 0.08f);
                //if it does and the object is one of our slots
                if (hitCollider != null && hitCollider.CompareTag("Slot"))
                {
                    //spawn the selected hero in it
                    hitCollider.GetComponent<SlotManager>().SpawnHero();
                }
            }
        }

        private void CreateHeroButtons()
        {
            foreach (var hero in availableHeroes)
            {
                //instantiate a new hero button inside the heroButtonsHolder object
                var newHeroButton = Instantiate(heroButtonPrefab, heroButtonsHolder.transform, false);
                //assign the hero variable our newHero giving him all the prefab's information
                newHeroButton.GetComponent<HeroButtonManager>().Hero = hero;
            }
        }

        //Set the game speed x1, x2 or x4
        public void ChangeGameSpeed()
        {
            // Cycles 1 → 2 → 4 → 1. Any other value, such as 0, falls back to 1.
            if (Time.timeScale == 1f)
            {
                this.SetGameSpeed(2);
            }
            else if (Time.timeScale == 2f)
            {
                this.SetGameSpeed(4);
            }
            else
            {
                this.SetGameSpeed(1);
            }
        }

        private void SetGameSpeed(int gameSpeed)
        {
            Time.timeScale = gameSpeed;
            this.gameSpeedButtonText.text = string.Format("{0}x", gameSpeed);
        }

        public void PauseGame()
        {
            //store the game speed
            this.gameSpeedBeforePause = (int)Time.timeScale;
            //set speed to 0
            Time.timeScale = 0f;
            GamePaused = true;
        }

        public void ResumeGame()
        {
            //set the game speed back
            this.SetGameSpeed(this.gameSpeedBeforePause);
            GamePaused = false;
        }

        /// <summary>
        /// Only a victory is saved. GameOver is set even if saving throws, so the wave managers
        /// stop.
        /// </summary>
        public void FinalizeGame(bool victory)
        {
            try
            {
                if (victory)
                {
                    var stars = this.CalculateStars();

                    if (GameDataManager.Instance != null)
                    {
                        var stageData = new StageData
                        {
                            StageId = stageId,
                            Stars = stars
                        };
                        GameDataManager.Instance.AddOrUpdateStageData(stageData);
                    }
                }
            }
            finally
            {
                this.GameOver = true;
            }
        }

        public void ShowAnimatedWaveText(string text, float speed)
        {
            for (int i = 0; i < nextWaveLabels.Length; i++)
            {
                var label = nextWaveLabels[i];
                if (label == null) continue;
                label.GetComponent<Text>().text = text;
                Animator animator = label.GetComponent<Animator>();
                animator.speed = speed;
                animator.SetTrigger("NextWave");
            }
        }

        public void SetStaticWaveText(string text)
        {
            waveLabel.text = text;
        }

        //Show the victory window
        public void ShowVictoryWindow()
        {
            if (!victoryWindow.activeInHierarchy)
            {
                victoryWindow.SetActive(true);
                audioSource.PlayOneShot(this.victorySound, 0.5f);

                int stars = this.CalculateStars();
                // Only values 1 to 3 are handled, which matches what CalculateStars can return.
                switch (stars)
                {
                    case 1:
                        victoryStars[0].SetActive(true);
                        victoryStars[1].SetActive(false);
                        victoryStars[2].SetActive(false);
                        break;
                    case 2:
                        victoryStars[0].SetActive(true);
                        victoryStars[1].SetActive(true);
                        victoryStars[2].SetActive(false);
                        break;
                    case 3:
                        victoryStars[0].SetActive(true);
                        victoryStars[1].SetActive(true);
                        victoryStars[2].SetActive(true);
                        break;
                }
            }
        }

        public int CalculateStars()
        {
            // Integer percentage of MaxHealth, which is 20 whatever startHealth is. For example, 7
            // health gives 35%, which is 2 stars, and 14 health gives 70%, which is 3 stars.
            // Health above 20 still gives 3 stars.
            int percentage = (this.Health * 100) / MaxHealth;
            if (percentage <= 33)
            {
                return 1;
            }
            else if (percentage > 33 && percentage <= 66)
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }

        public void ShowPauseWindow()
        {
            if (!pauseWindow.activeInHierarchy)
            {
                pauseWindow.SetActive(true);
                audioSource.PlayOneShot(this.pauseSound, 1f);
            }
        }

        public void ShowDefeatWindow()
        {
            if (!defeatWindow.activeInHierarchy)
            {
                defeatWindow.SetActive(true);
                audioSource.PlayOneShot(this.defeatSound, 1f);
            }
        }

        //used by the defeat panel's retry button, the pause panel's retry button and the results apply button
        public void ReloadCurrentStage()
        {
            //resume the game if it is paused
            if (GamePaused) ResumeGame();
            // Assumes a SceneLoader exists, unlike BackToWorldScene.
            SceneLoader.Instance.LoadScene(SceneManager.GetActiveScene().name);
        }

        //used by the pause panel's back button and the results continue button
        public void BackToWorldScene()
        {
            //resume the game if it is paused
            if (GamePaused) ResumeGame();
            if (SceneLoader.Instance != null)
            {
                SceneLoader.Instance.LoadScene("World");
            }
        }

        /// <summary>
        /// The music fades in by 0.02 per frame from 0 to about 0.8, which is roughly 40 frames
        /// whatever the timeScale is.
        /// </summary>
        private IEnumerator IncreaseCameraSound()
        {
            do
            {
                cameraAudioSource.volume += 0.02f;
                yield return null;
            }
            while (cameraAudioSource.volume < 0.8f);
        }
    }
}
