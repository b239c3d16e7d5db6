/*
 * Forwards Unity's rect-size-change callback to an Inspector-assignable UnityEvent, invoking it
 * only when non-null.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class OnRectTransformDimensionsChangedDelegate : UIBehaviour
{
    public UnityEvent OnDimensionsChanged;

    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
        if (OnDimensionsChanged != null)
            OnDimensionsChanged.Invoke();
    }
}
