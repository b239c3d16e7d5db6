using UnityEngine;

/// <summary>
/// Has no behaviour; the empty methods do nothing.
/// </summary>
public class CarExplossion : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
