/*
 * Back handler that is valid only while no full-screen UI is shown.
 */
using UnityEngine;
using UnityEngine.Events;

public class BackPauseMenu : BackOverrider, IBackOverriderDisabled
{
	
	public UnityEvent OnActiveEvent;
	public UnityEvent OnInactiveEvent;
	

	public override bool IsValid()
	{
		return !UIHelper.I.IsFullScreenUI;
	}

	public override void OnGoBack()
	{
		// If the object is active but OnActiveEvent is null, OnInactiveEvent is invoked instead.
		if(this.gameObject.activeSelf && OnActiveEvent != null)
		{
			OnActiveEvent.Invoke();
		}
		else if(OnInactiveEvent != null)
		{
			OnInactiveEvent.Invoke();
		}
	}
}
