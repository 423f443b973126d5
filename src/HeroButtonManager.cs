using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Wisdom;

/// <summary>
/// A button of the stage's hero bar. It shows its hero's avatar and, pressed, selects that hero.
/// </summary>
public class HeroButtonManager : MonoBehaviour, IPointerDownHandler
{
    [HideInInspector] public Hero Hero;

    private void Start()
    {
        GetComponent<Image>().sprite = Hero.HeroAvatar;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().SelectedHero = Hero;
    }
}
