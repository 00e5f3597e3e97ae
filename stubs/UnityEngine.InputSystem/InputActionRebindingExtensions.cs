// Stand-in for UnityEngine.InputSystem.InputActionRebindingExtensions (Unity Input System): binding display strings and saved overrides.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static string GetBindingDisplayString(this InputAction action, int bindingIndex)
        {
            return GetBindingDisplayString(action, bindingIndex, out string _, out string _);
        }

        // From a path such as "<Keyboard>/leftShift": deviceLayoutName "Keyboard", controlPath "leftShift", returns "Left Shift".
        public static string GetBindingDisplayString(this InputAction action, int bindingIndex,
            out string deviceLayoutName, out string controlPath)
        {
            List<InputBinding> bindings = action.bindingList;
            if (bindingIndex < 0 || bindingIndex >= bindings.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(bindingIndex));
            }
            string path = bindings[bindingIndex].effectivePath ?? string.Empty;
            deviceLayoutName = null;
            controlPath = path;
            if (path.StartsWith("<"))
            {
                int close = path.IndexOf('>');
                if (close > 0)
                {
                    deviceLayoutName = path.Substring(1, close - 1);
                    controlPath = path.Substring(close + 1).TrimStart('/');
                }
            }
            int lastSlash = controlPath.LastIndexOf('/');
            return ToWords(lastSlash >= 0 ? controlPath.Substring(lastSlash + 1) : controlPath);
        }

        // Reads what the Input System saves: {"bindings":[{"action":"Map/Action","id":"<binding guid>","path":"<override path>",...}]}.
        public static void LoadBindingOverridesFromJson(this InputActionMap actionMap, string json, bool removeExisting = true)
        {
            if (removeExisting)
            {
                foreach (InputAction action in actionMap.actionList)
                {
                    List<InputBinding> bindings = action.bindingList;
                    for (int i = 0; i < bindings.Count; i++)
                    {
                        InputBinding binding = bindings[i];
                        binding.overridePath = null;
                        bindings[i] = binding;
                    }
                }
            }
            JToken overrides = JObject.Parse(json)["bindings"];
            if (overrides == null)
            {
                return;
            }
            foreach (JToken entry in overrides)
            {
                if (!Guid.TryParse((string)entry["id"], out Guid id))
                {
                    continue;
                }
                foreach (InputAction action in actionMap.actionList)
                {
                    List<InputBinding> bindings = action.bindingList;
                    for (int i = 0; i < bindings.Count; i++)
                    {
                        if (bindings[i].id == id)
                        {
                            InputBinding binding = bindings[i];
                            // Only the override path is restored. The Input System's loader also
                            // restores each entry's interaction and processor overrides.
                            binding.overridePath = (string)entry["path"];
                            bindings[i] = binding;
                        }
                    }
                }
            }
        }

        private static string ToWords(string controlName)
        {
            StringBuilder words = new StringBuilder();
            for (int i = 0; i < controlName.Length; i++)
            {
                char c = controlName[i];
                if (i > 0 && char.IsUpper(c) && !char.IsUpper(controlName[i - 1]))
                {
                    words.Append(' ');
                }
                words.Append(i == 0 ? char.ToUpperInvariant(c) : c);
            }
            return words.ToString();
        }
    }
}
