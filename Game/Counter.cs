/*
 * Counts a UILabel from m_counterStart to m_counterTarget over m_durationSeconds, after waiting
 * m_delay seconds. StartCounting launches a coroutine that turns elapsed frame time into a 0 to 1
 * progress, optionally eased. It blends the two values, or swaps the weights for Reverse, and
 * writes the label only when the formatted text changes, playing an optional sound. m_running
 * keeps a second coroutine from starting, and OnDisable sets both flags to finished.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Counter : ProgressGameBase {
	public UILabel m_counterLabel;
	/// <summary>
	/// Seconds, summed from Time.deltaTime, before the value starts moving.
	/// </summary>
	public double m_delay;
	public bool m_running;
	string m_labelValue = string.Empty;
	bool m_countingComplete = false;
	int m_counterWhole = 0;
	double m_counterCurrent = 0.0d;

	public double m_durationSeconds = 1.0d;
	public double m_counterStart = 0.0d;
	public double m_counterTarget = 0.0d;
	public string m_onChangeSound;
	public CountDirection m_countDirection = CountDirection.Default;
	public CountStyle m_countStyle = CountStyle.Linear;
	[Serializable]
	public enum CountType
	{
		WholeNumbers = 0,
		FractionalNumbers
	}
	public CountType m_countType = CountType.WholeNumbers;
	public enum CountStyle {
		Linear,
		EaseInEaseOut
	}
	public enum CountDirection {
		Default,
		Reverse
	}

	protected override void OnLink ()
	{
		base.OnLink ();
		m_counterLabel = GetComponent<UILabel>();
	}

	public void StartCounting(){
		if (!m_running) {
			// Clamped to 1e-7 so the progress division never divides by zero or a negative.
			m_durationSeconds = Math.Max(0.0000001, m_durationSeconds);
			m_countingComplete = false;
			if (m_countDirection == CountDirection.Default) {
				// Only a placeholder; the coroutine overwrites it once the delay has passed.
				m_counterCurrent = 0.0d;
			} else {
				m_counterCurrent = m_counterTarget;
			}
			// The coroutine runs up to its first yield inside this call and sets m_running there,
			// so a repeat call in the same frame is ignored.
			StartCoroutine(CounterUpdate());
		}
	}

	void OnDisable() {
		m_countingComplete = true;
		m_running = false;
	}

	IEnumerator CounterUpdate(){

		double deltaRatio;

		AnimationCurve curve;
		if (m_countStyle == CountStyle.Linear) {
			curve = AnimationCurve.Linear (0, 0, 1, 1);
		} else {
			curve = AnimationCurve.EaseInOut (0, 0, 1, 1);
		}

		m_running = true;
		// Seeds the comparison with the label's current text, so an unchanged first value does not
		// replay the sound.
		string lastLabelValue = m_labelValue = m_counterLabel.text;
		int lastWhole = m_counterWhole;
		double lastDouble = 0.0;
		// True so the first computed value is always formatted.
		bool valueChanged = true;

		double elapsed = 0.0;
		while(!m_countingComplete) {

			if (elapsed > m_delay) {

				// For example, a delay of 0.5, a duration of 2 and an elapsed time of 1.5 give a
				// progress of 0.5.
				deltaRatio = Math.Min (1.0, (elapsed - m_delay) / m_durationSeconds);

				if( m_countStyle == CountStyle.EaseInEaseOut){
					deltaRatio = curve.Evaluate((float)deltaRatio);
				}

				double startRatio = 1.0 - deltaRatio;
				// Reverse swaps the weights: with start 0, target 100 and progress 0.25, Default
				// shows 25, while Reverse gets startRatio 0.25 and deltaRatio 0.75 and shows 75,
				// so it runs from 100 down to 0.
				if( m_countDirection == CountDirection.Reverse) {
					startRatio = deltaRatio;
					deltaRatio = 1.0 - startRatio;
				}

				m_counterCurrent = m_counterStart * startRatio + m_counterTarget * deltaRatio;

				if (m_countType == CountType.WholeNumbers) {
					// Rounds to the nearest integer with ties to even, so 2.5 shows 2 and 3.5
					// shows 4.
					m_counterWhole = Convert.ToInt32( m_counterCurrent );
					if( !valueChanged)
						valueChanged = (m_counterWhole != lastWhole);
					lastWhole = m_counterWhole;
				} else {
					if (!valueChanged)
						valueChanged = (m_counterCurrent != lastDouble);
					lastDouble = m_counterCurrent;
				}

				if (valueChanged) {
					if( m_countType == CountType.WholeNumbers) {
						// N0 adds the current culture's group separators, so 12345 shows as 12,345
						// in English cultures.
						m_labelValue = string.Format("{0:N0}", m_counterWhole);
					} else {
						m_labelValue = Currency.Value(m_counterCurrent) +" "+ Currency.GetDenomination(m_counterCurrent);
					}
					if( m_labelValue != lastLabelValue) {
						lastLabelValue = m_labelValue;
						m_counterLabel.text = m_labelValue;
						if (!string.IsNullOrEmpty (m_onChangeSound)) {
							Locator.Instance.Locate<SoundController>().PlaySoundStackable (m_onChangeSound);
						}
					}
				}

				// Cleared so the next frame reformats only when the number really moves.
				valueChanged = false;
				// Reverse holds the progress in startRatio after the swap.
				if( (m_countDirection == CountDirection.Reverse ? startRatio : deltaRatio) >= 1.0){
					m_countingComplete = true;
				}
			}

			// Elapsed time includes the delay, which is taken off before the progress is worked out.
			elapsed += Time.deltaTime;
			yield return 1;
		}
		m_running = false;
		yield return 0;
	}
}
