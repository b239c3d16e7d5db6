using UnityEngine;

public class ConnectionPopup : MonoBehaviour {
    private Delegator.Action onCancelClicked;

    private void Start() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the popup and hands the caller OnConnectionSuccess as the callback that hides it again
    /// when the connection succeeds.
    /// </summary>
    public void Setup(Delegator.Action onCancel, out Delegator.Action onSuccess) {
        onCancelClicked = onCancel;
        onSuccess = OnConnectionSuccess;
        gameObject.SetActive(true);
    }

    private void Update() {
        // Moving to last sibling each frame keeps the popup drawn above its UI siblings.
        transform.SetAsLastSibling();
    }

    public void OnConnectionSuccess() {
        gameObject.SetActive(false);
    }

    public void OnCancelClicked() {
        // Setup must have run first, or this callback is unset.
        onCancelClicked();
        gameObject.SetActive(false);
    }
}
