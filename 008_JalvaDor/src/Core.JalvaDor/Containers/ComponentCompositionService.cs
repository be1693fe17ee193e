/*
 * Wraps an imported MEF CompositionContainer so callers can resolve exports, create lazy scopes
 * and register parts or instances. The container field is filled by composition, so every method
 * needs that done first. Resolve throws unless exactly one export matches, while TryResolve
 * returns default when none exists. Registration and ComposeParts lock on the container itself,
 * but resolution and SatisfyImportsOnce take no lock.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Linq;
using JalvaDor.Contracts.ComponentModel.Composition;

namespace Services
{
    [Export(typeof(IComponentCompositionService))]
    sealed class ComponentCompositionService : IComponentCompositionService
    {
        [Import]
        private CompositionContainer container;

        public ComponentCompositionService()
        {
        }

        [DebuggerNonUserCode]
        public T Resolve<T>()
        {
            return container.GetExportedValue<T>();
        }

        [DebuggerNonUserCode]
        public T Resolve<T>(string contractName)
        {
            return container.GetExportedValue<T>(contractName);
        }

        public T TryResolve<T>()
        {
            return container.GetExportedValueOrDefault<T>();
        }

        public T TryResolve<T>(string contractName)
        {
            return container.GetExportedValueOrDefault<T>(contractName);
        }

        public IComponentScope<T> Create<T>() where T : class
        {
            var export = container.GetExport<T>();
            // GetExport returns a lazy export, so the part is built only when its Value is read,
            // not by this call.
            return new LazyExportScope<T>(export, container);
        }

        public void ComposeParts(object part)
        {
            lock (container)
                AttributedModelServices.ComposeParts(container, part);
        }

        public void SatisfyImportsOnce(object part)
        {
            AttributedModelServices.SatisfyImportsOnce(container, part);
        }

        public T[] ResolveAll<T>()
        {
            return container.GetExportedValues<T>().ToArray();
        }

        [DebuggerNonUserCode]
        public void RegisterComponent<T>(T component)
        {
            lock (container)
                AttributedModelServices.ComposeExportedValue(container, component);
        }

        void RegisterType(Type type)
        {
            var batch = new CompositionBatch();
            // The false argument lets a definition be built even for a type not marked
            // discoverable.
            var partDefinition = AttributedModelServices.CreatePartDefinition(type, null, false);
            batch.AddPart(partDefinition.CreatePart());

            // This takes the same container lock as ComposeParts and RegisterComponent, so these
            // compositions run one at a time.
            lock (container)
                container.Compose(batch);
        }

        public void RegisterComponent<T>()
        {
            RegisterType(typeof(T));
        }
    }
}
