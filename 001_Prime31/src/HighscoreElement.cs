/*
 * One row of a highscore list. SetValues stores the entry and rank, colours the player's row and
 * alternates the background by rank. StartScoreRoutine plays the score animation, counts the shown
 * score from the old to the new value, plays the animation back and then redraws the row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HighscoreElement : MonoBehaviour
{
	public struct ObjectDefaultScale
	{
		GameObject ObjectReference;
		Vector3 DefaultScale;

		/// <summary>
		/// Captures the object's scale at construction so SetDefaultScale can restore it.
		/// </summary>
		public ObjectDefaultScale(GameObject objRef)
		{
			ObjectReference = objRef;
			DefaultScale = objRef.transform.localScale;
		}

		public void SetDefaultScale()
		{
			ObjectReference.transform.localScale = DefaultScale;
		}
	}

	bool initialized;
	List<ObjectDefaultScale> objectDefaultScales;

	public Animation ScoreAnimation;

	[Header("References, kepa")]
	public Text Position;
	public Text NameText;
	public Text ScoreText;

	public Highscore ScoreRef { get; set; }

	[Header("Miscellaneous")]
	public Color PlayerColor;
	public List<Graphic> PlayerElements = new List<Graphic>();

	[Header("Localization")]
	public string RankingFormat = "#{0}";
	public Color Defaultcolor = Color.white;
	public Color OddColor = new Color(0, 0, 0, 0.25f);
	public Color EvenColor = new Color(1, 1, 1, 0.25f);

	int pos = -1;

	public float OnValueChangedScale = 1.5f;
	public float ScalingTime = 1.5f;
	public float ScoreChangedTime = 2.0f;

	public string ID { get { return ScoreRef.PlayerID; } }

	private void Awake()
	{
		objectDefaultScales = new List<ObjectDefaultScale>();
		// ScoreText must be assigned, since its scale is read here.
		objectDefaultScales.Add(new ObjectDefaultScale(ScoreText.gameObject));

		initialized = true;
	}

	private void OnDisable()
	{
		if (initialized)
		{
			if (ScoreAnimation)
			{
				// Samples the clip at its start so the score text leaves its animated pose.
				// OnDisable also runs when a parent is deactivated, and the row then deactivates
				// itself too.
				ScoreAnimation.clip.SampleAnimation(ScoreText.gameObject, 0f);
			}

			if (gameObject.activeSelf)
				gameObject.SetActive(false);
		}
	}

	IEnumerator scalingValueChanged(Text refText, float oldValue, float newValue)
	{
		AnimationState animState = null;

		if (ScoreAnimation)
		{
			ScoreAnimation.Play();
			animState = ScoreAnimation[ScoreAnimation.clip.name];
			animState.speed = 1;
		}

		if (animState == null)
		{
			Debug.LogError("I derped with the animations :o(");
			yield break;
		}

		while (animState.normalizedTime < 1f)
		{
			yield return null;
		}

		float endTime = Time.time;
		while (Time.time < endTime + ScoreChangedTime)
		{
			// Linear count-up: with old 100, new 200 and ScoreChangedTime 2, this shows 150 one
			// second after the forward animation ends.
			refText.text = ScoreRef.GetScoreText(Mathf.Lerp(oldValue, newValue, (Time.time - (endTime)) / ScoreChangedTime));
			yield return null;
		}

		refText.text = ScoreRef.GetScoreText(newValue);

		// Jumps to the end and plays the clip backwards to return the score text to its start
		// pose.
		animState.normalizedTime = 1f;
		animState.speed = -1f;
		while (animState.normalizedTime > 0f)
		{
			yield return null;
		}

		UpdateScore();
	}

	public void UpdateScore()
	{
		SetValues(ScoreRef);
	}

	public void StartScoreRoutine(float oldScore, float newScore)
	{
		StartCoroutine(scalingValueChanged(ScoreText, oldScore, newScore));
	}

	public void SetValues(Highscore hs, int ranking)
	{
		pos = ranking;
		updateElement(hs, pos);
	}

	/// <summary>
	/// Reuses the last rank, which stays -1 until the ranked overload has run.
	/// </summary>
	public void SetValues(Highscore hs)
	{
		updateElement(hs, pos);
	}

	void updateElement(Highscore hs, int ranking)
	{
		ScoreRef = hs;
		bool isPlayer = ID == Highscore.LocalPlayerID;
		gameObject.SetActive(true);

		foreach (var textElement in PlayerElements)
		{
			if (textElement)
			{
				if (isPlayer)
				{
					textElement.color = PlayerColor;
				}
				else
				{
					textElement.color = Defaultcolor;
				}

				// Background colour is applied inside this loop, so it changes only when
				// PlayerElements has a live entry; even ranks get EvenColor.
				var bgImage = gameObject.GetComponent<Image>();
				if (bgImage != null)
				{
					bgImage.color = (ranking % 2 == 0) ? EvenColor : OddColor;
				}
			}
		}

		if (Position)
			Position.text = (string.Format(RankingFormat, ranking));

		if (NameText)
			NameText.text = hs.GetPlayerName;

		if (ScoreText)
			ScoreText.text = hs.GetScoreText();
	}
}
