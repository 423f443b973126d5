/*
 * Keeps the player's saved progress: a single surviving instance loads the world data on Awake,
 * serves queries and updates, and writes the data back after every change. The data is turned into
 * JSON by JsonUtility, passed through GlobalUtils.Encrypt or Decrypt, and stored in PlayerPrefs
 * under DataKey. Other scripts reach it through the static Instance and wait for IsReady before
 * reading, as Stage does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Wisdom
{
    /// <summary>
    /// Serializable so JsonUtility can write it inside the world data; there is one record per
    /// stage, matched by StageId ignoring case.
    /// </summary>
    [Serializable]
    public class StageData
    {
        public int Stars;
        public string StageId;
    }

    public class GameDataManager : MonoBehaviour
    {
        public static GameDataManager Instance;

        public const string DataKey = "world-data";

        public const int MaxAdCounter = 3;
        public int AdCounter = MaxAdCounter + 1;

        /// <summary>
        /// Set in LoadWorldData's finally block, so it becomes true even when loading throws.
        /// </summary>
        public bool IsReady { get; private set; }

        private WorldData worldData;

        private void Awake()
        {
            // The first instance claims Instance and loads the data; any later copy destroys its
            // own object.
            if (Instance == null)
            {
                Instance = this;
                LoadWorldData();
            }
            else
            {
                Destroy(gameObject);
            }

            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// A missing key and JSON that deserializes to null both lead to a fresh world with no
        /// stages and the two starter heroes, which is saved at once so the key exists next time.
        /// </summary>
        public void LoadWorldData()
        {
            try
            {
                if (PlayerPrefs.HasKey(DataKey))
                {
                    var data = PlayerPrefs.GetString(DataKey);
                    data = GlobalUtils.Decrypt(data, GlobalSettings.SecretKey);
                    worldData = JsonUtility.FromJson<WorldData>(data);
                }

                if (worldData == null)
                {
                    worldData = new WorldData()
                    {
                        Stages = new StageData[]
                        {
                        },
                        Heroes = new string[]
                        {
                            "Archer",
                            "Mage"
                        }
                    };

                    if (worldData.Heroes == null || worldData.Heroes.Length < 1)
                    {
                        worldData.Heroes = new string[]
                        {
                            "Archer",
                            "Mage"
                        };
                    }

                    SaveWorldData();
                }
            }
            finally
            {
                this.IsReady = true;
            }
        }


        public void AddOrUpdateStageData(StageData stageData)
        {
            var stageFound = false;
            foreach (var data in worldData.Stages)
            {
                if (data.StageId.Equals(stageData.StageId, StringComparison.OrdinalIgnoreCase))
                {
                    stageFound = true;
                    // Only improvements count: a stored 1 star and a new 3 add 2 gems and keep 3;
                    // a new 2 against a stored 3 changes nothing.
                    if (stageData.Stars > data.Stars)
                    {
                        this.AddGems(stageData.Stars - data.Stars);
                        data.Stars = stageData.Stars;
                    }
                }
            }

            // A first clear pays its full star count in gems and appends the record; the array is
            // rebuilt through a list because arrays cannot grow.
            if (!stageFound)
            {
                this.AddGems(stageData.Stars);

                var stages = worldData.Stages.ToList();
                stages.Add(stageData);
                worldData.Stages = stages.ToArray();
            }

            SaveWorldData();
        }

        public void AddHero(string heroName)
        {
            // A duplicate name is not added, but the list is still written back and saved.
            var heroes = worldData.Heroes.ToList();
            if (!heroes.Contains(heroName))
            {
                heroes.Add(heroName);
            }
            worldData.Heroes = heroes.ToArray();

            this.SaveWorldData();
        }

        public bool HasHero(string heroName)
        {
            return worldData.Heroes.Any(a => a == heroName);
        }

        /// <summary>
        /// Lazily loads each owned hero's prefab from Resources at Heroes/&lt;name&gt;, in
        /// ownership order; names with no prefab or no HeroController are skipped, and the avatar
        /// comes from the first level.
        /// </summary>
        public IEnumerable<Hero> GetAvailableHeroes()
        {
            foreach (var heroName in worldData.Heroes)
            {
                var heroPrefab = Resources.Load<GameObject>($"Heroes/{heroName}");
                if (heroPrefab != null)
                {
                    var heroController = heroPrefab.GetComponent<HeroController>();
                    if (heroController != null)
                    {
                        yield return new Hero
                        {
                            HeroAvatar = heroController.Levels[0].HeroAvatar,
                            HeroPrefab = heroPrefab
                        };
                    }
                }
            }
        }

        public StageData GetStageData(string stageId)
        {
            if (worldData != null && worldData.Stages != null)
            {
                foreach (var data in worldData.Stages)
                {
                    if (data.StageId.Equals(stageId, StringComparison.OrdinalIgnoreCase))
                    {
                        return data;
                    }
                }
            }

            return null;
        }

        public int GetTotalStars()
        {
            // Returns 0 when nothing is loaded; otherwise it sums the stars of every stage record,
            // which Stage compares with RequiredStars.
            if (worldData == null || worldData.Stages == null)
            {
                return 0;
            }

            return worldData.Stages.Sum(s => s.Stars);
        }

        public void AddGems(int amount)
        {
            worldData.Gems += amount;
            this.SaveWorldData();
        }

        public void RemoveGems(int amount)
        {
            worldData.Gems -= amount;
            // Clamped at zero: 5 gems minus 8 stores 0, not -3.
            worldData.Gems = Mathf.Max(0, worldData.Gems);
            this.SaveWorldData();
        }

        public int GetGems()
        {
            return worldData.Gems;
        }

        /// <summary>
        /// Must mirror LoadWorldData, with the same key and JSON-then-Encrypt order, or saved data
        /// cannot be read back; PlayerPrefs.Save writes it to disk right away.
        /// </summary>
        private void SaveWorldData()
        {
            string data = JsonUtility.ToJson(worldData);
            data = GlobalUtils.Encrypt(data, GlobalSettings.SecretKey);

            PlayerPrefs.SetString(DataKey, data);
            PlayerPrefs.Save();
        }
    }
}
