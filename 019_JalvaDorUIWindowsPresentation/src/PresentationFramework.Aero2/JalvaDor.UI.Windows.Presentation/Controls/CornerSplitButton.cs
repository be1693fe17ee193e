using System.Windows;
using System.Windows.Controls;
using JalvaDor.UI.Windows.Presentation.Utilities;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
       /// <summary>
        /// Describes the type of arrow to draw.
        /// </summary>
        public enum ButtonArrowType : byte
        {
            Down,
            Up,
            Left,
            Right
        }
}
