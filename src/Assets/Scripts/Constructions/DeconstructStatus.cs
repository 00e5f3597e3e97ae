/*
 * Possible outcomes of a deconstruction attempt: allowed, or blocked by contents.
 */
namespace SpaceCraft
{
    public enum DeconstructStatus
    {
        Ok, SomethingInside, InventoryNotEmpty
    }
}
