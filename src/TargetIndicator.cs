using UnityEngine;

//indicates directions to the target when the target is out of the screen, visually, from the perspective of "mainTransform"
public class TargetIndicator : MonoBehaviour
{
	/// <summary>
	/// Margin in pixels kept between the indicator and every screen edge.
	/// </summary>
	const float tollerance = 20;
	
	public Transform mainTransform;
	
	public bool useDestination;
	public Vector3 destination;
	
	public Transform target;
	
	public Texture indicator;
	public float maxDegree;
	public float movementSpeed;
	
	public ObjBoundSceenInfo2d objectInfo;
	public GUIAElement0 infoOnIndicator;
	
	public int offsetY;
	
	[HideInInspector]
	public Vector3 oldPosition;
	
	//if true, the indicator will be shown only when the angle betwwen the mainTransform and the target is smaller than maxDegree
	public bool doClipping;
	
	// Use this for initialization
	void Start ()
	{
		// The indicator eases out from the screen centre on the first frames.
		oldPosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		
		if (objectInfo != null)
		{
			// Requires target to be set when objectInfo is assigned.
			objectInfo.target = target.GetComponent<ObjGameBase>();
		}
	}
	
	/// <summary>
	/// Indicators for position insied code.
	/// </summary>
	public static void indicatorForPositionInsideCode(
		out Vector3 result, out float angle,
		Vector3 origin, Vector3 mainDir, Vector3 position, float maxDegree, float outPointDistanceFromOrigin, bool doClipping)
	{
		Vector3 posDir = (position - origin); //from calling transform position to target position, in world space
		
		//direzione da mainDir a posDir
		Quaternion q = Quaternion.FromToRotation(mainDir, posDir);
		Vector3 rotationAxis;
		q.ToAngleAxis(out angle, out rotationAxis);
		
		float finalAngle = angle;
		//clip angle between maxx and -maxx degrees
		finalAngle = Mathf.Clamp(angle, -maxDegree, maxDegree);
		
		
		//ruota mainDir intorno ad axis di dfinalAngle gradi
		q = Quaternion.AngleAxis(finalAngle, rotationAxis);
		// Distance is fixed, not the target's, so the point stays a set distance in front of the
		// origin.
		result = origin + q * (mainDir * (outPointDistanceFromOrigin));
	}
	
	public static Vector3 indicateDirection_GetPosition(out Vector3 screenPos, out float angle,
		Vector3 origin, Vector3 mainDir, Vector3 position, float maxDegree, float outPointDistanceFromOrigin, bool doClipping)
	{
		//result is still in world space
		indicatorForPositionInsideCode(out screenPos, out angle, origin, mainDir, position, maxDegree, outPointDistanceFromOrigin, doClipping);
		
		// Always uses Camera.main, whatever camera the caller renders with.
		screenPos = Camera.main.WorldToScreenPoint(screenPos);
		
		return screenPos;
	}
	
	/// <summary>
	/// Same flip and edge clamp as calculateClipping, but always draws and never reports clipping.
	/// </summary>
	public static Vector3 drawIndicator(Vector3 screenPos, Texture indicator)
	{
		//clipping inside screen
		screenPos.x -= indicator.width / 2;
		screenPos.y = Screen.height - screenPos.y - indicator.height / 2;
		
		if (screenPos.x < tollerance)
		{
			screenPos.x = tollerance;
		}
		if (screenPos.x + indicator.width > Screen.width - tollerance)
		{
			screenPos.x = Screen.width - tollerance - indicator.width;
		}
		if (screenPos.y < tollerance)
		{
			screenPos.y = tollerance;
		}
		
		if (screenPos.y + indicator.height > Screen.height - tollerance)
		{
			screenPos.y = Screen.height - tollerance - indicator.height;
		}
		
		//draw indicator specified by targetIndicator
		Rect targetPosition = new Rect(screenPos.x, screenPos.y, indicator.width, indicator.height);
		GUI.Label(targetPosition, indicator);
		
		return screenPos;
	}
	
	//position = world position, 2d something
	//maxDegree = maximum angle allowed
	/// <summary>
	/// Indicates the direction to postion, drawing indicator (see Texture indicator) on res screen
	/// </summary>
	public static Vector3 indicateDirection(Vector3 origin, Vector3 mainDir, Vector3 position, float maxDegree, float outPointDistanceFromOrigin, Texture indicator, bool doClipping)
	{
		Vector3 ip; //indicator position on screen
		float angle; //angle between mainDir and the indicator position
		
		indicateDirection_GetPosition(out ip, out angle, origin, mainDir, position, maxDegree, outPointDistanceFromOrigin, doClipping);
		
		drawIndicator(ip, indicator);
		
		return ip;
	}
	
	void OnGUI()
	{
		// useDestination lets a fixed world point be tracked with no target; a set target
		// overrides destination.
		if (!useDestination && target == null)
			return;
			
		if (target != null)
			destination = target.position;
			
		Vector3 ip; //indicator position on screen
		float angle; //angle between mainDir and the indicator position
		
		// The point sits 10 units in front of mainTransform.
		indicateDirection_GetPosition(out ip, out angle, mainTransform.position, mainTransform.forward, destination, maxDegree, 10, doClipping);
		
		Vector3 movementDirection = ip - oldPosition;
		movementDirection.x = Mathf.Clamp(movementDirection.x, -movementSpeed, movementSpeed);
		movementDirection.y = Mathf.Clamp(movementDirection.y, -movementSpeed, movementSpeed);
		oldPosition += movementDirection;
		
		bool show = true;
		if (doClipping)
		{
			// angle comes from ToAngleAxis and is in 0..360, so the indicator hides whenever the
			// target lies more than maxDegree off forward.
			if (maxDegree < Mathf.Abs(angle))
				show = false;
		}
		
		if (show)
		{
			Vector3 p = drawIndicator(oldPosition, indicator);
			if (objectInfo != null && infoOnIndicator != null)
			{
				// The label over the indicator shows only while the on-screen info is hidden, so
				// one of the two is shown at a time.
				if (objectInfo.isVisible)
				{
					infoOnIndicator.enabled = false;
				}
				else
				{
					infoOnIndicator.enabled = true;
					infoOnIndicator.x = p.x + indicator.width / 2 - infoOnIndicator.width / 2;
					infoOnIndicator.y =  p.y + offsetY;
				}
			}
		}
	}
}
