using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// Represents a special StackPanel which acts as a slideshow stack if the space is insufficient ([Thumbnail]+["small text amounts"]+[Text]+[More Text])
    /// to have all children visible. Provides a focus on the Left most item in the StackPanel such that it shows in original size. The
    /// remaining elemenst are faded from the left and their size is ignored so they occupy a space which fits the string (or other
    /// visual object) width. The last one (usually with one character text) is also focused and turns from "transparent" (opacity=0) 
    /// to "fade out" by Style Trigger (default focus element sign).
    /// </summary>
    public partial class SmartStackPanel : StackPanel
    {
        protected IEnumerable<UIElement> EnumerateVisibleSimpleChildren()
        {
            foreach (UIElement child in Children)
            {
                if (child.Visibility == Visibility.Collapsed ||
                    SmartStackPanel.GetMaximumInformativeness(child) == 0 ||
                    SmartStackPanel.GetCurrentInformativeness(child) == 0
                    )
                    continue;

                yield return child;
            }
        }
    }
}
