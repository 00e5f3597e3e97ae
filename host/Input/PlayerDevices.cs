using System.Collections.Generic;
using System.Text;
using SpaceCraft;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // The stand-in for the player's keyboard, mouse and pad: works the game's input actions, points at UI objects by
    // name, types into input fields, and tells what the screen shows. Used by the host's --input file and by the tests.
    public class PlayerDevices
    {
        private readonly PlayerControls _controls;
        private GameObject _hovered;
        private Gamepad _gamepad;

        public PlayerDevices(PlayerControls controls)
        {
            _controls = controls;
        }

        // An action of the game's controls held down; false when the controls have no such action.
        public bool Press(string actionName)
        {
            InputAction action = _controls.Find(actionName);
            action?.Press(_gamepad);
            return action != null;
        }

        public bool Release(string actionName)
        {
            InputAction action = _controls.Find(actionName);
            action?.Release();
            return action != null;
        }

        // Pressed for one frame, then let go.
        public bool Tap(string actionName)
        {
            if (!Press(actionName))
            {
                return false;
            }
            Engine.Step();
            return Release(actionName);
        }

        // The move keys or stick, kept until the next move (0 0 lets go); the pad's stick also navigates the menus.
        public void Move(float x, float y)
        {
            _controls.Find("Move").SetValue(new Vector2(x, y), _gamepad);
            if (_gamepad != null)
            {
                _controls.Find("Navigate").SetValue(new Vector2(x, y), _gamepad);
            }
        }

        // A pad plugged in (then the presses, moves and looks come from it) or unplugged (back to keyboard and mouse).
        public void Gamepad(bool attached)
        {
            if (attached && _gamepad == null)
            {
                _gamepad = InputSystem.AddDevice<Gamepad>();
            }
            else if (!attached && _gamepad != null)
            {
                InputSystem.RemoveDevice(_gamepad);
                _gamepad = null;
            }
        }

        // One mouse movement: the delta for one frame.
        public void Look(float dx, float dy)
        {
            OneFrame("Look", new Vector2(dx, dy));
        }

        // One wheel step.
        public void Scroll(float steps)
        {
            OneFrame("RotateObject", new Vector2(0f, steps));
        }

        public bool Click(string nameOrPath)
        {
            return Point(nameOrPath, target => Pointer.Click(target));
        }

        public bool RightClick(string nameOrPath)
        {
            return Point(nameOrPath, target => Pointer.Click(target, PointerEventData.InputButton.Right));
        }

        // The pointer leaves what it was on and enters the object.
        public bool Hover(string nameOrPath)
        {
            return Point(nameOrPath, target =>
            {
                if (_hovered != null)
                {
                    Pointer.Exit(_hovered);
                }
                _hovered = target;
                Pointer.Enter(target);
            });
        }

        // The text typed into the input field, then Enter.
        public bool Type(string nameOrPath, string text)
        {
            GameObject target = FindUi(nameOrPath);
            TMP_InputField field = target != null ? target.GetComponentInChildren<TMP_InputField>() : null;
            if (field == null)
            {
                return false;
            }
            field.Select();
            field.ActivateInputField();
            field.text = text;
            return Tap("PressEnter");
        }

        // What the screen shows: the open windows, the active texts (object name and text) and item displays (group id;
        // greyed: a recipe's ingredient the backpack lacks).
        public string Screen()
        {
            StringBuilder screen = new StringBuilder();
            foreach (UiWindow window in Object.FindObjectsByType<UiWindow>(FindObjectsSortMode.None))
            {
                screen.AppendLine("window " + window.name);
            }
            foreach (GameObject node in UiObjects())
            {
                TMP_Text text = node.GetComponent<TMP_Text>();
                if (text != null && !string.IsNullOrEmpty(text.text))
                {
                    screen.AppendLine(node.name + ": " + text.text);
                }
                string item = ItemShown(node);
                if (item != null)
                {
                    GroupDisplayer shown = node.GetComponent<GroupDisplayer>();
                    screen.AppendLine(node.name + ": item " + item + (shown != null && shown.image.color.a < 1 ? " (greyed)" : ""));
                }
                Image image = node.GetComponent<Image>();
                if (image != null && image.fillAmount > 0 && image.fillAmount < 1)
                {
                    screen.AppendLine(node.name + ": filled " + Mathf.RoundToInt(image.fillAmount * 100) + "%");
                }
            }
            return screen.ToString();
        }

        // The first active UI object, in the canvases' order, of that name or whose last parents' names end that path;
        // a name may also be the item the object shows (Grid/Iron: the first slot of that grid holding iron; Grid/Iron/Drop:
        // its drop icon);
        // NAME#N names the Nth active object of that name among its parent's children.
        public static GameObject FindUi(string nameOrPath)
        {
            string[] names = nameOrPath.Split('/');
            foreach (GameObject node in UiObjects())
            {
                Transform current = node.transform;
                int i = names.Length - 1;
                while (i >= 0 && current != null && (Named(current, names[i]) || ItemShown(current.gameObject) == names[i]))
                {
                    current = current.parent;
                    i--;
                }
                if (i < 0)
                {
                    return node;
                }
            }
            return null;
        }

        private static bool Named(Transform node, string name)
        {
            int hash = name.LastIndexOf('#');
            if (hash < 0)
            {
                return node.name == name;
            }
            int n = 1;
            for (int i = 0; node.parent != null && node.parent.GetChild(i) != node; i++)
            {
                n += node.parent.GetChild(i).name == node.name && node.parent.GetChild(i).gameObject.activeSelf ? 1 : 0;
            }
            return node.name == name.Substring(0, hash) && name.Substring(hash + 1) == n.ToString();
        }

        // The group an item display shows (its icon is named after the group): a group displayer, an inventory slot, an
        // icon that shows the group's infos on hover (the craft and construction windows), or a machine's screen showing
        // its chosen group; null for anything else.
        private static string ItemShown(GameObject node)
        {
            Image icon = node.GetComponent<GroupDisplayer>()?.image ?? node.GetComponent<InventoryBlock>()?.groupImage;
            if (icon == null && node.GetComponent<EventHoverShowGroup>() != null)
            {
                icon = node.GetComponent<Image>();
            }
            Image screen = node.GetComponent<ScreenShowLinkedGroup>()?.imageOnScreen;
            if (icon == null && screen != null && screen.enabled)
            {
                icon = screen;
            }
            return icon != null && icon.sprite != null ? icon.sprite.name : null;
        }

        // The active objects under the outermost active canvases, depth first.
        private static List<GameObject> UiObjects()
        {
            List<GameObject> nodes = new List<GameObject>();
            foreach (Canvas canvas in Object.FindObjectsByType<Canvas>(FindObjectsSortMode.None))
            {
                Transform parent = canvas.transform.parent;
                if (parent == null || parent.GetComponentInParent<Canvas>() == null)
                {
                    AddActive(canvas.transform, nodes);
                }
            }
            return nodes;
        }

        private static void AddActive(Transform node, List<GameObject> nodes)
        {
            if (!node.gameObject.activeInHierarchy)
            {
                return;
            }
            nodes.Add(node.gameObject);
            for (int i = 0; i < node.childCount; i++)
            {
                AddActive(node.GetChild(i), nodes);
            }
        }

        private bool Point(string nameOrPath, System.Action<GameObject> act)
        {
            GameObject target = FindUi(nameOrPath);
            if (target != null)
            {
                act(target);
            }
            return target != null;
        }

        private void OneFrame(string actionName, Vector2 value)
        {
            InputAction action = _controls.Find(actionName);
            action.SetValue(value, _gamepad != null ? _gamepad : Mouse.current);
            Engine.Step();
            action.SetValue(null, _gamepad != null ? _gamepad : Mouse.current);
        }
    }
}
