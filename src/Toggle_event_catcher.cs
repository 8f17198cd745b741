/*
 * Plays the assigned button sound on click; only IPointerClickHandler is declared, so the event
 * system routes clicks alone here, and the other handlers just log if called.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Toggle_event_catcher : MonoBehaviour, IPointerClickHandler {
	public AudioSource buttonAudioSource;

	public void OnPointerEnter(PointerEventData evd)
	{
		Debug.Log("OnPointerEnter");
	}
	
	public void OnPointerExit(PointerEventData evd)
	{
		Debug.Log("OnPointerExit");
	}
	
	public void OnPointerClick(PointerEventData evd)
	{
		buttonAudioSource.Play();
	}

	public void OnPointerDown(PointerEventData evd)
	{
		Debug.Log("OnPointerDown");
	}
	
	public void OnPointerUp(PointerEventData evd)
	{
		Debug.Log("OnPointerUp");
	}
	
	public void OnSelect(BaseEventData evd)
	{
		Debug.Log("OnSelect");
	}	
}
