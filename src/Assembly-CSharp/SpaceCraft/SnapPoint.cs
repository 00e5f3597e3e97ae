/*
 * Snaps a build ghost onto a nearby SnapReceiver that shares one of its identifiers. Outside a
 * ghost, the component removes itself. On a ghost, it adds a trigger box of the original
 * collider's size after 0.5 seconds. When that trigger touches a matching receiver, LateUpdate
 * moves the whole ghost each frame so this point sits on the receiver's first child. It stops once
 * the gap reaches leaveSnapDistance. The builder display's snap icon follows that state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class SnapPoint : MonoBehaviour
    {
        [Tooltip("This will only snap to collider with this SnapsIdentifier")]
        public List<DataConfig.SnapsIdentifier> identifiersToSnap;

        public bool useForward = false;
        private Bounds saveColliderBounds;
        private BoxCollider newCollider;
        /// <summary>
        /// The receiver's first child, which is the point the ghost is pulled onto.
        /// </summary>
        private Transform snapReceiverRef = null;
        private BuilderDisplayer builderDisplayer;
        private GameObject ghostObject;
        /// <summary>
        /// The snap holds while the gap is under this many units. With the default of 4, a gap of 3
        /// moves the ghost by 3, and a gap of 5 releases the snap.
        /// </summary>
        public float leaveSnapDistance = 4;
        bool isSnapped = false;

        void Start()
        {
            if (GetComponentInParent<ConstructibleGhost>() == null)
            {
                Destroy(this);
                return;
            }

            // The size is taken now, before the delayed trigger box is added.
            saveColliderBounds = GetComponent<Collider>().bounds;
            Invoke("RecreateCollider", 0.5f);
            builderDisplayer = Managers.GetManager<DisplayersHandler>().GetBuilderDisplayer();
            ghostObject = GetComponentInParent<ConstructibleGhost>().gameObject;
        }

        void RecreateCollider()
        {
            newCollider = gameObject.AddComponent<BoxCollider>();
            // Uses the world-space size of the bounds, centred on this object.
            newCollider.center = new Vector3(0, 0, 0);
            newCollider.size = saveColliderBounds.size;
            newCollider.isTrigger = true;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.GetComponent<SnapReceiver>() != null)
            {
                foreach (DataConfig.SnapsIdentifier idToSnap in identifiersToSnap)
                {
                    if (other.gameObject.GetComponent<SnapReceiver>().HasSnapIdentifier(idToSnap))
                    {
                        // Takes the first identifier that the receiver also has, then stops
                        // searching.
                        snapReceiverRef = other.gameObject.transform.GetChild(0);
                        isSnapped = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// LateUpdate runs after every Update, so this offset is applied after any movement made
        /// during Update in the same frame.
        /// </summary>
        void LateUpdate()
        {
            if (isSnapped)
            {
                Snap();
            }
        }

        void Snap()
        {
            // Does nothing until the delayed trigger box exists.
            if (newCollider == null)
            {
                return;
            }

            // With useForward set, the two forward vectors must point nearly opposite, with a dot
            // product of -0.9 or less, about 154 degrees or more apart.
            if (useForward && Vector3.Dot(transform.forward, snapReceiverRef.transform.forward) > -0.9f)
            {
                return;
            }

            Vector3 diff = snapReceiverRef.transform.position - newCollider.gameObject.transform.position;
            if (Vector3.Magnitude(diff) < leaveSnapDistance)
            {
                // Moves the whole ghost by the gap, not just this point.
                ghostObject.transform.position += diff;
                builderDisplayer.SetSnapsIconStatus(true);
            }
            else
            {
                // Leaving turns off the snap until another trigger entry with a matching receiver.
                isSnapped = false;
                builderDisplayer.SetSnapsIconStatus(false);
            }
        }

        void OnDestroy()
        {
            if (builderDisplayer != null)
            {
                builderDisplayer.SetSnapsIconStatus(false);
            }
        }
    }
}
