/*
 * Holds the endpoint paths, server address and SQL templates used to send result bundles and track
 * them in rnds_rcl. Static initializers run once, in textual order, on first access to Constant,
 * so Util.Instance must be ready by then and later setting changes are not seen. The queries are
 * string.Format templates: QueryRequestBundle selects results not yet recorded with a bundle key,
 * QueryInsertRnds records them, and the two update templates stamp rows by bundle key so that they
 * drop out of SelectRetrieveBundle and SelectResponseBundle.
 */
using System.Linq;

namespace SmartRNDS.Library
{
    public static class Constant
    {
        /// <summary>
        /// Each endpoint is read through F_Busca_ini under section "RNDS", with the literal path as
        /// the third argument; a "{0}" path is filled in by string.Format, e.g. "api/v1/Bundle/{0}"
        /// with "abc" gives "api/v1/Bundle/abc".
        /// </summary>
        public static string EndpointRetrieveBundle = Util.Instance.F_Busca_ini("RNDS", "BUNDLE_GET", "api/v1/Bundle/{0}");
        public static string EndpointBundle = Util.Instance.F_Busca_ini("RNDS", "BUNDLE_POST", "api/v1/Bundle");
        public static string EndpointResponseBundle = Util.Instance.F_Busca_ini("RNDS", "RESPONSEBUNDLE_GET", "api/v1/ResponseBundle/{0}");

        public static string ServidorRnds = Util.Instance.F_Busca_ini("RNDS", "URL_SERVIDOR", "https://rnds-api.prd.velvibex.cloud");

        //Atualizar a versao sempre que houver uma alteração do serviço
        public static string Versao = "20.8";

        public static string QueryLwlBundleId = "SELECT lwl_osm_serie,lwl_osm_num,lwl_smm_num from lwl where lwl_num_origem = '{0}'";

        /// <summary>
        /// Only {1} and {7} are quoted here, so every other value must already be a valid SQL
        /// literal, such as a number, NULL or a date expression, when it is formatted in.
        /// </summary>
        public static string QueryInsertRnds = "INSERT INTO rnds_rcl (rnds_r_pac,rnds_r_tpcod,rnds_r_cod,rnds_r_dthr,rnds_r_dsc,rnds_r_atr,rnds_r_dthr_envio,rnds_r_bundlekey) VALUES ({0},'{1}',{2},{3},{4},{5},{6},'{7}')";

        /// <summary>
        /// Setting this date removes the row from SelectRetrieveBundle, which only takes rows where
        /// it is still null; setting rnds_r_integrated below likewise removes the row from
        /// SelectResponseBundle.
        /// </summary>
        public static string QueryUpdateRndsRetrievebundle = "UPDATE rnds_rcl set rnds_r_dthr_retrievebundle ={0}  where rnds_r_bundlekey ='{1}'";
        public static string QueryUpdateRndsResponse = "UPDATE rnds_rcl set rnds_r_integrated ='{0}', rnds_r_dthr_retorno={1}  where rnds_r_bundlekey ='{2}'";

        /// <summary>
        /// The page size from Paginacao is passed to TopQuery twice, right after SELECT with "SQL"
        /// and at the very end with an empty string, and each result is spliced in at that spot;
        /// rows with an empty or null bundle key are skipped because the updates match on it.
        /// </summary>
        public static string SelectRetrieveBundle = " SELECT " + Util.Instance.TopQuery("SQL", Util.Instance.Paginacao()) + " rnds_r_pac,rnds_r_tpcod,rnds_r_cod,rnds_r_dthr,rnds_r_dsc,   rnds_r_atr,rnds_r_dthr_envio,rnds_r_dthr_retorno,rnds_r_bundlekey,  rnds_r_integrated,rnds_r_dthr_retrievebundle" +
                                    "  from rnds_rcl where rnds_r_dthr_retrievebundle is null " +
                                    "AND (rnds_rcl.rnds_r_bundlekey <> '' and rnds_rcl.rnds_r_bundlekey IS NOT NULL) "+
                                      Util.Instance.TopQuery("", Util.Instance.Paginacao());

        public static string SelectResponseBundle = " SELECT " + Util.Instance.TopQuery("SQL", Util.Instance.Paginacao()) + " rnds_r_pac,rnds_r_tpcod,rnds_r_cod,rnds_r_dthr,rnds_r_dsc,   rnds_r_atr,rnds_r_dthr_envio,rnds_r_dthr_retorno,rnds_r_bundlekey,  rnds_r_integrated,rnds_r_dthr_retrievebundle" +
                                     "  from rnds_rcl where rnds_r_integrated is null " +
                                     "AND (rnds_rcl.rnds_r_bundlekey <> '' and rnds_rcl.rnds_r_bundlekey IS NOT NULL) "+
                                    Util.Instance.TopQuery("", Util.Instance.Paginacao());

