using System;
using System.Linq;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Tables.Provider;
using JalvaDor.Core;
using Xunit;

namespace JalvaDor.Tests
{
    /// <summary>The tables window's entity editor (018 EntityPropertyEditorWindow, WPF) over the Azure tables provider:
    /// what the editor reads it writes back, with the property types its value parser (TableValueParser) knows.</summary>
    public sealed class TablesUITests : IClassFixture<AzuriteServer>, IDisposable
    {
        readonly ChassisService chassis = TestHost.Compose();
        readonly IComponentCompositionService composition;
        readonly IProject project;

        public TablesUITests(AzuriteServer server)
        {
            composition = chassis.ComponentCompositionService;
            project = composition.NewProject();
            project.SetProperty("CloudProviderID", "Azure");
            project.SetProperty("ConnectionString", server.ConnectionString);
        }

        public void Dispose() => chassis.Dispose();

        [Fact]
        public void AnEditedEntityIsWrittenBackWithTheTypesItWasReadWith()
        {
            var tables = composition.Resolve<ITablesProviderService>().GetProvider(project);
            string name = "e" + Guid.NewGuid().ToString("N").Substring(0, 10);
            tables.CreateNamespace(name);

            // a new entity as the editor hands it over: values parsed by TableValueParser (a date is a DateTimeOffset)
            var when = new DateTimeOffset(2024, 5, 6, 7, 8, 9, TimeSpan.Zero);
            var added = tables.CreateNewEntity();
            added.ID.SetKey("PartitionKey", "p");
            added.ID.SetKey("RowKey", "r");
            added.Properties.SetProperty("When", TableEntityPropertyType.DateTime, when);
            added.Properties.SetProperty("Count", TableEntityPropertyType.Int64, 5L);
            tables.InsertEntity(name, added);

            // edited as EntityPropertyEditorWindow.OnOk does: every property set again with the type and value it was read with
            var entity = tables.GetEntity(name, tables.GetEntities(name, null).Single().ID);
            var read = entity.Properties.ToArray();
            Assert.Equal(TableEntityPropertyType.DateTime, read.Single(p => p.Name == "When").Type);
            entity.Properties.Clear();
            foreach (var property in read)
                entity.Properties.SetProperty(property.Name, property.Type, property.Name == "Count" ? 6L : property.Value);
            tables.UpdateEntity(name, entity);

            var saved = tables.GetEntity(name, entity.ID);
            Assert.Equal(when, (DateTimeOffset)saved.Properties["When"].Value);
            Assert.Equal(6L, saved.Properties["Count"].Value);
            tables.DeleteNamespace(name);
        }
    }
}
