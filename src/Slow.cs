/*
 * Temporarily slows the parent monster: Start applies speedModifier and a blue tint to its
 * MonsterController, and a coroutine restores modifier 1 and white after duration seconds.
 */
using UnityEngine;

public class Slow : MonoBehaviour
{
    [SerializeField]
    public float duration;
    [SerializeField]
    public float speedModifier;

    private MonsterController monsterController;

    private void Awake()
    {
        this.monsterController = GetComponentInParent<MonsterController>();
    }

    private void Start()
    {
        this.monsterController.SetSpeedModifier(this.speedModifier);
        this.monsterController.SetColor(Color.blue);
        StartCoroutine(RemoveAndDestroy());
    }

    private System.Collections.IEnumerator RemoveAndDestroy()
    {
        yield return new WaitForSeconds(duration);
        this.monsterController.SetSpeedModifier(1f);
        this.monsterController.SetColor(Color.white);

        // The object is destroyed only after the reset, because coroutines stop with their object
        // and the restore would otherwise never run.
        Destroy(this.gameObject);
    }
}
