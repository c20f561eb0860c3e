/*
 * Static helpers that set mode, spring, damper and maximum force on the drives of a
 * ConfigurableJoint.
 */
using UnityEngine;

public class ConfJoint {
	
	public static void setCartesianDrives(ConfigurableJoint cg, JointDriveMode mode, float spring, float dump, float maxForce) {
		
		
		// JointDrive is a struct, so each drive is copied, changed and assigned back. Changing the
		// copy alone would leave the joint as it was.
		JointDrive yDrive=cg.yDrive;
		JointDrive xDrive=cg.xDrive;
		JointDrive zDrive=cg.zDrive;
		
		zDrive.mode=mode;
		xDrive.mode=mode;
		yDrive.mode=mode;
		zDrive.positionSpring=spring;
		xDrive.positionSpring=spring;
		yDrive.positionSpring=spring;
		
		zDrive.positionDamper=dump;
		xDrive.positionDamper=dump;
		yDrive.positionDamper=dump;
		
		zDrive.maximumForce=maxForce;
		xDrive.maximumForce=maxForce;
		yDrive.maximumForce=maxForce;
		
		cg.yDrive=yDrive;
		cg.xDrive=xDrive;
		cg.zDrive=zDrive;
		
	}
	
	/// <summary>
	/// Sets the x and z drives and leaves y unchanged.
	/// </summary>
	public static void setCartesianDrivesXZ(ConfigurableJoint cg, JointDriveMode mode, float spring, float dump, float force ) {
		// The drives are built fresh, so any other JointDrive settings revert to their defaults
		// instead of keeping the joint's values.
		JointDrive xDrive=jointDriveConf(mode, spring, dump, force);
		
		JointDrive zDrive=jointDriveConf(mode, spring, dump, force);
		
		cg.xDrive=xDrive;
		cg.zDrive=zDrive;
	}
	
	
	
	public static void setAngularDrives(ConfigurableJoint cg, JointDriveMode mode, float spring, float dump, float force) {
		
		JointDrive xDrive=cg.angularXDrive;
		JointDrive yzDrive=cg.angularYZDrive;
		yzDrive.mode=mode;
		xDrive.mode=mode;
		yzDrive.positionSpring=spring;
		xDrive.positionSpring=spring;
		
		yzDrive.positionDamper=dump;
		xDrive.positionDamper=dump;
		
		
		
		yzDrive.maximumForce=force;
		xDrive.maximumForce=force;
		
		cg.angularXDrive=xDrive;
		cg.angularYZDrive=yzDrive;
	}
	
	

	public static JointDrive jointDriveConf(JointDriveMode mode, float spring, float dump, float maxForce) {
		
		// Fields not set here keep JointDrive's default values.
		JointDrive drive=new JointDrive();
		
		drive.mode=mode;
		
		drive.positionSpring= spring;

		drive.positionDamper=dump;

		drive.maximumForce=maxForce;
		
		return drive;
	}
}
