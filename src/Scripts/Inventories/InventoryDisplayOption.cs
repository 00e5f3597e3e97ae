/*
 * A settings object that carries one boolean flag, showMoveAll.
 */
namespace SpaceCraft
{
    public class InventoryDisplayOptions
    {
        public bool showMoveAll { get; set; }
    }
}
