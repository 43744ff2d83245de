/*
 * Clears runtime binding overrides on an input asset, either on every binding or only on those in
 * the targetControlScheme group, which brings back the asset's own bindings.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class ResetDeviceBindings : MonoBehaviour
{
    [SerializeField] InputActionAsset inputActions;
    [SerializeField] string targetControlScheme;

    public void ResetAllBindings()
    {
        foreach (var actionMap in inputActions.actionMaps)
            actionMap.RemoveAllBindingOverrides();
    }

    public void ResetControlSchemeBinding()
    {
        foreach (var actionMap in inputActions.actionMaps)
            foreach (var action in actionMap.actions)
                action.RemoveBindingOverride(InputBinding.MaskByGroup(targetControlScheme));
    }
}
