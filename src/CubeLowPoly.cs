/*
 * Keeps a list of lines and adds a line only if it isn't already there.
 */
using UnityEngine;
using System.Collections.Generic;

public class CubeLowPoly : MonoBehaviour
{
    private Vector3[] Lines;
    private List<Line> LinesArray = new List<Line>();

    public void AddLine(Line l)
    {
        bool isHaveLine = false;
        foreach(Line line in LinesArray)
        {
            // Uses Line's == operator, which means reference equality unless Line overloads it.
            if (l == line)
            {
                isHaveLine = true;
                break;
            }
        }
        if (!isHaveLine)
        { 
            LinesArray.Add(l);
        }
    }

	
}
