/*
 * Fills the rows that the ProcessarBundle queries join and offers helpers to add a released result
 * and to run or read SQL through the library's Oracle class. The assembly attribute runs tests one
 * at a time because every test class deletes and refills the same tables.
 */
using System;
using System.Data;
using SmartRNDS.Library;
using SmartRNDS.Library.Dados;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartRNDS.Tests
{
    // um laboratório com um exame de SARS-CoV-2 (resultado e carga viral); o banco é limpo antes e depois de cada teste
    public abstract class Banco : IDisposable
    {
        protected const string Cns = "700000000000001", Cpf = "12345678909";

        private const string Tabelas = "rnds_rcl rcl smm smk osm pac dic dsc atr atr_loinc amo str emp cde psv emp_cfg";

        protected Banco()
        {
            // Clears rows left by an earlier run that stopped before its own Dispose.
            Dispose();
            // The attribute headers Resultado: and Carga viral: match the lines of the text that
            // Resultado below writes.
            Sql("INSERT INTO cde VALUES (1,'SP');INSERT INTO emp VALUES (1,'1234567','12345678000100',1);" +
                "INSERT INTO emp_cfg VALUES (1,'RNDSC','cliente');INSERT INTO emp_cfg VALUES (1,'RNDSR','pedido');" +
                "INSERT INTO str VALUES (1,1,1);INSERT INTO psv VALUES (1,NULL,'98765432100');" +
                "INSERT INTO dsc VALUES (100);INSERT INTO dic VALUES ('E',10,100);INSERT INTO smk VALUES ('E',10,'SARS-CoV-2');" +
                "INSERT INTO atr VALUES (100,1,'SARS-CoV-2 RNA','Resultado:','S','Q');" +
                "INSERT INTO atr VALUES (100,2,'Carga viral','Carga viral:','S','V');" +
                "INSERT INTO atr_loinc VALUES (100,1,'94500-6','SG');INSERT INTO atr_loinc VALUES (100,2,'94500-6','SG');" +
                "INSERT INTO amo VALUES ('SG','GAL123')");
        }

        // resultado liberado agora
        protected static void Resultado(int pac, string cns, string cpf)
        {
            // {0} is the patient number, also used in osm and rcl; the pac row takes CPF as {1}
            // before CNS as {2}.
            Sql(string.Format("INSERT INTO pac VALUES ({0},'{1}','{2}');INSERT INTO osm VALUES (1,{0},{0});" +
                "INSERT INTO smm VALUES (1,{0},1,'E',10,'SG',1,SYSDATE);" +
                "INSERT INTO rcl VALUES (1,{0},1,'E',10,{0},SYSDATE,SYSDATE,'Resultado: Detectável\nCarga viral: 1500\n','L',1,100)", pac, cpf, cns));
        }

        protected static void Sql(string comandos)
        {
            // Splits on semicolons, so no statement may contain one, and runs each with a new
            // Oracle.
            foreach (string comando in comandos.Split(';'))
                new Oracle().Execute(comando);
        }

        protected static string Valor(string consulta)
        {
            // First column of the first row as text; a query with no rows throws.
            return ((DataTable)new Oracle().Execute(consulta)).Rows[0][0].ToString();
        }

        public void Dispose()
        {
            foreach (string tabela in Tabelas.Split(' '))
                Sql("DELETE FROM " + tabela);
        }
    }
}
