/*
 * Jumper cell view that appears at pregame step 2 by activating and releasing its ticket, and is
 * destroyed immediately on request.
 */
using UnityEngine;

public class JumperViewController : CellViewController
{
        public SpriteRenderer Draw;
        
        private void Awake()
        {
                pregameShowNumber = 2;
                isNeedShowOnPregame = true;
        }

        protected override void OnShowCellEvent(bool onPregame, int eventTicket)
        {
                cachedGameObject.SetActive(true);
                localEventManager.UnsubscribeFromEventQueue(eventTicket);
        }

        /// <summary>
        /// Adds nothing to the base, which only positions the cell from its model point.
        /// </summary>
        protected override void UpdateView(bool withEffects, float duration = 0)
        {
                base.UpdateView(withEffects, duration);
        }

        protected override void OnDestroyCellEvent(float duration, int eventTicket)
        {
                Destroy(cachedGameObject);
        }
}
