/*
 * Drives hover and action feedback for an interactive object. Hovering switches two groups of
 * objects in opposite directions, and an action plays sounds and particles, enables objects and
 * presses world buttons. When a proxy exists in a parent and share is true, the action is handed
 * to that proxy to broadcast and nothing runs locally. The local effects run only when share is
 * false or no proxy is found.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft {
public class ActionnableInteractive : MonoBehaviour {
    public List<GameObject> enableOnHover;
    public List<GameObject> disableOnHover;
    public List<AudioSource> soundsOnAction;
    public List<ParticleSystem> particlesOnAction;
    public List<GameObject> enableOnAction;
    public List<WorldButtonPress> buttonsOnAction;

    public void Start() {
        SetObjectVisibility(false);
    }

    /// <summary>
    /// With the default share of true and a parent proxy present, this returns right after
    /// broadcasting. A caller that must play the effects on this client passes false so that it
    /// does not go through the proxy again.
    /// </summary>
    public void OnActionInteractive(bool share = true) {
        ActionnableInteractiveProxy proxy = GetComponentInParent<ActionnableInteractiveProxy>();
        if (share && proxy != null) {
            proxy.BroadcastToAllClients();
            return;
        }

        foreach (AudioSource sound in soundsOnAction) {
            sound.Play();
        }
        foreach (ParticleSystem particle in particlesOnAction) {
            particle.Play();
        }
        foreach (GameObject objectToEnable in enableOnAction) {
            objectToEnable.SetActive(true);
        }
        foreach (WorldButtonPress button in buttonsOnAction) {
            button.PushButton();
        }
    }

    public void OnHoverInteractive() {
        SetObjectVisibility(true);
    }

    public void OnHoverOutInteractive() {
        SetObjectVisibility(false);
    }

    /// <summary>
    /// Each object in enableOnHover gets the state show, and each object in disableOnHover gets the
    /// opposite. Start calls this with false, so the hover-only objects begin hidden and the
    /// disable-on-hover objects begin active.
    /// </summary>
    private void SetObjectVisibility(bool show) {
        foreach (GameObject objectToEnable in enableOnHover) {
            objectToEnable.SetActive(show);
        }
        foreach (GameObject objectToDisable in disableOnHover) {
            objectToDisable.SetActive(!show);
        }
    }
}
}
