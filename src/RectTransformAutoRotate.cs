using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformAutoRotate : MonoBehaviour
    {
        public float speed;
        public bool inversed;
        public float xAxis;
        public float yAxis;
        public float zAxis;

        // Start is called before the first frame update
        void Start()
        {
            // The axes are negated once, so changing inversed after Start has no effect.
            if (inversed)
            {
                xAxis *= -1;
                yAxis *= -1;
                zAxis *= -1;
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Degrees per second on each axis, scaled by speed. For example, zAxis 1 with speed 90
            // turns 90 degrees per second about local z.
            GetComponent<RectTransform>().Rotate(xAxis * speed * Time.deltaTime, yAxis * speed * Time.deltaTime, zAxis * speed * Time.deltaTime);
        }
    }

}