        /// <summary>
        /// Rows come only for attributes flagged atr_exp_rnds = 'S' of type 'Q', with rcl_dthr_lib
        /// between {0} and {1} inclusive and rcl_stat not 'C'. The inner joins drop any company
        /// that lacks either the 'RNDSC' or the 'RNDSR' emp_cfg row, and uni is the parent str of
        /// the result's str. NOT EXISTS skips a result once rnds_rcl holds it with a non-empty
        /// bundle key, so a row inserted with an empty key is selected again. FILTRO is appended
        /// raw, so it must be empty or begin with AND. The ORDERED hint is an Oracle join-order
        /// hint.
        /// </summary>
        public static string QueryRequestBundle = " SELECT /*+ ORDERED */ " + Util.Instance.TopQuery("SQL", Util.Instance.Paginacao()) + " cde.cde_ufe_sigla" +
        "  ,emp.emp_cnes" +
        "  , emp.emp_cgc" +
        "  ,pac.pac_numcpf" +
        "  ,pac.pac_cartao_sus" +
        "  ,smm.smm_dthr_coleta" +
        "  ,atr_loinc.atr_l_loinc_num" +
        "  ,rcl.rcl_dthr_lib" +
        "  ,psv.psv_cartao_sus" +
        "  ,psv.psv_cpf" +
        "  ,rcl.rcl_txt" +
        "  ,amo.amo_cod" +
        "  ,amo.amo_cod_gal" +
        "  ,dsc.dsc_cod" +
        "  ,atr.atr_num" +
        "  ,atr_rot" +
        "  ,atr_cab_res" +
        "  ,smm_osm_serie" +
        "  ,smm_osm" +
        "  ,smm_num" +
        "  ,smk_ld" +
        "  ,pac_reg" +
        "  ,rcl_pac" +
        "  ,rcl_tpcod" +
        "  ,rcl_cod" +
        "  ,rcl_dthr" +
        "  ,customerKey.emp_cfg_valor as customerKey" +
        "  ,requestCode.emp_cfg_valor as requestCode" +
        "  FROM" +
        "    rcl" +
        "  INNER JOIN smm ON(rcl.rcl_osm_serie = smm.smm_osm_serie AND rcl.rcl_osm = smm.smm_osm AND rcl.rcl_smm = smm.smm_num)" +
        "  INNER JOIN smk ON(smk.smk_tipo = smm.smm_tpcod AND smk.smk_cod = smm.smm_cod)" +
        "  INNER JOIN osm ON(osm.osm_serie = smm.smm_osm_serie AND osm.osm_num = smm.smm_osm)" +
        "  INNER JOIN pac ON(pac.pac_reg = osm.osm_pac)" +
        "  INNER JOIN dic ON(dic.dic_tpsmk = rcl.rcl_tpcod AND dic.dic_smk = rcl.rcl_cod)" +
        "  INNER JOIN dsc ON(dsc.dsc_cod = dic.dic_dsc)" +
        "  INNER JOIN atr ON(atr.atr_dsc = dsc.dsc_cod)" +
        "  INNER JOIN atr_loinc ON(atr_loinc.atr_l_dsc_cod = atr.atr_dsc AND atr_loinc.atr_l_num = atr.atr_num)" +
        "  INNER JOIN amo ON(amo.amo_cod = atr_loinc.atr_l_amo_cod AND amo.amo_cod = smm.smm_amo_cod)" +
        "  INNER JOIN str ON(str.str_cod = smm.smm_str)" +
        "  INNER JOIN str uni ON(uni.str_cod = str.str_str_cod)" +
        "  INNER JOIN emp ON(emp.emp_cod = uni.str_emp_cod)" +
        "  INNER JOIN cde ON(cde.cde_cod = emp.emp_cde_cod)" +
        "  INNER JOIN psv ON(psv.psv_cod = rcl.rcl_med)" +
        "  INNER JOIN emp_cfg customerKey ON(customerKey.emp_cfg_emp_cod = emp.emp_cod AND customerKey.emp_cfg_dom_cfg_cod= 'RNDSC')" +
        "  INNER JOIN emp_cfg requestCode ON(requestCode.emp_cfg_emp_cod = emp.emp_cod AND requestCode.emp_cfg_dom_cfg_cod= 'RNDSR')" +
        "  WHERE atr.atr_exp_rnds = 'S' " +
        "  AND atr.atr_tipo = 'Q'" +
        "  AND rcl.rcl_dthr_lib >= {0} AND rcl.rcl_dthr_lib <= {1}" +
        "  AND rcl_stat<> 'C' " +
        "  AND NOT EXISTS(SELECT 1 FROM rnds_rcl WHERE rnds_r_pac = rcl.rcl_pac AND rnds_r_tpcod = rcl.rcl_tpcod AND rnds_r_cod = rcl.rcl_cod" +
        "  AND rnds_r_dthr = rcl.rcl_dthr AND rnds_r_dsc = atr.atr_dsc AND rnds_r_atr = atr.atr_num AND (rnds_rcl.rnds_r_bundlekey <> '' and rnds_rcl.rnds_r_bundlekey IS NOT NULL) )" +
        "  AND dsc.dsc_cod = rcl_dsc_base " +
        Util.Instance.F_Busca_ini("RNDS", "FILTRO", "") + " " + Util.Instance.TopQuery("", Util.Instance.Paginacao());


        /// <summary>
        /// Finds the exportable 'V'-type attributes of the same dsc that share a LOINC number and
        /// sample code, which are the keys QueryRequestBundle returns as dsc_cod, atr_l_loinc_num
        /// and amo_cod; {0} is unquoted, so it takes a numeric literal.
        /// </summary>
        public static string QueryValueQuantity = " SELECT atr_valor.atr_num, atr_valor.atr_rot, " + 
        " atr_valor.atr_cab_res " +
        " FROM atr atr_valor INNER JOIN atr_loinc atr_l_valor ON(atr_valor.atr_num = atr_l_valor.atr_l_num " +
        " AND atr_valor.atr_dsc = atr_l_valor.atr_l_dsc_cod) " +
        " WHERE atr_valor.atr_dsc =  {0} " +
        " AND atr_l_valor.atr_l_loinc_num = '{1}' " +
        " AND atr_l_valor.atr_l_amo_cod = '{2}' " +
        " AND atr_valor.atr_exp_rnds = 'S' "+
        " AND atr_valor.atr_tipo = 'V' ";

    }
}
