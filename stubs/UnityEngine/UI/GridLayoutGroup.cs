// Stand-in for UnityEngine.UI.GridLayoutGroup (Unity uGUI): lays its active children out in cells, row by row from the
// upper left corner, as many in a row as its width holds (at least one); done each frame before the screen would show.
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private Vector2 _cellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 _spacing;

        public Vector2 cellSize
        {
            get { return _cellSize; }
            set { _cellSize = value; }
        }

        public Vector2 spacing
        {
            get { return _spacing; }
            set { _spacing = value; }
        }

        private void LateUpdate()
        {
            RectTransform rect = (RectTransform)transform;
            Rect area = rect.rect;
            int columns = Mathf.Max(1, Mathf.FloorToInt((area.width + _spacing.x) / (_cellSize.x + _spacing.x)));
            int index = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf || !(child is RectTransform cell))
                {
                    continue;
                }
                cell.sizeDelta = _cellSize;
                cell.localPosition = new Vector3(
                    area.xMin + (index % columns) * (_cellSize.x + _spacing.x) + _cellSize.x / 2f,
                    area.yMax - (index / columns) * (_cellSize.y + _spacing.y) - _cellSize.y / 2f, 0f);
                index++;
            }
        }
    }
}
