/*
 * Back handler that invokes a UnityEvent and registers with BackController while enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class BackUIElement : BackOverrider
{
	public UnityEvent OnGoBackEvent;

	public bool CheckFullScreen = true;
	
	public override bool IsValid()
	{
		// When CheckFullScreen is false it is always valid; when true, only while full-screen UI
		// is shown.
		return !CheckFullScreen || UIHelper.I.IsFullScreenUI;
	}

	public override void OnGoBack()
	{
		if(OnGoBackEvent != null)
			OnGoBackEvent.Invoke();
	}

	void OnEnable ()
	{
		BackController.Controller = this;
	}

	void OnDisable ()
	{
		BackController.RemoveBackOverrider(this);
	}

}
