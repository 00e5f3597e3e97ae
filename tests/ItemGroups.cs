using UnityEngine;

namespace SpaceCraft.Tests
{
    // Item groups made as StaticDataHandler makes them from their data.
    public static class ItemGroups
    {
        public static GroupItem Make(string id)
        {
            // A ScriptableObject is made through CreateInstance rather than its constructor.
            GroupDataItem data = ScriptableObject.CreateInstance<GroupDataItem>();
            data.id = id;
            return new GroupItem(data);
        }
    }
}
