/*
 * Plans turn-then-straight paths for a body that turns on circles whose radius is linear speed
 * divided by rotation speed. The static RouteUtils helpers hold the circle geometry and wrap
 * RouteTurnData.routeToPoint_rotationAtTheStart, which every planner calls with a start point, a
 * heading and a target. Route2PointAndDir links two legs: one leaves the start, the other is
 * solved backward from the destination along the reversed destination direction, and each is
 * refined against the other's exitPoint. getPositionInPath and getCurrentRotationData then track a
 * moving body through the legs as stages 0 to 3.
 */
using UnityEngine;

public class RouteTurnData2 {

    public RouteTurnDataMessage flag;

    public Vector3 startPoint;
    public Vector3 startDir;
    
    public Vector3 destPoint1;
    public Vector3 destDir1;
    
    public Vector3 destPoint2;
    public Vector3 destDir2;

    public float linearSpeed;
    public float rotationSpeed;
    
    public Vector3 prePreCurvePoint;

    public RouteTurnData to_prePreCurvePoint = new RouteTurnData();
    public RouteTurnData to_destPoint = new RouteTurnData();
    public RouteTurnData to_destPoint2 = new RouteTurnData();

    public void calculates(){
        flag = RouteTurnDataMessage.RTDMOk;

        // Zero speed is raised to 0.001 so the radius below is never exactly zero; with rotation
        // 0.5 the radius becomes 0.002.
        if(linearSpeed==0)linearSpeed = 0.001f; 

        float radius = RouteUtils.getTurningRadius(linearSpeed, rotationSpeed);

        prePreCurvePoint = RouteUtils.getPreCurvePoint(startPoint,startDir,destPoint1,destDir1, radius);
        Debug.Log(""+startPoint +" "+prePreCurvePoint+" "+destPoint1);
        RouteUtils.routeToPoint_rotationAtTheStart(to_prePreCurvePoint, startPoint, startDir,prePreCurvePoint,rotationSpeed,linearSpeed);
    // The second leg starts heading along the first leg's straight part, from its exitPoint to its
    // finalDest.
    Vector3 dir = to_prePreCurvePoint.finalDest-to_prePreCurvePoint.exitPoint;
    RouteUtils.routeToPoint_rotationAtTheStart(to_destPoint, prePreCurvePoint,dir,destPoint1,rotationSpeed,linearSpeed);

    }

}

public class Route2PointAndDir {

    public RouteTurnDataMessage flag;

    public Vector3 startPoint;
    public Vector3 startDir;
    
    public Vector3 destPoint;
    public Vector3 destDir;

    public float linearSpeed;
    public float rotationSpeed;
    
    public RouteTurnData startRTD;
    public RouteTurnData destRTD;

    public RouteTurnData orig_startRTD = new RouteTurnData();
    public RouteTurnData orig_destRTD = new RouteTurnData();

