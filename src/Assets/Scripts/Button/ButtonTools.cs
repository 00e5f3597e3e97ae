/*
 * Delegate signatures for callbacks used across the game: toggles, selection changes, settings
 * validation, slider changes and picking up world objects.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public delegate void UiOnOffButtonsClick(bool _isOn);
    public delegate void OnChangeButtonBool();
    public delegate void OnChangeSelection(int indexOfSelection);
    public delegate void OnValidateSettings(JsonableGameState jsonableGameSettings);
    public delegate void OnChangeSliderFloat();
    public delegate void Grabed(WorldObject _worldObject, bool _showNotification = true);
}
