/*
 * Asks the assigned WorldManager to show the hero window on pointer press, not on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HeroesButtonManager : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] private WorldManager worldManager;
    
    public void OnPointerDown(PointerEventData eventData)
    {
        worldManager.ShowHeroWindow();
    }
}
