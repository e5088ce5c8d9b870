/*
 * Lays out item instances in a row or column under a generated holder and moves that holder to
 * centre one item. Each item's snap point is its negated local position, and the focused item's
 * snap point is the target. Drags move the holder with a rubber band past the ends, and releases
 * count as taps or fling to the nearest snap point. Every frame, Update eases the holder toward
 * the target, and on arrival flags turn into focus and selection events. Setup must come first,
 * and the zoom methods tween the other items and both cameras around a chosen item.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Scaffolding;
using System.Linq;
using UnityEngine.EventSystems;

namespace Brararia.Games {
    public class GameCarousel : AbstractInput {
        public delegate void CarouselEvent(GameCarouselItem selectedItem);
        public delegate void AudioEvent();
        public delegate void BriefingViewed(string challengeName);
        /// <summary>
        /// Events start with empty handlers, so they can be raised with no null check.
        /// </summary>
        public event CarouselEvent EventItemSelected = (a) => {}; 
        public event CarouselEvent EventItemGainedFocus = (a) => {}; 
        public event CarouselEvent EventItemLostFocus = (a) => {};
        public event AudioEvent EventGenericClick = () => { };
        public event AudioEvent EventSwipe = () => { };
        
        /// <summary>
        /// How many times Populate creates the full set of items.
        /// </summary>
        private const int PADDING_AMOUNT = 1;
        
        /// <summary>
        /// More items than this make the carousel draggable; a single item is not.
        /// </summary>
        private const int MAX_ITEMS_BEFORE_SCROLL = 1;

        private const bool INFINITE_CAROUSEL_MODE = false;

        public GameCarouselItem[] CarouselItems;
		public AnimationCurve AnimationEase;
        /// <summary>
        /// Distance between neighbouring items in holder units. It is also the rubber-band unit and
        /// the zoom slide, and a tenth of it is the arrival radius.
        /// </summary>
        public float Spacing = 700;
        public float AnimationTime = 1;
        public bool VerticalScroll;
        public Vector3 CameraEndPosition = Vector3.zero;
        /// <summary>
        /// Divides drag and fling movement; 2 halves how far the holder follows a finger.
        /// </summary>
        public float ScrollScale = 1;
        /// <summary>
        /// Largest movement per touch along the scroll axis that a release still treats as a tap.
        /// </summary>
        public float ClickThreshold = 30;
        /// <summary>
        /// Lerp factor per second: at 60 fps and 5, each frame closes about 8% of the gap.
        /// </summary>
        public float ScrollSpeed = 5;

        private Camera _renderCamera;
        private Camera _inputCamera;
        private List<InputTracker> _trackers;
        private Transform _holder;
        /// <summary>
        /// Holder local position that the holder eases toward while no finger is down.
        /// </summary>
        private Vector3 _target;
        private Vector3 _velocity;
        private float _bounds;
        private List<GameCarouselItem> _items;
        /// <summary>
        /// Maps each item transform to the holder position that centres it.
        /// </summary>
        private Dictionary<Transform, Vector3> _snapTargets;
        private float _startClickX;
        /// <summary>
        /// Holder target for the starting item, computed once and reused when a non-scrolling
        /// carousel zooms out.
        /// </summary>
        private Vector3 _carouselCenter;
        /// <summary>
        /// _isItemSelected and _isItemFocused record whether selection and gained focus have fired
        /// for the current focused item, so each fires once per arrival.
        /// </summary>
        private bool _isItemSelected;
        private bool _isItemFocused;
        private int _amountToCreate;
        private bool _canInteract;
        private Vector3 _cameraStartPosition;
        private bool _canScroll;
        private int _selectedIndex;
        private Transform _focusedItem;
        private bool _openOnFocus;
        private bool _perfectlyCenter;
        /// <summary>
        /// Freezes UpdateHolderPosition; starts equal to perfectlyCenter and clears on a press or
        /// release.
        /// </summary>
        private bool _blockUpdate;
        private GameCarouselItem _lastItem;

        /// <summary>
        /// Update before this only logs an error. A selectedIndex of -1 starts on the middle item.
        /// </summary>
        public void Setup(int amountOfItems, Camera inputCamera, Camera renderCamera, int selectedIndex, bool goToTarget = true, bool autoOpenOnFocus = true, bool perfectlyCenter = false) {
            _inputCamera = inputCamera;
            _renderCamera = renderCamera;
            _selectedIndex = selectedIndex;
            _amountToCreate = amountOfItems;
            _openOnFocus = autoOpenOnFocus;
            _perfectlyCenter = perfectlyCenter;
            _blockUpdate = _perfectlyCenter;

            if (_amountToCreate > MAX_ITEMS_BEFORE_SCROLL) {
                _canScroll = true;
            }
            
            _canInteract = true;

            GetComponents();
            
            Populate(goToTarget);
        }

        public override void OnDestroy() {
            base.OnDestroy();

            for (int i = 0, count = _items.Count; i < count; i++) {
                Destroy(_items[i]);
            }
            _items.Clear();
            _snapTargets.Clear();

            _items = null;
            _snapTargets = null;
        }

        private void GetComponents() {
            _snapTargets = new Dictionary<Transform, Vector3>();
            _cameraStartPosition = _renderCamera.transform.position;
            
            GameObject holder = new GameObject();
            holder.transform.SetParent(transform);
            holder.name = "Holder";
            _holder = holder.transform;
            _holder.ResetToParent();

            _items = new List<GameCarouselItem>();
            _trackers = new List<InputTracker>();
        }

        public void SetCanInteract(bool canInteract) {
            _canInteract = canInteract;
        }

        private void Populate(bool goToTarget) {
            // Creation of carousel
            for (int i = 0; i < PADDING_AMOUNT; i++) {
                // Prefabs are cycled, so 5 items from 2 prefabs give A, B, A, B, A.
                for(int j = 0; j < _amountToCreate; j++) {
                    CreateItem(CarouselItems[j % CarouselItems.Length]);
                }
            }

            if (goToTarget) {
                SetTargetToCenter(true);
                // The holder jumps to the target, and the item counts as selected so arrival
                // raises no selection.
                _holder.localPosition = _target;

                _isItemSelected = true;
            }
        }

        private void CreateItem(GameCarouselItem prefab) {
            GameCarouselItem instance = _holder.InstantiateChild(prefab);
            instance.transform.localRotation = prefab.transform.localRotation;
            instance.transform.localScale = prefab.transform.localScale;

            if (VerticalScroll) {
                // Index times Spacing, shifted back by Spacing times half the prefab count
                // (integer division): with Spacing 700 and 3 prefabs, four items sit at -700, 0,
                // 700 and 1400.
                float amount = (_items.Count * Spacing - Spacing * (CarouselItems.Length / 2));
                instance.SetY(amount);
                _snapTargets.Add(instance.transform, new Vector3(0, -amount, 0));
            } else {
                float amount = (_items.Count * Spacing - Spacing * (CarouselItems.Length / 2));
                instance.SetX(amount);
                _snapTargets.Add(instance.transform, new Vector3(-amount, 0, 0));
            }

            _items.Add(instance);

            _bounds = _items.Count * Spacing;
        }

        private void SetTargetToCenter(bool firstRun = false) {
            if (firstRun) {
                // -1 picks Count / 2, e.g. index 2 of 4 items.
                int itemToLookAt = _selectedIndex == -1 ? _items.Count / 2 : _selectedIndex;
                
                SetFocusedItem(_items[itemToLookAt].transform);
                
                if (VerticalScroll) {
                    float yPoint = _focusedItem.localPosition.y;

                    // An even count with perfectlyCenter shifts half a Spacing so the gap between
                    // the middle items is centred: index 2 at 700 becomes 350, and the target
                    // becomes -350.
                    if (_selectedIndex == -1 && _perfectlyCenter) {
                        if (_items.Count % 2 == 0) {
                            yPoint -= Spacing / 2;
                        }
                    }
                    
                    _carouselCenter = new Vector3(0, -yPoint,
                        0);
                } else {
                    float xPoint = _focusedItem.localPosition.x;

                    if (_selectedIndex == -1 && _perfectlyCenter) {
                        if (_items.Count % 2 == 0) {
                            xPoint -= Spacing / 2;
                        }
                    }


                    _carouselCenter = new Vector3(-xPoint, 0,
                        0);

                }
            }
            
            // Later calls reuse the centre stored by the first run.
            _target = _carouselCenter;
        }

        public void HandleRollover() {
            if (_canInteract) {
                Ray ray = _inputCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit infoHit;
                Physics.Raycast(ray, out infoHit);

                if (infoHit.transform != null) {
                    GameCarouselItem item = infoHit.transform.GetComponent<GameCarouselItem>();

                    if (item != null) {
                        // _lastItem keeps its value after a rollout, so each call that hits no
                        // item calls ItemRollout on it again.
                        if (_lastItem != null && _lastItem != item) {
                            _lastItem.ItemRollout();
                        }
                        
                        item.ItemRollover();

                        _lastItem = item;
                    } else if(_lastItem != null) {
                        _lastItem.ItemRollout();
                    }
                } else if (_lastItem != null) {
                    _lastItem.ItemRollout();
                }
            }
        }

        public override void HandleEventPressed(InputTracker tracker) {
            // A press unblocks easing even when the carousel then ignores it.
            _blockUpdate = false;
            
            // While the EventSystem has a selected UI object, carousel items are not pressed.
            if (EventSystem.current.currentSelectedGameObject == null) {
                base.HandleEventPressed(tracker);

                EventGenericClick();

                if (_canInteract) {
                    Ray ray = _inputCamera.ScreenPointToRay(tracker.Position);
                    RaycastHit infoHit;
                    Physics.Raycast(ray, out infoHit);

                    if (infoHit.transform != null) {
                        GameCarouselItem item = infoHit.transform.GetComponent<GameCarouselItem>();

                        if (item != null) {
                            item.ItemPressed();
                        }
                    }
                }
            }
        }

        public override void HandleEventDragged(InputTracker tracker) {
            if (EventSystem.current.currentSelectedGameObject == null) {
                base.HandleEventDragged(tracker);
                
                if (_canInteract) {
                    if (!_trackers.Contains(tracker)) {
                        _trackers.Add(tracker);
                    }
                    
                    if (_trackers.Count > 0 && _canScroll) {
                        int i = 0;
                        // The largest movement along the axis among tracked fingers wins, with its
                        // sign kept: deltas 12 and -20 give -20, and a touch count of 2 moves the
                        // holder -10.
                        int amountToLoopTo = _trackers.Count;
                        float highestMovement = 0;
                        for (; i < amountToLoopTo; i++) {
                            if (VerticalScroll) {
                                if (Mathf.Abs(_trackers[i].DeltaPosition.y) > Mathf.Abs(highestMovement)) {
                                    highestMovement = _trackers[i].DeltaPosition.y;
                                }
                            } else {
                                if (Mathf.Abs(_trackers[i].DeltaPosition.x) > Mathf.Abs(highestMovement)) {
                                    highestMovement = _trackers[i].DeltaPosition.x;
                                }
                            }
                        }

                        Vector3 delta = VerticalScroll ? new Vector3(0, highestMovement / _inputManager.TouchCount(),
                            0) : new Vector3(highestMovement / _inputManager.TouchCount(), 0, 0);

                        UpdateUserScrolling(delta);
                    }
                }
            }
        }

        /// <summary>
        /// -_holder.localPosition is the content point now centred. Past an end item, delta is
        /// scaled by the distance to a point one Spacing beyond it, in Spacing units. With the
        /// first item at -700 and Spacing 700, a centred point of -1050 gives 0.5 and -1400 gives
        /// zero.
        /// </summary>
        private void UpdateUserScrolling(Vector3 delta) {
            if (VerticalScroll) {
                if (-_holder.localPosition.y < _items[0].transform.localPosition.y) {
                    Vector3 extremeCheck = _items[0].transform.localPosition;
                    extremeCheck.y -= Spacing;

                    float distance = Vector3.Distance(-_holder.localPosition, extremeCheck) / Spacing;
                    delta.y *= distance;
                }

                if (-_holder.localPosition.y > _items[_items.Count - 1].transform.localPosition.y) {
                    Vector3 extremeCheck = _items[_items.Count - 1].transform.localPosition;
                    extremeCheck.y += Spacing;

                    float distance = Vector3.Distance(-_holder.localPosition, extremeCheck) / Spacing;
                    delta.y *= distance;
                }
            }
            else {
                if (-_holder.localPosition.x < _items[0].transform.localPosition.x) {
                    Vector3 extremeCheck = _items[0].transform.localPosition;
                    extremeCheck.x -= Spacing;

                    float distance = Vector3.Distance(-_holder.localPosition, extremeCheck) / Spacing;
                    delta.x *= distance;
                }

                if (-_holder.localPosition.x > _items[_items.Count - 1].transform.localPosition.x) {
                    Vector3 extremeCheck = _items[_items.Count - 1].transform.localPosition;
                    extremeCheck.x += Spacing;

                    float distance = Vector3.Distance(-_holder.localPosition, extremeCheck) / Spacing;
                    delta.x *= distance;
                }
            }

            _holder.localPosition += delta / ScrollScale;
        }

        public override void HandleEventReleased(InputTracker tracker) {
            base.HandleEventReleased(tracker);

            if (_canInteract) {
                for (int i = _trackers.Count - 1; i > -1; i--) {
                    if (tracker == _trackers[i]) {
                        // Dividing by tracked fingers means a two-finger release needs twice the
                        // movement to stop being a tap.
                        int touchCount = Mathf.Clamp(_trackers.Count, 1, _trackers.Count);
                        float distanceMoved = VerticalScroll ? Mathf.Abs(tracker.Position.y - tracker.StartPosition.y) : Mathf.Abs(tracker.Position.x - tracker.StartPosition.x);
                        float distancePerTouch = distanceMoved / touchCount;

                        if (distancePerTouch < ClickThreshold) {
                            Ray ray = _inputCamera.ScreenPointToRay(tracker.Position);
                            RaycastHit infoHit;
                            Physics.Raycast(ray, out infoHit);

                            // Taps over UI objects are ignored.
                            if (infoHit.transform != null && !EventSystem.current.IsPointerOverGameObject()) {
                                GameCarouselItem item = infoHit.transform.GetComponent<GameCarouselItem>();

                                // Tapping the item already centred locks input and, if it has
                                // already gained focus, raises selection, which then counts as
                                // done so arrival does not raise it again.
                                if (_focusedItem == infoHit.transform) {
                                    _canInteract = false;

                                    if (_isItemFocused) {
                                        EventItemSelected(item);

                                        item.BlockRollover();
                                    }

                                    FocusOnItem(infoHit.transform, !_isItemFocused);
                                } else if (_focusedItem == null) {
                                    FocusOnItem(infoHit.transform);
                                } else {
                                    EventSwipe();
                                    
                                    FocusOnItem(infoHit.transform);
                                }
                            }
                        } else if (_canScroll) {
                            // The fling is projected by subtracting five times the velocity and
                            // decaying it by 0.9 until it is at most 0.02. A velocity of 1 moves
                            // the target about 49 units back over 38 steps, and RecalculateTarget
                            // then snaps it.
                            _velocity = tracker.Velocity * 0.01f / ScrollScale;
                            Vector3 target = _holder.localPosition + tracker.DeltaPosition / ScrollScale;

                            if (VerticalScroll) {
                                while (Mathf.Abs(_velocity.y) > 0.02f) {
                                    target -= _velocity * 5f;
                                    _velocity *= 0.9f;
                                }
                                _velocity.x = 0;
                            } else {
                                while (Mathf.Abs(_velocity.x) > 0.02f) {
                                    target -= _velocity * 5f;
                                    _velocity *= 0.9f;
                                }
                                _velocity.y = 0;
                            }

                            RecalculateTarget(target);
                        }
                    }
                }

                // Every item is released, not only the one under the finger.
                foreach (GameCarouselItem item in _items) {
                    item.ItemReleased();
                }

                _blockUpdate = false;
            }

            // Trackers are removed even while input is locked, so no stale entry outlives its
            // finger.
            if (_trackers.Contains(tracker)) {
                _trackers.Remove(tracker);
            }
        }

        /// <summary>
        /// Keys 1, 2 and 3 step focus by -1, 2 and 50; Advance wraps, so 50 on 6 items moves 2.
        /// </summary>
        void Update() {
            UpdateHolderPosition();

            if (Input.GetKeyDown(KeyCode.Alpha1)) {
                Advance(-1);
            }
            if (Input.GetKeyDown(KeyCode.Alpha2)) {
                Advance(2);
            }
            if (Input.GetKeyDown(KeyCode.Alpha3)) {
                Advance(50);
            }
        }

        private void UpdateHolderPosition() {
            if (_blockUpdate) {
                return;
            }
            
            if (_trackers == null) {
                Debug.LogError("Please ensure the carousel is setup first!");
                return;
            }

            // Easing runs only with no finger down, or always when scrolling is off, so it never
            // fights a drag.
            if ((_trackers.Count <= 0 && _canScroll) || !_canScroll) {
                _holder.localPosition = Vector3.Lerp(_holder.localPosition, _target, Time.deltaTime * ScrollSpeed);

                // Arrival means within a tenth of Spacing, 70 for Spacing 700. With auto-open and
                // no selection yet, the first arriving frame selects and the next raises gained
                // focus; otherwise gained focus fires once and, without auto-open, input unlocks.
                // This is separate from the gained focus raised by SetFocusedItem.
                if (_focusedItem != null && Vector3.Distance(_holder.localPosition, -_focusedItem.localPosition) < Spacing / 10f) {
                    if (!_isItemSelected && _openOnFocus) {
                        EventItemSelected(_focusedItem.GetComponent<GameCarouselItem>());
                        _isItemSelected = true;
                    } else if (!_isItemFocused) {
                        EventItemGainedFocus(_focusedItem.GetComponent<GameCarouselItem>());
                        _isItemFocused = true;

                        if (_openOnFocus == false) {
                            _canInteract = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The best starts at the origin, so a candidate must be at least as near as zero, and ties
        /// go to later entries. With targets 700, 0, -700, -1400 and pos -900, 0 ties the origin
        /// and -700 wins at 200. If nothing qualifies, the target stays zero and focus is
        /// unchanged.
        /// </summary>
        private void RecalculateTarget(Vector3 pos) {
            _target = Vector3.zero;
            Transform closest = null;

            int i = 0;
            foreach(KeyValuePair<Transform, Vector3> kvpPair in _snapTargets) {
                // Without scrolling, the first and last entries are never chosen.
                if ((i > 0 && i < _snapTargets.Count - 1 && !_canScroll) || _canScroll) {
                    if (Vector3.Distance(kvpPair.Value, pos) - Vector3.Distance(_target, pos) <= Mathf.Epsilon) {
                        _target = kvpPair.Value;
                        closest = kvpPair.Key;
                    }
                }

                i++;
            }

            // Swipe and focus events fire once per scan, for the final item only.
            if (closest != null) {
                EventSwipe();

                SetFocusedItem(closest);
            }
        }

        private void LoopCarousel() {
            if (VerticalScroll) {
                if (_holder.localPosition.y < -(_bounds - Spacing * (_amountToCreate + 1))) {
                    SetNewPositionAfterBoundaryCheck(-(Spacing * (_amountToCreate - 1)), Spacing * _amountToCreate);
                } else if (_holder.localPosition.y > -(Spacing * (_amountToCreate - 1))) {
                    SetNewPositionAfterBoundaryCheck(-(_bounds - Spacing * (_amountToCreate + 1)), -(Spacing * _amountToCreate));
                }
            } else {
                if (_holder.localPosition.x < -(_bounds - Spacing * (_amountToCreate + 1))) {
                    SetNewPositionAfterBoundaryCheck(-(Spacing * (_amountToCreate - 1)), Spacing * _amountToCreate);
                } else if (_holder.localPosition.x > -(Spacing * (_amountToCreate - 1))) {
                    SetNewPositionAfterBoundaryCheck(-(_bounds - Spacing * (_amountToCreate + 1)), -(Spacing * _amountToCreate));
                }
            }
        }

        private void SetNewPositionAfterBoundaryCheck(float newPosition, float newTarget) {
            if (VerticalScroll) {
                Vector3 pos = _holder.localPosition;
                pos.y = newPosition;
                _holder.localPosition = pos;

                Vector3 target = _target;
                target.y += newTarget;
                RecalculateTarget(target);
            } else {
                Vector3 pos = _holder.localPosition;
                pos.x = newPosition;
                _holder.localPosition = pos;

                Vector3 target = _target;
                target.x += newTarget;
                RecalculateTarget(target);
            }
        }

        public List<GameCarouselItem> GetItems() {
            return _items;
        }

        /// <summary>
        /// With nothing focused, the index is -1, so Advance(1) lands on 0. The double modulo wraps
        /// negatives: index 0 with -1 on 4 items gives 3.
        /// </summary>
        public void Advance(int steps) {
            int currentIndex = GetCurrentIndex();

            currentIndex += steps;

            int count = _snapTargets.Keys.Count;
            currentIndex = ((currentIndex % count) + count) % count;

            FocusOnItem(_snapTargets.Keys.ToList()[currentIndex]);
        }

        /// <summary>
        /// Index of the focused transform in key order, or -1.
        /// </summary>
        public int GetCurrentIndex() {
            return _snapTargets.Keys.ToList().IndexOf(_focusedItem);
        }

        /// <summary>
        /// Keys that are not items are ignored. Refocusing the same item keeps it marked as
        /// focused only if it had already gained focus; a new item raises lost focus for the old
        /// one. selectItem false marks it already selected so no EventItemSelected fires on
        /// arrival.
        /// </summary>
        public void FocusOnItem(Transform t, bool selectItem = true) {
            if (_snapTargets.ContainsKey(t)) {
                if (_focusedItem != null && _focusedItem != t) {
                    EventItemLostFocus(_focusedItem.GetComponent<GameCarouselItem>());
                }
                _isItemFocused = _isItemFocused && _focusedItem == t;
                // Only the target changes here; UpdateHolderPosition moves the holder and raises
                // the arrival events.
                _target = _snapTargets[t];
                _focusedItem = t;
                _isItemSelected = !selectItem;
            }
        }

        /// <summary>
        /// Locks input and records the camera's local position for ZoomOutFromFocus. Other items
        /// tween one Spacing further out along x, even when VerticalScroll is set, and both cameras
        /// move to CameraEndPosition.
        /// </summary>
        public void HideOtherItemsAndFocus(GameCarouselItem item) {
            _canInteract = false;

            _cameraStartPosition = _renderCamera.transform.localPosition;

            foreach (GameCarouselItem a in _items) {
                if (a != item) {
                    if (a.transform.localPosition.x < item.transform.localPosition.x) {
                        
						a.transform.DOLocalMoveX(a.transform.localPosition.x - Spacing, AnimationTime).SetEase(AnimationEase);
                    } else {
                        a.transform.DOLocalMoveX(a.transform.localPosition.x + Spacing, AnimationTime).SetEase(AnimationEase);
                    }
                }

                a.BlockRollover();
            }

            item.SetIsInFocus(true);

			_renderCamera.transform.DOLocalMove(CameraEndPosition, AnimationTime).SetEase(AnimationEase);

			_inputCamera.transform.DOLocalMove(CameraEndPosition, AnimationTime).SetEase(AnimationEase);
        }

        /// <summary>
        /// Items slide back one Spacing and the cameras return to the recorded position. Input
        /// unlocks when the render camera's tween completes. Clearing focus raises lost focus, so
        /// the next tap takes the nothing-focused branch.
        /// </summary>
        public void ZoomOutFromFocus(GameCarouselItem item) {
            foreach (GameCarouselItem a in _items) {
                if (a != item) {
                    if (a.transform.localPosition.x < item.transform.localPosition.x) {
                        a.transform.DOLocalMoveX(a.transform.localPosition.x + Spacing, AnimationTime).SetEase(AnimationEase);
                    } else {
                        a.transform.DOLocalMoveX(a.transform.localPosition.x - Spacing, AnimationTime).SetEase(AnimationEase);
                    }
                }

                a.UnblockRollout();
            }

            item.SetIsInFocus(false);

            _renderCamera.transform.DOLocalMove(_cameraStartPosition, AnimationTime).SetEase(AnimationEase).OnComplete(OnZoomOutComplete);

            _inputCamera.transform.DOLocalMove(_cameraStartPosition, AnimationTime).SetEase(AnimationEase);

            // A scrolling carousel keeps its current target.
            if (!_canScroll) {
                SetTargetToCenter();
            }

            SetFocusedItem(null);
        }

        private void OnZoomOutComplete() {
            _canInteract = true;
        }

        /// <summary>
        /// Raises lost focus for the old item when focus changes or clears, and gained focus for
        /// any non-null item, even the same one, with no lost-focus event.
        /// </summary>
        private void SetFocusedItem(Transform transform) {
            if (transform == null || transform != _focusedItem) {
                if (_focusedItem != null) {
                    EventItemLostFocus(_focusedItem.GetComponent<GameCarouselItem>());
                }
            }

            if (transform != null) {
                EventItemGainedFocus(transform.GetComponent<GameCarouselItem>());
            }
            
            _focusedItem = transform;
        }
    }
}
