/*
 * Drives a target marker from a TargetSelector: the marker follows the target's transform and a
 * companion label follows its bounds. The label shows distance and energy only while the marker is
 * visible. The texture switches between unlocked, targeting and locked states.
 */
using UnityEngine;

public class TargetSelectionIndicator : ObjBoundSceenInfo2d
{
	
	public TargetSelector selector;
	
	public ObjBoundSceenInfo2d textInfo;
	
	public Texture2D lockedIndicator;
	public Texture2D targettingIndicator;
	
	public Texture2D unlockedIndicator;
	
	public void Start()
	{
		positionSource = PositionSource.PositionFromTransform;
		
		textInfo.positionSource = PositionSource.PositionFromBounds;
		base.Start();
	}
	
	public override void Update()
	{
		targetIndicator = unlockedIndicator;
		
		if (selector == null)
			return;
		
		if (selector.cgbTarget == null)
		{
			target = textInfo.target = null;
			textInfo.enabled = false;
			textInfo.gui.enabled = false;
			return;
		}
			
		textInfo.target = selector.cgbTarget.gBase;
		target = selector.cgbTarget.gBase;
		
		// isVisible comes from the previous OnGUI pass, so the label follows the marker's
		// visibility one frame late.
		if (!isVisible)
		{
			textInfo.enabled = false;
			textInfo.gui.enabled = false;
			return;
		}
		
		textInfo.enabled = true;
		textInfo.gui.enabled = true;
		
		textInfo.gui.text = Mathf.RoundToInt((target.ctransform.position - selector.owner.ctransform.position).magnitude).ToString() + " - " + Mathf.RoundToInt(target.energy);
		
		
		if (selector.isTargetLocked)
		{
			targetIndicator = lockedIndicator;
		}
		else
		{
			targetIndicator = targettingIndicator;
		}
	}
}
