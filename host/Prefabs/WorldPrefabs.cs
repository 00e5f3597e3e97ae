using System.Collections.Generic;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The prefabs of things in the world: item models, the network containers that carry an item in the world,
    // and the buildings (a networked root with the game's machine components, a model child that the player aims at).
    public static class WorldPrefabs
    {
        // An item's model: a small mesh with a collider (what a container shows and a player grabs).
        public static GameObject Item(string name)
        {
            return Objects.CreatePrefab(name, root =>
            {
                AddModel(root, new Vector3(0.3f, 0.3f, 0.3f));
                BoxCollider box = root.AddComponent<BoxCollider>();
                box.size = new Vector3(0.3f, 0.3f, 0.3f);
                box.center = new Vector3(0, 0.15f, 0);
            });
        }

        // What WorldObjectsHandler instantiates for an item placed in the world: it creates the item's model as its child.
        public static GameObject NetworkContainer(string name, bool withRigidbody, bool withInventory)
        {
            return Objects.CreatePrefab(name, root =>
            {
                root.AddComponent<NetworkObject>();
                root.AddComponent<NetworkTransform>();
                if (withRigidbody)
                {
                    root.AddComponent<Rigidbody>();
                }
                root.AddComponent<GroupNetworkContainer>();
                root.AddComponent<WorldObjectAssociatedProxy>();
                if (withInventory)
                {
                    root.AddComponent<InventoryAssociatedProxy>();
                }
            });
        }

        // A building: networked root (ConstructibleProxy, WorldObjectAssociated), placed on surfaces and not into other
        // buildings as a ghost, and a model child holding the collider and the actions a player aims at; returns the model
        // so that callers add their machine parts.
        public static GameObject Building(string name, Vector3 size, System.Action<GameObject, GameObject> parts = null)
        {
            return Objects.CreatePrefab(name, root =>
            {
                root.AddComponent<NetworkObject>();
                root.AddComponent<ConstructibleProxy>();
                root.AddComponent<WorldObjectAssociated>();
                GameObject model = AddModel(root, size);
                BoxCollider box = model.AddComponent<BoxCollider>();
                box.size = size;
                box.center = new Vector3(0, size.y / 2, 0);
                ConstructionPrefabs.Placeable(root, size);
                parts?.Invoke(root, model);
            });
        }

        // A part of a building that the player aims at: a box of that size standing at that place.
        public static GameObject Part(GameObject root, string name, Vector3 localPosition, Vector3 size)
        {
            GameObject part = new GameObject(name);
            part.transform.SetParent(root.transform, false);
            part.transform.localPosition = localPosition;
            BoxCollider box = part.AddComponent<BoxCollider>();
            box.size = size;
            box.center = new Vector3(0, size.y / 2, 0);
            return part;
        }

        // What plays when the player acts on that node (ActionnableInteractive): the sound.
        public static ActionnableInteractive Interactive(GameObject node, AudioSource sound)
        {
            ActionnableInteractive interactive = node.AddComponent<ActionnableInteractive>();
            interactive.enableOnHover = new List<GameObject>();
            interactive.disableOnHover = new List<GameObject>();
            interactive.soundsOnAction = new List<AudioSource> { sound };
            interactive.particlesOnAction = new List<ParticleSystem>();
            interactive.enableOnAction = new List<GameObject>();
            interactive.buttonsOnAction = new List<WorldButtonPress>();
            return interactive;
        }

        // A scene prop standing on its point: its model and a box collider of that size.
        public static GameObject Prop(string name, Vector3 size)
        {
            GameObject prop = new GameObject(name);
            AddModel(prop, size);
            BoxCollider box = prop.AddComponent<BoxCollider>();
            box.size = size;
            box.center = new Vector3(0, size.y / 2, 0);
            return prop;
        }

        public static GameObject AddModel(GameObject parent, Vector3 size)
        {
            GameObject model = new GameObject("Model");
            model.transform.SetParent(parent.transform, false);
            Mesh mesh = new Mesh();
            mesh.name = parent.name;
            mesh.vertices = new[]
            {
                new Vector3(-size.x / 2, 0, -size.z / 2), new Vector3(size.x / 2, 0, -size.z / 2),
                new Vector3(size.x / 2, size.y, size.z / 2), new Vector3(-size.x / 2, size.y, size.z / 2)
            };
            model.AddComponent<MeshFilter>().sharedMesh = mesh;
            model.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            return model;
        }
    }
}
