/*
 * Registers itself with SceneStuff at Start. Each Check invokes onAllAxesBroken while the active
 * save's axesBroken holds every AxeType value.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class AllAxesCheck : MonoBehaviour
{
    [SerializeField] UnityEvent onAllAxesBroken;

    void Start()
    {
        SceneStuff.inst.allAxesCheck = this;
    }

    public void Check()
    {
        if (Enum.GetValues(typeof(AxeType)).Cast<AxeType>().All(PlayerData.activeFile.axesBroken.Contains))
            onAllAxesBroken.Invoke();
    }
}
