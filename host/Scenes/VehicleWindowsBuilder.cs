using UnityEngine;

namespace SpaceCraft.Host
{
    // The vehicles' window, hidden until opened: back to garage (a garage's screen opens it) lists the vehicles by their
    // position; while the garage cools down it shows the waiting screen and its timer instead.
    public static class VehicleWindowsBuilder
    {
        public static void Build(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowVehicleBackToGarage", windows, false);
            UiWindowVehicleBackToGarage backToGarage = window.AddComponent<UiWindowVehicleBackToGarage>();
            backToGarage.title = Ui.Text("Title", window, "Back to garage");
            backToGarage.uiClickList = SignalWindowsBuilder.ClickList(window);
            backToGarage.waitingScreen = Ui.Node("WaitingScreen", window, false);
            Ui.Text("Waiting", backToGarage.waitingScreen, "The garage is cooling down");
            backToGarage.timerText = Ui.Text("Timer", backToGarage.waitingScreen);
        }
    }
}
