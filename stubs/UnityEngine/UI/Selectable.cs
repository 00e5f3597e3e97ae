// Stand-in for UnityEngine.UI.Selectable (Unity uGUI): a UI element that can be selected and made non-interactable, and
// that hands the selection on to the neighbour its navigation names (explicit) or the nearest one that way (automatic).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool _interactable = true;
        [SerializeField] private Navigation _navigation = new Navigation { mode = Navigation.Mode.Automatic };
        [SerializeField] private ColorBlock _colors = new ColorBlock { selectedColor = Color.white };
        [SerializeField] private Graphic _targetGraphic;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public Navigation navigation
        {
            get { return _navigation; }
            set { _navigation = value; }
        }

        public ColorBlock colors
        {
            get { return _colors; }
            set { _colors = value; }
        }

        public Graphic targetGraphic
        {
            get { return _targetGraphic; }
            set { _targetGraphic = value; }
        }

        public virtual bool IsInteractable()
        {
            return _interactable;
        }

        public Selectable FindSelectableOnUp()
        {
            return _navigation.mode == Navigation.Mode.Explicit ? _navigation.selectOnUp : FindSelectable(Vector3.up);
        }

        public Selectable FindSelectableOnDown()
        {
            return _navigation.mode == Navigation.Mode.Explicit ? _navigation.selectOnDown : FindSelectable(Vector3.down);
        }

        public Selectable FindSelectableOnLeft()
        {
            return _navigation.mode == Navigation.Mode.Explicit ? _navigation.selectOnLeft : FindSelectable(Vector3.left);
        }

        public Selectable FindSelectableOnRight()
        {
            return _navigation.mode == Navigation.Mode.Explicit ? _navigation.selectOnRight : FindSelectable(Vector3.right);
        }

        // Automatic navigation, as Unity scores it: of the active, interactable selectables that way, the one with the
        // best ratio of distance along the direction to squared distance (the nearest, closest to the line).
        private Selectable FindSelectable(Vector3 direction)
        {
            if (_navigation.mode == Navigation.Mode.None)
            {
                return null;
            }
            Selectable best = null;
            float bestScore = 0f;
            foreach (Selectable other in FindObjectsByType<Selectable>(FindObjectsSortMode.None))
            {
                if (other == this || !other.IsActive() || !other.IsInteractable() || other._navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                Vector3 offset = other.transform.position - transform.position;
                float along = Vector3.Dot(direction, offset);
                if (along <= 0f)
                {
                    continue;
                }
                float score = along / offset.sqrMagnitude;
                if (score > bestScore)
                {
                    best = other;
                    bestScore = score;
                }
            }
            return best;
        }

        public virtual void Select()
        {
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem != null)
            {
                eventSystem.SetSelectedGameObject(gameObject);
            }
        }
    }
}
