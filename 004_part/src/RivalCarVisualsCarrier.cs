/*
 * Carries a rival car: it labels the driver and holds the car model. SetName writes the name to
 * the label and passes it to objects under LisencePlatePoint through SetPlateName.
 * PlaceInstantiatedVisualObject parents a spawned object at the spawn point and copies the spawn
 * point's position and rotation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class RivalCarVisualsCarrier : RivalCarVisualsData
{
    public Text DriverNameText;
    public GameObject SpawnPointObjectInCarrier;
    private bool isNamed;
    public RivalCarVisualsCarrier()
    {
    }
    public override void SetName(string rivalName)
    {
        if (this.DriverNameText != null && !this.isNamed)
        {
            this.DriverNameText.text = rivalName;
            try
            {
                // Only a name that fails integer parsing sets isNamed and locks the label. "42" or
                // null can still be replaced by a later call, but "Rival" cannot.
                System.Convert.ToInt32(rivalName);
            }
            catch (Exception)
            {
                this.isNamed = true;
            }
        }
        ((Component)this.LisencePlatePoint).gameObject.BroadcastMessage("SetPlateName", ((object)rivalName), SendMessageOptions.DontRequireReceiver);
    }
    public override void PlaceInstantiatedVisualObject(GameObject o)
    {
        if (o && this.SpawnPointObjectInCarrier)
        {
            o.transform.position = this.SpawnPointObjectInCarrier.transform.position;
            o.transform.rotation = this.SpawnPointObjectInCarrier.transform.rotation;
            // Setting parent after the pose keeps the world position and rotation just copied from
            // the spawn point.
            o.transform.parent = this.SpawnPointObjectInCarrier.transform;
        }
    }
    public virtual void Main()
    {
    }
}
