// The engine's part for this game: the prefabs and the scenes, built in code with the game's own
// classes (there are no scene files). Art and sounds are blank placeholders.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Wisdom;

public static class Scenes
{
    /// <summary>
    /// Prefabs built once by Register and read by the scene builders, so Register must run before
    /// any scene loads; Program.Main calls it before loading MainMenu.
    /// </summary>
    private static GameObject heroSlot, heroButton, scoreRow, goblin, ogre, spawnEffect;

    /// <summary>
    /// Registers the prefabs, then a builder for each scene: MainMenu, World, Stage1 and Survival.
    /// </summary>
    public static void Register()
    {
        // One corpse prefab is shared by both monsters.
        GameObject corpse = Host.Prefab("Effects/Corpse");
        corpse.AddComponent<SpriteRenderer>();
        GameObject hitEffect = Host.Prefab("Effects/Hit");
        spawnEffect = Host.Prefab("Effects/Spawn");
        GameObject slow = Host.Prefab("Effects/Slow");
        // The slow condition lasts 2 and multiplies speed by 0.5; Add sets both fields by name.
        Add<Slow>(slow, ("duration", 2f), ("speedModifier", 0.5f));
        // The arguments are health, speed and gold: a goblin has 10 health, moves 2 units a second
        // and pays 5; an ogre has 40, moves 1 and pays 20.
        goblin = Monster("Goblin", 10, 2, 5, corpse);
        ogre = Monster("Ogre", 40, 1, 20, corpse);
        // The arrow has 1 target and no damage radius, and the Archer and the Knight share it.
        GameObject arrow = Ammo("Arrow", 1, 0, hitEffect);
        // Each cost after the ammo makes one level, so every hero here has three levels; the
        // number before the ammo is the gem price, 0 for the Archer and the Mage and 3 for the
        // Knight.
        Hero("Archer", 0, arrow, 40, 60, 80);
        // Frost has 3 targets, a damage radius of 1.5 and the slow prefab as its condition.
        Hero("Mage", 0, Ammo("Frost", 3, 1.5f, hitEffect, slow), 60, 80, 100);
        Hero("Knight", 3, arrow, 50, 70, 90);

        heroSlot = Host.Prefab("UI/HeroSlot");
        // This root Image is the slot's selection highlight: yellow, and disabled until
        // HeroSlot.OnPointerDown enables it.
        Image highlight = heroSlot.AddComponent<Image>();
        highlight.color = new Color(1, 0.9f, 0.2f);
        highlight.enabled = false;
        // The three HeroSlot fields are private serialized ones, which Add can still set because
        // it also searches non-public fields.
        Add<HeroSlot>(heroSlot, ("avatarImage", Make("Avatar", heroSlot).AddComponent<Image>()),
            ("nameLabel", Label("Name", heroSlot)), ("priceLabel", Label("Price", heroSlot)));
        heroButton = Host.Prefab("UI/HeroButton");
        heroButton.AddComponent<Image>();
        // The button's Hero field is left unset here.
        heroButton.AddComponent<HeroButtonManager>();
        scoreRow = Host.Prefab("UI/ScoreRow");
        GameObject panel = Make("RankPanel", scoreRow);
        // The rank label sits inside the rank panel, while the name and score labels hang from the
        // row itself.
        Add<LeaderboardScore>(scoreRow, ("rankPanelImage", panel.AddComponent<Image>()), ("rankLabel", Label("Rank", panel)),
            ("usernameLabel", Label("Name", scoreRow)), ("scoreLabel", Label("Score", scoreRow)));

        // Each name maps to a builder that Host.Load runs; Stage1 and Survival share one builder
        // and differ only in the wave manager.
        Host.AddScene("MainMenu", MainMenuScene);
        Host.AddScene("World", WorldScene);
        Host.AddScene("Stage1", () => StageScene("Stage1", false));
        Host.AddScene("Survival", () => StageScene("Survival", true));
    }

