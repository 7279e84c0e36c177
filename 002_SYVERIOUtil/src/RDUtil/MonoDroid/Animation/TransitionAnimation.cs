/*
 * Supplies eight slide animations that move a view in or out across one edge of its parent. Each
 * is a TranslateAnimation lasting 500 ms with an AccelerateInterpolator. Each is built on first
 * request and cached in a static field, so every caller shares the same Animation instance and a
 * change made by one caller is seen by all. The class has only static members.
 */
using Android.OS;
using Android.Views.Animations;

namespace RDUtil.MonoDroid.Animation {
    using Animation = Android.Views.Animations.Animation;

    public class TransitionAnimation {
        /// <summary>
        /// Lazily filled caches, one per direction, each null until its method is first called.
        /// </summary>
        private static Animation _inFromRight = null;
        private static Animation _inFromLeft = null;
        private static Animation _outToRight = null;
        private static Animation _outToLeft = null;
        private static Animation _inFromTop = null;
        private static Animation _inFromBottom = null;
        private static Animation _outToTop = null;
        private static Animation _outToBottom = null;

        /// <summary>
        /// The constructor is private, so the class is used only through its static methods.
        /// </summary>
        private TransitionAnimation() {
        }

        public static Animation inFromRightAnimation() {
            if (_inFromRight == null) {
                // Offsets are fractions of the parent's size: X runs from +1.0, one parent width
                // to the right, to 0, the view's laid-out position.
                _inFromRight = new TranslateAnimation(Dimension.RelativeToParent, +1.0f, Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f);
                _inFromRight.Duration = 500;
                _inFromRight.Interpolator = new AccelerateInterpolator();
            }
            return _inFromRight;
        }
        public static Animation inFromLeftAnimation() {
            if (_inFromLeft == null) {
                _inFromLeft = new TranslateAnimation(Dimension.RelativeToParent, -1.0f, Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f);
                _inFromLeft.Duration = 500;
                _inFromLeft.Interpolator = new AccelerateInterpolator();
            }
            return _inFromLeft;
        }

        public static Animation outToLeftAnimation() {
            if (_outToLeft == null) {
                // Runs the other way, from 0 to -1.0, ending one parent width to the left.
                _outToLeft = new TranslateAnimation(Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, -1.0f, Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f);
                _outToLeft.Duration = 500;
                _outToLeft.Interpolator = new AccelerateInterpolator();
            }
            return _outToLeft;
        }

        public static Animation outToRightAnimation() {
            if (_outToRight == null) {
                _outToRight = new TranslateAnimation(Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, +1.0f, Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f);
                _outToRight.Duration = 500;
                _outToRight.Interpolator = new AccelerateInterpolator();
            }
            return _outToRight;
        }

        public static Animation inFromTopAnimation() {
            if (_inFromTop == null) {
                // For vertical slides Y moves instead; -1.0 starts the view one parent height
                // above its position.
                _inFromTop = new TranslateAnimation(Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, -1.0f, Dimension.RelativeToParent, 0f);
            }
            // Unlike the horizontal methods, this sets the duration and a new interpolator on
            // every call, not only when the animation is created.
            _inFromTop.Duration = 500;
            _inFromTop.Interpolator = new AccelerateInterpolator();
            return _inFromTop;
        }

        public static Animation inFromBottomAnimation() {
            if (_inFromBottom == null) {
                _inFromBottom = new TranslateAnimation(Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 1.0f, Dimension.RelativeToParent, 0f);
            }
            _inFromBottom.Duration = 500;
            _inFromBottom.Interpolator = new AccelerateInterpolator();
            return _inFromBottom;
        }


        public static Animation outToTopAnimation() {
            if (_outToTop == null) {
                _outToTop = new TranslateAnimation(Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, -1.0f);
            }
            _outToTop.Duration = 500;
            _outToTop.Interpolator = new AccelerateInterpolator();
            return _outToTop;
        }

        public static Animation outToBottomAnimation() {
            if (_outToBottom == null) {
                // Ends at +1.0, one parent height below the view's starting position.
                _outToBottom = new TranslateAnimation(Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 0.0f, Dimension.RelativeToParent, 1.0f);
            }
            _outToBottom.Duration = 500;
            _outToBottom.Interpolator = new AccelerateInterpolator();
            return _outToBottom;
        }

    }
}
