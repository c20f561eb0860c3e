// Stand-in for the Unity engine: CharacterController, moved directly by SimpleMove.
namespace UnityEngine
{
    public class CharacterController : Component
    {
        public bool SimpleMove(Vector3 speed)
        {
            transform.position = transform.position + speed * Time.deltaTime;
            return true;
        }
    }
}
