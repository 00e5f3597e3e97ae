/*
 * Turns the ghost once, 0.1 seconds after Start, to face the active player horizontally, adds the
 * configured yaw, then rounds the yaw to the nearest 90 degrees. The constraint stays respected.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    public class ConstraintLookAtPlayer : BuildConstraint
    {
        public float angle;
        void Start()
        {
            isConstraintRespected = true;
            StartCoroutine(ApplyRotationUpdate(0.1f));
            base.Start();
        }
        IEnumerator ApplyRotationUpdate(float timeRepeat)
        {
            while (true)
            {
                yield return new WaitForSeconds(timeRepeat);
                ApplyRotation();
                // Ends the loop after one rotation, so later player movement doesn't turn it
                // again.
                StopAllCoroutines();
            }
        }
        private void ApplyRotation()
        {
            PlayerMainController player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            Vector3 target = new Vector3(player.transform.position.x, transform.position.y, player.transform.position.z);
            transform.LookAt(target);
            transform.Rotate(new Vector3(0f, angle, 0f));

            Vector3 endEulerAngles = transform.eulerAngles;
            // For example, 130 / 90 = 1.44 rounds to 90 and 136 gives 1.51, which rounds to 180.
            // Mathf.Round sends a 0.5 to the even value, so 45 becomes 0.
            endEulerAngles.y = Mathf.Round(endEulerAngles.y / 90f) * 90f;
            transform.eulerAngles = endEulerAngles;
        }
    }
}
