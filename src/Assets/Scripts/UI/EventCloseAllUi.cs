/*
 * Public hook that asks the WindowsHandler manager to close all windows.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class EventCloseAllUi : MonoBehaviour
    {
        public void CloseAllUi()
        {
            Managers.GetManager<WindowsHandler>().CloseAllWindows();
        }
    }
}
