// Plain stand-in for Unity's Input System package (UnityEngine.InputSystem): not the package.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        public List<InputActionMap> actionMaps = new();
    }

    public class InputActionMap
    {
        public List<InputAction> actions = new();
        public void RemoveAllBindingOverrides() { foreach (var a in actions) a.RemoveBindingOverride(default); }
    }

    public class InputAction
    {
        public InputBinding[] bindings;
        public void ApplyBindingOverride(int bindingIndex, string path) => bindings[bindingIndex].overridePath = path;
        /// <summary>
        /// Compares only the mask's groups; the package's binding masks can also match on path,
        /// name or action.
        /// </summary>
        public void RemoveBindingOverride(InputBinding bindingMask)
        {
            for (int i = 0; i < bindings.Length; i++)
                if (bindingMask.groups == null || bindings[i].groups.Split(';').Contains(bindingMask.groups))
                    bindings[i].overridePath = null;
        }
    }

    public struct InputBinding
    {
        public string path, overridePath, groups;
        public static InputBinding MaskByGroup(string group) => new() { groups = group };
    }
}
