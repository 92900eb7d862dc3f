/*
 * Runs SQL text against Oracle. Execute sorts the command by keyword, fills a DataTable for reads,
 * and runs writes inside a transaction, then closes the shared OraConn connection. OraConnection
 * reuses, reopens or creates that connection, and builds ConnectionString from ini values through
 * LoadConnectionString when it is empty. Execute logs errors and returns an empty table or false
 * instead of throwing them.
 */
namespace SmartRNDS.Library.Dados
{
	using System;
	using System.Data;
	using System.Data.OracleClient;

	/// <summary>
	/// Classe que representa o banco Oracle
	/// </summary>
	public class Oracle : DataBase
	{
		#region Constructor

		#endregion

		#region Functions

		/// <summary>
		/// Efetua a execução do comando SQL informado
		/// </summary>
		/// <param name="pCommand">Comando a ser executado</param>
		/// <returns>Resultado da execução do comando</returns>
		public override Object Execute(string pCommand)
		{
			Util.Instance.GravarLog(string.Empty, string.Empty, pCommand);

			Object oRet = true;

			DataBase.eSQLCommandType eCommandType = DataBase.eSQLCommandType.eSelect;

			OracleTransaction trans = null;
			int Totrec = 0;

			try
			{
				// The keyword tests are case-sensitive substring checks made in this order. Any
				// text containing "INSERT" anywhere is treated as an insert, even a SELECT. A
				// lowercase "select ..." matches none of them and stays the default eSelect.
				if (pCommand.IndexOf("INSERT") > -1)
				{
					eCommandType = DataBase.eSQLCommandType.eInsert;
				}
				else if (pCommand.IndexOf("UPDATE") > -1)
				{
					eCommandType = DataBase.eSQLCommandType.eUpdate;
				}
				else if (pCommand.IndexOf("DELETE") > -1)
				{
					eCommandType = DataBase.eSQLCommandType.eDelete;
				}
				else if (pCommand.IndexOf("SELECT") > -1)
				{
					eCommandType = DataBase.eSQLCommandType.eSelect;
				}

				OracleDataAdapter da = new OracleDataAdapter();

				OracleCommand cmd;

				switch (eCommandType)
				{
					case DataBase.eSQLCommandType.eSelect:
						{
							DataTable oDT = null;

							cmd = new OracleCommand(pCommand, this.OraConnection());

							oDT = new DataTable();
							oDT.TableName = "gen";

							da.SelectCommand = cmd;

							da.Fill(oDT);

							Totrec = oDT.Rows.Count;

							da.Dispose();

							oRet = oDT;

							break;
						}
					case DataBase.eSQLCommandType.eInsert:
						{
							cmd = new OracleCommand(pCommand, this.OraConnection());
							// OraConnection is called a second time here. It returns the
							// connection opened when the command was built, so the command and the
							// transaction share it.
							trans = this.OraConnection().BeginTransaction();
							cmd.Transaction = trans;

							da.InsertCommand = cmd;

							Totrec = da.InsertCommand.ExecuteNonQuery();

							trans.Commit();

							da.Dispose();

							// Returns true only when at least one row was affected. An UPDATE that
							// matches no rows gives false even though no error occurred.
							oRet = Totrec > 0;

							break;
						}
					case DataBase.eSQLCommandType.eUpdate:
						{
							cmd = new OracleCommand(pCommand, this.OraConnection());
							trans = this.OraConnection().BeginTransaction();
							cmd.Transaction = trans;

							da.UpdateCommand = cmd;

							Totrec = da.UpdateCommand.ExecuteNonQuery();

							trans.Commit();

							da.Dispose();

							oRet = Totrec > 0;
							break;
						}
					case DataBase.eSQLCommandType.eDelete:
						{
							cmd = new OracleCommand(pCommand, this.OraConnection());
							trans = this.OraConnection().BeginTransaction();
							cmd.Transaction = trans;

							da.DeleteCommand = cmd;

							Totrec = da.DeleteCommand.ExecuteNonQuery();

							trans.Commit();

							da.Dispose();

							oRet = Totrec > 0;

							break;
						}
					default:
						break;
				}
			}
			catch (Exception e)
			{
				Util.Instance.GravarLog(string.Empty, "Erro:", e.Message);
				Util.Instance.GravarLog(string.Empty, string.Empty, pCommand);
				// The failure result keeps the shape callers expect: an empty DataTable for reads
				// and false for writes.
				if (eCommandType == eSQLCommandType.eSelect)
				{
					oRet = new DataTable();
				}
				else
				{
					oRet = false;
				}
			}
			try
			{
				// The connection is closed after every call, so the next OraConnection call
				// reopens it through the Closed branch. Errors from Close are ignored so oRet is
				// still returned.
				OraConn.Close();
			}
			catch (Exception)
			{
			}

			return oRet;
		}

		/// <summary>
		/// Efetua a leitura da string de conexão
		/// </summary>
		public override void LoadConnectionString()
		{
			try
			{
				string sServerName = Util.Instance.F_Busca_ini("SMART", "Servername", string.Empty);
				string sUser = Util.Instance.F_Busca_ini("SMART", "UserId", "sa");
				// The password comes from the RNDS section and is decrypted. The server and user
				// come from SMART, and the user defaults to "sa" when missing.
				string sPass = Encrypt.DecryptString(Util.Instance.F_Busca_ini("RNDS", "LogPass", string.Empty));

				ConnectionString = string.Format("Data Source={0};Persist Security Info=True;User ID={1};Password={2};Unicode=True", sServerName,
					sUser, sPass);
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Efetua a criação da conexão Oracle
		/// </summary>
		/// <returns>Conexão Oracle criada</returns>
		public override OracleConnection OraConnection()
		{
			try
			{
				if (OraConn != null && OraConn.State == ConnectionState.Open)
				{
					return OraConn;
				}
				else
				{
					// A null connection, or one in any state other than Open or Closed, falls
					// through and is replaced by a new one.
					if (OraConn != null && OraConn.State == ConnectionState.Closed)
					{
						OraConn.Open();
						return OraConn;
					}
					else
					{
						// The connection string is loaded only while it still equals the empty
						// string. After that it is reused for every new connection.
						if (ConnectionString == string.Empty)
							LoadConnectionString();

						this.OraConn = new OracleConnection(ConnectionString);
						OraConn.Open();
						return OraConn;
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		#endregion
	}
}
