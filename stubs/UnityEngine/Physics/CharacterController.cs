// Stand-in for the Unity engine: CharacterController, moved directly by SimpleMove.
namespace UnityEngine
{
    public class CharacterController : Component
    {
        public bool SimpleMove(Vector3 speed)
        {
            // As in Unity, the speed along y is ignored (and this stand-in has no gravity).
            transform.position = transform.position + new Vector3(speed.x, 0f, speed.z) * Time.deltaTime;
            return true;
        }
    }
}
