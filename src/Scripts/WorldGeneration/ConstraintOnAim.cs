/*
 * Keeps a ghost on the player's aim ray at a fixed distance every frame, optionally turning it
 * relative to a reference object. Start sets the distance from the average of the children's x and
 * y bounds: above minDistance it is that average + 3, otherwise minDistance. Sizes 12 and 8
 * average 10 > 9, giving 13; sizes 4 and 6 average 5, giving 9. On non-ghosts the aim controller
 * stays null and Update does nothing.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ConstraintOnAim : BuildConstraint
    {
        public GameObject orientationReference;
        public float minDistance = 9;
        PlayerAimController playerAimController;
        float distance = 0;

        void Start()
        {
            if (gameObject.GetComponent<ConstructibleGhost>() != null)
            {
                playerAimController = gameObject.GetComponent<ConstructibleGhost>().GetPlayerAimController();
                Vector3 size = BoundsHelper.GetBoundsOfChildren(gameObject).size;
                float middleCubeSize = (size.x + size.y) / 2;
                distance = middleCubeSize > minDistance ? middleCubeSize + 3 : minDistance;
            }

            base.Start();
        }
        void Update()
        {
            if (playerAimController != null)
            {
                gameObject.transform.position = playerAimController.GetAimRay().GetPoint(distance);
                if (orientationReference != null)
                {
                    Vector3 aimedDirection = gameObject.transform.position - orientationReference.transform.position;
                    // (ghost - player) - (ghost - reference) reduces to reference - player; only
                    // its vertical part is kept, and the ghost's right axis is turned onto it.
                    Vector3 targetDirection = (gameObject.transform.position - playerAimController.gameObject.transform.position) - aimedDirection;
                    Vector3 newDir = new Vector3(0, targetDirection.y, 0);
                    Quaternion rotation = Quaternion.FromToRotation(transform.right, newDir);
                    gameObject.transform.rotation = rotation * gameObject.transform.rotation;
                }
            }
        }
    }
}
