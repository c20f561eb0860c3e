/*
 * Places a 2D marker over a world object from OnGUI. The screen point comes from a fixed world
 * point, the target's transform, or the screen rectangle of the target's bounds, and range, cone
 * and line-of-sight checks can hide the marker instead. currentScreenPosition moves toward that
 * point by at most movementSpeed pixels per axis per call. The result places the gui element
 * and/or draws targetIndicator inside screenMargin, and isVisible records the outcome for other
 * components. The target setter keeps targetTransform and the bounds helper in step, and
 * customFunction lets subclasses move the world position before the checks.
 */
using UnityEngine;

public class ObjBoundSceenInfo2d : TargetMachine
{
	public enum InfoPositionRespectBound
	{
		ObjCenter,
		CenterUp,
		CenterDown,
		CenterLeft,
		CenterRight,
	}
	
	
	public enum PositionSource
	{
		PositionFromPoint,
		PositionFromTransform,
		PositionFromBounds,
	}
	
	public enum VisibilityChecksShow
	{
		VisCheckShowAlways,
		VisCheckShowWhenVisible,
		VisCheckShowWhenHidden
	}
	
	public InfoPositionRespectBound posRespectBound;
	public PositionSource positionSource;
	
	public Vector3 position;
	
	[HideInInspector]
	public GetObjBound objGetObjBound;
	
	public GUIAElement0 gui;
	public Texture targetIndicator;
	
	public Camera cameraScreenCalc;
	public Transform transformForAngle;
	
	public MeshRenderer mr;
	
	public float maxDistance = 60;
	
	//maxangle = max angle between the direction the obj is facing (transformForAngle.forward) and the obj
	public float maxAngle = 60;
	/// <summary>
	/// Holds the result of the last OnGUI pass: each hide path sets it false, and when
	/// targetIndicator is set its outcome is written last.
	/// </summary>
	public bool isVisible;
	
	public float screenMargin = 10;
	
	public bool doClipping; //if false, the obj will stay in the margin of the screen below/above/left/right if the obj is clipped
	public Vector2 guiDisplacement;
	
	public VisibilityChecksShow checkVisibility;
	
	public float movementSpeed = 5;
	
	
	
	public Transform targetTransform;
	
	/// <summary>
	/// Smoothed screen point with a bottom-left origin; it starts at zero, so the marker first
	/// slides in from that corner.
	/// </summary>
	[HideInInspector]
	public Vector2 currentScreenPosition;
	
	public override ObjGameBase target
	{
		get {return _targetController.target;}
		// Keeps targetTransform in step with the new target; the bounds helper is retargeted only
		// in PositionFromBounds mode, where objGetObjBound has to exist.
		set
		{
			base.target = value;
			if (value != null)
			{
				targetTransform = value.ctransform;
			}
			else
			{
				targetTransform = null;
			}
			
			if (positionSource == PositionSource.PositionFromBounds && value != null)
			{
				objGetObjBound.target = targetTransform;
			}
		}
	}
	
	public override void Start()
	{
		base.Start();
		
		if (objGetObjBound == null)
		{
			objGetObjBound = (GetObjBound)GetComponent(typeof(GetObjBound));
		}
		
		if (cameraScreenCalc == null)
		{
			cameraScreenCalc = Camera.main;
		}
		
		if (transformForAngle == null)
		{
			transformForAngle = cameraScreenCalc.transform;
		}
		
		if (targetTransform == null)
		{
			if (_targetController.target != null)
				targetTransform = _targetController.target.ctransform;
			else
				targetTransform = null;
		}
	}
	
