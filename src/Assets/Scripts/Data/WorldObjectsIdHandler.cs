/*
 * Generates random ids for objects created at runtime and tells them apart from scene-placed
 * objects by their range.
 */
namespace SpaceCraft
{
    public static class WorldObjectsIdHandler
    {
        public static int GetNewWorldObjectIdForDb()
        {
            int baseId = 20;
            for (int i = 0; i < 10000; i++)
            {
                // Example: sub-id 1234567 gives 200000000 + 1234567 = 201234567, and ids span
                // 201000000 to 209999998.
                int uniqueId = baseId * 10000000 + GetNewWorldObjectSubId();
                if (WorldObjectsHandler.Instance == null || WorldObjectsHandler.Instance.GetWorldObjectViaId(uniqueId) == null)
                {
                    return uniqueId;
                }
            }
            // Returns 0 after 10000 draws that all collided.
            return 0;
        }
        private static int GetNewWorldObjectSubId()
        {
            return UnityEngine.Random.Range(1000000, 9999999);
        }

        public static bool IsWorldObjectFromScene(int _worldObjectId)
        {
            return _worldObjectId - 200000000 < 0;
        }
    }
}
