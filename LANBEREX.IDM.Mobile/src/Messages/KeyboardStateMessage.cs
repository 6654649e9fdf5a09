/*
 * Holds a keyboard visibility flag and a keyboard height as a double.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class KeyboardStateMessage
    {
        public bool IsKeyboardVisible { get; set; }

        public double KeyboardHeight { get; set; }
    }
}
