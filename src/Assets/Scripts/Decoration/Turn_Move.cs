using UnityEngine;

namespace SpaceCraft
{
    // Turns its object around the Y axis, TurnY degrees per second, in world or local space.
    public class Turn_Move : MonoBehaviour
    {
        public float TurnY;
        public bool World;

        private void Update()
        {
            transform.Rotate(Vector3.up, TurnY * Time.deltaTime, World ? Space.World : Space.Self);
        }
    }
}
