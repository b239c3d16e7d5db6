/*
 * Shows race progress as a fill bar plus one marker per car along a distance bar. SetCarPositions,
 * fired by ShowRaceDistanceValues, rebuilds the marker clones when the car count changes and
 * stores the wanted positions, read as fractions from 0 to 1. Update eases each car toward its
 * wanted position and derives the bar fill from car 0. Index 0 is the player's marker and later
 * indices are rivals, across position, speed and marker lists that must stay the same length.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MeterDistanceToGo : MonoBehaviour
{
    public float meterBarMovementTime = 0.2f;
    public float meterBarMovementSpeedMax = 100.0f;
    public RectTransform meterBar;
    private Image meterBarImage;
    private float barSpeed;
    private int meterNumberOfCars;

    private List<float> meterCarPositionsTarget;
    private List<float> meterCarPositionsTargetWanted;
    public GameObject DistanceBarImage;
    public Image PlayerCarPositionImage;
    public Image[] RivalCarPostionImages;
    private List<GameObject> meterCarPositionImages;
    private float barWidth;
    private float carPositionMovementSpeed;
    private List<float> carPositionMovementSpeeds;

    private float barPositionTarget;
    private float barPositionTargetWanted;
    private float barPositionDebugKeyDelta;
    private float carPositionMovementTime = 0.2f;
    private float carPositionMovementSpeedMax = 100.0f;

    private void OnEnable()
    {
        Delegator.I.ShowRaceDistanceValues += SetCarPositions;
    }

    private void OnDisable()
    {
        Delegator.I.ShowRaceDistanceValues -= SetCarPositions;
    }

    void Awake()
    {
        meterCarPositionsTarget = new List<float>();
        carPositionMovementSpeeds = new List<float>();
        meterCarPositionImages = new List<GameObject>();

    }

    // Use this for initialization
    void Start()
    {
        // Destroy is deferred until after the current frame's updates, so the rest of Start still
        // runs.
        if (DataMaster.I.CountMovesInsteadOrbs)
        {
            Destroy(gameObject);
        }
        barPositionTarget = 0.0f;
        barPositionTargetWanted = 0.0f;
        barPositionDebugKeyDelta = 10.0f;

        meterBarImage = meterBar.gameObject.GetComponent<Image>();
        meterBarImage.fillAmount = 0.0f;

        // The width may still be zero here; Update retries reading it while it stays zero.
        if (DistanceBarImage != null)
        {
            barWidth = DistanceBarImage.GetComponent<RectTransform>().rect.width;
        }
    }

    // Update is called once per frame
    void Update()
    {


        if (barPositionTargetWanted < 0.0f || barPositionTargetWanted > 100.0f)
        {
            // try to fix downs
            if (barPositionTargetWanted < 50.0f)
            {
                barPositionTargetWanted = 0.0f;// if less that 50, set to 0
            }
            else
            {
                barPositionTargetWanted = 100.0f;// if higher than 50, set to 100
            }
        }

        if (meterNumberOfCars > 0)
        {
            // The fill shows the distance left for car 0: a shown position of 0.3 sets the target
            // to 70.
            SetBarPosition((1.0f - meterCarPositionsTarget[0]) * 100);

            float temp = 0.0f;

            for (int i = 0; i < meterNumberOfCars; i++)
            {
                if (barWidth == 0 && DistanceBarImage != null)
                {
                    barWidth = DistanceBarImage.GetComponent<RectTransform>().rect.width;
                }
                // List elements cannot be passed by ref, so each car's SmoothDamp velocity is
                // copied to a local and written back afterwards.
                temp = carPositionMovementSpeeds[i];
                float temp2 = Mathf.SmoothDamp(meterCarPositionsTarget[i], meterCarPositionsTargetWanted[i], ref temp, carPositionMovementTime, carPositionMovementSpeedMax);
                carPositionMovementSpeeds[i] = temp;
                meterCarPositionsTarget[i] = temp2;
                // Maps 0–1 to -barWidth/2 through +barWidth/2 in the bar's local space, keeping y
                // and z. For example, width 400 and position 0.25 give 100 - 200 = -100.
                if (meterCarPositionImages[i] != null)
                    meterCarPositionImages[i].transform.localPosition = new Vector3(barWidth* meterCarPositionsTarget[i] - (barWidth - (barWidth / 2)), meterCarPositionImages[i].transform.localPosition.y, meterCarPositionImages[i].transform.localPosition.z);
            }

        }

        float temp3;
        temp3 = Mathf.SmoothDamp(barPositionTarget, barPositionTargetWanted, ref barSpeed, meterBarMovementTime, meterBarMovementSpeedMax);
        barPositionTarget = temp3;

        meterBarImage.fillAmount = barPositionTarget / 100.0f;
    }

    void SetBarPosition(float barPositionValueWanted)
    {
        barPositionTargetWanted = Mathf.Clamp(barPositionValueWanted, 0.0f, 100.0f);
    }

    public void SetCarPositions(List<float> carPositionsWanted, bool setCarPositionsInstantly = false, int playerIndex = 0)
    {
        // Markers are rebuilt only when the car count changes; calls with the same count just
        // replace the wanted positions.
        if (meterNumberOfCars != carPositionsWanted.Count)
        {
            // Old clones are destroyed and all parallel lists emptied, then targets and speeds are
            // padded with zeros up to the new count.
            for (int i = meterCarPositionImages.Count - 1; i >= 0; i--)
            {
                Destroy(meterCarPositionImages[i]);
            }
            meterCarPositionsTarget.Clear();
            meterCarPositionImages.Clear();
            carPositionMovementSpeeds.Clear();

            while (meterCarPositionsTarget.Count < carPositionsWanted.Count)
            {
                meterCarPositionsTarget.Add(0.0f);
            }
            while (carPositionMovementSpeeds.Count < carPositionsWanted.Count)
            {
                carPositionMovementSpeeds.Add(0.0f);
            }
            meterCarPositionImages.Clear();

            // The template is activated just for cloning, so the clone starts active, and is then
            // hidden again. A missing player template leaves a null slot, so the indices still
            // line up.
            if (PlayerCarPositionImage != null)
            {
                PlayerCarPositionImage.gameObject.SetActive(true);
                addImageToList(PlayerCarPositionImage.gameObject);
                PlayerCarPositionImage.gameObject.SetActive(false);
            }
            else
            {
                meterCarPositionImages.Add(null);
            }
            // Adds one marker per rival, which is the car count minus one. When there are more
            // rivals than templates, the last template is reused and stays active until after the
            // loop. With no templates, each rival gets a null slot.
            for (int i = 0; i < carPositionsWanted.Count - 1; i++)
            {
                if (RivalCarPostionImages.Length > 0)
                {
                    if (RivalCarPostionImages.Length > i)
                    {
                        RivalCarPostionImages[i].gameObject.SetActive(true);
                        addImageToList(RivalCarPostionImages[i].gameObject);
                        RivalCarPostionImages[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        RivalCarPostionImages[RivalCarPostionImages.Length - 1].gameObject.SetActive(true);
                        addImageToList(RivalCarPostionImages[RivalCarPostionImages.Length - 1].gameObject);
                    }
                }
                else
                {
                    meterCarPositionImages.Add(null);
                }
            }

            if (RivalCarPostionImages.Length > 0)
                RivalCarPostionImages[RivalCarPostionImages.Length - 1].gameObject.SetActive(false);

            // Walking from the end down to index 0 leaves the player's marker as the last sibling,
            // drawn above the rivals; with 3 cars the order ends 2, 1, 0.
            for (int i = meterCarPositionImages.Count - 1; i >= 0; i--)
            {
                if (meterCarPositionImages[i] != null)
                    meterCarPositionImages[i].transform.SetAsLastSibling();
            }

            meterNumberOfCars = carPositionsWanted.Count;
        }

        // Stores the caller's list itself, not a copy, so Update reads any later changes the
        // caller makes to it.
        meterCarPositionsTargetWanted = carPositionsWanted;

        // Skips the easing by copying the wanted positions into the shown ones; the stored
        // velocities are kept.
        if (setCarPositionsInstantly)
        {
            for (int i = 0; i < carPositionsWanted.Count; i++)
            {
                meterCarPositionsTarget[i] = carPositionsWanted[i];
            }
        }

    }

    /// <summary>
    /// Clones a template under DistanceBarImage. Before parenting, the clone has no parent, so
    /// zeroing its world position zeroes its local one. SetParent with worldPositionStays false
    /// keeps that, placing the clone at the bar's origin until Update sets x.
    /// </summary>
    void addImageToList(GameObject org)
    {
        GameObject g = (GameObject)Instantiate(org, DistanceBarImage.transform.position, DistanceBarImage.transform.rotation);
        if (g != null)
        {
            g.transform.position = Vector3.zero;
            g.transform.SetParent(DistanceBarImage.transform, false);
        }
        meterCarPositionImages.Add(g);
    }
}
