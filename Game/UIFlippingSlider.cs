using UnityEngine;

// Overrides UISlider to be able to go from left-to-right and flip to right-to-left at a specified flip point
// So when flipped moving the knob to the right will decrement and moving to the left will increment
//
// Example usage. Slider should move from 25% to 75% in a left to right direction (value = 0.5)
// Normally you would have to position and then flip the slider yourself
// Using this class the flip is handled automatically
//
// #1. Turn on flipping via m_enableFlipping
// #2. Specify where to flip the slider (flip point) - you can set this to anything you like, 0.5 is half way
// #3. set the value to something which updates graphics (slider will flip as value will get interpolated)
//
// Values up to the flip point will go from left to right
// Values above the flip point will go from right to left
[AddComponentMenu("NGUI/Interaction/NGUI Flipping Slider")]
[ExecuteInEditMode]
public class UIFlippingSlider : UISlider
{
	public bool m_enableFlipping = false;
	public float m_flipPoint = 0.5f;
	
	// Overridden from UISlider/UIProgressBar
	public float value
	{
		get
		{
			// Carry on treating the slider as usual
			return base.value;
		}

		set
		{
			// Clamped first so the flip maths only ever sees 0..1 input.
			float corrected = Mathf.Clamp01(value);

			if(m_enableFlipping)
			{
				// Calculate a normalized value based on flip
				float val = corrected / m_flipPoint;

	            // Up to the flip point the value is rescaled onto 0..1 left to right, e.g. 0.25
	            // with flip point 0.5 gives 0.5.
	            if(val > 1)
	            {
					// Past the flip point the remainder is rescaled in reverse, e.g. 0.75 with
					// flip point 0.5 gives (1 - 0.75) / 0.5 = 0.5 filling right to left.
					corrected = (1.0f - corrected) / (1.0f - m_flipPoint);
	            	mFill = FillDirection.RightToLeft;
	            }
	            else
	            {
	            	corrected = val;
					mFill = FillDirection.LeftToRight;
	            }
			}

	        // If the values are different fire off an event callback
			if (mValue != corrected)
			{
				float oldValue = this.value;
				mValue = corrected;

				// Compares through the getter so onChange fires only when the value actually seen
				// by callers changes.
				if (oldValue != this.value) 
				{
					ForceUpdate();

					if (NGUITools.GetActive(this) && EventDelegate.IsValid(onChange))
					{
						// current is set only for the duration of the callbacks so handlers can
						// read which slider fired.
						current = this;
						EventDelegate.Execute(onChange);
						current = null;
					}
				}
			}
		}
	}
}
