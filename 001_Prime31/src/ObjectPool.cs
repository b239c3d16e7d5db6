using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
		
		private static ObjectPool _i;
		

		//Each Unity Object in the Pool represents:
		// The original GameObject as a Key
		// Each instance of that GameObject as a value in a List
		private static Dictionary<GameObject,List<GameObject>> objectPool;

		[Header("Inactive pooled objects. if(Persist = true)")]
		public Transform Pool;

		void Awake ()
		{
				// Rebuilt on every Awake, so a second pool instance drops all groups tracked so
				// far.
				objectPool = new Dictionary <GameObject,List<GameObject>> ();
				// The last pool to wake becomes the one whose Pool transform receives disabled
				// persistent copies.
				_i = this;
		}



		/// <summary>
		/// Removes the group of pooled objects by original prefab and destroys instances
		/// </summary>
		/// <param name="original">Original.</param>
		public static void RemoveAndDestroyByOriginal (GameObject original)
		{
				if(objectPool.ContainsKey(original))	
				{
						// Copies already destroyed compare equal to null in Unity, so they are
						// skipped rather than destroyed twice.
						objectPool[original].ForEach(o=>{	if(o)	Destroy (o); });
						objectPool.Remove(original);
				}
		}


		/// <summary>
		/// Empties the object pool. Destroys all objects
		/// </summary>
		public static void EmptyAndDestroyObjectPool ()
		{
				foreach (KeyValuePair<GameObject, List<GameObject>> pair in objectPool) {
						pair.Value.ForEach (o => {	if(o)	Destroy (o);});
				}
				// A new dictionary is assigned instead of clearing, because destroy callbacks may
				// still look up keys later.
				objectPool = new Dictionary <GameObject,List<GameObject>> ();
		}


		/// <summary>
		/// Cleans all null gameObjects stored in Object Pool.
		/// </summary>
		public static void CleanNullObjects ()
		{
				foreach (var pair in objectPool) {
						pair.Value.RemoveAll (o => o == null);
				}
		}



		/// <summary>
		/// Creates the object if it doesn't exist in the pool
		/// </summary>
		/// <returns>The or create object.</returns>
		/// <param name="original">Original.</param>
		public static GameObject ReuseOrCreateObject (GameObject original)
		{
				if (!objectPool.ContainsKey (original)) {
						objectPool.Add (original, new List<GameObject> ());
				}

				// Drops destroyed copies from every group, not just this one, before searching for
				// a free copy.
				CleanNullObjects ();

				// Only copies inactive themselves count as free; a copy under an inactive parent
				// but active itself is treated as in use.
				GameObject thisOneFree = objectPool [original].Find (o => o && !o.activeSelf);



				if (!thisOneFree) {
						
						thisOneFree = (GameObject)Object.Instantiate (original);

						// The component must be wired before the copy enters the list, so its
						// destroy event can remove it again.
						checkForComponent (original, thisOneFree);

						
						objectPool [original].Add (thisOneFree);
						Debug.Log ("Created object");

				}

				thisOneFree.SetActive (true);

				return thisOneFree;
		}

		/// <summary>
		/// This component assures persistence and optional resource memory management for pooled objects
		/// </summary>
		/// <param name="original">Original.</param>
		/// <param name="pooledObject">Pooled object.</param>
		static void checkForComponent (GameObject original, GameObject pooledObject)
		{
				ObjectPoolEvents opm = pooledObject.GetComponent <ObjectPoolEvents> ();
				if (!opm) {
						opm = pooledObject.AddComponent <ObjectPoolEvents> ();
				} 

				// The disable hook is subscribed only when persistence is set at creation;
				// changing the flag later has no effect on this copy.
				if (opm.PersistThroughScenes) {
						opm.OnDisableEvent += onPooledObjectDisabled;
				} 
				opm.OnDestroyEvent += onPooledObjectDestroyed;
				opm.OriginalObject = original;
		}

		/// <summary>
		/// Raises the pooled object destroyed event.
		/// Removes references to our Pooled Object from the Dictionary for Garbage Collection.
		/// This code is triggered after an objects on destroy() by a component in our MonoBehaviour
		/// </summary>
		/// <param name="original">Original.</param>
		/// <param name="pooled">Pooled.</param>
		static void onPooledObjectDestroyed (GameObject original, GameObject pooled)
		{
				Debug.Log ("On Destroy called for " + pooled.name);
				if (objectPool.ContainsKey (original)) {
						objectPool [original].Remove (pooled);
				} 
				
				
		}

		/// <summary>
		/// Raises the pooled object disabled event.
		/// Assures pooled Objects always sit inactive under the Pool reference in the container.
		/// Pooled objects can easily be redistributed into specific scene hierarchies by assigning different 
		/// Pool transforms at any time
		/// This code is triggered from Disable() in our Monobehaviour
		/// </summary>
		/// <param name="pooled">Pooled.</param>
		static void onPooledObjectDisabled (GameObject pooled)
		{
				Debug.Log ("On Disable called for " + pooled.name);
				// Outside play mode the copy is left where it is.
				if(Application.isPlaying)
				{
						if (pooled.activeSelf) {
								pooled.SetActive (false);
						} 
						
						// Passing false keeps the local transform values instead of preserving the
						// world position.
						pooled.transform.SetParent(_i.Pool,false); 
				}
				
		}
}
