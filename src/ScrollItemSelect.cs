/*
 * Scrolls the list so a selected item comes into view; e.g. an item at x 200 with width 100 is
 * slot 2, and among five siblings the view moves to 2/4 = 0.5.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollItemSelect : MonoBehaviour, ISelectHandler {
	public GameObject scrollView; 
	
	private ScrollRect scrollRect;
	
	private int itemCount;
	private float itemIndex;

	void Awake() 
	{
		scrollRect = scrollView.GetComponent<ScrollRect>();
		
		// Minus button
		itemCount = transform.parent.childCount - 1;
		itemIndex = transform.localPosition.x / GetComponent<RectTransform>().sizeDelta.x;
	}
	
	public void OnSelect(BaseEventData eventData) 
	{
		scrollRect.horizontalNormalizedPosition = itemIndex / itemCount;
	}
}
