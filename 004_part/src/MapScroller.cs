/*
 * Controls the level map scene as a singleton that owns the map camera and vertical drag
 * scrolling. Awake registers the instance, resets the game state to Init and hooks RedrawMap into
 * Delegator; RedrawMap broadcasts CheckStates to child objects, and OnDestroy unhooks it. Start
 * records the camera's base placement and calls ReposCameraZ to fit the view to the screen aspect,
 * then destroys the scroller if a race is running. Update enables the camera only in Map state. A
 * mouse press over the collider starts a coroutine that moves ScrolledObject along z until
 * release.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class MapScroller : MonoBehaviour
{
    public Camera MapCamera;
    public Texture2D[] StarIcons;
    public Transform ScrolledObject;
    public float ScrollSpeed;
    public float MaxScrollDistance;
    private Game g;
    private Vector3 screenPoint;
    private Vector3 offset;
    private Vector3 orgPos;
    public bool DragMap;
    public Vector2 DefaultResolution;
    private float defCamDist;
    private Vector3 defCamPos;
    public Vector3 MinZViewPos;
    [NonSerialized]
    public static MapScroller instance;
    public MapScroller()
    {
        this.ScrollSpeed = 2f;
        this.MaxScrollDistance = 14f;
    }
    public virtual void Awake()
    {
        // The reference is assigned only when it is empty or points at a destroyed object, so a
        // second live MapScroller leaves the first in place.
        if (!instance)
        {
            instance = this;
        }
        Delegator.I.TrySetHighlight(false);
        Game.I.loadState = 0;
        Game.I.state = GameStates.Init;
        Delegator.I.GameStateChanged();
        Delegator.I.OnMapRedraw = new Delegator.Action(((MapScroller)this).RedrawMap);
    }
    public virtual void OnDestroy()
    {
        Delegator.I.OnMapRedraw = null;
    }
    public virtual void Start()
    {
        this.g = Game.I;
        this.orgPos = this.ScrolledObject.localPosition;
        if (!this.MapCamera)
        {
            this.MapCamera = ((Camera)(Camera)GameObject.Find("MapCamera").GetComponent(typeof(Camera)));
        }
        if (!this.MapCamera)
        {
            Debug.Log("No MapCamera defined in MapScroller and can't find MapCamera in scene.");
        }
        else
        {
            // a is the angle between the camera's forward and world forward, in radians, and b its
            // height. b / sin(a) is then the distance along the view ray down to y = 0; for
            // example, height 10 at 30 degrees gives 20.
            float a = Vector3.Angle(((Component)this.MapCamera).transform.forward, Vector3.forward) * 0.01745329f;
            float b = ((Component)this.MapCamera).transform.position.y;
            this.defCamDist = b / Mathf.Sin(a);
            this.defCamPos = ((Component)this.MapCamera).transform.position;
        }
        this.ReposCameraZ();
        if (Game.I.state == GameStates.Race)
        {
            UnityEngine.Object.Destroy(this.gameObject);
        }
    }
    public virtual void Update()
    {
        if (this.g.state == GameStates.Map)
        {
            if (!((Behaviour)this.MapCamera).enabled)
            {
                ((Behaviour)this.MapCamera).enabled = true;
            }
        }
        else
        {
            if (((Behaviour)this.MapCamera).enabled)
            {
                ((Behaviour)this.MapCamera).enabled = false;
            }
        }
    }
    public virtual void ReposCameraZ()
    {
        ((Component)this.MapCamera).transform.position = this.defCamPos;
        ((Component)this.MapCamera).transform.position = ((Component)this.MapCamera).transform.position -(((Component)this.MapCamera).transform.forward * (this.defCamDist * (1f / this.MapCamera.aspect)) - ((Component)this.MapCamera).transform.forward * this.defCamDist);
        // b is the angle from straight down to the bottom edge of the view. c sets the camera z so
        // that this edge meets y = 0 exactly at MinZViewPos.z.
        float b = Vector3.Angle(((Component)this.MapCamera).transform.forward, Vector3.down) - this.MapCamera.fieldOfView / 2f;
        float c = this.MinZViewPos.z - ((Component)this.MapCamera).transform.position.y * Mathf.Tan(b * 0.01745329f);
        float f = c;
        Vector3 h = ((Component)this.MapCamera).transform.position;
        float m;
        h.z = m = f;
        Vector3 o;
        ((Component)this.MapCamera).transform.position = o = h;
    }
    public virtual void OnMouseOver()
    {
        if (Input.GetMouseButton(0))
        {
            if (!this.DragMap)
            {
                this.offset = new Vector3(0, Input.mousePosition.y, ((float)0));
                this.DragMap = true;
                this.StartCoroutine(this.DraggingMap());
            }
        }
    }
    public virtual IEnumerator DraggingMap()
    {
        // Skipping the press frame means the first comparison uses a later mouse position against
        // the offset captured in OnMouseOver.
        yield return null;
        while (this.DragMap)
        {
            Vector3 curScreenPoint = new Vector3(0, Input.mousePosition.y, ((float)0));
            // Movement is the vertical mouse change in pixels times ScrollSpeed times frame time,
            // applied along the object's own z axis.
            this.ScrolledObject.Translate(new Vector3(((float)0), ((float)0), (curScreenPoint.y - this.offset.y) * (this.ScrollSpeed * Time.deltaTime)));
            // Clamps z to the range orgPos.z - MaxScrollDistance to orgPos.z; with defaults and a
            // start at 0 it stays within -14 to 0. Either clamp also resets x and y to orgPos.
            if (!(this.ScrolledObject.localPosition.z <= this.orgPos.z))
            {
                this.ScrolledObject.localPosition = this.orgPos;
            }
            if (!(this.ScrolledObject.localPosition.z >= this.orgPos.z - this.MaxScrollDistance))
            {
                this.ScrolledObject.localPosition = new Vector3(this.orgPos.x, this.orgPos.y, this.orgPos.z - this.MaxScrollDistance);
            }
            this.offset = curScreenPoint;
            Debug.Log("DraggingMap");
            if (!Input.GetMouseButton(0))
            {
                // ResetInputAxes zeroes all input axes and buttons for a frame as dragging ends on
                // release.
                Input.ResetInputAxes();
                this.DragMap = false;
            }
            yield return null;
        }
    }
    public virtual void RedrawMap()
    {
        ((Component)this.gameObject).BroadcastMessage("CheckStates", SendMessageOptions.DontRequireReceiver);
    }
    public virtual void Main()
    {
    }
}
