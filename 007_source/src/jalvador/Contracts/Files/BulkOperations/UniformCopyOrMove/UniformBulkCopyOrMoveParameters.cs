using System;
using System.Collections.Generic;

namespace JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove
{
	using FileSystem.Provider;
	using Projects;

	/// <summary>
	/// Specifies the parameters of file system uniform bulk copy or move operation.
	/// </summary>
	public class UniformBulkCopyOrMoveParameters
	{
		/// <summary>
		/// Gets or sets the source project to work with.
		/// </summary>
		public IProject /*!*/SourceProject
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name of source service on which the bulk execution should be executed.
		/// </summary>
		public string /*!*/SourceServiceName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the destination project to work with.
		/// </summary>
		public IProject /*!*/TargetProject
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name of destination service on which the bulk execution should be executed.
		/// </summary>
		public string /*!*/TargetServiceName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the type of operation to be performed which can be copy or move.
		/// </summary>
		public UniformBulkOperationType OperationType
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the hint to the operation what file system nodes should be produced by source list.
		/// </summary>
		public string[] SourceFilesNodeIDsHint
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the mapping between source file system nodes and a size (where size is a byte value or unknown).
		/// </summary>
		public IDictionary<string /*ID*/, long? /*Size*/> NodeSizesBySourceID
		{
			get;
			set;
		}

		readonly IDictionary<string /*ID*/, string /*Name*/> m_NewNodeNamesBySourceID =
			new Dictionary<string, string>(StringComparer.Ordinal);

		/// <summary>
		/// Gets an object which maps a node ID to its new node name.
		/// </summary>
		public IDictionary<string /*ID*/, string /*Name*/> NewNodeNamesBySourceID
		{
			get { return m_NewNodeNamesBySourceID; }
		}

		/// <summary>
		/// Gets or sets the identifier of source base container file system node from which the retrieval of bulk items should start.
		/// When root is specified value should be null.
		/// </summary>
		public string SourceBaseContainerNodeID
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets options of child file system nodes retrieval from base container file system node. 
		/// This will affect retrieval of items when <see cref="SourceFilesNodeIDsHint"/> is not specified.
		/// </summary>
		public FileSystemChildNodeRetrievalOptions SourceFilesRetrievalOptions
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the source items base container should be validated.
		/// Validation can not be performed due to the async nature of list building.
		/// Source provider can have limitations on listing the children against the base container.
		/// Therefore it is recommended to leave the value false.
		/// </summary>
		public bool ValidateSourceItemsBaseContainer
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the identifier of target base container file system node in which the bulk items should be stored into.
		/// </summary>
		public string /*!*/TargetBaseContainerNodeID
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether allowed target container node types should be validated.
		/// </summary>
		public bool ValidateTargetContainerAllowedNodeTypes
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the duplicate file is created when there is a conflict.
		/// The conflict arise when an item already exists.
		/// </summary>
		public bool MakeDuplicatesWhenConflict
		{
			get;
			set;
		}

		readonly Annotations m_Annotations = new Annotations();

		/// <summary>
		/// Gets an object which allows to attach interested parties annotations to this operation.
		/// </summary>
		public Annotations Annotations
		{
			get { return m_Annotations; }
		}
	}
}
