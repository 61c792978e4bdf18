// SQL Server stand-in over SQLite: the provider factory that App.config registers under the invariant name "SqlServer".
using System.Data.Common;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public sealed class SqlServerFactory : DbProviderFactory
    {
        public static readonly SqlServerFactory Instance = new SqlServerFactory();

        public override DbConnection CreateConnection()
        {
            return new SqlServerConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new SqlServerCommand();
        }

        public override DbParameter CreateParameter()
        {
            return new SqliteParameter();
        }
    }
}
