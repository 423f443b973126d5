/*
 * Shows one world-map stage as locked, completed or open: Start waits until GameDataManager is
 * ready, then uses this stage's record and the total stars to set the flags, particles and tint.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Wisdom
{
    public class Stage : MonoBehaviour
    {
        public string StageId;
        public string StageName;

        [SerializeField] private GameObject particles;
        [SerializeField] private Color commonColor;
        public GameObject SelectionObject;
        private SpriteRenderer spriteRenderer;

        /// <summary>
        /// Stars needed across all stages to unlock this one.
        /// </summary>
        public int RequiredStars = 0;
        public bool IsLocked { get; private set; }
        public bool IsCompleted { get; private set; }
        public int AcquiredStars { get; private set; }

        private void Awake()
        {
            this.spriteRenderer = GetComponent<SpriteRenderer>();
        }

        private IEnumerator Start()
        {
            // The do-while waits at least one frame before the first IsReady check, then one frame
            // per check.
            do
            {
                yield return null;
            }
            while (!GameDataManager.Instance.IsReady);

            var stageData = GameDataManager.Instance.GetStageData(StageId);

            this.UpdateParticles(stageData);
        }

        /// <summary>
        /// The lock check comes first: with RequiredStars 5 and a total of 4 the stage is gray even
        /// if it has a record; with a total of 6 and a 2-star record it is green with AcquiredStars
        /// 2; a missing or 0-star record leaves it open with particles.
        /// </summary>
        private void UpdateParticles(StageData stageData)
        {
            var totalStars = GameDataManager.Instance.GetTotalStars();

            //if the stage is locked
            if (totalStars < RequiredStars)
            {
                this.IsLocked = true;
                this.IsCompleted = false;
                particles.SetActive(false);
                spriteRenderer.color = Color.gray;
            }
            else if (stageData != null && stageData.Stars > 0)
            {
                this.IsLocked = false;
                this.IsCompleted = true;
                particles.SetActive(false);
                this.AcquiredStars = stageData.Stars;
                spriteRenderer.color = Color.green;
            }
            else
            {
                this.IsLocked = false;
                this.IsCompleted = false;
                particles.SetActive(true);
                spriteRenderer.color = commonColor;
            }
        }
    }
}
