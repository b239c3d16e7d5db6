/*
 * Answers data sends raised through the delegator from an inspector-set car list. Each item's ID
 * is matched to a car, and that car's JSON, or an empty string, goes to the item's SaveAndLoad.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is a temporary class to mimic the server
/// </summary>
public class ServerHandler : MonoBehaviour 
{
	public List<CarData> FakeCarData = new List<CarData>();
	
	// Use this for initialization
	void Start () 
	{
		// The subscription lasts from Start to OnDestroy, and Delegator.I must exist at both
		// points.
		Delegator.I.OnSendData += RecieveData;
	}

	
	void OnDestroy()
	{
		Delegator.I.OnSendData -= RecieveData;
	}

	public void RecieveData( List<BaseData> data )
	{
		foreach( BaseData d in data )
		{
			var dataFromServer = RecieveDataFromServer( d.ID);
			d.SaveAndLoad( dataFromServer );
		}
	}

	public bool ObjectVersionCheck( string id, string version )
	{
		var data = FakeCarData.Find( o => o.ID == id);

		return data == null && false;
	}

	public string RecieveDataFromServer( string id )
	{
		var data = FakeCarData.Find( o => o.ID == id );

		if( data == null )
		{
			return string.Empty;
		}
		// JsonUtility serializes the matching CarData's serializable fields.
		return JsonUtility.ToJson( data );
	}
}
