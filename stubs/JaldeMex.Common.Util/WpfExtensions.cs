// Stand-in for the JaldeMex common utility library (JaldeMex.Common.Util), which is not available
// here: only the members that the layout library calls.
namespace JaldeMex.Common.Util
{
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Extension methods for WPF resources, elements and mouse events.
    /// </summary>
    public static class WpfExtensions
    {
        /// <summary>
        /// Loads a cursor that the assembly holds as a WPF resource, such as "/Resources/Cursors/A.cur".
        /// </summary>
        public static Cursor GetCursor(this Assembly assembly, string resourcePath)
        {
            var uri = new Uri("pack://application:,,,/" + assembly.GetName().Name + ";component" + resourcePath);
            using (var stream = Application.GetResourceStream(uri).Stream)
            {
                return new Cursor(stream);
            }
        }

        /// <summary>
        /// Gets the mouse position relative to the element.
        /// </summary>
        public static Point GetMousePosition(this UIElement element)
        {
            return Mouse.GetPosition(element);
        }

        /// <summary>
        /// Gets the state of the given mouse button.
        /// </summary>
        public static MouseButtonState GetButtonState(this MouseEventArgs e, MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Left:
                    return e.LeftButton;
                case MouseButton.Middle:
                    return e.MiddleButton;
                case MouseButton.Right:
                    return e.RightButton;
                case MouseButton.XButton1:
                    return e.XButton1;
                default:
                    return e.XButton2;
            }
        }
    }
}
