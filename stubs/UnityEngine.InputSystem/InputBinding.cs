// Stand-in for UnityEngine.InputSystem.InputBinding (Unity Input System): a control path bound to an action, which an override can replace.
using System;

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        public InputBinding(string path)
        {
            this.path = path;
            overridePath = null;
            id = Guid.NewGuid();
        }

        public Guid id { get; set; }

        public string path { get; set; }

        public string overridePath { get; set; }

        public string effectivePath => overridePath ?? path;
    }
}
