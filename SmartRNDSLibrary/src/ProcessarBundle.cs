/*
 * Sends released lab results to the RNDS server as FHIR Bundle documents and tracks each one in
 * rnds_rcl over three passes. RequestBundle posts one bundle per result found in a day window and
 * stores the returned bundleKey, RetrieveBundle fetches each stored key and stamps the retrieval
 * time, and ResponseBundle stores S or N from each key's response. The Constant queries decide
 * which rows each pass takes. Each row runs in its own try block, so a failing HTTP call, parse or
 * command is logged and the loop goes on.
 */
using System;
using System.Data;
using System.Globalization;
using System.Net;
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SmartRNDS.Library.Dados;

namespace SmartRNDS.Library
{
    /// <summary>
    /// Envia os resultados liberados à RNDS como bundles FHIR, confirma cada bundle e grava a resposta em rnds_rcl
    /// </summary>
    public class ProcessarBundle : IDisposable
    {
        private const string NamingSystem = "http://www.saude.gov.br/fhir/r4/NamingSystem/";

        /// <summary>
        /// Every query of this object goes through this instance; Dispose sets it to null, so a
        /// pass called after Dispose throws.
        /// </summary>
        private Oracle oracle = new Oracle();

        #region Functions

        /// <summary>
        /// Envia os resultados liberados nos últimos [RNDS] DIAS dias e grava a chave de cada bundle
        /// </summary>
        public void RequestBundle()
        {
            DateTime agora = DateTime.Now;
            // Days come from [RNDS] DIAS in Smart.ini, 1 when missing; int.Parse runs outside the
            // try, so a non-numeric value throws out of RequestBundle.
            int dias = int.Parse(Util.Instance.F_Busca_ini("RNDS", "DIAS", "1"));
            // With DIAS=1 at 10:00, the query gets TIMESTAMP literals for yesterday 10:00 and
            // today 10:00 as its two arguments.
            DataTable resultados = (DataTable)oracle.Execute(string.Format(Constant.QueryRequestBundle, Data(agora.AddDays(-dias)), Data(agora)));

            foreach (DataRow row in resultados.Rows)
            {
                try
                {
                    using (WebClient cliente = new WebClient { Encoding = Encoding.UTF8 })
                    {
                        cliente.Headers.Add("customerKey", row["customerKey"].ToString());
                        cliente.Headers.Add("requestCode", row["requestCode"].ToString());
                        cliente.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                        // UploadString sends a POST; an error status throws a WebException, so the
                        // insert below is skipped and the result gets no rnds_rcl row.
                        string resposta = cliente.UploadString(Constant.ServidorRnds + "/" + Constant.EndpointBundle, Bundle(row));

                        // The send time is passed as the text SYSDATE and rcl_dthr as a TIMESTAMP
                        // literal from Data; bundleKey is read from the response body.
                        oracle.Execute(string.Format(Constant.QueryInsertRnds, row["rcl_pac"], row["rcl_tpcod"], row["rcl_cod"], Data((DateTime)row["rcl_dthr"]),
                            row["dsc_cod"], row["atr_num"], "SYSDATE", JObject.Parse(resposta)["bundleKey"]));
                    }
                }
                catch (Exception e)
                {
                    Util.Instance.GravarLog(string.Empty, "Erro: RequestBundle ", e.Message);
                }
            }
        }

        /// <summary>
        /// Confirma na RNDS cada bundle enviado
        /// </summary>
        public void RetrieveBundle()
        {
            foreach (DataRow row in ((DataTable)oracle.Execute(Constant.SelectRetrieveBundle)).Rows)
            {
                try
                {
                    // A failing GET throws before the update, so an unknown key keeps a null
                    // retrieval time.
                    Consultar(Constant.EndpointRetrieveBundle, row["rnds_r_bundlekey"]);
                    oracle.Execute(string.Format(Constant.QueryUpdateRndsRetrievebundle, "SYSDATE", row["rnds_r_bundlekey"]));
                }
                catch (Exception e)
                {
                    Util.Instance.GravarLog(string.Empty, "Erro: RetrieveBundle ", e.Message);
                }
            }
        }

        /// <summary>
        /// Grava a resposta da RNDS de cada bundle enviado: S integrado, N não integrado
        /// </summary>
        public void ResponseBundle()
        {
            foreach (DataRow row in ((DataTable)oracle.Execute(Constant.SelectResponseBundle)).Rows)
            {
                try
                {
                    JObject resposta = JObject.Parse(Consultar(Constant.EndpointResponseBundle, row["rnds_r_bundlekey"]));
                    // The bool cast throws when integrated is absent, so that response is only
                    // logged and nothing is written.
                    oracle.Execute(string.Format(Constant.QueryUpdateRndsResponse, (bool)resposta["integrated"] ? "S" : "N", "SYSDATE", row["rnds_r_bundlekey"]));
                }
                catch (Exception e)
                {
                    Util.Instance.GravarLog(string.Empty, "Erro: ResponseBundle ", e.Message);
                }
            }
        }

