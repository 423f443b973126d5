/*
 * Fills one entry of the hero window: SetHeroInfo sets the avatar, name and price display and
 * keeps the hero's name, price, description and first level in public fields, and a press hands
 * the slot to the nearest HeroWindow above it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One hero of the hero window. Its own Image is the highlight of the selected slot.
/// </summary>
public class HeroSlot : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] private Image avatarImage;
    [SerializeField] private Text nameLabel;
    [SerializeField] private Text priceLabel;

    [HideInInspector] public string HeroName;
    [HideInInspector] public int GemPrice;
    [HideInInspector] public string Description;
    [HideInInspector] public HeroLevel firstLevel;

    public void SetHeroInfo(string heroName, HeroLevel firstLevel, int gemPrice, bool isOwned, string description)
    {
        HeroName = heroName;
        this.firstLevel = firstLevel;
        GemPrice = gemPrice;
        Description = description;
        avatarImage.sprite = firstLevel.HeroAvatar;
        nameLabel.text = heroName;
        // Owned heroes show "Owned" in place of their gem price.
        priceLabel.text = isOwned ? "Owned" : gemPrice.ToString();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        GetComponentInParent<HeroWindow>().SelectHero(this);
        // Nothing in this class turns the highlight off again.
        GetComponent<Image>().enabled = true;
    }
}
