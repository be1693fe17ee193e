// The windows whose XAML was lost kept their generated code: fields, InitializeComponent and Connect(connectionId,
// target). Their rebuilt XAML (no x:Class, so that no second copy of that code is generated) marks each part that
// Connect joins with {shell:Connection N}: while the XAML loads, the extension hands the part to the root's
// Connect under the same id, which sets the field and attaches the handlers as the generated code does.
using System;
using System.Windows.Markup;
using System.Xaml;

namespace App.Shell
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
}
