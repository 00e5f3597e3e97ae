/*
 * Shakes the player camera by jittering its local position around the position captured in Start.
 * SetShaking with a value starts a shake whose strength, scaled by the shake sensitivity option,
 * drops by the decrease rate per second. Update ends the shake once the strength reaches zero and
 * puts the camera back. The component disables itself when no child camera exists, and entering a
 * trigger tagged StopCameraShaking halts the shaking.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace SpaceCraft
{
	public class PlayerCameraShake : MonoBehaviour
	{
		private float shakeValue;
		private bool previousWasPositiv;
		private Camera camera;
		private Vector3 originalCamPosition;
		private bool isShaking;
		private float decreaseValue;
		private float shakeSensitivity;
		private void Start()
		{
			camera = GetComponentInChildren<Camera>();
			if (camera != null)
			{
				originalCamPosition = camera.transform.localPosition;
			}
			SetShakeSensitivity(GameOptionsUtility.GameOption.Get<GameOptionsUtility.GeneralOption>().shakeSensitivity);
			if (camera == null)
			{
				this.enabled = false;
			}
		}
		
		private void Update()
		{
			if (!isShaking)
			{
				return;
			}
			
			// The sign flips every frame, so the offsets push one way and then back.
			previousWasPositiv = !previousWasPositiv;
			Vector3 oldCameraPosition = camera.transform.localPosition;
			float xValue = Random.Range(0, shakeValue);
			float zValue = Random.Range(0, shakeValue);
			if (!previousWasPositiv)
			{
				xValue *= -1;
			}

			if (!previousWasPositiv)
			{
				zValue *= -1;
			}
			
			// Offsets add to the current position rather than the original, and the second random
			// value moves y, not z.
			camera.transform.localPosition = new Vector3(oldCameraPosition.x + xValue, oldCameraPosition.y + zValue, oldCameraPosition.z);

			// Integer Range gives 0 to 9, so about one frame in ten snaps back to the original
			// position.
			if (Random.Range(0, 10) > 8)
			{
				camera.transform.localPosition = originalCamPosition;
			}
			
			// With a decrease rate of zero, the shake lasts until SetShaking(false) or the stop
			// trigger.
			if (decreaseValue > 0 && shakeValue > 0)
			{
				shakeValue -= decreaseValue * Time.deltaTime;
			}

			if (shakeValue <= 0)
			{
				isShaking = false;
				camera.transform.localPosition = originalCamPosition;
			}
		}

		public void SetShaking(bool _isShaking)
		{
			// Only toggles the flag. If the strength has run out, true stops again on the next
			// Update.
			isShaking = _isShaking;
		}
		
		public void SetShaking(bool _isShaking, float _shakeValue, float _decreaseValue)
		{
			isShaking = _isShaking;
			// A sensitivity of 0 gives zero strength, which ends the shake on the next Update.
			shakeValue = _shakeValue * shakeSensitivity;
			decreaseValue = _decreaseValue;
		}
		
		public void SetShakeSensitivity(float _sensitivity)
		{
			shakeSensitivity = _sensitivity;
		}

		private void OnTriggerEnter(Collider other)
		{
			if (other.GetComponent<HomemadeTag>() != null && other.GetComponent<HomemadeTag>().GetHomemadeTag() == DataConfig.HomemadeTag.StopCameraShaking)
			{
				// Stops at once but leaves the camera at its current offset.
				isShaking = false;
			}	
		}
	}
}
