// Stand-in for the NGUI widgets the scripts use: labels, panels, grids, buttons, sliders, tweens, root.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class UIPanel : MonoBehaviour
{
	/// <summary>Clip centre (x, y) and size (z, w).</summary>
	public Vector4 clipRange;
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Cells in one line before the next begins; 0 keeps all in one line.</summary>
	public int maxPerLine;

	/// <summary>Lays the active children out in sibling order, lines down (horizontal) or right (vertical).</summary>
	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf) continue;
			int along = maxPerLine > 0 ? i % maxPerLine : i, line = maxPerLine > 0 ? i / maxPerLine : 0;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * along, cellHeight * -line, child.localPosition.z)
				: new Vector3(cellWidth * line, cellHeight * -along, child.localPosition.z);
			i++;
		}
	}
}

/// <summary>Scrolls the parent panel to a cell of this object's grid.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public void SetPositionX(int x) => Move(new Vector3(x * GetComponent<UIGrid>().cellWidth, 0, 0), true);
	public void SetPositionY(int y) => Move(new Vector3(0, y * GetComponent<UIGrid>().cellHeight, 0), false);

	void Move(Vector3 to, bool horizontal)
	{
		var panel = transform.parent.GetComponent<UIPanel>();
		Vector3 p = panel.transform.localPosition;
		Vector4 clip = panel.clipRange;
		if (horizontal) { clip.x -= to.x - p.x; p.x = to.x; }
		else { clip.y -= to.y - p.y; p.y = to.y; }
		panel.transform.localPosition = p;
		panel.clipRange = clip;
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	/// <summary>A click: sends functionName with this button's object to target (this object when unset).</summary>
	public void OnClick()
	{
		if (enabled) (target != null ? target : gameObject).SendMessage(functionName, gameObject);
	}
}

public class UIButtonScale : MonoBehaviour { }

public class UISlider : MonoBehaviour
{
	public float sliderValue = 1f;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	/// <summary>A user's drag to a value: stores it and sends functionName with it to eventReceiver.</summary>
	public void Drag(float value)
	{
		sliderValue = Mathf.Clamp01(value);
		if (eventReceiver != null) eventReceiver.SendMessage(functionName, sliderValue);
	}
}

public class TweenColor : MonoBehaviour
{
	public Color from = Color.white;
	public Color to = Color.white;
	public float duration = 1f;
	public Color color = Color.white;
	float elapsed;

	void OnEnable() { elapsed = 0; color = from; }

	void Update()
	{
		elapsed += Time.deltaTime;
		color = Color.Lerp(from, to, duration > 0 ? elapsed / duration : 1);
	}
}
