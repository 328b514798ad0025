/*
 * A scroll view whose vertical scrollbar handle is held at size zero by re-setting it after each
 * base LateUpdate and Rebuild, both of which recompute it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRect_fix : ScrollRect
{
	protected override void LateUpdate()
	{
		base.LateUpdate();
		if (verticalScrollbar)
		{
			verticalScrollbar.size = 0;
		}
	}

	public override void Rebuild(CanvasUpdate executing)
	{
		base.Rebuild(executing);
		if (verticalScrollbar)
		{
			verticalScrollbar.size = 0;
		}
	}
}
