/*
 * Awake finds the Finish and GameManager objects by tag, so both must exist before a monster is
 * created; Update then moves it toward Finish each frame and, on arrival, takes one health from
 * that GameManager and destroys the monster.
 */
using UnityEngine;
using Wisdom;

/// <summary>
/// Walks from where it spawns to the object tagged Finish, where it takes one health and is gone.
/// </summary>
public class MonsterController : MonoBehaviour
{
    public GameObject Corpse;
    public int GoldReward;

    [SerializeField] private float speed;

    /// <summary>
    /// Speed is multiplied by this; 1 is full speed, and SetSpeedModifier(0.5) halves it.
    /// </summary>
    private float speedModifier = 1f;
    private Transform finish;
    private GameManager gameManager;
    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        finish = GameObject.FindGameObjectWithTag("Finish").transform;
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, finish.position, speed * speedModifier * Time.deltaTime);
        // MoveTowards lands exactly on the target once the step covers the remaining distance, so
        // this exact comparison is reached.
        if (transform.position.Equals(finish.position))
        {
            gameManager.Health--;
            Destroy(gameObject);
        }
    }

    public void SetSpeedModifier(float modifier)
    {
        speedModifier = modifier;
    }

    public void SetColor(Color color)
    {
        spriteRenderer.color = color;
    }
}
