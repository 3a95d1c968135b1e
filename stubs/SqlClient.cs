// Stand-in for System.Data.SqlClient: SQL Server can't run here, so the tables live in the SQLite file
// that the connection string names.
global using SqlConnection = Microsoft.Data.Sqlite.SqliteConnection;
global using SqlTransaction = Microsoft.Data.Sqlite.SqliteTransaction;

namespace System.Data.SqlClient { }
