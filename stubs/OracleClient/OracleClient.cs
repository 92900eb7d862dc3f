// Stand-in for System.Data.OracleClient: Oracle's client and server can't be had here. Only the
// members SmartRNDS.Library.Dados.Oracle calls, handed on to MySqlConnector against MariaDB in
// sql_mode=ORACLE. Data Source is host:port/database.
using System.Data.Common;
using MySqlConnector;

namespace System.Data.OracleClient
{
    public sealed class OracleConnection
    {
        internal readonly MySqlConnection Conexao;

        public OracleConnection(string connectionString)
        {
            DbConnectionStringBuilder oracle = new DbConnectionStringBuilder { ConnectionString = connectionString };
            string[] fonte = oracle["Data Source"].ToString().Split(':', '/');
            Conexao = new MySqlConnection(new MySqlConnectionStringBuilder
            {
                Server = fonte[0],
                Port = uint.Parse(fonte[1]),
                Database = fonte[2],
                UserID = oracle["User ID"].ToString(),
                Password = oracle["Password"].ToString()
            }.ConnectionString);
        }

        public ConnectionState State => Conexao.State;

        public void Open()
        {
            Conexao.Open();
            // After opening, this stub also switches the MariaDB session to Oracle mode, which the
            // real OracleConnection.Open does not do.
            new MySqlCommand("SET sql_mode=ORACLE", Conexao).ExecuteNonQuery();
        }

        public void Close() => Conexao.Close();

        public OracleTransaction BeginTransaction() => new OracleTransaction(Conexao.BeginTransaction());
    }

    public sealed class OracleTransaction
    {
        internal readonly MySqlTransaction Transacao;

        internal OracleTransaction(MySqlTransaction transacao) => Transacao = transacao;

        public void Commit() => Transacao.Commit();
    }

    public sealed class OracleCommand
    {
        internal readonly MySqlCommand Comando;

        public OracleCommand(string commandText, OracleConnection connection) => Comando = new MySqlCommand(commandText, connection.Conexao);

        public OracleTransaction Transaction { set => Comando.Transaction = value.Transacao; }

        public int ExecuteNonQuery() => Comando.ExecuteNonQuery();
    }

    public sealed class OracleDataAdapter
    {
        public OracleCommand SelectCommand, InsertCommand, UpdateCommand, DeleteCommand;

        public int Fill(DataTable dataTable)
        {
            using (MySqlDataAdapter adaptador = new MySqlDataAdapter(SelectCommand.Comando))
            {
                return adaptador.Fill(dataTable);
            }
        }

        /// <summary>
        /// Does nothing in this stub, whereas the real adapter is a Component whose Dispose
        /// releases it.
        /// </summary>
        public void Dispose() { }
    }
}
