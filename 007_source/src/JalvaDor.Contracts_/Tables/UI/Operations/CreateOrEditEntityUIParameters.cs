using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Tables.Provider;
using System.Collections.Generic;

namespace JalvaDor.Contracts.Tables.UI.Operations
{
    /// <summary>
    /// Dialog parameters for the ShowCreateOrEditEntityUI method.
    /// </summary>
    public class CreateOrEditEntityUIParameters
    {
        /// <summary>
        /// Gets or sets the project which will contain the enity.
        /// </summary>
        public IProject Project { get; set; }

        /// <summary>
        /// Gets or sets the entity which should be edited.
        /// </summary>
        /// <remarks>
        /// For edit mode.
        /// </remarks>
        public ITableEntity Entity { get; set; }

        /// <summary>
        /// Gets or sets the value which is equals to <c>true</c> if explore in editing mode; <c>false</c> otherwise.
        /// </summary>
        public bool EditMode { get; set; }

        /// <summary>
        /// Gets or sets the properties collection for a new entity to be created.
        /// </summary>
        /// <remarks>
        /// For entity creation mode.
        /// </remarks>
        public IEnumerable<TablePropertyDescription> NewEntityProperties { get; set; }
    }
}
