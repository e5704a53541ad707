using UnityEngine;

public class JumperViewController : CellViewController
{
        public SpriteRenderer Draw;
        
        private void Awake()
        {
                // Jumper is shown at pregame step 2.
                pregameShowNumber = 2;
                isNeedShowOnPregame = true;
        }

        protected override void OnShowCellEvent(bool onPregame, int eventTicket)
        {
                // This override never releases its ticket, so later queued events on this cell
                // would wait in CanStart.
                cachedGameObject.SetActive(true);
        }

        protected override void UpdateView(bool withEffects, float duration = 0)
        {
                base.UpdateView(withEffects, duration);
        }

        protected override void OnDestroyCellEvent(float duration, int eventTicket)
        {
                Destroy(cachedGameObject);
        }
}
