// Stand-in for the Unity engine: how Rigidbody.AddForce applies a force (value 0 is a plain force).
namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5,
    }
}
