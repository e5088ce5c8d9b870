/*
 * Base class for carousel entries: it stores a completed flag, can set its own local x or y, and
 * offers empty virtual hooks for press, release, rollover, focus and blocking, which GameCarousel
 * calls and subclasses fill in.
 */
using UnityEngine;

namespace Brararia.Games {
    public class GameCarouselItem : MonoBehaviour {
        protected bool _completed;

        /// <summary>
        /// Stores the flag before SetCompletedState, so overrides can read _completed.
        /// </summary>
        public virtual void Setup(bool completed) {
            _completed = completed;
            SetCompletedState();
        }
        
        public void SetX(float x) {
            transform.localPosition = transform.localPosition.SetX(x);
        }

        public void SetY(float y) {
            transform.localPosition = transform.localPosition.SetY(y);
        }

        public virtual void SetImage(Texture t) {
        }

        public virtual void DisableImage() {   
        }

        public virtual void ItemPressed() {
        }

        public virtual void ItemReleased() { 
        }

        public virtual void ItemRollover() {
        }

        public virtual void ItemRollout() {
        }

        public virtual void SetCompletedState() {
        }

        public virtual void UnblockRollout() {
        }

        public virtual void SetIsInFocus(bool isInFocus) {
        }

        public virtual void BlockRollover() {
        }
    }
}
