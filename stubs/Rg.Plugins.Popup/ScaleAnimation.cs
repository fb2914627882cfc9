// Stand-in for Rg.Plugins.Popup.Animations.ScaleAnimation: the settings of a popup's scale animation.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>
    /// Where a popup comes from and goes to, and how it scales meanwhile.
    /// </summary>
    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Center;

        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Center;

        public double ScaleIn { get; set; } = 0.8;

        public double ScaleOut { get; set; } = 0.8;

        public uint DurationIn { get; set; } = 200;

        public uint DurationOut { get; set; } = 200;

        public Easing EasingIn { get; set; } = Easing.SinOut;

        public Easing EasingOut { get; set; } = Easing.SinIn;

        public bool HasBackgroundAnimation { get; set; } = true;
    }

    /// <summary>
    /// The edge a popup slides from or to.
    /// </summary>
    public enum MoveAnimationOptions
    {
        Center,
        Right,
        Bottom
    }
}
