/*
 * Keeps a cost label current while an IRushable target upgrades. KeepChecking rewrites the rush
 * cost every 0.2 real seconds and disables the component when the upgrade ends. An UpgradeStarted
 * event carrying the target's ID switches it back on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RushCostChecker : MonoBehaviour
{
    public Text CostText;
    public IRushable target;


    public void Setup(IRushable obj)
    {
        target = obj;

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(KeepChecking());
        }
    }

    void Awake()
    {
        Delegator.I.UpgradeStarted += onUpgradeStarted;
    }

    void OnEnable()
    {
        if (target != null)
        {
            if (target.IsUpgrading())
            {
                CostText.text = target.GetRushCost().ToString();
            }
        }

        StartCoroutine(KeepChecking());
    }

    void OnDestroy()
    {
        Delegator.I.UpgradeStarted -= onUpgradeStarted;
    }

    IEnumerator KeepChecking()
    {
        // The realtime wait keeps polling even when Time.timeScale is 0.
        while (enabled && target != null && target.IsUpgrading())
        {
            CostText.text = target.GetRushCost().ToString();
            yield return new WaitForSecondsRealtime(0.2f);
        }

        // The loop ends with the component disabled; OnEnable restarts it once onUpgradeStarted
        // enables it again.
        enabled = false;
    }

    void onUpgradeStarted(string id)
    {
        if (target == null)
        {
            return;
        }

        if ( id == target.GetObjectID() )
        {
            // Reactivates the component and object when an upgrade starts on its target, which
            // restarts the checking.
            enabled = true;
            gameObject.SetActive(true);
        }
    }
}
