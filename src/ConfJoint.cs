using UnityEngine;

public class ConfJoint {
	
	/// <summary>
	/// JointDrive is a struct, so each drive is copied, changed and then written back to the joint;
	/// changing the copy alone does nothing.
	/// </summary>
	public static void setCartesianDrives(ConfigurableJoint cg, JointDriveMode mode, float spring, float dump, float maxForce) {
		
		
		JointDrive yDrive=cg.yDrive;
		JointDrive xDrive=cg.xDrive;
		JointDrive zDrive=cg.zDrive;
		
		JointDriveMode md = mode;
		zDrive.mode=md;
		xDrive.mode=md;
		yDrive.mode=md;
		float f=spring;
		zDrive.positionSpring=f;
		f=spring;
		xDrive.positionSpring=f;
		f=spring;
		yDrive.positionSpring=f;
		
		f=dump;
		zDrive.positionDamper=f;
		f=dump;
		xDrive.positionDamper=f;
		f=dump;
		yDrive.positionDamper=f;
		
		f=maxForce;
		zDrive.maximumForce=f;
		f=maxForce;
		xDrive.maximumForce=f;
		f=maxForce;
		yDrive.maximumForce=f;
		
		cg.yDrive=yDrive;
		cg.xDrive=xDrive;
		cg.zDrive=zDrive;
		
	}
	
	/// <summary>
	/// Sets the x and z drives and leaves y unchanged.
	/// </summary>
	public static void setCartesianDrivesXZ(ConfigurableJoint cg, JointDriveMode mode, float spring, float dump, float force ) {
		JointDrive xDrive=jointDriveConf(mode, spring, dump, force);
		
		JointDrive zDrive=jointDriveConf(mode, spring, dump, force);
		
		cg.xDrive=xDrive;
		cg.zDrive=zDrive;
	}
	
	
	
	public static void setAngularDrives(ConfigurableJoint cg, JointDriveMode mode, float spring, float dump, float force) {
		
		JointDrive xDrive=cg.angularXDrive;
		JointDrive yzDrive=cg.angularYZDrive;
		JointDriveMode md = mode;
		yzDrive.mode=md;
		xDrive.mode=md;
		float f=spring;
		yzDrive.positionSpring=f;
		f=spring;
		xDrive.positionSpring=f;
		
		f=dump;
		yzDrive.positionDamper=f;
		f=dump;
		xDrive.positionDamper=f;
		
		
		
		f=force;
		yzDrive.maximumForce=f;
		f=force;
		xDrive.maximumForce=f;
		
		cg.angularXDrive=xDrive;
		cg.angularYZDrive=yzDrive;
	}
	
	

	/// <summary>
	/// Starts from a default drive, so any field not set here falls back to its default value.
	/// </summary>
	public static JointDrive jointDriveConf(JointDriveMode mode, float spring, float dump, float maxForce) {
		
		JointDrive xDrive=new JointDrive();
		
		xDrive.mode=mode;
		
		xDrive.positionSpring= spring;

		xDrive.positionDamper=dump;

		xDrive.maximumForce=maxForce;
		
		return xDrive;
	}
}