	public static void getPositionInsideCone(out Vector3 result, out float angle, Vector3 origin, Vector3 mainDir, Vector3 position, float maxDegree, bool doClipping)
	{
		Vector3 posDir = (position - origin); //from calling transform position to target position, in world space
		float posDirDistance = posDir.magnitude;

		//direzione da mainDir a posDir
		Quaternion q = Quaternion.FromToRotation(mainDir, posDir);
		q.ToAngleAxis(out angle, out result);
		
		float finalAngle = angle;
		//clip angle between maxx and -maxx degrees
		finalAngle = Mathf.Clamp(angle, -maxDegree, maxDegree);
		
		
		//ruota mainDir intorno ad axis di dfinalAngle gradi
		q = Quaternion.AngleAxis(finalAngle, result);
		// ToAngleAxis gives 0..360, so the clamp above only caps the angle. With a unit mainDir, a
		// target 90 degrees off with maxDegree 60 lands 60 degrees off at its own distance, and a
		// target inside the cone comes back unchanged.
		result = origin + q * (mainDir * (posDirDistance));
	}
	

	
	/// <summary>
	/// Turns a screen point with a bottom-left origin into the top-left corner of a centred GUI
	/// rect, clamps that rect inside screenMargin and reports whether any edge was clamped.
	/// </summary>
	public static bool calculateClipping(ref Vector2 guiPos, float objToShowWidth, float objToShowHeight, float screenMargin)
	{
		guiPos.x -= objToShowWidth / 2;
		guiPos.y = Screen.height - guiPos.y - objToShowHeight / 2;
		
		// Example: on an 800x600 screen, a 100x50 element centred at (20, 300) with margin 10
		// starts at (-30, 275); x is then clamped to 10 and true is returned.
		bool isClipped = false;
		
		//if the clipping goes out of the screen, do clipping
		if(guiPos.x < screenMargin)
		{
			isClipped = true;
			guiPos.x = screenMargin;
		}
		
		if(guiPos.x + objToShowWidth > Screen.width - screenMargin)
		{
			isClipped = true;
			guiPos.x = Screen.width - screenMargin - objToShowWidth;
		}
		
		if(guiPos.y < screenMargin)
		{
			isClipped = true;
			guiPos.y = screenMargin;
		}
		
		if(guiPos.y + objToShowHeight > Screen.height - screenMargin)
		{
			isClipped = true;
			guiPos.y = Screen.height - screenMargin - objToShowHeight;
		}
		return isClipped;
	}
	
	//translate in world space the objPosition vector
	public virtual void customFunction(ref Vector3 objPosition, ref bool isVisible)
	{
	}
	