    public void calculates(){
        flag = RouteTurnDataMessage.RTDMOk;
        // Each run writes its results into the same two preallocated orig_ objects and sets them
        // back as the working legs.
        startRTD = orig_startRTD;
        destRTD = orig_destRTD;

        if(linearSpeed==0)linearSpeed = 0.001f; 

        // With no destination direction, only one leg is planned. The RTDNoData mark on destRTD
        // makes getCurrentRotationData stay on the start leg.
        if(destDir==Vector3.zero){
            RouteUtils.routeToPoint_rotationAtTheStart(startRTD,startPoint,startDir,destPoint, rotationSpeed, linearSpeed);
            destRTD.flag = RouteTurnDataMessage.RTDNoData;
            return;
        }


        // The destination leg is planned backward, leaving destPoint along the reversed destDir.
        Vector3 inverseDestDir = -destDir;

        RouteUtils.routeToPoint_rotationAtTheStart(startRTD,startPoint,startDir,destPoint, rotationSpeed, linearSpeed);
        if( startRTD.flag==RouteTurnDataMessage.RTDMRadiusTooShort){
            destRTD.flag = RouteTurnDataMessage.RTDMRadiusTooShort;
            return;

        }
        // Refinement alternates between the legs, each aimed at the other's latest exitPoint,
        // passing 0.7, then 0.85, then the full linearSpeed. Through getTurningRadius, speed 10
        // and rotation 2 correspond to radii 3.5, 4.25 and 5.
        RouteUtils.routeToPoint_rotationAtTheStart(destRTD,destPoint,inverseDestDir,startPoint, rotationSpeed, linearSpeed*0.7f);

        RouteUtils.routeToPoint_rotationAtTheStart(startRTD,startPoint,startDir,destRTD.exitPoint,rotationSpeed,linearSpeed*0.7f);
        // Once either leg reports RTDMRadiusTooShort, the flag is copied to the other leg and each
        // later refinement step is skipped.
        if( startRTD.flag!= RouteTurnDataMessage.RTDMRadiusTooShort){
            RouteUtils.routeToPoint_rotationAtTheStart(destRTD,destPoint,inverseDestDir,startRTD.exitPoint, rotationSpeed, linearSpeed*0.85f);
        }else{
          destRTD.flag = RouteTurnDataMessage.RTDMRadiusTooShort;

        }


        if( destRTD.flag!= RouteTurnDataMessage.RTDMRadiusTooShort){
            RouteUtils.routeToPoint_rotationAtTheStart(startRTD,startPoint,startDir,destRTD.exitPoint,rotationSpeed,linearSpeed*0.85f);
        }else{
          startRTD.flag = RouteTurnDataMessage.RTDMRadiusTooShort;
        }

        if( startRTD.flag!= RouteTurnDataMessage.RTDMRadiusTooShort){
            RouteUtils.routeToPoint_rotationAtTheStart(destRTD,destPoint,inverseDestDir,startRTD.exitPoint, rotationSpeed, linearSpeed);
        }else{
          destRTD.flag = RouteTurnDataMessage.RTDMRadiusTooShort;

        }


        if( destRTD.flag!= RouteTurnDataMessage.RTDMRadiusTooShort){
            RouteUtils.routeToPoint_rotationAtTheStart(startRTD,startPoint,startDir,destRTD.exitPoint,rotationSpeed,linearSpeed);
        }else{
          startRTD.flag = RouteTurnDataMessage.RTDMRadiusTooShort;
        }

        // If both legs hold, the start leg is joined to the destination leg. Otherwise the route
        // falls back to a single leg aimed one destDir length short of destPoint.
        if( destRTD.flag!= RouteTurnDataMessage.RTDMRadiusTooShort && startRTD.flag!= RouteTurnDataMessage.RTDMRadiusTooShort){
            startRTD.continueTo(destRTD,destPoint,destDir,rotationSpeed, linearSpeed,false);
        }else{
            destRTD.flag = RouteTurnDataMessage.RTDNoData;
            RouteUtils.routeToPoint_rotationAtTheStart(startRTD,startPoint,startDir,destPoint-destDir, rotationSpeed, linearSpeed);

        }
    }

    /// <summary>
    /// Returns the stage a body at p with velocity d has reached: 0 start turn, 1 straight, 2
    /// destination turn, 3 past finalDest. A stage advances only once the point lies past the
    /// relevant leg point along that leg's finalDir. Leaving stage 0 or stage 2 also needs d to
    /// point along finalDir.
    /// </summary>
    public int getPositionInPath(int oldIndex,Vector3 p, Vector3 d){
        // A straight part shorter than five frames of travel jumps directly to stage 2; at speed
        // 10 and dt 0.02 that threshold is 1 unit.
        if( startRTD.exitPointFinalDesDistance<startRTD.speed*5*Time.deltaTime){
            oldIndex = 2;
        }else if( oldIndex != 1 && oldIndex != 2){
            Vector3 jump = (p-startRTD.exitPoint);
            float f = Vector3.Dot(jump,startRTD.finalDir);
            if( f < 0){ 
                return 0;
            }
            f = Vector3.Dot(d,startRTD.finalDir);
            if( f < 0){ 
                return 0;
            }
            oldIndex =1;
        }
    

        // From here the test point is projected five frames ahead, so the later stage changes fire
        // early; a d of length 10 at dt 0.02 moves it 1 unit.
        p = p+d*Time.deltaTime*5;

        
        if( oldIndex == 1){
            Vector3 jump = (p-destRTD.exitPoint);
            float f = Vector3.Dot(jump,destRTD.finalDir);
            if( f < 0){ 
                return 1;
            }
            oldIndex =2;
        }
        if( oldIndex == 2){
            Vector3 jump = (p-destRTD.finalDest);
            float f = Vector3.Dot(jump,destRTD.finalDir);
            if( f < 0f){ 
                return 2;
            }
            f = Vector3.Dot(d,destRTD.finalDir);
            if( f < 0){ 
                return 2;
            }
            return 3;
        }
        Debug.Log("should not happen "+oldIndex);
        Debug.Break();
        return -1;
    }
    /// <summary>
    /// On stage 1 the center is p itself and the rate is zero; stages 2 and 3 both use the
    /// destination leg.
    /// </summary>
    public void getCurrentRotationData(ref int oldIndex, Vector3 p, Vector3 s, out Vector3 rotationCenter, out float rotationSpeedPerSec){
        if( destRTD.flag == RouteTurnDataMessage.RTDNoData){
            rotationCenter = startRTD.center;
            rotationSpeedPerSec = startRTD.rotationSpeedPerSec;
            oldIndex = 0;
            return;
        }
        oldIndex = getPositionInPath(oldIndex ,p ,s );
        if( oldIndex == 0){
            rotationCenter = startRTD.center;
            rotationSpeedPerSec = startRTD.rotationSpeedPerSec;
        }else if( oldIndex == 1 ){
            rotationCenter = p;
            rotationSpeedPerSec = 0;
        }else {
            rotationCenter = destRTD.center;
            rotationSpeedPerSec = destRTD.rotationSpeedPerSec;
        }
    }

