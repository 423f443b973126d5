/*
 * Builds the hero shop: one slot per prefab under the Resources "Heroes/" folder that has a
 * HeroController, each marked as owned or not. The slots are rebuilt every time the window is
 * enabled and after each purchase. SelectHero stores the chosen slot, fills in its description
 * from the hero's first level, and sets the buy button to Buy Hero, Owned or No Gems.
 * BuySelectedHero spends gems on the slot that SelectHero stored.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Wisdom;

public class HeroWindow : MonoBehaviour
{
    [SerializeField] private GameObject heroSlotPrefab;
    [SerializeField] private GameObject heroesHolder;
    [SerializeField] private Text heroDescription;
    [SerializeField] private Button buyHeroButton;
    [SerializeField] private Text buyHeroButtonText;
    [SerializeField] private Text gemsLabel;

    private HeroSlot selectedHero;
    /// <summary>
    /// The scene's original button text colour, cached in Awake so the Buy Hero state can restore
    /// it after the dim red or green states have replaced it.
    /// </summary>
    private Color buyHeroButtonTextColor;

    private void Awake()
    {
        buyHeroButtonTextColor = buyHeroButtonText.color;
    }

    private void OnEnable()
    {
        StartCoroutine(LoadHeroes());
    }

    public void BuySelectedHero()
    {
        if (selectedHero == null)
            return;
        // Checks the balance again here rather than relying on the button state; with too few gems
        // the call does nothing.
        if (GameDataManager.Instance.GetGems() >= selectedHero.GemPrice)
        {
            GameDataManager.Instance.RemoveGems(selectedHero.GemPrice);
            GameDataManager.Instance.AddHero(selectedHero.HeroName);
            gemsLabel.text = "" + GameDataManager.Instance.GetGems();
            StartCoroutine(LoadHeroes());
        }
    }
    
    public void SelectHero(HeroSlot hero)
    {
        selectedHero = hero;
        // Fills the placeholders from the first level: MinPower 2 and MaxPower 5 turn {power} into
        // "2-5", and Cost 70 turns {cost} into "70 crowns".
        heroDescription.text = selectedHero.Description.
            Replace("{name}", hero.HeroName).
            Replace("{power}", string.Format("{0}-{1}", hero.firstLevel.MinPower, hero.firstLevel.MaxPower)).
            Replace("{cost}", string.Format("{0} crowns", hero.firstLevel.Cost)).
            Replace("{range}", string.Format("{0} units", hero.firstLevel.HeroRadius)).
            Replace("{speed}", string.Format("{0} seconds", hero.firstLevel.AttackSpeed));
        var isOwned = GameDataManager.Instance.HasHero(hero.HeroName);
        buyHeroButton.gameObject.SetActive(hero != null);
        if (isOwned)
        {
            buyHeroButton.interactable = false;
            buyHeroButtonText.color = new Color(0, 0.5f, 0, 0.3f);
            buyHeroButtonText.text = "Owned";
        }
        else
        {
            var hasEnoughGems = GameDataManager.Instance.GetGems() >= hero.GemPrice;
            if (hasEnoughGems)
            {
                buyHeroButton.interactable = true;
                buyHeroButtonText.color = buyHeroButtonTextColor;
                buyHeroButtonText.text = "Buy Hero";
            }
            else
            {
                buyHeroButton.interactable = false;
                buyHeroButtonText.color = new Color(0.5f, 0, 0, 0.3f);
                buyHeroButtonText.text = "No Gems";
            }
        }
        // Runs after the button update and turns off the Image on every slot in the holder,
        // including the selected one.
        for (int i = 0; i < heroesHolder.transform.childCount; i++)
        {
            Transform child = heroesHolder.transform.GetChild(i);
            Image childImage = child.GetComponent<Image>();
            childImage.enabled = false;
        }
    }

    public IEnumerator LoadHeroes()
    {
        do
        {
            // Always waits at least one frame, then keeps waiting until the GameDataManager
            // singleton exists, because the ownership checks below need it.
            yield return null;
        } while (GameDataManager.Instance == null);
        
        // Destroy only takes effect at the end of the frame, so childCount and the child indexes
        // stay stable while this loop runs.
        for (int i = 0; i < heroesHolder.transform.childCount; i++)
        {
            Transform child = heroesHolder.transform.GetChild(i);
            Destroy(child.gameObject);
        }
        
        GameObject[] heroesPrefabs = Resources.LoadAll<GameObject>("Heroes/");
        foreach (GameObject heroGameObject in heroesPrefabs)
        {
            HeroController heroCtrl = heroGameObject.GetComponent<HeroController>();
            if (heroCtrl != null)
            {
                GameObject slot = Instantiate(heroSlotPrefab, heroesHolder.transform);
                HeroSlot heroSlot = slot.GetComponent<HeroSlot>();
                bool isOwned = GameDataManager.Instance.HasHero(heroCtrl.HeroName);
                heroSlot.SetHeroInfo(heroCtrl.HeroName, heroCtrl.Levels[0], heroCtrl.GemPrice, isOwned, heroCtrl.Description);
            }
        }
    }
}
