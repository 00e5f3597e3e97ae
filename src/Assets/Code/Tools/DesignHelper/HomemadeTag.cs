using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    // This class is used to tag objects.
    public class HomemadeTag : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Qualified as DataConfig.HomemadeTag because this component class has the same name.
        /// </summary>
        public DataConfig.HomemadeTag homemadeTag;
        public DataConfig.HomemadeTag GetHomemadeTag()
        {
            return homemadeTag;
        }
    }
}
