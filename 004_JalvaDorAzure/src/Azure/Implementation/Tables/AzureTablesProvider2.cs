/*
 * Reads and writes Azure Table storage on behalf of the current project, and checks table names,
 * entity keys and property names before they are sent. The project set through SetProject
 * determines the connection; changing it drops the cached connection data and client, so the next
 * call builds a new client from the project's connection string. Entity reads, inserts, updates
 * and deletes each get a table reference from that shared client and run one storage operation, or
 * batches of them for deletes. The validators return null when the value is valid, and a message
 * string otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;

using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.RetryPolicies;
using Microsoft.WindowsAzure.Storage.Table;

using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.Tables;

using JalvaDor.Contracts;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Tables.ContextInfo;
using JalvaDor.Contracts.Tables.Provider;

using ITableEntity = JalvaDor.Contracts.Tables.Provider.ITableEntity;

internal sealed class AzureTablesProvider2 : IAzureTablesProvider
{
	/// <summary>
	/// Upper limit on rows returned by GetEntities; the query asks for one more than this so it can
	/// tell that the result was cut off.
	/// </summary>
	const int MaxQueryCount = 5000;
	/// <summary>
	/// Largest number of operations sent in one table batch.
	/// </summary>
	const int BatchOperationMaxSize = 100;

	// Project
	IProject m_Project;
	public IProject Project
	{
		get
		{
			lock ( this )
				return m_Project;
		}
	}

	public void SetProject( IProject project )
	{
		lock ( this )
		{
			// Setting the same project again keeps the cached connection and client.
			if ( project == m_Project )
				return;

			m_Project = project;

			// Cleared under the lock so the next GetConnectionData or GetClient call rebuilds them
			// for the new project.
			m_ConnectionData = null;
			m_Client = null;
		}
	}

	// Connection Service
	[Import]
	IAzureConnectionService m_ConnectionService;

	//

	AzureConnectionData m_ConnectionData;

	/// <summary>
	/// Fetches connection data from the imported service the first time it is needed and caches it;
	/// returns null while no project is set.
	/// </summary>
	AzureConnectionData GetConnectionData()
	{
		lock ( this )
		{
			if ( m_ConnectionData == null )
			{
				IProject project = this.Project;
				if ( project != null )
					m_ConnectionData = m_ConnectionService.GetConnectionData( project );
			}

			return m_ConnectionData;
		}
	}

	//

	public ITableEntity CreateNewEntity()
	{
		return new TableEntity();
	}

	// System

	CloudTableClient GetClient()
	{
		if ( m_Client == null )
			m_Client = CreateClient();

		return m_Client;
	}

	CloudTableClient m_Client;

	CloudTableClient CreateClient()
	{
		// The storage account is parsed from a project property, so a project must be set before
		// any storage call.
		var client = CloudStorageAccount.Parse( this.Project.GetProperty( StringLookup.GetString( 988786515 ) ) ).CreateCloudTableClient();

		// With no retries and a 30 second server timeout, a failed or slow request throws to the
		// caller at once.
		client.DefaultRequestOptions.RetryPolicy = new NoRetry();
		client.DefaultRequestOptions.ServerTimeout = TimeSpan.FromSeconds( 30 );

		return client;
	}

	// ID keys

	public int IDKeyCount
	{
		get
		{
			// Entities are identified by a partition key and a row key.
			return 2; // always
		}
	}

	public string[] GetNamespaces()
	{
		var client = GetClient();

		return client
			.ListTables()
			.Select( t => t.Name )
			.ToArray();
	}

	public ITableEntity[] GetEntities( string ns, string filter )
	{
		if ( string.IsNullOrEmpty( ns ) )
			throw new ArgumentException( Strings.Provider_NullOrEmptyNamespaceMessage );

		//

		var client = GetClient();

		CloudTable table = client.GetTableReference( ns );
		// Requesting MaxQueryCount + 1 rows lets the length check below detect that more rows
		// match than will be shown.
		TableQuery<DynamicTableEntity> query = new TableQuery<DynamicTableEntity>().Where( filter ).Take( 1 + MaxQueryCount );
		var entities = table.ExecuteQuery(
			query,
			null, null
		).Select( e => new TableEntity( e ) ).ToArray();

		if ( entities.Length == 1 + MaxQueryCount )
		{
			// Example: if 5001 rows come back, the row at index 4999 (the last one kept) is
			// flagged with a warning and only the first 5000 are returned.
			entities[ MaxQueryCount - 1 ].SetFlags( TableEntityFlags.Warning );

			return entities.Take( MaxQueryCount ).ToArray();
		}
		else
		{
			return entities;
		}
	}

	public ITableEntity GetEntity( string ns, ITableEntityID id )
	{
		var client = GetClient();

		CloudTable table = client.GetTableReference( ns );

		TableEntityKey realID = (TableEntityKey)id;
		var op = TableOperation.Retrieve<DynamicTableEntity>( realID.GetPartitionKey(), realID.GetRowKey() );
		var result = table.Execute( op );

		// A row that does not exist leaves Result null, so the caller gets null instead of an
		// exception.
		if ( result.Result == null )
			return null;
		else
			return new TableEntity( (DynamicTableEntity)result.Result );
	}

	public ITableEntity InsertEntity( string ns, ITableEntity entity )
	{
		if ( string.IsNullOrEmpty( ns ) )
			throw new ArgumentException( Strings.Provider_NullOrEmptyNamespaceMessage );

		if ( entity == null )
			throw new ArgumentException( Strings.Provider_NullEntityMessage );

		//

		TableEntityKey realID = (TableEntityKey)entity.ID;

		// The storage entity is rebuilt from the key and the converted properties; when there are
		// no properties, only the keys are inserted.
		DynamicTableEntity ent = new DynamicTableEntity( realID.GetPartitionKey(), realID.GetRowKey() );
		if ( entity.HasProperties )
		{
			foreach ( ITableEntityProperty property in entity.Properties )
			{
				EntityProperty ep = GetEntityProperty( property );

				ent.Properties.Add(
					property.Name,
					ep
				);
			}
		}

		var top = TableOperation.Insert( ent );
		var client = GetClient();
		// Insert fails if a row with the same keys already exists; the returned entity wraps the
		// result the client reports.
		return new TableEntity( (DynamicTableEntity)client.GetTableReference( ns ).Execute( top ).Result );
	}

	/// <summary>
	/// Converts a property's boxed value to a storage property based on its declared type; a value
	/// whose runtime type does not match that type makes the cast throw.
	/// </summary>
	EntityProperty GetEntityProperty( ITableEntityProperty property )
	{
		switch ( property.Type )
		{
			case TableEntityPropertyType.Boolean:
				return new EntityProperty( (bool)property.Value );

			case TableEntityPropertyType.DateTime:
				//v DateTimeOffset is struct, so we can't cast.
				DateTimeOffset? dateTimeOffset = property.Value as DateTimeOffset?;
				if ( dateTimeOffset == null )
					return new EntityProperty( (DateTime)property.Value );
				else
					return new EntityProperty( dateTimeOffset );

			case TableEntityPropertyType.Double:
				return new EntityProperty( (double)property.Value );

			case TableEntityPropertyType.Guid:
				return new EntityProperty( (Guid)property.Value );

			case TableEntityPropertyType.Int32:
				return new EntityProperty( (int)property.Value );

			case TableEntityPropertyType.Int64:
				return new EntityProperty( (long)property.Value );

			case TableEntityPropertyType.String:
				return new EntityProperty( (string)property.Value );

			// Any other declared type cannot be stored and is rejected.
			default:
				throw new IndexOutOfRangeException( Strings.Provider_UnsupportedPropertyTypeMessage );
		}
	}

	public ITableEntity UpdateEntity( string ns, ITableEntity entity )
	{
		if ( string.IsNullOrEmpty( ns ) )
			throw new ArgumentException( Strings.Provider_NullOrEmptyNamespaceMessage );

		if ( entity == null )
			throw new ArgumentException( Strings.Provider_NullEntityMessage );

		//

		TableEntityKey realID = (TableEntityKey)entity.ID;

		DynamicTableEntity ent = new DynamicTableEntity( realID.GetPartitionKey(), realID.GetRowKey() );
		foreach ( ITableEntityProperty property in entity.Properties )
		{
			EntityProperty ep = GetEntityProperty( property );

			ent.Properties.Add(
				property.Name,
				ep
			);
		}

		// InsertOrReplace writes the row whether or not it exists and replaces all of its
		// properties, so properties left out of the entity are removed.
		var top = TableOperation.InsertOrReplace( ent );
		var client = GetClient();
		return new TableEntity( (DynamicTableEntity)client.GetTableReference( ns ).Execute( top ).Result );
	}

	public void CreateNamespace( string ns )
	{
		if ( string.IsNullOrEmpty( ns ) )
			throw new ArgumentException( Strings.Provider_NullOrEmptyNamespaceMessage );

		var client = GetClient();

		CloudTable table = client.GetTableReference( ns );
		// Creating an existing table or deleting a missing one is not an error.
		table.CreateIfNotExists();
	}

	public void DeleteNamespace( string ns )
	{
		if ( string.IsNullOrEmpty( ns ) )
			throw new ArgumentException( Strings.Provider_NullOrEmptyNamespaceMessage );

		var client = GetClient();

		CloudTable table = client.GetTableReference( ns );
		table.DeleteIfExists();
	}

	public void DeleteEntities( string ns, ITableEntityID[] ids, Action<int> progressHandler )
	{
		if ( string.IsNullOrEmpty( ns ) )
			throw new ArgumentException( Strings.Provider_NullOrEmptyNamespaceMessage );

		if ( ids == null )
			throw new ArgumentException( Strings.Provider_NullEntitiesMessage );

		//

		var client = GetClient();
		CloudTable table = client.GetTableReference( ns );

		// Deletes are grouped by partition key because a table batch may only hold rows from a
		// single partition.
		var batches = new Dictionary<string, TableBatchOperation>();
		int operationCounter = 0;

		foreach ( var id in ids )
		{
			TableEntityKey realID = (TableEntityKey)id;

			TableBatchOperation batch;
			if ( !batches.TryGetValue( realID.GetPartitionKey(), out batch ) )
				batches[ realID.GetPartitionKey() ] = batch = new TableBatchOperation();
			// ETag "*" makes each delete unconditional, whatever version of the row is stored.
			batch.Add( TableOperation.Delete( new DynamicTableEntity( realID.GetPartitionKey(), realID.GetRowKey() ) { ETag = "*" } ) );

			// A full batch is sent at once and replaced in the dictionary; the local variable
			// still points to the batch just sent, so its count of 100 goes to the progress total.
			if ( batch.Count == BatchOperationMaxSize )
			{
				table.ExecuteBatch( batch );
				batches[ realID.GetPartitionKey() ] = new TableBatchOperation();

				operationCounter += batch.Count;
				if ( progressHandler != null )
					progressHandler( operationCounter );
			}
		}

		// Sends the remaining partial batches. Example: 250 ids in one partition give batches of
		// 100, 100 and 50, reporting progress 100, 200 and 250. If a batch throws, batches already
		// sent stay deleted.
		foreach ( TableBatchOperation batch in batches.Values )
		{
			if ( batch.Count > 0 )
			{
				table.ExecuteBatch( batch );

				operationCounter += batch.Count;
				if ( progressHandler != null )
					progressHandler( operationCounter );
			}
		}
	}

	// Validation

	public string ValidateNamespaceName( TablesNameValidationParameters parameters )
	{
		if ( parameters == null )
			throw new ArgumentNullException( nameof( parameters ) );

		if ( string.IsNullOrEmpty( parameters.ValueToValidate ) )
			return StringLookup.GetString( 988782693 );

		// Length must be 3 to 63 characters; the upper limit applies even when the minimum check
		// is skipped.
		if ( !parameters.SkipMinLengthValidation && parameters.ValueToValidate.Length < 3 || parameters.ValueToValidate.Length > 63 )
			return StringLookup.GetString( 988782723 );

		char[] chars = parameters.ValueToValidate.ToCharArray();
		for ( int i = 0; i < chars.Length; i++ )
		{
			char c = chars[ i ];
			bool isDigit = char.IsDigit( c );

			// Example: "1abc" fails here, and "my-table" fails below on the '-'.
			if ( i == 0 && isDigit )
				return StringLookup.GetString( 988782812 );

			// Only ASCII letters and digits are accepted.
			if ( !isDigit && ( c < 'a' || c > 'z' ) && ( c < 'A' || c > 'Z' ) )
				return StringLookup.GetString( 988783380 );
		}

		return null;
	}

	/// <summary>
	/// Built once: '/', '\\', '#', '?', the control characters U+0000 to U+001F and U+007F to
	/// U+009F, 69 characters in all.
	/// </summary>
	static readonly char[] InvalidEntityKeyCharacters = CreateInvalidEntityKeyCharacters();

	static char[] CreateInvalidEntityKeyCharacters()
	{
		List<char> chars = new List<char>( new char[] { '/', '\\', '#', '?' } );

		for ( char c = '\0'; c <= 31; c++ )
			chars.Add( c );

		for ( char c = '\u007F'; c <= 159; c++ )
			chars.Add( c );

		return chars.ToArray();
	}

	public string ValidateEntityKey( TablesNameValidationParameters parameters )
	{
		if ( parameters == null )
			throw new ArgumentNullException( nameof( parameters ) );

		if ( string.IsNullOrEmpty( parameters.ValueToValidate ) )
			return StringLookup.GetString( 988783454 );

		// Any single forbidden character anywhere in the key rejects it.
		if ( parameters.ValueToValidate.IndexOfAny( InvalidEntityKeyCharacters ) >= 0 )
			return StringLookup.GetString( 988783484 );

		return null;
	}

	public string ValidateEntityPropertyName( TablesNameValidationParameters parameters )
	{
		if ( parameters == null )
			throw new ArgumentNullException( nameof( parameters ) );

		if ( string.IsNullOrEmpty( parameters.ValueToValidate ) )
			return StringLookup.GetString( 988783527 );

		// Letters may appear anywhere; marks, digits and connector punctuation may only follow the
		// first character, except '_', which may also come first.
		bool isFirstChar = true;
		for ( int i = 0; i < parameters.ValueToValidate.Length; i++ )
		{
			char c = parameters.ValueToValidate[ i ];

			switch ( char.GetUnicodeCategory( c ) )
			{
				case UnicodeCategory.UppercaseLetter:
				case UnicodeCategory.LowercaseLetter:
				case UnicodeCategory.TitlecaseLetter:
				case UnicodeCategory.ModifierLetter:
				case UnicodeCategory.OtherLetter:
				case UnicodeCategory.LetterNumber:
					isFirstChar = false;
					break;

				case UnicodeCategory.NonSpacingMark:
				case UnicodeCategory.SpacingCombiningMark:
				case UnicodeCategory.DecimalDigitNumber:
				case UnicodeCategory.ConnectorPunctuation:
					// Example: "_id" and "a1" pass, "1a" fails here, and "a-b" falls to the
					// default case because '-' is dash punctuation.
					if ( isFirstChar && c != '_' )
						return StringLookup.GetString( 988783554 );
					isFirstChar = false;
					break;

				default:
					return StringLookup.GetString( 988783124 );
			}
		}

		return null;
	}

	//

	public string GetNamespaceTerm( TermCompositionFlags flags )
	{
		// Only exactly Singular or Plural is accepted; any other value, including combined flags,
		// throws.
		switch ( flags )
		{
			case TermCompositionFlags.Singular:
				return Strings.Provider_NamespaceTermSingular;

			case TermCompositionFlags.Plural:
				return Strings.Provider_NamespaceTermPlural;

			default:
				throw new ArgumentException( nameof( flags ) );
		}
	}

	public string GetEntityTerm( TermCompositionFlags flags )
	{
		switch ( flags )
		{
			case TermCompositionFlags.Singular:
				return Strings.Provider_EntityTermSingular;

			case TermCompositionFlags.Plural:
				return Strings.Provider_EntityTermPlural;

			default:
				throw new ArgumentException( nameof( flags ) );
		}
	}

	//

	public IEqualityComparer<string> NamespaceNameComparer
	{
		get
		{
			// Table names are compared without regard to case, so "Orders" and "orders" count as
			// the same table.
			return StringComparer.OrdinalIgnoreCase;
		}
	}

	public IEqualityComparer<string> PropertyNameComparer
	{
		get
		{
			// Property names are case-sensitive, so "Name" and "name" are different properties.
			return StringComparer.Ordinal;
		}
	}
}
