/*
 * Spawns rows of obstacles and coins ahead of a boat along the z axis and recycles rows once the
 * boat has passed them. Setup copies the distance curves and level sizes from a BoatScene, creates
 * the row and pool lists, and pregenerates rows up to SpawnOffset ahead of the boat. Go then
 * starts a coroutine that, each frame, moves coins into CoinPool, adds a row when the next row
 * position comes within SpawnOffset of the boat, and retires the oldest passed row into Poll.
 * ReuseOrCreate draws on Poll before it instantiates anything. Setup must run before Go, because
 * Setup assigns the boat and the lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoatObstManager : MonoBehaviour
{

    /// <summary>
    /// Static access to the instance; Awake assigns it, so the most recently awakened manager wins.
    /// </summary>
    public static BoatObstManager Get { get; set; }

    [Header("Obstacles")]
    public List<BoatObstacle> Prefabs;

    [Header("Bonus Coin")]
    public BoatObstacle CoinPrefab;

    /// <summary>
    /// Coins waiting to be placed. The coroutine adds to it, and the next SpawnLine consumes it and
    /// resets it to zero.
    /// </summary>
    public int CoinPool { get; set; }

    /// <summary>
    /// Deactivated obstacles from retired rows. ReuseOrCreate takes instances from here before
    /// instantiating new ones.
    /// </summary>
    public List<BoatObstacle> Poll { get; set; }

    public float SpawnOffset { get; set; }

    public float SpawnWidthOffset { get; set; }

    public float Width { get; set; }

    public float RaceDistance { get; set; } // Distance of the level

    public AnimationCurve LineRate { get; set; } // Distancebetween every line

    public AnimationCurve SpawnRate { get; set; } // Amount of obstacles per distance

    public AnimationCurve CoinInterval { get; set; } // The distance inbetween coin spawns

    public AnimationCurve CoinRate { get; set; } // The amount of coins per spawn

    /// <summary>
    /// Boat z position at which the next batch of coins is added to CoinPool.
    /// </summary>
    private float nextCoinSpawn;

    [Header("Wicked voodoo")]
    private List<SpawnLine> lines;
    public float SpawnMinimumApart;
    public float SpawnZpositionDelta;
    private float minApart;
    private Toybota boat;
    /// <summary>
    /// z position where the next row is due; each spawned row advances it through LineRate.
    /// </summary>
    private float lastPos;

    /// <summary>
    /// A row is retired once the boat's z is more than this far past the row's ZPoint.
    /// </summary>
    public float DespawnOffset = 7.5f;

    private void Awake()
    {
        Get = this;
        // Half the minimum gap is kept as a margin at each edge of every slot. Objects in adjacent
        // slots are then at least SpawnMinimumApart apart in x, before the z jitter is added.
        minApart = SpawnMinimumApart / 2;
        CoinPool = 0;
    }

    public void Setup(BoatScene bs)
    {
        LineRate = bs.Data.LineRateByDistance;
        SpawnRate = bs.Data.SpawnRateByDistance;
        CoinRate = bs.Data.CoinRateByDistance;
        CoinInterval = bs.Data.CoinInterval;

        Width = bs.LevelWidth;
        SpawnOffset = bs.SpawnOffset;
        SpawnWidthOffset = bs.SpawnWidthOffset;
        boat = bs.GetBoat;

        lines = new List<SpawnLine>();
        Poll = new List<BoatObstacle>();

        // Pregenerate reads the boat's position, so without a boat nothing is generated and the
        // coroutine would have no boat to follow.
        if (boat)
        {
            Pregenerate();
        }
        else
        {
            Debug.LogError("No boat assigned, something is going horribly wrong!");
        }
    }

    public void Go()
    {
        StartCoroutine(ObstacleManager());
    }

    public void Pregenerate()
    {
        // The first coin batch comes one CoinInterval step past the boat's starting z.
        nextCoinSpawn = GetDistanceValue(boat.transform.position.z, CoinInterval);
        lastPos = boat.transform.position.z + GetDistanceValue(boat.transform.position.z, LineRate);

        // The loop is capped at 500 rows. Each step already advances lastPos by at least 1, but a
        // very large SpawnOffset could otherwise create many rows at once.
        int FailSafe = 500;
        int i = 0;

        while (lastPos < boat.transform.position.z + SpawnOffset && i < FailSafe)
        {
            Spawn(GetDistanceAmount(lastPos, SpawnRate), boat.transform.position + Vector3.forward * lastPos);
            lastPos = GetDistanceValue(lastPos, LineRate);
            i++;
        }

        if (i >= FailSafe)
            Debug.LogError("Fail safe triggered in while loop, go eat a donger >:| T: Dev");

    }

    public void Spawn(int objAmount, Vector3 centerP)
    {
        lines.Add(new SpawnLine(objAmount, Width, centerP, this, minApart, SpawnZpositionDelta, boat.transform));
    }

    public System.Collections.IEnumerator ObstacleManager()
    {
        while (true)
        {
            // At most one coin batch is added per frame, even if the boat skipped several
            // intervals.
            if (nextCoinSpawn < boat.transform.position.z)
            {
                CoinPool += GetDistanceAmount(nextCoinSpawn, CoinRate);
                nextCoinSpawn = GetDistanceValue(nextCoinSpawn, CoinInterval);
            }

            // At most one row is spawned per frame. It is placed at the boat position plus
            // SpawnOffset rather than at lastPos.
            if (lastPos < boat.transform.position.z + SpawnOffset)
            {
                Spawn(GetDistanceAmount(lastPos, SpawnRate), boat.transform.position + Vector3.forward * SpawnOffset);
                lastPos = GetDistanceValue(lastPos, LineRate);
            }

            if (0 < lines.Count)
            {
                // Only the oldest row is tested, so at most one row is retired per frame.
                if (boat.transform.position.z > lines[0].ZPoint + DespawnOffset)
                {
                    Poll.AddRange(lines[0].GetObjectsForReuse());
                    lines.RemoveAt(0);
                }
            }

            // Yielding a value waits one frame before the next pass.
            yield return true;
        }
    }

    /// <summary>
    /// Returns the next position as the current position plus the curve's value there, floored at 1
    /// so positions always advance. Example: if the curve gives 0.3 at 20, the result is 21; if it
    /// gives 4, the result is 24.
    /// </summary>
    public float GetDistanceValue(float lastPos, AnimationCurve curve)
    {
        float value = lastPos + Mathf.Max(curve.Evaluate(lastPos), 1);
        return value;
    }

    /// <summary>
    /// Rounds the curve value at the position to the nearest integer and clamps negatives to 0.
    /// Example: 2.6 gives 3, and -1 gives 0.
    /// </summary>
    public int GetDistanceAmount(float oPos, AnimationCurve curve)
    {
        return Mathf.Max(Mathf.RoundToInt(curve.Evaluate(oPos)), 0);
    }

    /// <summary>
    /// Matches pooled objects by exact runtime component type, not by prefab. Two prefabs that
    /// share a component class are therefore interchangeable. A match is removed from Poll and
    /// returned; otherwise a fresh clone of refType is returned.
    /// </summary>
    public BoatObstacle ReuseOrCreate(BoatObstacle refType)
    {
        BoatObstacle obstacle = null;

        foreach (BoatObstacle o in Poll)
        {
            if (o.GetType() == refType.GetType())
            {
                obstacle = o;
                break;
            }
        }

        if (obstacle)
        {
            Poll.Remove(obstacle);
        }
        else
        {
            obstacle = Instantiate(refType);
        }

        return obstacle;
    }

    /// <summary>
    /// One row of objects across the level at a single z, together with the z used to decide when
    /// it is retired.
    /// </summary>
    public struct SpawnLine
    {
        private BoatObstacle[] objects;
        /// <summary>
        /// Farthest-forward z of any object in the row. It starts at the row centre and grows with
        /// the z jitter.
        /// </summary>
        public float ZPoint;

        public SpawnLine(int count, float width, Vector3 center, BoatObstManager manager, float minApart, float SpawnZDelta, Transform visualTarget = null)
        {
            ZPoint = center.z;

            // Pending coins are added on top of the obstacle count, so each coin takes its own
            // slot.
            count += manager.CoinPool;
            objects = new BoatObstacle[count];
            float apWidth = width - manager.SpawnWidthOffset * 2;
            // Each object gets an equal slot of the usable width. Example: width 10 with
            // SpawnWidthOffset 1 gives apWidth 8; with count 4, sWidth is 2.
            float sWidth = apWidth / count;

            int unsetCount = count;

            // Puts each pending coin into a random free slot. rindex picks among the unsetCount
            // free slots, and the inner walk skips occupied slots to find the rindex-th free one.
            // Example: slots [empty, coin, empty, empty] with rindex 1 lands on index 2.
            for (int c = 0; c < manager.CoinPool && c < count; c++)
            {
                int rindex = Random.Range(0, unsetCount);
                int counter = 0;

                int setI = 0;

                for (int r = 0; r <= rindex; r++)
                {

                    while (objects[r + counter] != null)
                    {
                        counter++;
                    }

                    setI = r + counter;
                }

                // The coin prefab only marks the slot here; the loop below replaces it with a
                // pooled or new coin instance.
                objects[setI] = manager.CoinPrefab;

                unsetCount--;
            }
            // The pool is cleared so these coins appear in only this row.
            manager.CoinPool = 0;

            for (int i = 0; i < count; i++)
            {
                // Random.Range with floats can return its maximum, so the tiny subtraction keeps
                // the floored index below Prefabs.Count.
                int pick = Mathf.FloorToInt(Random.Range(0, manager.Prefabs.Count - 0.00001f));
                float x = i;

                // Empty slots get a random obstacle, and marked slots get a coin.
                if (objects[i] == null)
                    objects[i] = manager.ReuseOrCreate(manager.Prefabs[pick]);
                else
                    objects[i] = manager.ReuseOrCreate(manager.CoinPrefab);


                if (!objects[i])
                {
                    Debug.LogError("This shouldn't happen. Object was null.");
                }
                else
                {
                    objects[i].transform.SetParent(manager.transform);
                    objects[i].Enable();
                    // Hands the boat's transform to any component that defines SetTarget; objects
                    // without one are ignored.
                    objects[i].SendMessage("SetTarget", visualTarget, SendMessageOptions.DontRequireReceiver);
                }

                // Picks x inside slot i, less the margin on both sides, then shifts it so the
                // usable width is centred on 0. Example: apWidth 8, sWidth 2, minApart 0.25 and i
                // = 1 give a range of [2.25, 3.75] - 4, which is [-1.75, -0.25].
                float localx = Random.Range(minApart + (sWidth * x), sWidth * (x + 1) - minApart) - (apWidth / 2);
                Vector3 lvlPosition = new Vector3(localx + manager.transform.position.x, center.y, center.z);

                // Random z offset within plus or minus half of SpawnZDelta.
                lvlPosition.z += Random.Range(-SpawnZDelta / 2, SpawnZDelta / 2);

                // Tracking the farthest z means the row is retired only after the boat passes its
                // most forward object.
                if (ZPoint < lvlPosition.z)
                {
                    ZPoint = lvlPosition.z;
                }

                objects[i].transform.position = lvlPosition;

            }

        }

        /// <summary>
        /// Deactivates every object in the row and returns the array, so the manager can add the
        /// objects to Poll.
        /// </summary>
        public BoatObstacle[] GetObjectsForReuse()
        {
            foreach (BoatObstacle o in objects)
            {
                o.gameObject.SetActive(false);
            }
            return objects;
        }
    }
}
