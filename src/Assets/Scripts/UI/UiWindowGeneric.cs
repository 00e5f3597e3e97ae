/*
 * A window whose identifier comes from the uiType field set on each instance, so one class can
 * stand for any UiType.
 */
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public class UiWindowGeneric : UiWindow
    {
        public UiType uiType;

        public override UiType GetUiIdentifier()
        {
            _uiIdentifier = uiType;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            base.OnOpen();
        }
    }
}
