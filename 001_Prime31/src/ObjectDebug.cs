/*
 * Logs each Unity lifecycle callback (Awake, Start, OnEnable, OnDisable, OnDestroy) as an error
 * tagged with the GameObject's name, so the console shows the order they run in.
 */
using UnityEngine;

public class ObjectDebug : MonoBehaviour
{
		
		void Awake ()
		{
				Debug.LogError (gameObject.name + " Awake()");
		}
		
		void Start ()
		{
				
				Debug.LogError (gameObject.name + " Start()");
		}
		
		void OnEnable ()
		{
				Debug.LogError (gameObject.name + " OnEnable()");
		}
		
		void OnDisable ()
		{
				Debug.LogError (gameObject.name + " OnDisable()");
		}
		
		void OnDestroy ()
		{
				Debug.LogError (gameObject.name + " OnDestroy()");
				
		}
}
