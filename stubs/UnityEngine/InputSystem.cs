// Stand-in for Unity's Input System package (UnityEngine.InputSystem): an asset of maps of actions whose
// performed and canceled events carry a value; the start performs and cancels them from typed lines.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : Object
    {
        readonly List<InputActionMap> maps = new List<InputActionMap>();

        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap { name = name };
            maps.Add(map);
            return map;
        }

        public InputActionMap FindActionMap(string nameOrId) => maps.FirstOrDefault(map => map.name == nameOrId);

        public InputAction FindAction(string actionNameOrId) =>
            maps.Select(map => map.FindAction(actionNameOrId)).FirstOrDefault(action => action != null);
    }

    public class InputActionMap
    {
        readonly List<InputAction> actions = new List<InputAction>();

        public string name { get; internal set; }

        public InputAction AddAction(string name)
        {
            var action = new InputAction { name = name };
            actions.Add(action);
            return action;
        }

        public InputAction FindAction(string nameOrId) => actions.FirstOrDefault(action => action.name == nameOrId);
    }

    public class InputAction
    {
        public string name { get; internal set; }

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        /// <summary>
        /// What a device does when the control is actuated with this value.
        /// </summary>
        public void Perform(object value) => performed?.Invoke(new CallbackContext(value));

        public void Cancel() => canceled?.Invoke(new CallbackContext(null));

        public struct CallbackContext
        {
            readonly object value;

            internal CallbackContext(object value) => this.value = value;

            public TValue ReadValue<TValue>() where TValue : struct => value is TValue read ? read : default;
        }
    }
}
