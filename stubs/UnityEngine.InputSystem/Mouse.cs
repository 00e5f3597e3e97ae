// Stand-in for UnityEngine.InputSystem.Mouse (Unity Input System): the mouse, present from the start, with a position that can be warped.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Mouse : InputDevice
    {
        private readonly Vector2Control _position;

        public Mouse()
        {
            _position = new Vector2Control("position", this);
        }

        public static Mouse current => InputSystem.GetCurrent<Mouse>();

        public Vector2Control position => _position;

        public void WarpCursorPosition(Vector2 position)
        {
            _position.SetValue(position);
        }
    }
}