    public void draw(Color c){
        destRTD.draw(Color.green);
        startRTD.draw(Color.red);
    }

    /// <summary>
    /// Fills control points only when both legs turn: the first half from the start leg's curve,
    /// the next half along its straight part. Integer division halves nControlPoints, so 9 gives 4
    /// and writes slots start through start+7. In every other case the array comes back unchanged.
    /// </summary>
    public Vector3[] returnPointsForCurveTrajectory(int nControlPoints, float increasRadius, Vector3[] controlPoints, int start){
        if( startRTD.flag!= RouteTurnDataMessage.RTDMNoNeedToTurn){
            if( destRTD.flag!= RouteTurnDataMessage.RTDMNoNeedToTurn && destRTD.flag!= RouteTurnDataMessage.RTDNoData){
                int div = nControlPoints/2;
                Utils.drawCross(startRTD.exitPoint,2,Color.blue);
                float dist;
                startRTD.returnPointsForCurveTrajectory(out dist,div,increasRadius, controlPoints, start);
                RouteUtils.returnPointsForLineTrajectory(startRTD,div,increasRadius,controlPoints,start+div);

            }
        }



        return controlPoints;
    }
}



/// <summary>
/// init must run before use: it clears bit 2 so raycasts skip layer 2. The default mask of 0 would
/// make Physics.Raycast hit nothing.
/// </summary>
public struct RouteCalculateRouteData{
    public int mask;
	public Transform destinationTransform;
		public void init (){
        mask = ~(1<<2);
	}
}

public class RouteUtils {
   

    public static Quaternion getRotationAxisReference(Vector3 dirStart, Vector3 dirDest){
        Quaternion r = Quaternion.LookRotation(dirStart, dirDest);
        return r;
    }

    /// <summary>
    /// Gives the point reached on a circle of the given radius after turning angleDif degrees,
    /// starting at the origin heading +z and bending toward +x; radius 2 and 90 degrees give
    /// (2,0,2).
    /// </summary>
    public static Vector3 getRotationEndXZ(float radius, float angleDif){
			Vector3 dir = new Vector3(
				radius - radius * Mathf.Cos(angleDif*Mathf.Deg2Rad),
				0,
				radius * Mathf.Sin(angleDif*Mathf.Deg2Rad)
			);
        return dir;
    }

    /// <summary>
    /// Measures the same kind of circle from its center in the YZ plane: 0 degrees gives
    /// (0,-radius,0) and 90 gives (0,0,radius).
    /// </summary>
    public static Vector3 getRotationEndYZ(float radius, float angleDif){
			Vector3 dir = new Vector3(
				0,
				-radius * Mathf.Cos(angleDif*Mathf.Deg2Rad),
				radius * Mathf.Sin(angleDif*Mathf.Deg2Rad)
			);
        return dir;
    }

    /// <summary>
    /// For example, 10 and 2 give 5; a zero rotation speed gives infinity through float division.
    /// </summary>
    public static float getTurningRadius(float linSpeedPerSec, float angeSpeedPerSec){
        return linSpeedPerSec/angeSpeedPerSec;
    }


