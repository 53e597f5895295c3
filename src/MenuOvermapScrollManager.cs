/*
 * Scrolls the overmap camera from stick input or from on-screen scroll buttons. Update writes a
 * speed from the menu player's UI axes only while AllowScrolling is set, and the button handlers
 * write full speed regardless of that flag. LateUpdate hands the speed to the camera and zeroes
 * it, so each input lasts one frame.
 */
using UnityEngine;
using Rewired;


namespace DalviBex.Joggernauts {
    public class MenuOvermapScrollManager : MonoBehaviour
    {
        public MapCamera mapCamera;
        
        // MARK: - Private Class Members
        private bool _allowScrolling;
        /// <summary>
        /// Scroll request for the current frame, reset to zero after each LateUpdate.
        /// </summary>
        private Vector3	_scrollSpeed = Vector3.zero;

        public bool AllowScrolling {
            get {return _allowScrolling;}
            set {_allowScrolling = value;}
        }

        // MARK: - Private Methods
        void Update() {
            if(_allowScrolling && JoggernautsJoystickManager.HasMenuRewired) {
                ScrollMapHorizontal(JoggernautsJoystickManager.MenuRewired);
                ScrollMapVertical(JoggernautsJoystickManager.MenuRewired);
            }
        }
        
        void LateUpdate()
        {
            // For example, a stick value of 0.8 becomes 0.4 in Update and moves the camera by
            // 0.264, while a scroll button's 1 moves it by 0.66.
            mapCamera.ScrollBy(_scrollSpeed * 0.66f);
            _scrollSpeed = Vector3.zero;
        }

        public void ButtonPressedScrollUp()    {_scrollSpeed.y =  1f;}
        public void ButtonPressedScrollDown()  {_scrollSpeed.y = -1f;}
        public void ButtonPressedScrollRight() {_scrollSpeed.x =  1f;}
        public void ButtonPressedScrollLeft()  {_scrollSpeed.x = -1f;}

        private void ScrollMapVertical(Player rwPlayer) {
            float rightYAxisValue = rwPlayer.GetAxis(RwAction.UIVertical);
            // Values from -0.05 to 0.05 leave this axis at zero for the frame.
            if(rightYAxisValue > 0.05f || rightYAxisValue < -0.05f) {
                _scrollSpeed.y =  rightYAxisValue * 0.5f;
            }
        }
        
        private void ScrollMapHorizontal(Player rwPlayer) {
            float rightXAxisValue = rwPlayer.GetAxis(RwAction.UIHorizontal);
            if(rightXAxisValue > 0.05f || rightXAxisValue < -0.05f) {
                _scrollSpeed.x = rightXAxisValue * 0.5f;
            }
        }
        
    }
}
