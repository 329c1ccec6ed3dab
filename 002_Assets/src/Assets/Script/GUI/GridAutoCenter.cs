/*
 * Shifts the object holding a UIGrid sideways by whole cell widths, based on its child count and
 * pivot, then has the grid lay its children out again.
 */
using UnityEngine;

public class GridAutoCenter : MonoBehaviour
{
	public enum GridPivot
    {
    	Center = 0,
    	Right = 1,
    	Left = 2,
    };

    public GridPivot m_ePivot;

    private Vector3 Position;
    private UIGrid Grid;
    private bool Initialized = false;

    void Init()
    {
    	if(Initialized)
    		return;
    	Initialized = true;
    	Grid = GetComponent<UIGrid>();
    	// The first local position is cached, so repeated refreshes start from it and shifts never
    	// add up.
    	Position = gameObject.transform.localPosition;
    }

    public void RefreshPosition()
    {
    	Init();
    	Vector3 NewVec3 = Position;
    	
    	switch(m_ePivot)
    	{
    		case GridPivot.Center:
	    	{	
	    		// Example: cellWidth 100 with 3 children moves left by 100, half the 200 span.
	    		// Left has no case, so it keeps the cached position.
	    		NewVec3.x -= Grid.cellWidth * ( gameObject.transform.childCount - 1) / 2;
	    		break;
	    	}
    		case GridPivot.Right:
	    	{	
	    		NewVec3.x -= Grid.cellWidth * ( gameObject.transform.childCount - 1);
	    		break;
	    	}
    	}

    	gameObject.transform.localPosition = NewVec3;
    	Grid.Reposition();
    }
}
