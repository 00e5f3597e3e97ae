/*
 * Writes a reference object's world position as three rounded numbers, once in Start. With no
 * reference, the text object is hidden instead.
 */
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    public class AutoWriteCoordinates : MonoBehaviour
    {
        public GameObject reference;
        public TextMeshProUGUI textContainer;

        // Start is called before the first frame update
        void Start()
        {
            if (reference == null)
            {
                textContainer.gameObject.SetActive(false);
                return;
            }
            textContainer.gameObject.SetActive(true);
            // The three values are separated by a colon and a TextMeshPro line break; for (12.4,
            // -3.6, 100.5) this gives 12, -4 and 100, since Mathf.Round sends halves to the even
            // neighbour.
            textContainer.text = CleanCoord(reference.gameObject.transform.position.x) + ":<br>" +
                                 CleanCoord(reference.gameObject.transform.position.y) + ":<br>" +
                                 CleanCoord(reference.gameObject.transform.position.z);
        }
        private string CleanCoord(float _coordinate)
        {
            return Mathf.Round(_coordinate).ToString();
        }

    }
}