    private static void MainMenuScene()
    {
        // The camera's AudioSource is also handed to the menu as its audioSource.
        AudioSource music = MakeCamera();
        Make("SceneLoader").AddComponent<SceneLoader>();
        // Closable, so it gets a CloseButton child that hides it again; the window itself starts
        // hidden.
        GameObject credits = Window("CreditsWindow", true);
        Label("Credits", credits, "A tower-defence game");
        MainMenu menu = Add<MainMenu>(Make("MainMenu"), ("audioSource", music), ("creditsWindow", credits));
        // Top-level buttons wired straight to MainMenu's methods.
        MakeButton("StartButton", null, menu.StartGame);
        MakeButton("CreditsButton", null, menu.Credits);
    }

    private static void WorldScene()
    {
        Managers();
        // Stage1 needs 0 stars and sits at x -3; Survival needs 1 star and sits at x 3.
        StageNode("Stage1", 0, -3);
        StageNode("Survival", 1, 3);
        GameObject heroWindow = Window("HeroWindow", true);
        GameObject buyButton = Make("BuyButton", heroWindow);
        HeroWindow shop = Add<HeroWindow>(heroWindow, ("heroSlotPrefab", heroSlot), ("heroesHolder", Make("Heroes", heroWindow)),
            ("heroDescription", Label("Description", heroWindow)), ("buyHeroButton", buyButton.AddComponent<Button>()),
            ("buyHeroButtonText", Label("Label", buyButton)), ("gemsLabel", Label("Gems", heroWindow)));
        // The buy action can only be set once the HeroWindow exists, and the button stays hidden
        // until something activates it.
        buyButton.GetComponent<Button>().onClick = shop.BuySelectedHero;
        buyButton.SetActive(false);
        // WorldManager holds the hero window, and the HeroesButton reaches that window through
        // worldManager.
        WorldManager world = Add<WorldManager>(Make("WorldManager"), ("heroWindow", heroWindow));
        Add<HeroesButtonManager>(Make("HeroesButton"), ("worldManager", world));
        GameObject board = Window("LeaderboardWindow", true);
        Add<LeaderboardWindow>(board, ("loadingLabel", Label("Loading", board)), ("leaderboardScorePrefab", scoreRow),
            ("leaderboardScoreHolder", Make("Scores", board)));
        Add<LeaderboardButtonManager>(Make("LeaderboardButton"), ("leaderboardWindow", board));
    }

    private static void StageScene(string stageId, bool survival)
    {
        MakeCamera();
        Managers();
        // MonsterController walks toward Finish; a monster starting at SpawnPoint (x -10) has 20
        // units to go, about 10 seconds for an unslowed goblin at speed 2.
        Make("SpawnPoint", null, -10).tag = "SpawnPoint";
        Make("Finish", null, 10).tag = "Finish";
        GameObject manager = Make("GameManager");
        // MonsterController and HeroButtonManager look this object up by the GameManager tag.
        manager.tag = "GameManager";
        manager.AddComponent<AudioSource>();
        GameObject speed = Make("SpeedButton");
        GameObject nextWave = Label("NextWave").gameObject;
        nextWave.AddComponent<Animator>();
        // These three windows get no close button; they start hidden and are left through the
        // buttons added below.
        GameObject victory = Window("VictoryWindow", false), pause = Window("PauseWindow", false), defeat = Window("DefeatWindow", false);
        GameObject[] stars = { Make("Star1", victory), Make("Star2", victory), Make("Star3", victory) };
        // A stage starts with 100 gold and 20 health, and MaxHeroLevel is set to 2.
        GameManager game = Add<GameManager>(manager, ("stageId", stageId), ("startGold", 100), ("startHealth", 20),
            ("MaxHeroLevel", 2), ("selectedHeroImage", Make("SelectedHero").AddComponent<Image>()),
            ("heroButtonsHolder", Make("HeroBar")), ("heroButtonPrefab", heroButton), ("goldLabel", Label("Gold")),
            ("waveLabel", Label("Wave")), ("healthLabel", Label("Health")), ("gameSpeedButtonText", Label("Label", speed, "1x")),
            ("nextWaveLabels", new[] { nextWave }), ("victoryStars", stars), ("victoryWindow", victory),
            ("pauseWindow", pause), ("defeatWindow", defeat));
        // The speed button's label starts as 1x.
        speed.AddComponent<Button>().onClick = game.ChangeGameSpeed;
        // Pausing both pauses the game and opens the pause window; Resume undoes both.
        MakeButton("PauseButton", null, () =>
        {
            game.PauseGame();
            game.ShowPauseWindow();
        });
        MakeButton("ResumeButton", pause, () =>
        {
            game.ResumeGame();
            pause.SetActive(false);
        });
        // Every window gets its own RetryButton and BackButton under the same names; press picks
        // only active objects, so with one window open it finds that window's button.
        foreach (GameObject window in new[] { pause, defeat, victory })
        {
            MakeButton("RetryButton", window, game.ReloadCurrentStage);
            MakeButton("BackButton", window, game.BackToWorldScene);
        }
        // Two slots, at (-5, 2) and (3, -2).
        Slot("Slot1", -5, 2);
        Slot("Slot2", 3, -2);
        // Wave 1 is one rush of 3 goblins for 20 gold; wave 2 adds a rush of 1 ogre to 3 goblins
        // for 30 gold; both have a WaveInterval of 3.
        Wave[] waves =
        {
            new Wave { GoldReward = 20, WaveInterval = 3, Rushes = new[] { MakeRush(goblin, 3) } },
            new Wave { GoldReward = 30, WaveInterval = 3, Rushes = new[] { MakeRush(goblin, 3), MakeRush(ogre, 1) } }
        };
        // Survival also gets a boss rush of 5 ogres; Stage1 gets a plain WaveManager with the same
        // waves.
        if (survival)
            Add<SurvivalWaveManager>(Make("WaveManager"), ("Waves", waves), ("bossRush", MakeRush(ogre, 5)));
        else
            Add<WaveManager>(Make("WaveManager"), ("Waves", waves));
    }

