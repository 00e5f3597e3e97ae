/*
 * Applies a networked appearance to an animal model. The server assigns a CustomizationData value,
 * the network variable carries it to clients, and each change copies meshes from a chosen variant
 * onto the model, scales the model and builds a tinted material copy for its renderers. Awake
 * subscribes the change handler before spawning, and on clients OnNetworkSpawn replays it with the
 * value received at spawn. A scale of zero means no data has been set yet.
 */
using System;
using Unity.Collections;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SpaceCraft
{
    public class AnimalCustomizationController : NetworkBehaviour
    {
        [SerializeField] private GameObject _model;
        [SerializeField] private string _colorBellyPropertyName = "_BellyColor";
        [SerializeField] private string _colorTopPropertyName = "_TopColor";
        [SerializeField] private string _colorPatternPropertyName = "_PatternColor";
        [SerializeField] private string _patternMaskPropertyName = "_PatternMask";
        [SerializeField] private string _bioLuminescenceFactorPropertyName = "_Biolumi";
        [SerializeField] private Texture[] _patternMasks;
        [SerializeField] private GameObject[] _variants;
        [SerializeField] private Material _material;
        [SerializeField] private float _scaleFactorPerTraitValue = 0.2f;
        /// <summary>
        /// Its default value has scale 0, so IsReady stays false and UpdateCustomizationData does
        /// nothing until real data is assigned.
        /// </summary>
        private readonly NetworkVariable<CustomizationData> _currentData = new NetworkVariable<CustomizationData>();
        private Material _customMaterial;

        [Serializable]
        public struct CustomizationData : INetworkSerializeByMemcpy
        {
            /// <summary>
            /// Used as an index into _variants; GetVariantCount gives the valid range.
            /// </summary>
            public short variantIndex;
            public Color colorBelly;
            public Color colorTop;
            public Color colorPattern;
            /// <summary>
            /// Used as an index into _patternMasks; GetPatternCount gives the valid range.
            /// </summary>
            public short patternIndex;
            /// <summary>
            /// A trait value rather than a multiplier: 0 means unset and 1 gives the unscaled
            /// model.
            /// </summary>
            public short scale;
            /// <summary>
            /// Stored at ten times the shader value and divided by 10 before it is set on the
            /// material.
            /// </summary>
            public half bioluminescenceFactor;
        }

        public bool IsReady => _currentData.Value.scale > 0;

        private void Awake()
        {
            _currentData.OnValueChanged += (_, cur) => { UpdateCustomizationData(cur); };
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Destroy(_customMaterial);
        }

        public override void OnNetworkSpawn()
        {
            if (!IsServer)
            {
                _currentData.OnValueChanged?.Invoke(_currentData.Value, _currentData.Value);
            }
        }

        /// <summary>
        /// Renderers in the model and in the variant are paired by their order in
        /// GetComponentsInChildren, with inactive ones included. Each model renderer takes the mesh
        /// and the active flag of its variant counterpart.
        /// </summary>
        private void UpdateCustomizationData(in CustomizationData data)
        {
            if (data.scale == 0) return;
            var renderersInModel = _model.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            var renderersInVariant = _variants[data.variantIndex].GetComponentsInChildren<SkinnedMeshRenderer>(true);
            for (var i = 0; i < renderersInModel.Length; i++)
            {
                renderersInModel[i].gameObject.SetActive(renderersInVariant[i].gameObject.activeSelf);
                renderersInModel[i].sharedMesh = renderersInVariant[i].sharedMesh;
            }

            // Scale grows linearly from 1 at trait value 1. With the default 0.2, a trait of 3
            // gives 1 + 2 * 0.2 = 1.4.
            var scale = 1 + (data.scale - 1) * _scaleFactorPerTraitValue;
            _model.transform.localScale = new Vector3(scale, scale, scale);
            // The shared _material asset is copied so that it is never tinted itself; OnDestroy
            // destroys the copy held here.
            _customMaterial = new Material(_material);
            _customMaterial.SetColor(_colorBellyPropertyName, data.colorBelly);
            _customMaterial.SetColor(_colorTopPropertyName, data.colorTop);
            _customMaterial.SetColor(_colorPatternPropertyName, data.colorPattern);
            _customMaterial.SetTexture(_patternMaskPropertyName, _patternMasks[data.patternIndex]);
            _customMaterial.SetFloat(_bioLuminescenceFactorPropertyName, data.bioluminescenceFactor / 10f);
            // Unlike the lookup above, this one finds only active renderers, including those just
            // enabled from the variant.
            foreach (var r in _model.GetComponentsInChildren<Renderer>())
            {
                r.sharedMaterial = _customMaterial;
            }
        }

        /// <summary>
        /// On the server, assigning the value raises OnValueChanged locally and replicates the
        /// value, so client handlers apply it too.
        /// </summary>
        public void SetCustomizationData(in CustomizationData data)
        {
            _currentData.Value = data;
        }

        public int GetVariantCount()
        {
            return _variants.Length;
        }

        public int GetPatternCount() {
            return _patternMasks.Length;
        }
    }
}