        public void Dispose()
        {
            // Oracle.Execute já fecha a conexão a cada comando
            oracle = null;
        }

        #endregion

        #region Bundle

        /// <summary>
        /// Builds a bundle of type document holding one Observation, with an optional numeric
        /// component found by a second query.
        /// </summary>
        private string Bundle(DataRow row)
        {
            string texto = row["rcl_txt"].ToString();
            object componente = null;
            DataTable quantidade = (DataTable)oracle.Execute(string.Format(Constant.QueryValueQuantity, row["dsc_cod"], row["atr_l_loinc_num"], row["amo_cod"]));
            // The text after the quantity attribute's own header counts only if it parses; a comma
            // becomes a dot first, so 1,5 reads as 1.5.
            if (quantidade.Rows.Count > 0 && decimal.TryParse(Resultado(texto, quantidade.Rows[0]["atr_cab_res"]).Replace(',', '.'),
                NumberStyles.Float, CultureInfo.InvariantCulture, out decimal valor))
            {
                // Left null when no quantity row or number is found, and then dropped from the
                // JSON by NullValueHandling.Ignore.
                componente = new[] { new { code = new { text = quantidade.Rows[0]["atr_rot"] }, valueQuantity = new { value = valor } } };
            }

            // The (object) cast on the CNES identifier gives both performer entries one anonymous
            // type, which the implicitly typed array needs, because Identificador returns object.
            object observacao = new
            {
                resourceType = "Observation",
                status = "final",
                code = new { coding = new[] { new { system = "http://loinc.org", code = row["atr_l_loinc_num"] } }, text = row["atr_rot"] },
                subject = new { identifier = Identificador(row["pac_cartao_sus"], row["pac_numcpf"]) },
                performer = new[]
                {
                    new { identifier = (object)new { system = NamingSystem + "cnes", value = row["emp_cnes"] } },
                    new { identifier = Identificador(row["psv_cartao_sus"], row["psv_cpf"]) }
                },
                specimen = new { identifier = new { value = row["amo_cod_gal"] } },
                effectiveDateTime = row["smm_dthr_coleta"],
                issued = row["rcl_dthr_lib"],
                valueString = Resultado(texto, row["atr_cab_res"]),
                component = componente
            };
            // Five row values joined by dots: 2, 7, 1, 100 and 1 give 2.7.1.100.1.
            string identificador = string.Join(".", row["smm_osm_serie"], row["smm_osm"], row["smm_num"], row["dsc_cod"], row["atr_num"]);

            return JsonConvert.SerializeObject(new { resourceType = "Bundle", type = "document", timestamp = row["rcl_dthr_lib"], identifier = new { value = identificador },
                entry = new[] { new { resource = observacao } } }, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        // CNS, ou CPF quando não há CNS
        private static object Identificador(object cns, object cpf)
        {
            // A CNS that is empty or only spaces, DBNull included since its ToString is empty,
            // counts as missing; the CPF is then used even if empty.
            bool temCns = cns.ToString().Trim() != string.Empty;
            return new { system = NamingSystem + (temCns ? "cns" : "cpf"), value = temCns ? cns : cpf };
        }

        // texto do laudo depois do cabeçalho do atributo, até o fim da linha
        private static string Resultado(string texto, object cabecalho)
        {
            string cab = cabecalho.ToString();
            // An empty header counts as not found, since IndexOf of an empty string returns 0 and
            // would take the text from its start.
            int inicio = cab == string.Empty ? -1 : texto.IndexOf(cab, StringComparison.Ordinal);
            if (inicio < 0)
                return string.Empty;

            inicio += cab.Length;
            int fim = texto.IndexOfAny(new[] { '\r', '\n' }, inicio);
            // Only the first occurrence counts: in Resultado: Detectável\nCarga viral: 1500\n, the
            // header Carga viral: yields the slice up to \n, trimmed to 1500.
            return (fim < 0 ? texto.Substring(inicio) : texto.Substring(inicio, fim - inicio)).Trim();
        }

        /// <summary>
        /// The endpoint is a format string whose {0} takes the bundle key; DownloadString sends a
        /// GET and throws on an error status.
        /// </summary>
        private static string Consultar(string endpoint, object bundleKey)
        {
            using (WebClient cliente = new WebClient { Encoding = Encoding.UTF8 })
            {
                return cliente.DownloadString(Constant.ServidorRnds + "/" + string.Format(endpoint, bundleKey));
            }
        }

        private static string Data(DateTime data)
        {
            return "TIMESTAMP '" + data.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }

        #endregion
    }
}
