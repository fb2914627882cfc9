// Stands in for the touch handling of the Xamarin.Forms Android renderers: what a numbered element does when used.
using System;

namespace TextPlatform
{
    /// <summary>
    /// One numbered element of the screen and what the user can do with it.
    /// </summary>
    public sealed class Target
    {
        /// <summary>
        /// The text the screen shows for the element.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// False when the element is disabled.
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// What a tap does, or null.
        /// </summary>
        public Action Tap { get; set; }

        /// <summary>
        /// What typing a text does, or null.
        /// </summary>
        public Action<string> Type { get; set; }

        /// <summary>
        /// What picking an item does (returns an error text or null), or null.
        /// </summary>
        public Func<string, string> Pick { get; set; }

        /// <summary>
        /// What checking does, or null.
        /// </summary>
        public Action Check { get; set; }
    }
}
