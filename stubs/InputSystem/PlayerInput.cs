// Stand-in for Unity's Input System (UnityEngine.InputSystem): PlayerInput in its "invoke Unity
// events" way, one UnityEvent per action. Raise is the device side: the host raises an action.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Started,
        Performed,
        Canceled
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal object value;

            public InputActionPhase phase { get; internal set; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;
        }
    }

    public class PlayerInput : MonoBehaviour
    {
        [Serializable]
        public class ActionEvent : UnityEvent<InputAction.CallbackContext>
        {
            public string actionName;

            public ActionEvent() { }
            public ActionEvent(string actionName) { this.actionName = actionName; }
        }

        public List<ActionEvent> actionEvents = new List<ActionEvent>();

        private readonly HashSet<string> inProgress = new HashSet<string>();

        public bool inputIsActive { get; private set; } = true;

        public void ActivateInput() => inputIsActive = true;

        /// <summary>Actions in progress are canceled; none reaches its listeners until ActivateInput.</summary>
        public void DeactivateInput()
        {
            foreach (var action in inProgress.ToList()) Raise(action, InputActionPhase.Canceled, null);
            inputIsActive = false;
        }

        /// <summary>The device side: the action's event gets the phase and value.</summary>
        public void Raise(string actionName, InputActionPhase phase, object value)
        {
            if (!inputIsActive || !isActiveAndEnabled) return;
            if (phase == InputActionPhase.Canceled) inProgress.Remove(actionName);
            else inProgress.Add(actionName);
            var context = new InputAction.CallbackContext { phase = phase, value = value };
            foreach (var e in actionEvents.Where(e => e.actionName == actionName)) e.Invoke(context);
        }
    }
}
