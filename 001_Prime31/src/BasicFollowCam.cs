/*
 * Moves and turns a camera after a target, in LateUpdate or FixedUpdate as UpdateMode selects. The
 * goal position is the target position plus FollowOffset, rotated into the target's local space
 * unless FixedPosition is set, and the camera either snaps there or lerps toward it. An
 * acceleration event adds a stretch that pulls the offset back along z and decays, also lowering
 * the lerp rate while it lasts. Rotation either lerps toward a point offset from the target or
 * copies the target's rotation, and an optional shaker is updated after each follow step.
 */
using UnityEngine;
/// <summary>
/// Update callbacks also run in the editor, so the camera keeps tracking the target outside play
/// mode.
/// </summary>
[ExecuteInEditMode]
public class BasicFollowCam : MonoBehaviour
{
    public enum UPDATEMODE
    {
        FIXEDUPDATE,
        LATEUPDATE
    }

    public UPDATEMODE UpdateMode = UPDATEMODE.LATEUPDATE;
    public bool FixedPosition = false;
    public bool SmoothDampRotate = true;
    public float SmoothDamp = 10;
    public Transform PositionTarget = null;
    public Vector3 FollowOffset;
    public float FollowSmooth = 15f;
    public Vector3 LookAtTargetOffset = Vector3.zero;

    Vector3 tLastFramePos = Vector3.zero;

    public CameraShaker CameraShake;

    public float stretchOnAcceleration = 0.5f;
    float stretch;
    float valCount;

    Vector3 tmpFollowOffset;

    void Start()
    {
        DunsfoldScene.Accelerate += stretchIt;
    }

    void OnDestroy()
    {
        // Pairs the subscription made in Start so the static event keeps no handler for a
        // destroyed camera.
        DunsfoldScene.Accelerate -= stretchIt;
    }

    public Vector3 GetOffset()
    {
        return LookAtTargetOffset;
    }

    public void SetOffset(Vector3 v)
    {
        LookAtTargetOffset = v;
    }


    void LateUpdate()
    {
        if (UpdateMode == UPDATEMODE.LATEUPDATE)
        {
            Follow(Time.deltaTime);
        }
    }
    void FixedUpdate()
    {
        if (UpdateMode == UPDATEMODE.FIXEDUPDATE)
        {
            Follow(Time.fixedDeltaTime);
        }
    }
    void Follow(float delta)
    {
        if (!PositionTarget)
            return;

        if (PositionTarget)
        {
            // Stretch starts at stretchOnAcceleration * val and drops by val *
            // stretchOnAcceleration per second, so for positive values it lasts about one second;
            // e.g. 0.5 and val 2 give stretch 1 falling by 1 per second.
            if (stretch > 0)
            {
                tmpFollowOffset = new Vector3(FollowOffset.x, FollowOffset.y, FollowOffset.z - stretch);
                stretch -= valCount * stretchOnAcceleration * delta;
            }
            else
            {
                tmpFollowOffset = FollowOffset;
            }

            if (UpdateMode == UPDATEMODE.FIXEDUPDATE)
            {
                // In fixed mode the target's movement since the previous step is added, so the
                // goal leads the target by one step of motion.
                Vector3 diff = PositionTarget.position - tLastFramePos;
                // FollowSmooth 0 snaps to the goal. Vector3.Lerp clamps its factor, so with
                // FollowSmooth 15 and stretch 1 the factor (15 - 20) * delta is negative and the
                // camera holds still until the stretch falls below 0.75.
                if (FollowSmooth == 0)
                    transform.position = PositionTarget.position + (!FixedPosition ? PositionTarget.TransformDirection(tmpFollowOffset) : tmpFollowOffset) + diff;
                else
                    transform.position = Vector3.Lerp(transform.position,
                                                           PositionTarget.position + (!FixedPosition ? PositionTarget.TransformDirection(tmpFollowOffset) : tmpFollowOffset) + diff,
                                                           (FollowSmooth - (stretch * 20)) * delta);

            }
            else
            {
                if (FollowSmooth == 0)
                    transform.position = PositionTarget.position + (!FixedPosition ? PositionTarget.TransformDirection(tmpFollowOffset) : tmpFollowOffset);
                else
                    transform.position = Vector3.Lerp(transform.position,
                                                           PositionTarget.position + (!FixedPosition ? PositionTarget.TransformDirection(tmpFollowOffset) : tmpFollowOffset),
                                                           (FollowSmooth - (stretch * 20)) * delta);
            }

            if (SmoothDampRotate)
            {
                Vector3 tLookAtPoint = PositionTarget.position + PositionTarget.TransformDirection(LookAtTargetOffset);
                Vector3 tDir = (tLookAtPoint - transform.position).normalized;
                Debug.DrawRay(transform.position, tDir, Color.red);
                Quaternion tq = Quaternion.LookRotation(tDir);
                // Quaternion.Lerp clamps its factor, so SmoothDamp * delta of 1 or more turns
                // fully to the look direction in one step.
                transform.rotation = Quaternion.Lerp(transform.rotation, tq, SmoothDamp * delta);
            }
            else
            {
                transform.rotation = PositionTarget.transform.rotation;
            }
            // Kept for the next fixed step's movement offset; it is updated in either mode.
            tLastFramePos = PositionTarget.position;
        }
        if (CameraShake != null)
        {
            CameraShake.ShakeUpdate();
        }
    }

    void stretchIt(float val)
    {
        valCount = val;
        stretch = stretchOnAcceleration * val;

    }


    void OnDrawGizmos()
    {

        if (!PositionTarget)
            return;

        Gizmos.color = Color.green;
        Gizmos.DrawSphere(PositionTarget.position, 0.1f);
    }
}
