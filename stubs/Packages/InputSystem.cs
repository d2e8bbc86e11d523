// Stand-in of the Unity engine (not the engine): the Input System's mouse, PlayerInput and actions, written from the callers in src/.
using System;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>The one mouse; the host sets its position with position.WriteValue.</summary>
    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();

        /// <summary>The cursor's position in screen pixels.</summary>
        public Vector2Control position { get; } = new Vector2Control();
    }

    /// <summary>
    /// Passes the actions the host sends on as messages, in the "Send Messages" way: action Move
    /// calls OnMove(InputValue) (or OnMove()) on the components of its object.
    /// </summary>
    public class PlayerInput : MonoBehaviour
    {
        /// <summary>The control scheme in use, e.g. "Keyboard&amp;Mouse"; set by the host.</summary>
        public string currentControlScheme { get; set; }

        /// <summary>Host side: sends "On" + actionName with the value, unless this PlayerInput is
        /// disabled or its object inactive.</summary>
        public void SendAction(string actionName, object value = null)
        {
            if (isActiveAndEnabled)
            {
                gameObject.SendMessage("On" + actionName, new InputValue(value));
            }
        }
    }

    /// <summary>The value of an action as a message receives it.</summary>
    public class InputValue
    {
        private readonly object _value;

        internal InputValue(object value)
        {
            _value = value;
        }

        /// <summary>The value as a TValue; default when the action carries none.</summary>
        public TValue Get<TValue>() where TValue : struct
        {
            if (_value == null)
            {
                return default;
            }
            if (_value is TValue value)
            {
                return value;
            }
            throw new InvalidOperationException($"Cannot read a value of type {typeof(TValue).Name} from {_value.GetType().Name}");
        }
    }

    public class InputAction
    {
        public InputAction(string name = null)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public static class InputActionRebindingExtensions
    {
        /// <summary>Interactive rebinding; in this stand-in no device is listened to.</summary>
        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            return new RebindingOperation(action);
        }

        public sealed class RebindingOperation : IDisposable
        {
            internal RebindingOperation(InputAction action)
            {
                this.action = action;
            }

            public InputAction action { get; }
            public bool started { get; private set; }

            public RebindingOperation Start()
            {
                started = true;
                return this;
            }

            /// <summary>No device is listened to, so no rebinding completes or is cancelled here.</summary>
            public RebindingOperation OnComplete(Action<RebindingOperation> callback) => this;
            public RebindingOperation OnCancel(Action<RebindingOperation> callback) => this;

            public void Dispose() => started = false;
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control
    {
        private Vector2 _value;

        public Vector2 ReadValue() => _value;

        /// <summary>Host side: the value the control reads from now on.</summary>
        public void WriteValue(Vector2 value) => _value = value;
    }
}
