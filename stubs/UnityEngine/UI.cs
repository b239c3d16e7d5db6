// Stand-in for Unity's UnityEngine.UI widgets (Graphic, Text, Image, Button, Toggle, Slider, InputField, ScrollRect): value holders whose events fire on change.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
	}

	public class Text : Graphic
	{
		string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		float m_FillAmount = 1f;
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color disabledColor;
	}

	public class Selectable : UIBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		public Transition transition = Transition.ColorTint;
		public ColorBlock colors = new ColorBlock { normalColor = Color.white, disabledColor = new Color(0.784f, 0.784f, 0.784f, 0.502f) };
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public Graphic graphic;
		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;

		public ToggleGroup group
		{
			get { return m_Group; }
			set { if (m_Group != null) m_Group.toggles.Remove(this); m_Group = value; if (value != null) value.Register(this); }
		}

		/// <summary>Turning on a grouped toggle turns the others of its group off; a change fires onValueChanged.</summary>
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				// allowSwitchOff is never read here. Unity refuses to turn off the last toggle
				// that is on in a group that disallows it, while here any toggle can go off.
				if (m_IsOn == value) return;
				m_IsOn = value;
				if (value && m_Group != null) m_Group.TurnOffAllBut(this);
				onValueChanged.Invoke(value);
			}
		}

		protected override void OnEnable() { base.OnEnable(); if (m_Group != null) m_Group.Register(this); }
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		[NonSerialized] internal readonly List<Toggle> toggles = new List<Toggle>();

		internal void Register(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
		internal void TurnOffAllBut(Toggle on) { foreach (var t in toggles.ToArray()) if (t != on && t != null) t.isOn = false; }
		public void SetAllTogglesOff() { TurnOffAllBut(null); }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue = 0f;
		public float maxValue = 1f;
		[SerializeField] float m_Value;

		/// <summary>Clamped to minValue..maxValue; a change fires onValueChanged.</summary>
		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		[SerializeField] string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set { value = value ?? ""; if (value == m_Text) return; m_Text = value; onValueChanged.Invoke(value); }
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public Vector2 velocity;
		Vector2 m_Position = new Vector2(0f, 1f);

		public Vector2 normalizedPosition { get { return m_Position; } set { m_Position = value; } }
		public float verticalNormalizedPosition { get { return m_Position.y; } set { m_Position.y = value; } }

		/// <summary>Inertia: a fling moves the content and slows down until it stops.</summary>
		protected virtual void LateUpdate()
		{
			if (velocity == Vector2.zero) return;
			float dt = Time.unscaledDeltaTime;
			var view = transform as RectTransform;
			if (content != null && view != null)
			{
				Vector2 range = content.rect.size - view.rect.size;
				if (range.x > 0f) m_Position.x -= velocity.x * dt / range.x;
				if (range.y > 0f) m_Position.y -= velocity.y * dt / range.y;
			}
			// The 0.135 is fixed here. Unity uses the decelerationRate field, whose default it
			// equals, and an inertia flag that can stop this motion.
			velocity *= Mathf.Pow(0.135f, dt);
			if (velocity.sqrMagnitude < 1f) velocity = Vector2.zero;
		}
	}
}
