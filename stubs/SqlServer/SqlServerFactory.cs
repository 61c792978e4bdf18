// SQL Server stand-in over SQLite: the provider factory that App.config registers under the invariant name "SqlServer".
using System.Data.Common;

namespace SqlServer
{
    public sealed class SqlServerFactory : DbProviderFactory
    {
        public static readonly SqlServerFactory Instance = new SqlServerFactory();

        public override DbConnection CreateConnection()
        {
            return new SqlServerConnection();
        }
    }
}
