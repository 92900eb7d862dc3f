using System;
using System.IO;

namespace SmartRNDS.Library
{
    /// <summary>
    /// Funções comuns: Smart.ini, log e paginação das consultas
    /// </summary>
    public class Util
    {
        #region Constructor

        public static Util Instance { get; } = new Util();

        private Util()
        {
        }

        #endregion

        #region Functions

        /// <summary>
        /// Valor da chave na seção do Smart.ini da pasta do programa, ou o padrão quando não existe
        /// </summary>
        public string F_Busca_ini(string secao, string chave, string padrao)
        {
            // The file is read again on every call.
            string arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Smart.ini");
            if (!File.Exists(arquivo))
                return padrao;

            bool naSecao = false;
            foreach (string linha in File.ReadAllLines(arquivo))
            {
                string texto = linha.Trim();
                int igual = texto.IndexOf('=');
                // Section names and keys match case-insensitively, and the first match in the
                // section wins. Keys before any section header, and lines without a name before
                // '=', are never matched.
                if (texto.StartsWith("["))
                    naSecao = string.Equals(texto.Trim('[', ']').Trim(), secao, StringComparison.OrdinalIgnoreCase);
                else if (naSecao && igual > 0 && string.Equals(texto.Substring(0, igual).Trim(), chave, StringComparison.OrdinalIgnoreCase))
                    return texto.Substring(igual + 1).Trim();
            }
            return padrao;
        }

        /// <summary>
        /// Grava uma linha em SmartRNDS.log, na pasta do programa
        /// </summary>
        public void GravarLog(string mensagem, string erro, string detalhe)
        {
            // The lock serialises appends from concurrent callers in this process.
            lock (this)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmartRNDS.log"),
                    string.Format("{0:dd/MM/yyyy HH:mm:ss} {1} {2} {3}{4}", DateTime.Now, mensagem, erro, detalhe, Environment.NewLine));
            }
        }

        /// <summary>
        /// Linhas que uma consulta traz por execução: [RNDS] PAGINACAO
        /// </summary>
        public int Paginacao()
        {
            // A non-numeric value throws FormatException.
            return int.Parse(F_Busca_ini("RNDS", "PAGINACAO", "100"));
        }

        /// <summary>
        /// Cláusula que limita as linhas no dialeto do banco: ROWNUM no Oracle; vazia para "SQL" (TOP), que a biblioteca não usa
        /// </summary>
        public string TopQuery(string banco, int quantidade)
        {
            // The result starts with AND, so it must follow a WHERE clause.
            return banco == "SQL" ? string.Empty : " AND ROWNUM <= " + quantidade;
        }

        #endregion
    }
}
