using System;
using LANDEFEN.MathLib;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Implementation idea:
    /// User can set maximum and minimum angle values from -360 to 360 degree.
    /// But inner computation should be in range (from -180 to 180), also we want
    /// to insure that minimum is less than maximum. Get Instance of this class, to
    /// calculate actual angle inside widget and modify it for UI.
    /// </summary>
    internal class AngleMap
    {
        /// <summary>
        /// Only the slider's BaseAngle, Minimum, Maximum, RotationDirection and
        /// AngleWidget-independent values are read through this reference; the map keeps no copy of
        /// them.
        /// </summary>
        private AngleSlider mAngleSlider;
        private float mMaxAngleValue, mMinAngleValue;

        public delegate void UpdateUIEventHandler(float angleValue);
        private UpdateUIEventHandler mUpdateUIEvent;

        public AngleMap(AngleSlider slider)
        {
            mAngleSlider = slider;
        }

        public event UpdateUIEventHandler UpdateUIEvent
        {
            add { this.mUpdateUIEvent += value; }
            remove { this.mUpdateUIEvent -= value; }
        }

        public void OnUpdateUIEvent(float angleValue)
        {
            if (mUpdateUIEvent != null)
                mUpdateUIEvent(angleValue); 
        }

        /// <summary>
        /// Calculate Angle inside AngleWidget, for future computations
        /// previousAngle - is an angle that we use to calculate angle that we have between different ranges.
        /// currentAngle - Angle that we will modify ("translate to robot space", "to internal").
        /// </summary>
        public float MapInnerAngleValue(float previousAngle, float currentAngle, AngleSlider.AngleRotationDirection rotationDirection)
        {
            //translate min and max angle to new positions
            float baseAngle = mAngleSlider.BaseAngle;
            // Limits are shifted by BaseAngle before the range tests, so with BaseAngle 90,
            // Minimum -90 and Maximum 120 the shifted range is 0 to 210 and takes the
            // out-of-circle branch.
            mMaxAngleValue = mAngleSlider.Maximum + baseAngle;
            mMinAngleValue = mAngleSlider.Minimum + baseAngle;

            //how wide our angle between min and max angles
            float angleDifference = Math.Abs(mAngleSlider.Maximum - mAngleSlider.Minimum);

            // CounterClockwise gives -1, so the same screen angle maps to the opposite sign in
            // slider space.
            int directionCoef = GetDirectionCoefficient();
            float inputAngle = TranslateInnerAngle(currentAngle);
            inputAngle = directionCoef * inputAngle;

            // Whole shifted range lies inside one turn: a plain clamp is enough.
            if (mMinAngleValue >= -180.0f && mMaxAngleValue <= 180.0f)
            {
                inputAngle = ProcessAngleBetweenCirclePanelRangle(inputAngle);
            }
            else if (angleDifference <= 360.0f)
            {
                // The shifted range spans more than one turn only on one side, so the angle may
                // need one wrap of 360 before it can fall inside the limits.
                if (mMinAngleValue >= -540.0f && mMinAngleValue < -180.0f)
                {
                    inputAngle = ProcessAngleOutOfCirclePanelRange(inputAngle, mMaxAngleValue, mMinAngleValue);
                }
                else if (mMaxAngleValue > 180.0f && mMaxAngleValue <= 540.0f)
                {
                    inputAngle = ProcessAngleOutOfCirclePanelRange(inputAngle, mMaxAngleValue, mMinAngleValue);
                }
            }
            else if (angleDifference > 360.0f)
            {
                // With a span over 360 degrees one screen angle matches several slider values, so
                // the previous angle and rotation direction pick which one.
                inputAngle = ProcessContainedCirclePanelRangle(previousAngle, inputAngle, rotationDirection);
            }
            // When the span is at most 360 but the shifted range reaches past 540 on either side,
            // no branch runs and the angle is returned unclamped.
            return inputAngle;
        }

        /// <summary>
        /// Modify angle which is stored inside widget (inner system angle) to user angle space.
        /// </summary>
        public float ModifyAngleValueToInternal(float angleValue)
        {
            int directionCoef = GetDirectionCoefficient();
            float baseAngle = mAngleSlider.BaseAngle;
            // The modulo in C# keeps the sign of the dividend, so the result can be negative; for
            // example base 170, angle 30 clockwise gives 200, folded below to -160.
            float internalValue = (baseAngle + directionCoef * angleValue % 360.0f) % 360.0f;

            //out of range angle values "-" or "+" to current
            //min and max range
            if (internalValue > 180.0f)
                internalValue -= 360.0f;
            if (internalValue < -180.0f)
                internalValue += 360.0f;
            return internalValue;
        }


        /// <summary>
        /// Check angle to be in a range in a [minAngleValue; maxAngleValue]
        /// </summary>
        public float CheckInputAngleValue(float inputAngleValue)
        {
            // Maximum itself fails this first test but still comes back unchanged from the final
            // return.
            if (inputAngleValue >= mAngleSlider.Minimum && inputAngleValue < mAngleSlider.Maximum)
                return inputAngleValue;

            float angleValue = inputAngleValue;
            if (angleValue < mAngleSlider.Minimum)
                return mAngleSlider.Minimum;
            if (angleValue > mAngleSlider.Maximum)
                return mAngleSlider.Maximum;

            return angleValue;
        }

        /// <summary>
        /// Calculate direction depending on results that has been calculated.
        /// </summary>
        public static AngleSlider.AngleRotationDirection CalculateDirection(Vector3 firstVectorA, Vector3 lastVectorB)
        {
            float ccwAngle = (float)Vector3.CCWAngle(firstVectorA, lastVectorB);
            // The sine sign separates the half turns: positive means the second vector lies
            // counterclockwise of the first.
            if (Math.Sin(ccwAngle) > 0)
                return AngleSlider.AngleRotationDirection.CounterClockwise;
            return AngleSlider.AngleRotationDirection.Clockwise;
        }

        private float TranslateInnerAngle(float angleValue)
        {
            return angleValue - mAngleSlider.BaseAngle;
        }

        private int GetDirectionCoefficient()
        {
            if (mAngleSlider.RotationDirection == AngleSlider.AngleRotationDirection.CounterClockwise)
            {
                return (-1);
            }
            else
            {
                return 1;
            }
        }

        private float ProcessAngleBetweenCirclePanelRangle(float angleValue)
        {
            if(angleValue < mAngleSlider.Minimum )
                return mAngleSlider.Minimum;

            if (angleValue > mAngleSlider.Maximum)
                return mAngleSlider.Maximum;
            return angleValue;
        }

        private float ProcessAngleOutOfCirclePanelRange(float angleValue, float maxValue, float minValue)
        {
            float outAngleValue = angleValue;

            //C1:Simple check
            if (outAngleValue >= mAngleSlider.Minimum && outAngleValue <= mAngleSlider.Maximum)
            {
                return outAngleValue;
            }
            else if (maxValue > 180.0f)
            {
                // Wraps a negative angle into 0..360, for example -100 becomes 260, so it can meet
                // limits above 180.
                outAngleValue = (outAngleValue + 360.0f) % 360.0f;
            }
            else if (minValue < -180.0f)
            {
                // Wraps into -360..0, for example 100 becomes -260, so it can meet limits below
                // -180.
                outAngleValue = (outAngleValue - 360.0f) % 360.0f;
            }

            //C2: Checking in UI space translated values
            if (outAngleValue >= mAngleSlider.Minimum && outAngleValue <= mAngleSlider.Maximum)
                return outAngleValue;

            //C3: Calculate corresponding min to max or max to min nearest equal angles
            float maxAngleDouble = ModifyAngleValueToInternal(mAngleSlider.Minimum);
            // The names are crossed on purpose as used below: absDiffMinValue measures distance to
            // Minimum's screen position and snaps to Maximum when it is not closer.
            float minAngleDouble = ModifyAngleValueToInternal(mAngleSlider.Maximum);

            float absDiffMinValue = Math.Abs(angleValue - maxAngleDouble);
            float absDiffMaxValue = Math.Abs(angleValue - minAngleDouble);

            if (absDiffMinValue >= absDiffMaxValue)
            {
                return mAngleSlider.Maximum;
            }
            else
            {
                return mAngleSlider.Minimum;
            }
        }

        private float ProcessContainedCirclePanelRangle(float previousAngle, float currentAngle, AngleSlider.AngleRotationDirection rotationDirection)
        {
            // Candidates one full turn either way; a candidate is accepted only if it moves in the
            // given direction from the previous angle, stays within limits and is less than half a
            // turn away.
            float resultPlusValue = currentAngle + 360.0f;
            float resultMinusValue = currentAngle - 360.0f;

            float plusDifference = Math.Abs(resultPlusValue - previousAngle);
            float minusDifference = Math.Abs(resultMinusValue - previousAngle);

            if (rotationDirection == AngleSlider.AngleRotationDirection.CounterClockwise)
            {
                if (resultPlusValue >= previousAngle
                         && resultPlusValue >= mAngleSlider.Minimum
                         && resultPlusValue <= mAngleSlider.Maximum && plusDifference < 180.0f)
                {
                    return resultPlusValue;
                }
                else if (resultMinusValue >= previousAngle
                         && resultMinusValue >= mAngleSlider.Minimum
                         && resultMinusValue <= mAngleSlider.Maximum && minusDifference < 180.0f)
                {
                    return resultMinusValue;
                }
            }
            else
            {
                if (resultPlusValue <= previousAngle
                          && resultPlusValue >= mAngleSlider.Minimum
                          && resultPlusValue <= mAngleSlider.Maximum && plusDifference < 180.0f)
                {
                    return resultPlusValue;
                }
                else if (resultMinusValue <= previousAngle
                                                  && resultMinusValue >= mAngleSlider.Minimum
                                                  && resultMinusValue <= mAngleSlider.Maximum && minusDifference < 180.0f)
                {
                    return resultMinusValue;
                }
            }

            // No wrapped candidate fit, so fall back to clamping the unwrapped angle.
            if (currentAngle < mAngleSlider.Minimum)
                return mAngleSlider.Minimum;

            if (currentAngle > mAngleSlider.Maximum)
                return mAngleSlider.Maximum;

            return currentAngle;
        }
    }
}
