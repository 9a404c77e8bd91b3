// Stand-in for the NGUI UI library (UIGrid, UITable, with this game's additions
// AddChild(Transform, int), RemoveChild(int) and RemoveAll()): the children of the grid's object,
// in sibling order, are its cells; Reposition lays them out. Removing by index or all removes the
// cells at once and destroys them; RemoveChild(Transform) only takes the cell out.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Cells laid out in a column (cellHeight apart), or in a row when cellHeight is 0.</summary>
public class UIGrid : UIWidgetContainer
{
	public delegate void OnReposition();

	public float cellWidth = 200f;

	public float cellHeight = 200f;

	/// <summary>Called after every Reposition.</summary>
	public OnReposition onReposition;

	/// <summary>Places the cells in order and calls onReposition.</summary>
	public void Reposition()
	{
		List<Transform> cells = GetChildList();
		for (int i = 0; i < cells.Count; i++)
		{
			Vector3 pos = cellHeight > 0f
				? new Vector3(0f, -i * cellHeight, cells[i].localPosition.z)
				: new Vector3(i * cellWidth, 0f, cells[i].localPosition.z);
			cells[i].localPosition = pos;
		}
		if (onReposition != null)
		{
			onReposition();
		}
	}

	/// <summary>The cells, in sibling order.</summary>
	public List<Transform> GetChildList()
	{
		return NGUIChildren.List(transform);
	}

	public Transform GetChild(int index)
	{
		return NGUIChildren.List(transform)[index];
	}

	/// <summary>The cell's place in the grid, or -1 when it is not one of its cells.</summary>
	public int GetIndex(Transform trans)
	{
		return NGUIChildren.List(transform).IndexOf(trans);
	}

	/// <summary>Makes trans a cell of the grid, the last one (a cell already in it moves to the end).</summary>
	public void AddChild(Transform trans)
	{
		NGUIChildren.Add(transform, trans);
	}

	/// <summary>This game's addition: makes trans a cell of the grid at that place.</summary>
	public void AddChild(Transform trans, int index)
	{
		NGUIChildren.Add(transform, trans);
		trans.SetSiblingIndex(index);
	}

	/// <summary>
	/// Takes the cell out of the grid (it is no longer a child of the grid's object); the object
	/// itself is kept. False when it was not a cell of the grid.
	/// </summary>
	public bool RemoveChild(Transform t)
	{
		if (t == null || t.parent != transform)
		{
			return false;
		}
		t.parent = null;
		return true;
	}

	/// <summary>This game's addition: takes the cell at that place out of the grid and destroys it.</summary>
	public void RemoveChild(int index)
	{
		NGUIChildren.Discard(GetChild(index));
	}

	/// <summary>This game's addition: takes every cell out of the grid and destroys them.</summary>
	public void RemoveAll()
	{
		NGUIChildren.DiscardAll(transform);
	}
}

/// <summary>Rows stacked top to bottom, each as high as the widget on its own object.</summary>
public class UITable : UIWidgetContainer
{
	/// <summary>Stacks the rows in order.</summary>
	public void Reposition()
	{
		float y = 0f;
		foreach (Transform row in GetChildList())
		{
			row.localPosition = new Vector3(0f, y, row.localPosition.z);
			UIWidget[] widgets = row.gameObject.GetComponents<UIWidget>();
			y -= widgets.Length > 0 ? widgets[0].height : 0f;
		}
	}

	/// <summary>The rows, in sibling order.</summary>
	public List<Transform> GetChildList()
	{
		return NGUIChildren.List(transform);
	}

	/// <summary>This game's addition: makes trans the last row (a row already in it moves to the end).</summary>
	public void AddChild(Transform trans)
	{
		NGUIChildren.Add(transform, trans);
	}

	/// <summary>This game's addition: the row at that place.</summary>
	public Transform GetChild(int index)
	{
		return NGUIChildren.List(transform)[index];
	}

	/// <summary>This game's addition: takes every row out of the table and destroys them.</summary>
	public void RemoveAll()
	{
		NGUIChildren.DiscardAll(transform);
	}
}

/// <summary>The children of a grid's or table's object, shared by UIGrid and UITable.</summary>
internal static class NGUIChildren
{
	internal static List<Transform> List(Transform parent)
	{
		var list = new List<Transform>();
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child != null)
			{
				list.Add(child);
			}
		}
		return list;
	}

	/// <summary>Parents trans to the container and makes it the last child.</summary>
	internal static void Add(Transform parent, Transform trans)
	{
		trans.parent = parent;
		trans.SetAsLastSibling();
	}

	/// <summary>
	/// Takes the child out at once (Destroy waits for the end of the frame): it is turned off first,
	/// so leaving an inactive parent does not wake it, then detached and destroyed.
	/// </summary>
	internal static void Discard(Transform child)
	{
		child.gameObject.SetActive(false);
		child.parent = null;
		Object.Destroy(child.gameObject);
	}

	internal static void DiscardAll(Transform parent)
	{
		foreach (Transform child in List(parent))
		{
			Discard(child);
		}
	}
}