	public void OnGUI()
	{
		//if no target, return
		
		if (positionSource != PositionSource.PositionFromPoint && targetTransform == null)
		{
			if (gui != null)
				gui.enabled = false;
			this.isVisible = false;
			return;
		}
		
		
		float angle = 0;
		Vector2 pos = Vector3.zero;
		
		float width = 0;
		float height = 0;
		
		// When gui is null the size comes from targetIndicator, so one of the two has to be
		// assigned.
		if (gui != null)
		{
			width = gui.width;
			height = gui.height;
		}
		else
		{
			width = targetIndicator.width;
			height = targetIndicator.height;
		}
		
		Vector3 position;
		
		if (positionSource == PositionSource.PositionFromBounds)
		{
			Bounds bounds = objGetObjBound.worldBound;
			
			position = objGetObjBound._target.position;
			
			this.customFunction(ref position, ref isVisible);
			
			Vector3 distanceFromMain = position - cameraScreenCalc.transform.position;
			if (distanceFromMain.magnitude > maxDistance)
			{
				if (gui != null)
					gui.enabled = false;
				this.isVisible = false;
				return;
			}
			
			// In this mode a hidden position suppresses the marker only under
			// VisCheckShowWhenVisible; VisCheckShowWhenHidden changes nothing here.
			if (checkVisibility != VisibilityChecksShow.VisCheckShowAlways)
			{
				bool visibility = VisibilityHelp.isVisibile_old(position, transformForAngle, 1, 1, 0, ObjGameBase.MainObstaclesOnlyLayerMask, false);
				
				if (!visibility && checkVisibility == VisibilityChecksShow.VisCheckShowWhenVisible)
				{
					if (gui != null)
						gui.enabled = false;
					this.isVisible = false;
					return;
				}
			}
			
			//check if inside cone
		    angle = Vector3.Angle(cameraScreenCalc.transform.forward, distanceFromMain); // find angle between transformation forward axis and direction to target
		    // Vector3.Angle returns 0..180, so this hides anything more than maxAngle off the
		    // camera's forward, including targets behind the camera.
		    if (Mathf.Abs(angle) > maxAngle)
		    {
				if (gui != null)
					gui.enabled = false;
				this.isVisible = false;
		        return;
		    }
			
			//transform object bounds to screen space and create the new 2d screen bounds
			Vector3[] points = BoundUtils.getBoundVertices(bounds);
			// Projects the eight world-space corners and grows a screen rectangle from the first
			// one; z holds depth and does not affect placement.
			for (int i = 0; i < 8; i++)
			{
				Vector3 screenPoint = cameraScreenCalc.WorldToScreenPoint(points[i]);
				
				if (i == 0)
				{
					bounds = new Bounds(screenPoint, Vector3.zero);
				}
				else
				{
					bounds.Encapsulate(screenPoint);
				}
			}
			
			
			//position of the gui info objet
			if (posRespectBound == InfoPositionRespectBound.ObjCenter)
			{
				pos = new Vector3(bounds.center.x, bounds.center.y);
			}
			else if (posRespectBound == InfoPositionRespectBound.CenterDown)
			{
				pos = new Vector3(bounds.center.x, bounds.min.y);
			}
			else if (posRespectBound == InfoPositionRespectBound.CenterUp)
			{
				pos = new Vector3(bounds.center.x, bounds.max.y);
			}
			else if (posRespectBound == InfoPositionRespectBound.CenterLeft)
			{
				// Side anchors shift by half the element width so that, once calculateClipping
				// centres it, the element sits just outside the rectangle.
				pos = new Vector3(bounds.min.x - width/2, bounds.center.y);
			}
			else if (posRespectBound == InfoPositionRespectBound.CenterRight)
			{
				pos = new Vector3(bounds.max.x + width/2,   bounds.center.y);
			}
		}
		else if (positionSource == PositionSource.PositionFromTransform)
		{
			position = targetTransform.position;
			
			this.customFunction(ref position, ref isVisible);
			
			if (checkVisibility != VisibilityChecksShow.VisCheckShowAlways)
			{
				bool visibility = VisibilityHelp.isVisibile_old(position, transformForAngle, 1, 1, 0, ObjGameBase.MainObstaclesOnlyLayerMask, false);
				
				if (!visibility && checkVisibility == VisibilityChecksShow.VisCheckShowWhenVisible)
				{
					if (gui != null)
						gui.enabled = false;
					this.isVisible = false;
					return;
				}
				
				if (visibility && checkVisibility == VisibilityChecksShow.VisCheckShowWhenHidden)
				{
					if (gui != null)
						gui.enabled = false;
					this.isVisible = false;
					return;
				}
			}

			// A maxAngle of zero or less skips the cone clamp.
			if (maxAngle > 0)
			{
				getPositionInsideCone(out position, out angle, transformForAngle.position, transformForAngle.forward, position, maxAngle, doClipping);
			}
			else
			{
				position = targetTransform.position;
			}
			pos = cameraScreenCalc.WorldToScreenPoint(position);
		}
		else
		{
			pos = cameraScreenCalc.WorldToScreenPoint(this.position);
		}
		
				
		// Example: a goal of (400, 300) and a current of (390, 320) with movementSpeed 5 give a
		// step of (5, -5) and a new current of (395, 315).
		Vector2 movementDirection = pos - currentScreenPosition;
		movementDirection.x = Mathf.Clamp(movementDirection.x, -movementSpeed, movementSpeed);
		movementDirection.y = Mathf.Clamp(movementDirection.y, -movementSpeed, movementSpeed);
		currentScreenPosition += movementDirection;
		
		
		if (gui != null)
		{
			Vector2 gpos = currentScreenPosition;
			bool isClippped = calculateClipping(ref gpos, gui.width, gui.height, screenMargin);
			
			gpos += guiDisplacement;
			
			// With doClipping off, a clamped element stays pinned to the margin instead of hiding.
			if (doClipping && isClippped)
			{
				this.isVisible = gui.enabled = false;
			}
			else
			{
				this.isVisible = gui.enabled = true;
				gui.x = gpos.x;
				gui.y = gpos.y;
			}
		}
		
		if (targetIndicator != null)
		{
			Vector2 tpos = currentScreenPosition;
			bool isIndicatorClipped = calculateClipping(ref tpos, targetIndicator.width, targetIndicator.height, screenMargin);
			// This result overwrites the one set for gui, so when both are present isVisible
			// follows the indicator.
			if (doClipping && isIndicatorClipped)
			{
				this.isVisible = false;
				return;
			}
			//draw indicator specified by targetIndicator
			this.isVisible = true;

			Rect targetPosition = new Rect(tpos.x, tpos.y, targetIndicator.width, targetIndicator.height);
			GUI.Label(targetPosition, targetIndicator);
		}
	}
	
	public virtual void Update()
	{
		
	}
	
}
