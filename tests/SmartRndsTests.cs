/*
 * Integration tests that run the service and each ProcessarBundle pass against the database filled
 * by Banco and the RNDS server at Constant.ServidorRnds, then check rnds_rcl, the stored bundle
 * JSON and SmartRNDS.log. The service tests reach the protected OnStart and OnStop by reflection;
 * the library tests cover Encrypt, the failure results of Oracle.Execute and Smart.ini lookup.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
using SmartRNDS.Library;
using SmartRNDS.Library.Dados;
using SmartRnds.Service;
using Xunit;

namespace SmartRNDS.Tests
{
    public class ServicoTests : Banco
    {
        [Fact]
        public void OnStart_RegistraInicioEEnviaPendenteNaHora()
        {
            Resultado(1, Cns, "");
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmartRNDS.log");
            // Deleting the log makes the asserted lines come from this run only.
            File.Delete(log);
            Service1 servico = new Service1();
            BindingFlags protegido = BindingFlags.NonPublic | BindingFlags.Instance;
            // OnStart is protected, so it is called by reflection with an empty argument array.
            typeof(Service1).GetMethod("OnStart", protegido).Invoke(servico, new object[] { new string[0] });

            // Polls every 100 ms for at most 300 tries, about 30 seconds, until a row appears in
            // rnds_rcl.
            for (int i = 0; i < 300 && Valor("SELECT COUNT(*) FROM rnds_rcl") == "0"; i++)
                Thread.Sleep(100);
            typeof(Service1).GetMethod("OnStop", protegido).Invoke(servico, null);

            Assert.Equal("1", Valor("SELECT COUNT(*) FROM rnds_rcl WHERE rnds_r_bundlekey IS NOT NULL"));
            Assert.Contains("Serviço Iniciado", File.ReadAllText(log));
            Assert.Contains("Serviço parado OnStop", File.ReadAllText(log));
        }

        [Fact]
        public void Debug_EnviaConfirmaERegistraResposta()
        {
            Resultado(1, Cns, "");
            // One Debug call is expected to send, confirm and answer the result.
            new Service1().Debug();
            Assert.Equal("S", Valor("SELECT rnds_r_integrated FROM rnds_rcl WHERE rnds_r_dthr_retrievebundle IS NOT NULL"));
        }
    }

    public class ProcessarBundleTests : Banco
    {
        [Fact]
        public void RequestBundle_EnviaComCpfSemCnsGravaChaveENaoReenvia()
        {
            // A patient with CPF only exercises the fallback in Identificador.
            Resultado(1, "", Cpf);
            new ProcessarBundle().RequestBundle();

            string chave = Valor("SELECT rnds_r_bundlekey FROM rnds_rcl WHERE rnds_r_pac = 1 AND rnds_r_dsc = 100 AND rnds_r_atr = 1");
            // Reads the sent bundle back from the server by its stored key.
            JToken observacao = JObject.Parse(new WebClient().DownloadString(Constant.ServidorRnds + "/api/v1/Bundle/" + chave))["entry"][0]["resource"];
            Assert.Equal("94500-6", (string)observacao["code"]["coding"][0]["code"]);
            // Detectável comes from the Resultado: line and 1500 from the Carga viral: line of the
            // result text.
            Assert.Equal("Detectável", (string)observacao["valueString"]);
            Assert.Equal(1500m, (decimal)observacao["component"][0]["valueQuantity"]["value"]);
            Assert.Equal("http://www.saude.gov.br/fhir/r4/NamingSystem/cpf", (string)observacao["subject"]["identifier"]["system"]);
            Assert.Equal(Cpf, (string)observacao["subject"]["identifier"]["value"]);

            // já enviado com chave: não é enviado de novo
            new ProcessarBundle().RequestBundle();
            Assert.Equal("1", Valor("SELECT COUNT(*) FROM rnds_rcl"));
        }

        [Fact]
        public void RetrieveBundle_ConfirmaEnviadoEDeixaChaveDesconhecidaParaProximaVez()
        {
            // A row with a key the server doesn't know, for patient 9, inserted with the same
            // argument order RequestBundle uses.
            Sql(string.Format(Constant.QueryInsertRnds, 9, "E", 10, "SYSDATE", 100, 1, "SYSDATE", "desconhecida"));
            Resultado(1, Cns, "");
            new ProcessarBundle().RequestBundle();
            new ProcessarBundle().RetrieveBundle();
            Assert.Equal("1", Valor("SELECT COUNT(*) FROM rnds_rcl WHERE rnds_r_pac = 1 AND rnds_r_dthr_retrievebundle IS NOT NULL"));
            // The failing GET for the unknown key leaves its retrieval time null.
            Assert.Equal("1", Valor("SELECT COUNT(*) FROM rnds_rcl WHERE rnds_r_pac = 9 AND rnds_r_dthr_retrievebundle IS NULL"));
        }

        [Fact]
        public void ResponseBundle_RegistraSParaCompletoENParaPacienteSemCnsNemCpf()
        {
            Resultado(1, Cns, "");
            // With neither CNS nor CPF the bundle carries an empty CPF, which the server answers
            // as not integrated.
            Resultado(2, "", "");
            new ProcessarBundle().RequestBundle();
            new ProcessarBundle().ResponseBundle();
            Assert.Equal("S", Valor("SELECT rnds_r_integrated FROM rnds_rcl WHERE rnds_r_pac = 1"));
            Assert.Equal("N", Valor("SELECT rnds_r_integrated FROM rnds_rcl WHERE rnds_r_pac = 2"));
        }
    }

    public class BibliotecaTests : Banco
    {
        [Fact]
        public void Encrypt_DecifraOQueCifraEDevolveSenhaNaoCifrada()
        {
            Assert.Equal("senha", Encrypt.DecryptString(Encrypt.EncryptString("senha")));
            // A string that isn't encrypted comes back unchanged from DecryptString.
            Assert.Equal("senha", Encrypt.DecryptString("senha"));
        }

        [Fact]
        public void Execute_DevolveTabelaVaziaOuFalseQuandoOComandoFalha()
        {
            // A failing query gives an empty table and a failing command gives false, rather than
            // an exception.
            Assert.Empty(((DataTable)new Oracle().Execute("SELECT x FROM inexistente")).Rows);
            Assert.False((bool)new Oracle().Execute("UPDATE inexistente SET x = 1"));
        }

        [Fact]
        public void F_Busca_ini_IgnoraCaixaEDevolvePadraoSemChave()
        {
            // Needs a Smart.ini in the output folder with INTERVALO=10 under [RNDS]; the lowercase
            // names match through the case-insensitive comparison.
            Assert.Equal("10", Util.Instance.F_Busca_ini("rnds", "intervalo", "5"));
            Assert.Equal("padrão", Util.Instance.F_Busca_ini("RNDS", "INEXISTENTE", "padrão"));
        }
    }
}
