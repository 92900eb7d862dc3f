/*
 * Abstract base for the library's database classes, holding an Oracle connection and its
 * connection string for subclasses that execute commands.
 */
namespace SmartRNDS.Library.Dados
{
	using System;
	using System.Data.OracleClient;

	/// <summary>
	/// Classe base dos bancos de dados
	/// </summary>
	public abstract class DataBase
	{
		public enum eSQLCommandType { eSelect, eInsert, eUpdate, eDelete }

		protected OracleConnection OraConn;

		protected string ConnectionString = string.Empty;

		public abstract Object Execute(string pCommand);

		public abstract void LoadConnectionString();

		public abstract OracleConnection OraConnection();
	}
}
