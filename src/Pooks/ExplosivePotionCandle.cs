/*
 * Animates a candle whose flame sits above a base that shrinks as the value given to SetHeight
 * falls from 1 to 0. Start finds the parts by child name and shows full height, and Update eases
 * the shown height toward the target each frame.
 */
using UnityEngine;

namespace Pooks
{
	public class ExplosivePotionCandle : MonoBehaviour
	{
		[SerializeField]
		private Transform CandleBase;

		[SerializeField]
		private Transform CandleFlame;

		[SerializeField]
		private float maxFlameHeight = 46f;

		[SerializeField]
		private float minFlameHeight = 10f;

		private float maxBaseScale;

		private float minBaseScale;

		private float currentValue;

		private float targetValue = 1f;

		private void Start()
		{
			Transform[] children = base.GetComponentsInChildren<Transform>();
			foreach (Transform child in children)
			{
				if (child.gameObject.name == "Base")
				{
					this.CandleBase = child;
					this.maxBaseScale = this.CandleBase.localScale.y;
					// The base shrinks by the same fraction the flame offset loses. With the
					// default heights of 46 and 10, the shortest base is about 0.22 of its
					// starting scale.
					this.minBaseScale = this.maxBaseScale * (1f - (this.maxFlameHeight - this.minFlameHeight) / this.maxFlameHeight);
				}
				else if (child.gameObject.name == "Base_Flame")
				{
					this.CandleFlame = child;
				}
			}
			this.UpdateHeight(1f);
		}

		private void Update()
		{
			if (this.targetValue != this.currentValue)
			{
				// Each frame closes a share of the gap equal to five times the frame time, then
				// snaps to the target once within 0.005 so the easing stops.
				this.currentValue += (this.targetValue - this.currentValue) * Time.deltaTime * 5f;
				if (Mathf.Abs(this.targetValue - this.currentValue) <= 0.005f)
				{
					this.currentValue = this.targetValue;
				}
				this.UpdateHeight(this.currentValue);
			}
		}

		private void UpdateHeight(float h)
		{
			float flameHeight = this.minFlameHeight + (this.maxFlameHeight - this.minFlameHeight) * h;
			this.CandleFlame.position = this.CandleBase.position;
			this.CandleFlame.Translate(Vector3.up * flameHeight, Space.Self);
			Vector3 localScale = this.CandleBase.localScale;
			localScale.y = this.minBaseScale + (this.maxBaseScale - this.minBaseScale) * h;
			this.CandleBase.localScale = localScale;
		}

		public void SetHeight(float value)
		{
			// Out-of-range inputs are clamped into 0 to 1.
			value = Mathf.Max(0f, Mathf.Min(1f, value));
			this.targetValue = value;
		}
	}
}
