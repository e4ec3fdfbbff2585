// Stand-in for Unity's Input System package (Mouse, Keyboard, InputAction) and the legacy Input
// class reading the same devices. The host sets the mouse position and presses buttons; a press
// holds for one frame.
using System.Collections.Generic;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        public bool wasPressedThisFrame { get; private set; }

        /// <summary>The host's press: it holds until the end of the frame.</summary>
        public void Press()
        {
            wasPressedThisFrame = true;
            InputState.pressed.Add(this);
        }

        internal void Release() => wasPressedThisFrame = false;
    }

    public class Vector2Control
    {
        Vector2 value;

        public Vector2 ReadValue() => value;

        /// <summary>The host moves the control.</summary>
        public void Set(Vector2 newValue) => value = newValue;
    }
}

namespace UnityEngine.InputSystem
{
    internal static class InputState
    {
        internal static readonly List<ButtonControl> pressed = new List<ButtonControl>();

        internal static void EndFrame()
        {
            foreach (ButtonControl button in pressed) button.Release();
            pressed.Clear();
        }
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();
    }

    public class Keyboard
    {
        public static Keyboard current { get; internal set; } = new Keyboard();

        public ButtonControl spaceKey { get; } = new ButtonControl();
        public ButtonControl pKey { get; } = new ButtonControl();
    }

    public enum InputActionType { Value, Button, PassThrough }

    /// <summary>An action bound to one control path; it reads nothing while disabled.</summary>
    public class InputAction
    {
        readonly string binding;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.binding = binding;
        }

        public bool enabled { get; private set; }

        public void Enable() => enabled = true;

        public void Disable() => enabled = false;

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (enabled && binding == "<Mouse>/position" && Mouse.current.position.ReadValue() is TValue value) return value;
            return default;
        }
    }
}

namespace UnityEngine
{
    public enum KeyCode { None = 0, P = 112 }

    public static class Input
    {
        public static Vector3 mousePosition => Mouse.current.position.ReadValue();

        public static bool GetMouseButtonDown(int button) =>
            (button == 0 ? Mouse.current.leftButton : button == 1 ? Mouse.current.rightButton : null)?.wasPressedThisFrame ?? false;

        public static bool GetKeyDown(KeyCode key) => key == KeyCode.P && Keyboard.current.pKey.wasPressedThisFrame;
    }
}
