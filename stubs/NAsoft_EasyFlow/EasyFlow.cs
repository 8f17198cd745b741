// Stand-in for NAsoft EasyFlow (a cover-flow list): covers in order, the current one, and the
// event a clicked cover raises with its index.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace NAsoft_EasyFlow
{
    public class EasyFlow : MonoBehaviour
    {
        public List<Cover> coverList = new List<Cover>();
        public int currentIndex;
        public UnityEvent<int> onCoverClicked = new UnityEvent<int>();
    }

    public class Cover : MonoBehaviour, IPointerClickHandler
    {
        public EasyFlow easyFlow;

        /// <summary>A click makes this cover the current one and reports its index.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            easyFlow.currentIndex = easyFlow.coverList.IndexOf(this);
            easyFlow.onCoverClicked.Invoke(easyFlow.currentIndex);
        }
    }
}