    private static void Managers()
    {
        // Every scene that calls this makes a new SceneLoader, and SceneLoader.Awake keeps the
        // first as Instance and destroys later copies.
        Make("SceneLoader").AddComponent<SceneLoader>();
        Make("GameDataManager").AddComponent<GameDataManager>();
        Make("PlayServicesManager").AddComponent<PlayServicesManager>();
    }

    /// <summary>
    /// A world map node; pressed while open, it loads the scene named as its stage.
    /// </summary>
    private static void StageNode(string stageId, int requiredStars, float x)
    {
        // The node is named after its stage and placed at x.
        GameObject node = Make(stageId, null, x);
        node.AddComponent<SpriteRenderer>();
        Stage stage = Add<Stage>(node, ("StageId", stageId), ("RequiredStars", requiredStars),
            ("particles", Make("Particles", node)), ("commonColor", Color.white));
        // The press loads the stage's scene through SceneLoader only while Stage reports it
        // unlocked; on a locked node it does nothing.
        node.AddComponent<Button>().onClick = () =>
        {
            if (!stage.IsLocked)
                SceneLoader.Instance.LoadScene(stageId);
        };
    }

    private static void Slot(string name, float x, float y)
    {
        // The slot is tagged Slot and uses its own transform as its spawnPoint.
        GameObject slot = Make(name, null, x, y);
        slot.tag = "Slot";
        slot.AddComponent<SpriteRenderer>();
        slot.AddComponent<AudioSource>();
        slot.AddComponent<CircleCollider2D>();
        Add<SlotManager>(slot, ("spawnPoint", slot.transform), ("slotParticle", Make("SlotParticle", slot)),
            ("upgradeParticle", Make("UpgradeParticle", slot)), ("spawnEffectPrefab", spawnEffect));
    }

    private static void Hero(string name, int gemPrice, GameObject ammo, params int[] costs)
    {
        var avatar = new Sprite { name = name + "Avatar" };
        // Level i gets power 3+2i to 5+2i, so the Archer's levels cost 40, 60 and 80 with powers
        // 3–5, 5–7 and 7–9; all levels share range 4, one attack a second, one avatar and the
        // ammo, and each has its own visual, such as ArcherLevel1.
        HeroLevel[] levels = costs.Select((cost, i) => new HeroLevel
        {
            Cost = cost, MinPower = 3 + 2 * i, MaxPower = 5 + 2 * i, HeroRadius = 4, AttackSpeed = 1,
            HeroAvatar = avatar, HeroAmmo = ammo, HeroObject = Visual(name + "Level" + (i + 1))
        }).ToArray();
        GameObject hero = Host.Prefab("Heroes/" + name);
        hero.AddComponent<AudioSource>();
        // Description is a plain string, not an interpolated one, so the braced names stay in it
        // as text.
        Add<HeroController>(hero, ("HeroName", name), ("GemPrice", gemPrice), ("Levels", levels),
            ("Description", "{name}: {power} damage, costs {cost}, range {range}, attacks every {speed}"));
    }

