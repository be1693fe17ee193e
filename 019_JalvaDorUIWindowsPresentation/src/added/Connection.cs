// The windows whose XAML was lost kept their generated code: fields, InitializeComponent and Connect(connectionId,
// target). Their rebuilt XAML (no x:Class, so that no second copy of that code is generated) marks each part that
// Connect joins with {ui:Connection N}: while the XAML loads, the extension hands the part to the root's
// IComponentConnector.Connect under the same id, which sets the field and attaches the handlers as the generated code
// does. A part inside a cell template is marked with {ui:StyleConnection N}: once it is loaded, it goes to its window's
// IStyleConnector.Connect. Used by the shell (018) and the Azure windows (006).
using System;
using System.Windows;
using System.Windows.Markup;
using System.Xaml;

namespace JalvaDor.UI.Windows.Presentation
{
    [MarkupExtensionReturnType(typeof(object))]
    public sealed class Connection : MarkupExtension
    {
        public Connection()
        {
        }

        public Connection(int id)
        {
            Id = id;
        }

        [ConstructorArgument("id")]
        public int Id { get; set; }

        /// <summary>The value of the property that carries the mark (null for Tag).</summary>
        public object Value { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            var root = (IRootObjectProvider)serviceProvider.GetService(typeof(IRootObjectProvider));
            var connector = root?.RootObject as IComponentConnector;
            if (connector != null && target?.TargetObject != null)
                connector.Connect(Id, target.TargetObject);
            return Value;
        }
    }

    [MarkupExtensionReturnType(typeof(object))]
    public sealed class StyleConnection : MarkupExtension
    {
        public StyleConnection()
        {
        }

        public StyleConnection(int id)
        {
            Id = id;
        }

        [ConstructorArgument("id")]
        public int Id { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            if (target?.TargetObject is FrameworkElement element)
            {
                RoutedEventHandler loaded = null;
                loaded = (s, e) =>
                {
                    element.Loaded -= loaded;
                    (Window.GetWindow(element) as IStyleConnector)?.Connect(Id, element);
                };
                element.Loaded += loaded;
            }
            return null;
        }
    }
}
