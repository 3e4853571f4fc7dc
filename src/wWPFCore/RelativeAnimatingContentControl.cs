/*
 * Rescales a control's visual-state animations to its current size, so animation values can be
 * written as percentages of the width or height. On every non-empty size change the control clips
 * itself to its new bounds. The first time, it scans its storyboards for double animations whose
 * values carry a width or height marker. For each match it stores a scaled wrapper. Every later
 * resize reapplies the stored wrappers with the new size, rewriting From, To or key frame values
 * in place.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace wWPFCore
{
    public class RelativeAnimatingContentControl : ContentControl
    {
        private enum RelativeType
        {
            Width,
            Height
        }

        /// <summary>
        /// Last non-zero size seen; ReadAnimations does nothing until both are positive.
        /// </summary>
        private double _width;
        private double _height;
        /// <summary>
        /// Built once and then reused, because the first Apply overwrites the marked values and a
        /// second scan would no longer recognise them.
        /// </summary>
        private List<AnimationBase> _animations;

        public RelativeAnimatingContentControl()
        {
            this.SizeChanged += OnContentControlSizeChanged;
        }

        private void OnContentControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A zero width or height is ignored, which keeps the last clip and the last scaled
            // values.
            if ((e != null) && e.NewSize.Height > 0 && e.NewSize.Width > 0)
            {
                this._width = e.NewSize.Width;
                this._height = e.NewSize.Height;

                // Clipping to the new bounds hides content that a scaled animation moves outside
                // the control.
                var clip = new RectangleGeometry();
                clip.Rect = new Rect(0, 0, this._width, this._height);
                this.Clip = clip;

                ReadAnimations();
            }
        }

        private void ReadAnimations()
        {
            if (this._height > 0 && this._width > 0)
            {
                // Only the first successful call scans the storyboards; later calls skip straight
                // to ApplyAnimations.
                if (this._animations == null)
                {
                    this._animations = new List<AnimationBase>();

                    // Only visual state groups attached to this control itself are scanned, and
                    // only the top-level children of each state's storyboard; timelines of other
                    // types are skipped.
                    foreach (VisualStateGroup item in VisualStateManager.GetVisualStateGroups(this))
                    {
                        if (item != null)
                        {
                            foreach (VisualState stateItem in item.States)
                            {
                                if (stateItem != null)
                                {
                                    var storyboard = stateItem.Storyboard;
                                    if (storyboard != null)
                                    {
                                        foreach (var childItem in storyboard.Children)
                                        {
                                            var doubleAnimationItem = childItem as DoubleAnimation;
                                            var doubleKeyFrameItem = childItem as DoubleAnimationUsingKeyFrames;

                                            if (doubleAnimationItem != null)
                                                this.ReadAnimations(doubleAnimationItem);
                                            else if (doubleKeyFrameItem != null)
                                                this.ReadAnimations(doubleKeyFrameItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Runs on every call, so each resize recomputes all stored values from the new
                // width and height.
                this.ApplyAnimations();
            }
        }

        private void ApplyAnimations()
        {
            foreach (var item in this._animations)
            {
                item.Apply(_width, _height);
            }
        }

        private void ReadAnimations(DoubleAnimationUsingKeyFrames doubleAnimationItem)
        {
            // Each key frame is checked on its own, so one animation can mix marked frames, which
            // get scaled, with plain frames, which are left unchanged.
            foreach (DoubleKeyFrame keyFrame in doubleAnimationItem.KeyFrames)
            {
                var result = ScaledAnimation<DoubleKeyFrame>.TryParseAnchor(keyFrame.Value);
                if (result.HasValue)
                {
                    this._animations.Add(new KeyFrameAnimation(result.Value, keyFrame));
                }
            }
        }

        private void ReadAnimations(DoubleAnimation doubleAnimationItem)
        {
            // To and From are checked separately and may each add their own entry for the same
            // animation.
            if (doubleAnimationItem.To != null)
            {
                var result = ScaledAnimation<DoubleAnimation>.TryParseAnchor(doubleAnimationItem.To.Value);
                if (result.HasValue)
                {
                    this._animations.Add(new ToAnimation(result.Value, doubleAnimationItem));
                }
            }

            if (doubleAnimationItem.From != null)
            {
                var result = ScaledAnimation<DoubleAnimation>.TryParseAnchor(doubleAnimationItem.From.Value);
                if (result.HasValue)
                {
                    this._animations.Add(new FromAnimation(result.Value, doubleAnimationItem));
                }
            }
        }

        /// <summary>
        /// Common base that records whether an entry scales with the width or the height; Apply
        /// receives both sizes and each subclass picks one.
        /// </summary>
        private abstract class AnimationBase
        {
            private RelativeType _relativeType;

            public AnimationBase(RelativeType relativeType)
            {
                this.SetRelativeType(relativeType);
            }

            public abstract void Apply(double width, double height);

            protected RelativeType GetRelativeType()
            {
                return this._relativeType;
            }

            private void SetRelativeType(RelativeType value)
            {
                this._relativeType = value;
            }
        }

        /// <summary>
        /// Turns a marked value into a fraction of the control size. The integer part of the value
        /// is the percentage. For example, To = 50.1 is marked for width, becomes 50.0 after
        /// AdjustOffset and gives _split = 0.5, so a width of 400 writes To = 200.
        /// </summary>
        private abstract class ScaledAnimation<T> : AnimationBase
        {
            /// <summary>
            /// Fraction of the chosen dimension, fixed at construction, so Apply never re-reads the
            /// overwritten value.
            /// </summary>
            private double _split;
            private T _keyFrame;
            private double _value;

            protected abstract double ReadAnimationValue();
            protected abstract void WriteAnimationValue(double value);

            /// <summary>
            /// SetTarget must run before ReadAnimationValue, because the subclass overrides read
            /// through GetTarget and are called here from the base constructor.
            /// </summary>
            public ScaledAnimation(RelativeType relativeType, T keyFrame) : base(relativeType)
            {
                this.SetTarget(keyFrame);
                this.SetBaseValue(AdjustOffset(ReadAnimationValue()));

                this._split = this.GetBaseValue() / 100;
            }

            protected T GetTarget()
            {
                return this._keyFrame;
            }

            protected void SetTarget(T value)
            {
                this._keyFrame = value;
            }

            protected double GetBaseValue()
            {
                return this._value;
            }

            private void SetBaseValue(double value)
            {
                this._value = value;
            }

            /// <summary>
            /// Strips the marker added to the percentage: 0.1 for width and 0.2 for height. For
            /// example, 30.2 on height becomes 30.0.
            /// </summary>
            public double AdjustOffset(double value)
            {
                if (this.GetRelativeType() != RelativeType.Width)
                    return value - 0.2;
                return value - 0.1;
            }

            /// <summary>
            /// Looks only at the part after the decimal point, within about 0.00001 of 0.1 or 0.2,
            /// which allows for floating-point error. Because Floor rounds down, -49.9 matches the
            /// width marker and gives -50 percent, while -50.1 has a fraction near 0.9 and does not
            /// match.
            /// </summary>
            public static RelativeType? TryParseAnchor(double tryValue)
            {
                double fraction = tryValue - System.Math.Floor(tryValue);
                if (fraction >= 0.09999100000000001 && fraction <= 0.100009)
                    return RelativeType.Width;
                else if (fraction >= 0.199991 && fraction <= 0.20000900000000002)
                    return RelativeType.Height;
                return null;
            }

            #region Overrides of AnimationBase

            /// <summary>
            /// Picks the dimension matching the parsed marker and writes split times that size into
            /// the target.
            /// </summary>
            public override void Apply(double width, double height)
            {
                double size = this.GetRelativeType() == RelativeType.Width ? width : height;

                this.ApplyScaled(size);
            }

            private void ApplyScaled(double value)
            {
                this.WriteAnimationValue(value * this._split);
            }

            #endregion
        }

        /// <summary>
        /// Scales the From value of a plain DoubleAnimation.
        /// </summary>
        private sealed class FromAnimation : ScaledAnimation<DoubleAnimation>
        {
            public FromAnimation(RelativeType relativeType, DoubleAnimation keyFrame) : base(relativeType, keyFrame)
            {
            }

            protected override double ReadAnimationValue()
            {
                return this.GetTarget().From.Value;
            }

            protected override void WriteAnimationValue(double value)
            {
                this.GetTarget().From = value;
            }
        }

        /// <summary>
        /// Scales the To value of a plain DoubleAnimation.
        /// </summary>
        private sealed class ToAnimation : ScaledAnimation<DoubleAnimation>
        {
            public ToAnimation(RelativeType relativeType, DoubleAnimation keyFrame) : base(relativeType, keyFrame)
            {
            }

            protected override double ReadAnimationValue()
            {
                return this.GetTarget().To.Value;
            }

            protected override void WriteAnimationValue(double value)
            {
                this.GetTarget().To = value;
            }
        }

        /// <summary>
        /// Scales the Value of a single key frame inside a DoubleAnimationUsingKeyFrames.
        /// </summary>
        private sealed class KeyFrameAnimation : ScaledAnimation<DoubleKeyFrame>
        {
            public KeyFrameAnimation(RelativeType relativeType, DoubleKeyFrame keyFrame) : base(relativeType, keyFrame)
            {
            }

            protected override double ReadAnimationValue()
            {
                return this.GetTarget().Value;
            }

            protected override void WriteAnimationValue(double value)
            {
                this.GetTarget().Value = value;
            }
        }
    }
}