    private static GameObject Visual(string name)
    {
        // HeroController gets the Animator from this visual's root to trigger Attack, so the
        // Animator has to sit here, beside AttackMonsterHelper.
        GameObject visual = Host.Prefab("Visuals/" + name);
        visual.AddComponent<SpriteRenderer>();
        visual.AddComponent<Animator>();
        visual.AddComponent<AttackMonsterHelper>();
        return visual;
    }

    private static GameObject Ammo(string name, int targets, float radius, GameObject hitEffect, params GameObject[] conditions)
    {
        GameObject ammo = Host.Prefab("Ammo/" + name);
        // Every ammo flies at speed 12.
        Add<AmmoController>(ammo, ("speed", 12f), ("targets", targets), ("damageRadius", radius),
            ("hitEffectPrefab", hitEffect), ("conditionPrefabs", conditions));
        return ammo;
    }

    private static GameObject Monster(string name, float health, float speed, int gold, GameObject corpse)
    {
        GameObject monster = Host.Prefab("Monsters/" + name);
        monster.tag = "Monster";
        // HeroController's overlap query masks for the Monster layer, so a monster outside it
        // would never be targeted.
        monster.layer = LayerMask.NameToLayer("Monster");
        monster.AddComponent<SpriteRenderer>();
        // The 0.3 radius is added to the hero's range in the overlap test: a hero with range 4
        // finds a monster whose centre is up to 4.3 away.
        monster.AddComponent<CircleCollider2D>().radius = 0.3f;
        Add<MonsterController>(monster, ("Corpse", corpse), ("GoldReward", gold), ("speed", speed));
        // The health bar sits on a holder 0.5 above the monster; its starting CurrentHealth
        // becomes the maximum in HealthBar.Awake.
        Add<HealthBar>(Make("HealthBar", Make("HealthBarHolder", monster, 0, 0.5f)), ("CurrentHealth", health));
        return monster;
    }

    /// <summary>
    /// Every rush spaces both its spawns and its rushes by 1.
    /// </summary>
    private static Rush MakeRush(GameObject monster, int count) =>
        new Rush { MaxMonsters = count, RushInterval = 1, SpawnInterval = 1, MonsterPrefab = monster };

    private static AudioSource MakeCamera()
    {
        GameObject camera = Make("MainCamera");
        // Camera.main finds the camera by this tag.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        return camera.AddComponent<AudioSource>();
    }

    /// <summary>
    /// A window that starts hidden.
    /// </summary>
    private static GameObject Window(string name, bool closable)
    {
        GameObject window = Make(name);
        if (closable)
            MakeButton("CloseButton", window, () => window.SetActive(false));
        // Hiding the window after adding its close button hides the button with it.
        window.SetActive(false);
        return window;
    }

    private static void MakeButton(string name, GameObject parent, Action onClick)
    {
        Make(name, parent).AddComponent<Button>().onClick = onClick;
    }

    private static Text Label(string name, GameObject parent = null, string text = "")
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    private static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var made = new GameObject(name);
        // A null parent leaves the object at the root.
        made.transform.SetParent(parent?.transform);
        // Set after parenting, so x and y are relative to the parent.
        made.transform.localPosition = new Vector3(x, y);
        return made;
    }

    /// <summary>
    /// Adds the script and sets its fields, as a scene or prefab file would.
    /// </summary>
    private static T Add<T>(GameObject target, params (string name, object value)[] fields) where T : Component, new()
    {
        T component = target.AddComponent<T>();
        foreach ((string name, object value) in fields)
            typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        return component;
    }
}
