/*
 * Makes a Button or Toggle use its normal animation trigger for the highlighted state, so
 * highlighting plays no animation of its own. It can also gather the colours of all child graphics
 * on first access, and it gives a grey tone from the toggle's interactable state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonHighlight : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    Toggle toggle;

    bool previousInteractable;
    /// <summary>
    /// Built on the first read: child graphics are gathered once, and their colours at that moment
    /// are stored in deselectColor, index for index.
    /// </summary>
    protected Graphic[] Graphics
    {
        get
        {
            if (m_graphics == null)
            {
                m_graphics = gameObject.transform.GetComponentsInChildren<Graphic>();
                deselectColor = new Color[m_graphics.Length];
                int index = 0;
                foreach(var x in m_graphics)
                {
                    deselectColor[index++] = x.color;
                }
            }
            return m_graphics;
        }
    }
    Graphic[] m_graphics;

    Color[] deselectColor;

	// Use this for initialization
	void Start () 
    {
        Button button = GetComponent<Button>();

        toggle = GetComponent<Toggle>();
        if (button)
        {
            // Button is checked first, so an object that has both components changes only its
            // Button.
            button.animationTriggers.highlightedTrigger = button.animationTriggers.normalTrigger;
        }
        else if (toggle)
        {
            toggle.animationTriggers.highlightedTrigger = toggle.animationTriggers.normalTrigger;
        }
	}

    public void OnSelect(BaseEventData eventData)
    {
    }

    public void OnDeselect(BaseEventData eventData)
    {
    }

    Color CurrentStageColor()
    {
        // Interactable gives opaque mid grey; otherwise a darker grey at 0.4 alpha.
        if(toggle.interactable)
        {
            return new Color(0.65f, 0.65f, 0.65f);
        }
        else
        {
            return new Color(0.4f, 0.4f, 0.4f, 0.4f);
        }
    }
}
