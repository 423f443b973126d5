/*
 * Plays the example game headlessly. Each test wipes the prefs and scores files, resets Host and
 * registers the scenes, then feeds text commands to Program.Run and inspects what Host holds. The
 * checks read active objects found by name in Host.Objects order, along with gold, health, gems,
 * stars and the saved files. Host, Time, Input and Random keep their state in static fields that
 * every test shares, so the assembly attribute runs the tests one at a time.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Wisdom;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh, with no save and no scores, and plays the example's scenes
/// through its typed commands.
/// </summary>
public class GameTests
{
    /// <summary>
    /// File.Delete ignores a missing file, so a first run with no files still passes; the files go
    /// before Restart so that the prefs Reset reads back are empty.
    /// </summary>
    public GameTests()
    {
        File.Delete(PlayerPrefs.FileName);
        File.Delete(GooglePlayManager.ScoresFile);
        Restart();
    }

    /// <summary>
    /// Looked up on each use, so after a retry reloads the stage it gives the new manager, not the
    /// destroyed one.
    /// </summary>
    private static GameManager Game => Get<GameManager>("GameManager");

    /// <summary>
    /// Also called mid-test to imitate quitting and relaunching: objects, routines and errors go,
    /// while whatever PlayerPrefs wrote to its file stays to be read back.
    /// </summary>
    private static void Restart()
    {
        Host.Reset();
        Scenes.Register();
    }

    /// <summary>
    /// Runs the commands as typed; none may fail, nor any script throw.
    /// </summary>
    private static void Do(params string[] commands)
    {
        // Program.Run answers an empty string for a command it carried out; any other text fails
        // the test and shows up as the actual value.
        foreach (string command in commands)
            Assert.Equal("", Program.Run(command));
        // Host catches script exceptions and carries on, so only this check turns one into a
        // failure.
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// number is 1-based and inactive objects never count; with fewer matches than number this
    /// gives null, so a closed window reads as null.
    /// </summary>
    private static GameObject Find(string name, int number = 1) =>
        Host.Objects().Where(g => g.name == name && g.activeInHierarchy).ElementAtOrDefault(number - 1);

    /// <summary>
    /// A missing object throws NullReferenceException here rather than giving null.
    /// </summary>
    private static T Get<T>(string name, int number = 1) => Find(name, number).GetComponent<T>();

    private static string TextOf(string name, int number = 1) => Get<Text>(name, number).text;

    [Fact]
    public void MainMenuOpensCreditsAndFadesTheMusicIntoTheWorldMap()
    {
        Do("load MainMenu", "press CreditsButton");
        Assert.NotNull(Find("CreditsWindow"));
        AudioSource music = Get<AudioSource>("MainCamera");
        // After 0.2 s of the fade the scene is still MainMenu and the volume is somewhere between
        // the ends; another 0.2 s finishes the fade, loads World and leaves the volume at 0.
        Do("press StartButton", "wait 0.2");
        Assert.Equal("MainMenu", Host.Scene);
        Assert.InRange(music.volume, 0.01f, 0.9f);
        Do("wait 0.2");
        Assert.Equal("World", Host.Scene);
        Assert.Equal(0, music.volume);
    }

    [Fact]
    public void ProgressIsSavedEncryptedWithGemsForStarsGainedAndOutlastsARestart()
    {
        Do("load World");
        // Right after World loads, the prefs file exists, but its text does not contain a hero
        // name such as Archer.
        Assert.DoesNotContain("Archer", File.ReadAllText(PlayerPrefs.FileName));
        // Stars 2, then 3, then 1 pay 2 gems, then 1 more for the extra star, then none for the
        // worse run: 3 gems in all, and the best stars, 3, are kept.
        foreach (int stars in new[] { 2, 3, 1 })
            GameDataManager.Instance.AddOrUpdateStageData(new StageData { StageId = "stage1", Stars = stars });
        Restart();
        Do("load World");
        Assert.Equal(3, GameDataManager.Instance.GetGems());
        // The id was written as stage1 and is read back as Stage1, so the lookup must find it
        // despite the different case.
        Assert.Equal(3, GameDataManager.Instance.GetStageData("Stage1").Stars);
        Assert.True(GameDataManager.Instance.HasHero("Archer") && GameDataManager.Instance.HasHero("Mage"));
    }

    [Fact]
    public void ASaveThatFailsToDecryptStillReleasesTheWorldMap()
    {
        PlayerPrefs.SetString(GameDataManager.DataKey, "not encrypted");
        // Program.Run is called directly rather than through Do, so an error logged while
        // decrypting does not fail the test.
        Program.Run("load World");
        Program.Run("wait 0.1");
        Assert.True(GameDataManager.Instance.IsReady);
        Assert.Equal(Color.gray, Get<SpriteRenderer>("Survival").color);
    }

    [Fact]
    public void WorldMapShowsStagesLockedOpenOrCompletedFromTheSavedStars()
    {
        Do("load World", "wait 0.1");
        Assert.Equal(Color.gray, Get<SpriteRenderer>("Survival").color);
        Assert.Equal(new[] { "Stage1" }, Host.Objects().Where(g => g.name == "Particles" && g.activeInHierarchy)
            .Select(g => g.transform.parent.gameObject.name));
        // One star on Stage1 turns it green and moves the only active Particles to Survival once
        // World is loaded again.
        GameDataManager.Instance.AddOrUpdateStageData(new StageData { StageId = "Stage1", Stars = 1 });
        Do("load World", "wait 0.1");
        Assert.Equal(Color.green, Get<SpriteRenderer>("Stage1").color);
        Assert.Equal(new[] { "Survival" }, Host.Objects().Where(g => g.name == "Particles" && g.activeInHierarchy)
            .Select(g => g.transform.parent.gameObject.name));
    }

    [Fact]
    public void HeroShopListsEveryHeroAndSellsThemForGems()
    {
        Do("load World", "press HeroesButton", "wait 0.1");
        // Three slots, one per hero; slot 1 holds a hero owned from the start.
        Assert.Equal(3, Find("Heroes").transform.childCount);
        Do("press HeroSlot 1");
        Text buyLabel = Get<Text>("Label");
        Assert.Equal("Owned", buyLabel.text);
        Do("press HeroSlot 3");
        Assert.Equal("No Gems", buyLabel.text);
        Assert.Equal("Knight: 3-5 damage, costs 50 crowns, range 4 units, attacks every 1 seconds", TextOf("Description"));
        // With 4 gems the Knight becomes buyable, and buying it leaves 1 gem, so it costs 3.
        GameDataManager.Instance.AddGems(4);
        Do("press HeroSlot 3");
        Assert.Equal("Buy Hero", buyLabel.text);
        Do("press BuyButton", "wait 0.1");
        Assert.Equal(1, GameDataManager.Instance.GetGems());
        Assert.True(GameDataManager.Instance.HasHero("Knight"));
        Assert.Equal("Owned", TextOf("Price", 3));
    }

    [Fact]
    public void LeaderboardRanksTodaysScoresWithoutZeroes()
    {
        Do("load World", "press LeaderboardButton");
        Assert.Equal("There are no scores yet :(", TextOf("Loading"));
        foreach ((string player, int score) in new[] { ("Bob", 4), ("Alice", 9), ("Carol", 0) })
        {
            Environment.SetEnvironmentVariable("GP_PLAYER", player);
            PlayServicesManager.Instance.SendToLeaderboard(score);
        }
        // Cleared so that later tests do not inherit the last player.
        Environment.SetEnvironmentVariable("GP_PLAYER", null);
        Do("press CloseButton", "press LeaderboardButton");
        Assert.Null(Find("Loading"));
        // The reopened window lists the scores highest first and leaves out Carol's 0: Alice with
        // 9, then Bob with 4.
        Assert.Equal(new[] { "Alice", "Bob" }, Host.Objects().Where(g => g.name == "Name").Select(g => g.GetComponent<Text>().text));
        // The Color32 converts to Color by dividing each byte by 255, so the first RankPanel must
        // be exactly (1, 237/255, 0, 1).
        Assert.Equal(new Color32(255, 237, 0, 255), Get<Image>("RankPanel").color);
        // With the loaded flag off, the same window shows a failure text; turning the flag back on
        // brings the list back.
        GooglePlayManager.IsLeaderboardsDataLoaded = false;
        Do("press CloseButton", "press LeaderboardButton");
        Assert.Equal("Leaderboard data was not loaded :(", TextOf("Loading"));
        GooglePlayManager.IsLeaderboardsDataLoaded = true;
        Do("press CloseButton", "press LeaderboardButton");
        Assert.Equal(new[] { "Alice", "Bob" }, Host.Objects().Where(g => g.name == "Name").Select(g => g.GetComponent<Text>().text));
    }

    [Fact]
    public void CampaignWavesCountDownPayGoldAndTheLastOneWinsWithStars()
    {
        Do("load Stage1", "wait 0.1");
        Assert.Equal("Incoming: 2s", TextOf("Wave"));
        // After 47 s every wave has run: 120 gold, 13 health, and stars 1 and 2 shown. 13 lies in
        // the 2-star band tested next, and those 2 stars pay 2 gems.
        Do("wait 47");
        Assert.Equal(120, Game.Gold);
        Assert.Equal(13, Game.Health);
        Assert.NotNull(Find("VictoryWindow"));
        Assert.Equal(new[] { true, true, false }, new[] { "Star1", "Star2", "Star3" }.Select(s => Find(s) != null));
        Assert.Equal(2, GameDataManager.Instance.GetStageData("Stage1").Stars);
        Assert.Equal(2, GameDataManager.Instance.GetGems());
    }

    [Fact]
    public void StarsFollowHealthAtTheirBoundsAndGoldStaysAtLeastZero()
    {
        Do("load Stage1", "wait 0.1");
        // 6 and 7 sit either side of the 1-to-2-star bound, and 13 and 14 either side of the
        // 2-to-3-star bound.
        foreach ((int health, int stars) in new[] { (6, 1), (7, 2), (13, 2), (14, 3) })
        {
            Game.Health = health;
            Assert.Equal(stars, Game.CalculateStars());
        }
        Game.Gold = -5;
        // The setter clamps, so -5 reads back as 0.
        Assert.Equal(0, Game.Gold);
    }

    [Fact]
    public void AMonsterAtTheFinishCostsHealthAndZeroHealthIsDefeat()
    {
        Do("load Stage1", "wait 0.1");
        Game.Health = 2;
        // By 14.5 s one monster has reached the finish and cost 1 health; within the next second
        // health reaches 0, which sets GameOver and opens DefeatWindow.
        Do("wait 14.5");
        Assert.Equal(1, Game.Health);
        Assert.Null(Find("DefeatWindow"));
        Do("wait 1");
        Assert.True(Game.GameOver);
        Assert.NotNull(Find("DefeatWindow"));
    }

    [Fact]
    public void HeroBarSelectsHeroesAndSlotsPlaceAndUpgradeThemWithinGoldAndMaxLevel()
    {
        Do("load Stage1", "wait 0.1");
        Assert.Equal(2, Find("HeroBar").transform.childCount);
        // HeroButton 2 selects the Mage, and clicking (-5, 2) places it, leaving 40 gold.
        Do("press HeroButton 2", "click -5 2");
        Assert.NotNull(Find("MageLevel1"));
        Assert.Equal(40, Game.Gold);
        Do("click -5 2");
        // A second click on the same spot with only 40 gold changes nothing.
        Assert.Equal(40, Game.Gold);
        Game.Gold = 200;
        Do("click -5 2");
        // At 200 gold the upgrade goes through for 80 and replaces MageLevel1 with MageLevel2; a
        // further click at 120 gold does nothing.
        Assert.Equal(120, Game.Gold);
        Assert.Null(Find("MageLevel1"));
        Assert.NotNull(Find("MageLevel2"));
        Do("click -5 2");
        Assert.Equal(120, Game.Gold);
        Do("press HeroButton 1", "tap 3 -2");
        // The tap places an Archer at (3, -2) for 40 gold: 120 down to 80.
        Assert.Equal(80, Game.Gold);
        Assert.NotNull(Find("ArcherLevel1"));
    }

    [Fact]
    public void OnAPhoneOnlyALiftedFingerPlacesAHero()
    {
        Do("load Stage1", "wait 0.1");
        Host.Touches(new Touch { position = new Vector2(-5, 2), phase = TouchPhase.Stationary },
            new Touch { position = new Vector2(3, -2), phase = TouchPhase.Ended });
        Do("wait 0.02");
        // The still finger at (-5, 2) places nothing, and only the lifted one at (3, -2) does, so
        // exactly one Archer stands there.
        Assert.Null(Find("Archer", 2));
        Assert.Equal(new Vector3(3, -2), Find("Archer").transform.position);
    }

    [Fact]
    public void APlacedHeroShootsSlowsAndKillsMonstersForGoldAndCorpses()
    {
        Do("load Stage1", "wait 0.1", "press HeroButton 2", "click 3 -2", "wait 9.5");
        GameObject goblin = Find("Goblin");
        // After 9.5 s the Mage at (3, -2) has hit the first Goblin: blue marks it as slowed, and
        // its health is between 2 and 7. Another 7 s kill it, leaving a Corpse and gold above 60.
        Assert.Equal(Color.blue, goblin.GetComponent<SpriteRenderer>().color);
        Assert.InRange(goblin.GetComponentInChildren<HealthBar>().CurrentHealth, 2, 7);
        Do("wait 7");
        Assert.NotNull(Find("Corpse"));
        Assert.True(Game.Gold > 60);
    }

    [Fact]
    public void AShotHitsAtMostItsTargetCountAndItsSlowReplacesTheLastOne()
    {
        Do("load Stage1", "wait 0.1");
        GameObject[] pack = Enumerable.Range(0, 5).Select(_ =>
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Monsters/Ogre"), new Vector3(0, 5), Quaternion.identity)).ToArray();
        // Fires a hero's first-level ammo from (0, 4) straight at pack[0], with no hero standing
        // in the scene.
        void Shoot(string hero)
        {
            HeroLevel level = Resources.Load<GameObject>("Heroes/" + hero).GetComponent<HeroController>().Levels[0];
            var shot = UnityEngine.Object.Instantiate(level.HeroAmmo, new Vector3(0, 4), Quaternion.identity).GetComponent<AmmoController>();
            shot.heroLevel = level;
            shot.Target = pack[0];
            shot.StartPosition = new Vector3(0, 4);
            shot.TargetPosition = pack[0].transform.position;
        }
        for (int shot = 0; shot < 2; shot++)
        {
            Shoot("Mage");
            Do("wait 0.2");
        }
        // Two Mage shots damage 3 of the 5, the shot's target count. Each of those 3 carries one
        // extra child, still one after the second shot, so the second slow replaced the first.
        Assert.Equal(3, pack.Count(m => m.GetComponentInChildren<HealthBar>().CurrentHealth < 40));
        Assert.Equal(new[] { 2, 2, 2, 1, 1 }, pack.Select(m => m.transform.childCount));
        // Two arrows land on a nearly dead monster in the same frame: it dies once.
        Do("wait 0.5");
        pack[0].GetComponentInChildren<HealthBar>().CurrentHealth = 1;
        int gold = Game.Gold;
        Shoot("Archer");
        Shoot("Archer");
        Do("wait 0.5");
        Assert.Single(Host.Objects(), g => g.name == "Corpse");
        // 20 gold is one Ogre's reward, paid once despite the two hits.
        Assert.Equal(gold + 20, Game.Gold);
    }

    [Fact]
    public void SurvivalRoundsGrowWithABossRushEveryFifthRoundAndSendTheScore()
    {
        Do("load Survival", "press SpeedButton", "press SpeedButton", "press SpeedButton", "wait 0.1");
        Game.Health = 1000;
        int health = Game.Health;
        // Waits in steps of one second until the Wave text reads wave, then returns the health
        // lost since the previous call.
        int HealthLostBy(string wave)
        {
            int before = health;
            while (TextOf("Wave") != wave)
                Do("wait 1");
            health = Game.Health;
            return before - health;
        }
        HealthLostBy("Round 2 - Wave: 2/2");
        Assert.Equal(190, Game.Gold);
        HealthLostBy("Round 5 - Wave: 2/2");
        Assert.Contains("\"Player\":10", File.ReadAllText(GooglePlayManager.ScoresFile));
        // No hero stands, so every monster costs one health: round 5's last wave has 15 goblins,
        // 5 ogres and the 5 bosses; round 6 has 18 and 18 goblins and 6 ogres, and no boss.
        Assert.Equal(15 + 5 + 5, HealthLostBy("Round 6 - Wave: 1/2"));
        Assert.Equal(18 + 18 + 6, HealthLostBy("Round 7 - Wave: 1/2"));
    }

    [Fact]
    public void SpeedCyclesAndPauseResumeRetryAndBackWork()
    {
        Do("load Stage1", "wait 0.1");
        // Each press moves the speed one step through 1x, 2x and 4x, then back to 1x.
        foreach (string speed in new[] { "2x", "4x", "1x", "2x" })
        {
            Do("press SpeedButton");
            Assert.Equal(speed, TextOf("Label"));
        }
        Do("press PauseButton");
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(Find("PauseWindow"));
        float pausedAt = Time.time;
        Do("wait 1");
        // While paused, a second of waiting adds nothing to Time.time, because Host scales each
        // step by timeScale, here 0.
        Assert.Equal(pausedAt, Time.time);
        Do("press ResumeButton");
        // Resume restores the last chosen speed, 2x, not 1.
        Assert.Equal(2, Time.timeScale);
        Assert.Null(Find("PauseWindow"));
        GameManager first = Game;
        Do("press PauseButton", "press RetryButton", "wait 0.1");
        // Retry reloads the stage: a new GameManager, and the speed back at 1.
        Assert.NotSame(first, Game);
        Assert.Equal(1, Time.timeScale);
        Do("press PauseButton", "press BackButton");
        Assert.Equal("World", Host.Scene);
    }
}
