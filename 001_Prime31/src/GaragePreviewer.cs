/*
 * Spins a preview model under SpawnPoint. Mouse drags on this object's collider add yaw, and once
 * AutoRotateWait seconds pass without a drag it turns at a steady rate. ChangePreview swaps the
 * model shown and uses FallBackRotatePreview when given null.
 */
using UnityEngine;

public class GaragePreviewer : MonoBehaviour {

    public float RotationSpeed = 10;
    public float RotationDamp = 10.0f;
    public float AutoRotateSpeed = 1;
    public float AutoRotateWait = 10;

    public Transform SpawnPoint;

    public GameObject FallBackRotatePreview;

    Vector2 myRot = Vector2.zero;

    GameObject rotatedObject;

    float offset = 0;
    float screenPoint = 0;

    float lastTouch;
    void Start() {
        ChangePreview(FallBackRotatePreview);
    }
    void OnMouseDown() {
        offset = Input.mousePosition.x;
    }

    void OnMouseDrag() {
        screenPoint = Input.mousePosition.x;

        myRot.y += RotationSpeed * Input.GetAxis("Mouse X") * Time.deltaTime;

        offset = screenPoint;
        lastTouch = Time.time;
    }

    void Update() {
        // myRot is applied as a rotation each frame: with no recent drag, y is set to the steady
        // auto rate; otherwise the drag speed fades toward zero at RotationDamp.
        if (lastTouch + AutoRotateWait < Time.time)
            myRot.y = (AutoRotateSpeed) * Time.deltaTime;
        else  
            myRot = Vector2.Lerp(myRot, Vector2.zero, RotationDamp * Time.deltaTime);
        
        SpawnPoint.transform.Rotate(myRot);
    }

    public void ChangePreview(GameObject obj) {
        if (rotatedObject)
            Destroy(rotatedObject);

        if (obj == null) obj = FallBackRotatePreview;
        rotatedObject = GameObject.Instantiate(obj);
        // Parenting with worldPositionStays false puts the copy in SpawnPoint's local frame, and
        // it then sits at its origin.
        rotatedObject.transform.SetParent(SpawnPoint, false);
        rotatedObject.transform.localPosition = Vector3.zero;
    }

    public void ReturnToMainMenu() {
        Delegator.I.ReturnFromGarage();
    }
}
