// Plain stand-in for the Unity Input System: one keyboard and one gamepad whose controls the host
// presses by path for one frame, actions bound to paths, and values for PlayerInput messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }

    public class InputControl
    {
        internal InputControl(string path) => this.path = path;

        internal string path { get; }
    }

    public sealed class Keyboard
    {
        internal static readonly HashSet<string> keys = new HashSet<string>(
            "escape space enter tab backspace upArrow downArrow leftArrow rightArrow".Split(' ')
                .Concat(Enumerable.Range('a', 26).Select(c => ((char)c).ToString()))
                .Concat(Enumerable.Range(0, 10).Select(d => "digit" + d)));

        /// <summary>
        /// Never null in this stub, unlike Unity, where Keyboard.current is null while no keyboard
        /// is connected.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();

        /// <summary>Pressed in the frame that any key is.</summary>
        public ButtonControl anyKey { get; } = new ButtonControl("<Keyboard>/anyKey");
    }

    public sealed class Gamepad
    {
        static readonly string[] buttons =
        {
            "buttonSouth", "buttonEast", "buttonWest", "buttonNorth", "start", "select", "leftShoulder", "rightShoulder",
            "leftTrigger", "rightTrigger", "leftStickPress", "rightStickPress", "dpad/up", "dpad/down", "dpad/left", "dpad/right"
        };

        /// <summary>
        /// Likewise never null here, while Unity gives null with no gamepad connected.
        /// </summary>
        public static Gamepad current { get; } = new Gamepad();

        public IReadOnlyList<InputControl> allControls { get; } = buttons.Select(b => new ButtonControl("<Gamepad>/" + b)).ToList();
    }

    public sealed class InputAction : IDisposable
    {
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        readonly List<string> bindings = new List<string>();

        /// <summary>
        /// Name and type are ignored in this stub; Unity keeps them on the action.
        /// </summary>
        public InputAction(string name = null, InputActionType type = InputActionType.Value) { }

        public event Action<CallbackContext> performed;

        public void AddBinding(string path) => bindings.Add(path);

        public void Enable()
        {
            if (!enabledActions.Contains(this))
                enabledActions.Add(this);
        }

        public void Disable() => enabledActions.Remove(this);
        public void Dispose() => Disable();

        /// <summary>anyKey stands for every key, and a control such as the dpad for each button under it.</summary>
        internal void Raise(string path)
        {
            if (bindings.Any(b => path == b || path.StartsWith(b + "/") || b == "<Keyboard>/anyKey" && path.StartsWith("<Keyboard>/")))
                performed?.Invoke(new CallbackContext());
        }

        /// <summary>
        /// Empty in this stub, unlike Unity's context, which gives the triggering control and its
        /// value.
        /// </summary>
        public struct CallbackContext { }
    }

    /// <summary>The value a PlayerInput message carries.</summary>
    public sealed class InputValue
    {
        readonly object value;

        public InputValue(object value) => this.value = value;

        public T Get<T>() where T : struct => (T)value;
    }

    /// <summary>The presses queued by the host, pressed for one frame.</summary>
    static class InputState
    {
        static readonly List<string> queued = new List<string>();

        static ButtonControl Control(string path) => path.StartsWith("<Keyboard>/")
            ? Keyboard.keys.Contains(path.Substring("<Keyboard>/".Length)) ? Keyboard.current.anyKey : null
            : Gamepad.current.allControls.OfType<ButtonControl>().FirstOrDefault(c => c.path == path);

        internal static bool Queue(string path)
        {
            if (Control(path) == null)
                return false;
            queued.Add(path);
            return true;
        }

        internal static void BeginFrame()
        {
            foreach (string path in queued)
            {
                Control(path).wasPressedThisFrame = true;
                foreach (InputAction action in InputAction.enabledActions.ToList())
                    action.Raise(path);
            }
            queued.Clear();
        }

        internal static void EndFrame()
        {
            Keyboard.current.anyKey.wasPressedThisFrame = false;
            foreach (ButtonControl button in Gamepad.current.allControls.OfType<ButtonControl>())
                button.wasPressedThisFrame = false;
        }

        internal static void Reset()
        {
            queued.Clear();
            EndFrame();
            InputAction.enabledActions.Clear();
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public sealed class ButtonControl : InputControl
    {
        internal ButtonControl(string path) : base(path) { }

        public bool wasPressedThisFrame { get; internal set; }
    }
}
