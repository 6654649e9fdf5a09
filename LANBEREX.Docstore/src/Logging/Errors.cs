/*
 * Error catalogue for logging, made of two nested enums, Database and Logger. Each member names a
 * specific failure point and carries a message in a DescriptionAttribute from
 * System.ComponentModel, so the text is metadata rather than the enum value. Several messages
 * contain brace placeholders such as {event name}. Others are angle-bracket markers such as <raw
 * stack> or <passed> rather than sentences.
 */
using System.ComponentModel;

namespace LANBEREX.Docstore.Logging
{
	public static class Errors
	{
		/// <summary>
		/// Members take implicit values 0, 1, 2 and so on in declaration order, so inserting or
		/// reordering a member changes the number of every later one.
		/// </summary>
		public enum Database
		{
			[Description("Error parsing query results")]
			ParseAndSortQueryResultFailure,
			[Description("Error parsing listener query results")]
			ParseAndSortListenerQueryResultsFailure,
			/// <summary>
			/// Several members share this exact message text, including the other
			/// CouchbaseLiteException query entries, so the Description alone does not identify the
			/// failure; the member name does.
			/// </summary>
			[Description("CouchbaseLiteException while querying {event name}")]
			GetEventsWithCouchbaseLiteExceptionFailure,
			[Description("General Exception while querying {event name}")]
			GetEventsWithGeneralExceptionFailure,
			[Description("CouchbaseLiteException while querying {event name}")]
			GetDocumentsOfTypeWithCouchbaseLiteExceptionFailure,
			[Description("General Exception while querying {event name}")]
			GetDocumentsOfTypeWithGeneralExceptionFailure,
			[Description("CouchbaseLiteException while querying all documents")]
			GetAllDocumentsWithCouchbaseLiteExceptionFailure,
			[Description("General Exception while querying all documents")]
			GetAllDocumentsWithGeneralExceptionFailure,
			[Description("CouchbaseLiteException while querying {event name}")]
			GetAllDocumentsOfFhirTypeWithCouchbaseLiteExceptionFailure,
			[Description("General Exception while querying {event name}")]
			GetAllDocumentsOfFhirTypeWithGeneralExceptionFailure,
			[Description("CouchbaseLiteException while GettingBestStepCount")]
			GetMaximumOnboardingStepWithCouchbaseLiteExceptionFailure,
			[Description("General Exception while GettingBestStepCount")]
			GetMaximumOnboardingStepWithGeneralExceptionFailure,
			[Description("CouchbaseLiteException while querying ChatMessage")]
			GetChatMessagesWithCouchbaseLiteExceptionFailure,
			[Description("General Exception while querying ChatMessage")]
			GetChatMessagesWithGeneralExceptionFailure,
			[Description("CouchbaseLiteException while querying {document type}")]
			GetDocumentsByTimestampWithCouchbaseLiteExceptionFailure,
			[Description("General Exception while querying {document type}")]
			GetDocumentsByTimestampWithGeneralExceptionFailure,
			[Description("Failure to fire query change listener")]
			StartQueryChangeListenerFailure,
			/// <summary>
			/// This message describes resetting the database file, not just a failed open, so the
			/// member name and its text say different things.
			/// </summary>
			[Description("Reset the db file after repeated failed decrypt attempts.")]
			OpenDatabaseFailure,
			[Description("Failed to delete and create new encrypted database.")]
			RecreateDatabaseFailure,
			/// <summary>
			/// This description is an angle-bracket marker rather than a sentence like most of the
			/// others.
			/// </summary>
			[Description("<raw stack>")]
			InitiateRepoChangedEventFailure,
			[Description("CouchbaseLiteException in constructor init of sync")]
			InitSyncWithUnknownCouchbaseLiteExceptionFailure,
			[Description("Exception in constructor init of sync")]
			InitSyncWithGeneralExceptionFailure,
			[Description("<raw stack>")]
			SaveDocumentConflictFailure,
			[Description("Failure converting CBL Document to DocBaseModel")]
			ConvertCBLDocumentToDocBaseModel,
			[Description("<passed>")]
			RedundantWrapperForLoggingErrors,
			[Description("<passed>")]
			RedundantWrapperForLoggingErrors2,
			[Description("<Exception + extra structured data>")]
			GetDocumentIdsFailed,
			[Description("<raw stack>")]
			HandleUnobservedTaskExceptionUnknown,
			[Description("Error in HAndleUnobservedTaskException error handler. This isn't good.")]
			HandleUnobservedTaskExceptionFailed,
			[Description("<raw stack>")]
			UnknownReplicationError,
			[Description("Error disposing of listener token")]
			DisposeListenerTokenFailed,
			[Description("Error pausing of listener token")]
			PauseListenerTokenFailed,
			[Description("Error starting listener token")]
			StartListenerTokenFailed,
			[Description("Attempted to recover from error populating from JsonDictionary by using json. Failed.")]
			SerializeDeserializeDataFailed,
			[Description("<passed>")]
			RayGunLoggerFailed,
			/// <summary>
			/// This template has three placeholders, {class name}, {contentItemType} and
			/// {propName}, and it mixes spaced and camel-case names.
			/// </summary>
			[Description("Error in {class name}.GetContentItemIDsForTypeAndProp for type {contentItemType} and prop {propName}")]
			GetContentItemIDsByTypeAndPropFailed,
			[Description("Failure to add item to pool")]
			AddContentItemToPoolFailed,
			[Description("Exception parsing fhir document in FhirJsonConverter")]
			ParseFhirResourceFailed,
			[Description("Error in FhirCBConverter FromCB")]
			SerializeDeserializeFhirCBFailed,
		}
		/// <summary>
		/// Logger covers failures of the logging path itself. It is a separate enum from Database,
		/// so its values are numbered on their own, starting again at 0.
		/// </summary>
		public enum Logger
		{
			[Description("Failed to perform enumeration description replacement for error message")]
			LogReplacementFailure,
		}
	}
}