    /// <summary>
    /// Builds a frame looking along startDir with destDir as up and takes the half-angle end of the
    /// XZ turn. It then moves that point's x into y and steps back from destPoint by the rotated
    /// offset. Radius 4 with directions 90 degrees apart gives (1.17,0,2.83), then (0,1.17,2.83).
    /// </summary>
    public static Vector3 getPreCurvePoint(Vector3 startPoint, Vector3 startDir, Vector3 destPoint,  Vector3 destDir, float radius ){
        Quaternion r = getRotationAxisReference(startDir,destDir);
        float angleDif = Vector3.Angle(startDir,destDir);
        Vector3 dir = getRotationEndXZ(radius,angleDif*0.5f);
        Debug.Log(""+dir+" "+angleDif);
        dir = new Vector3(0,dir.x,dir.z*1);
        Vector3 cornerPoint = destPoint - r*dir;
        Utils.drawAxis(r,destPoint,3);
        return cornerPoint;
    }



    public static int routeToPoint_rotationAtTheStart(RouteTurnData rt, Vector3 start, Vector3 dir, Vector3 dest, float rotationSpeedPerSec, float speed){
	    return rt.routeToPoint_rotationAtTheStart(start,dir,dest,Vector3.zero,rotationSpeedPerSec,speed,false);
    }
    
    /// <summary>
    /// The second leg starts where the first ends, heading along the first leg's straight part;
    /// only the second call's result is returned.
    /// </summary>
    public static int routeToPoint_2Steps(ref RouteTurnData rt1, 
                                          ref RouteTurnData rt2, 
                                          Vector3 start, Vector3 dir, Vector3 dest1, Vector3 dest2, 
                                          float rotationSpeedPerSec, 
                                          float speed,
                                            RouteCalculateRouteData rcrd
                                          ){
	    int ret=routeToPoint_rotationAtTheStart(rt1,start,dir,dest1,rotationSpeedPerSec,speed);
        ret=routeToPoint_rotationAtTheStart(rt2,rt1.finalDest,rt1.finalDest-rt1.exitPoint,dest2,rotationSpeedPerSec,speed);
        return ret;
    }

	public static int routeToPoint_2Points(ref RouteTurnData rt1, 
                                          ref RouteTurnData rt2, 
                                          Vector3 start, Vector3 dir, Vector3 dest1, Vector3 dest2, 
                                          float rotationSpeedPerSec, 
                                          float speed,
                                            RouteCalculateRouteData rcrd
                                          ){
	
	
		// The direct shot to dest2 is taken only when dest2 is not behind dir and the ray hits
		// nothing or hits the destination itself. blocked stays true when dest2 is behind.
		Vector3 dd = dest2-start;
		float dot = Vector3.Dot(dir,dd);
		bool destBehind = dot < 0;
		bool blocked = true;
		
		if( !destBehind){
			float dist = dd.magnitude;
			
			RaycastHit hit;
			if(blocked = (Physics.Raycast(start,dd,out hit, dist,rcrd.mask))){
                // A hit counts as clear only when the collider's own transform is the destination
                // transform; a collider on a child of it still blocks.
                if( hit.collider.transform == rcrd.destinationTransform){
                    blocked=false;
                }
			}
		}
		int ret;
		
		// On a direct shot, rt2 is replaced with a fresh RTDNoData leg, which the ref parameter
		// passes back to the caller. rt1 then aims at dest2 and is marked RTDMNextPoint.
		if( !destBehind && !blocked){
		
            Debug.Log(1);
			rt2 = new RouteTurnData();
			rt2.flag = RouteTurnDataMessage.RTDNoData;
		    ret=routeToPoint_rotationAtTheStart(rt1,start,dir,dest2,rotationSpeedPerSec,speed);
            rt1.flag2 = RouteTurnDataMessage.RTDMNextPoint;
        }else{
		    ret=routeToPoint_rotationAtTheStart(rt1,start,dir,dest1,rotationSpeedPerSec,speed);
		    ret=routeToPoint_rotationAtTheStart(rt2,rt1.finalDest,rt1.finalDest-rt1.exitPoint,dest2,rotationSpeedPerSec,speed);
		}
		return ret;
	}

    
    /// <summary>
    /// Writes nControlPoints evenly spaced points from exitPoint toward finalDest, ending one step
    /// short of it. Exit (0,0,0), final (0,0,8) and 4 points give z values 0, 2, 4 and 6.
    /// controlPoints needs room up to start+nControlPoints-1.
    /// </summary>
    public static Vector3[] returnPointsForLineTrajectory(RouteTurnData rt,int nControlPoints, float increasRadius,Vector3[] controlPoints, int start){
        Vector3 ep = rt.exitPoint;
        Vector3 sums = (rt.finalDest-ep)/(float)(nControlPoints);
        for( int i=0;i<nControlPoints; i++){
            controlPoints[start+i] = ep;
            ep += sums;
        }
        return controlPoints;
    }
}
