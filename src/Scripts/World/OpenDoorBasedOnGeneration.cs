/*
 * Slides two door halves apart along local Z as a GenerateOnTrigger instance generates, and snaps
 * them shut again when its generation is unloaded. Start records the closed positions and
 * subscribes to both events. Each door covers half its offset in step with generation progress,
 * then finishes the rest over time, and the blocker is disabled only after that.
 */
using System.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    public class OpenDoorBasedOnGeneration : MonoBehaviour
    {
        [SerializeField]
        private GenerateOnTrigger _generator;

        [SerializeField]
        private GameObject _doorLeft;

        [SerializeField]
        private GameObject _doorRight;

        [SerializeField]
        private GameObject _blocker;

        [SerializeField]
        private float _openOffset;

        private Vector3 _doorLeftClosedPosition;
        private Vector3 _doorRightClosedPosition;

        private void Start()
        {
            _doorLeftClosedPosition = _doorLeft.transform.localPosition;
            _doorRightClosedPosition = _doorRight.transform.localPosition;

            void OpenDoors()
            {
                StopAllCoroutines();
                StartCoroutine(OpenDoor(_doorLeft, -_openOffset));
                StartCoroutine(OpenDoor(_doorRight, _openOffset));
            }

            _generator.OnStartGeneration += OpenDoors;
            // If generation is already running when Start runs, the event has already fired, so
            // the doors are opened directly.
            if (_generator.GetIsGenerating())
            {
                OpenDoors();
            }

            _generator.OnUnloadedGeneration += () =>
            {
                StopAllCoroutines();
                CloseDoors();
            };
        }

        private IEnumerator OpenDoor(GameObject door, float offset)
        {
            Vector3 startPosition = door.transform.localPosition;
            Vector3 endPosition = startPosition + new Vector3(0, 0, offset);

            while(_generator.GetProgress() < 1)
            {
                // The first half follows progress, e.g. progress 0.6 places the door 30% of the
                // way.
                door.transform.localPosition = Vector3.Lerp(startPosition, endPosition, _generator.GetProgress() * 0.5f);
                yield return null;
            }

            float progress = 0.5f;
            while(math.distancesq((float3)door.transform.localPosition, (float3)endPosition) > math.EPSILON)
            {
                door.transform.localPosition = Vector3.Lerp(startPosition, endPosition, progress);
                // The remaining half advances 0.2 per second, which takes about 2.5 seconds.
                progress = Mathf.Min(1f, progress + 0.2f * Time.deltaTime);
                yield return null;
            }

            _blocker.SetActive(false);
        }

        private void CloseDoors()
        {
            _doorLeft.transform.localPosition = _doorLeftClosedPosition;
            _doorRight.transform.localPosition = _doorRightClosedPosition;
            _blocker.SetActive(true);
        }
    }
}
