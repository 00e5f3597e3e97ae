/*
 * Dims the multitool's three tier lights when the aimed surface is close. SetLightStatus records
 * each light's base intensity on its first call, turns on at most the chosen tier, and resets the
 * dimming factor. SetCurrentAimDistance turns an aim distance into a target factor. Update eases
 * the current factor toward that target and scales all three intensities by it. Nothing is dimmed
 * until SetLightStatus has run once.
 */
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
	public class MultiToolLight : MonoBehaviour
	{
		[SerializeField] public GameObject toolLightT1;
		[SerializeField] public GameObject toolLightT2;
		[SerializeField] public GameObject toolLightT3;
		
		private float _baseT1;
		private float _baseT2;
		private float _baseT3;
		private bool _init;
		
		private float _targetFactor;
		private float _currentFactor;
		
		public void SetLightStatus(bool isOn, int lightTier)
		{
			if (!_init)
			{
				_baseT1 = toolLightT1.GetComponent<Light>().intensity;
				_baseT2 = toolLightT2.GetComponent<Light>().intensity;
				_baseT3 = toolLightT3.GetComponent<Light>().intensity;
				
				_init = true;
			}
			
			toolLightT1.SetActive(false);
			toolLightT2.SetActive(false);
			toolLightT3.SetActive(false);

			// Tiers 2 and 3 use their own light, and any other value, including 0 or 1, falls back
			// to tier 1.
			if (lightTier == 2)
			{
				toolLightT2.SetActive(isOn);
			}
			else if (lightTier == 3)
			{
				toolLightT3.SetActive(isOn);
			}
			else
			{
				toolLightT1.SetActive(isOn);
			}

			_currentFactor = 1f;
			_targetFactor = 1f;
		}

		public void SetCurrentAimDistance(float distance)
		{
			if (!_init)
			{
				return;
			}

			float threshold = 3f;
			float firstAtenuate = 1.5f;

			_targetFactor = 1f;
			if (distance > 0 && distance < threshold)
			{
				distance = math.max(0f, distance - firstAtenuate);
				// Example: distance 2.25 gives max(0, 0.75) = 0.75, so the factor is 0.05 + 0.95 *
				// 0.75 / 1.5 = 0.525. At 1.5 or closer it is 0.05. Zero or negative distances keep
				// the factor at 1.
				_targetFactor = 0.05f + (0.95f * (distance / (threshold - firstAtenuate)));
			}
		}

		private void UpdateLightIntensity(GameObject light, float baseValue, float factor)
		{
			light.GetComponent<Light>().intensity = baseValue * factor;
		}
		
		private void Update()
		{
			if (!_init)
			{
				return;
			}

			// Changes by at most 5 per second, so a full swing from 0.05 to 1 takes about 0.19 s.
			_currentFactor = Mathf.MoveTowards(_currentFactor, _targetFactor, Time.deltaTime * 5f);
			
			UpdateLightIntensity(toolLightT1, _baseT1, _currentFactor);
			UpdateLightIntensity(toolLightT2, _baseT2, _currentFactor);
			UpdateLightIntensity(toolLightT3, _baseT3, _currentFactor);
		}
	}
}
