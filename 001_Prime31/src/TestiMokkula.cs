/*
 * A debug GUI with two large buttons. One loads each test car and logs failures; the other sends
 * the cars as BaseData through the delegator.
 */
using UnityEngine;
using System.Collections.Generic;

//
// A class to test functionality
//
public class TestiMokkula : MonoBehaviour 
{
	public List<CarData> TestCarData;
	public PlayerData TestPlayerData;

	//
	// Called when the game does GUI calls
	//
	void OnGUI() 
	{
		if( GUILayout.Button( "Load Test", GUILayout.Width( 250 ), GUILayout.Height( 250 ) ) )
		{
			foreach( CarData c in TestCarData )
			{
				if( false == c.Load() )
				{
					Debug.Log( "Unable to load. " + c.ToString() );
				}
			}
		}

		if( GUILayout.Button( "Version check", GUILayout.Width( 250 ), GUILayout.Height( 250 ) ) )
		{
			List<BaseData> dataToSend = new List<BaseData>();
			// The cars are copied into a BaseData list because a List<CarData> cannot be passed
			// where a List<BaseData> is expected.
			dataToSend.AddRange( TestCarData.ToArray() );

			Delegator.I.TrySendData( dataToSend );
		}

		GUI.color = Color.black;
	}

}
