-- Stand-in for the Smart LIS tables in Oracle, which can't be had here: only the tables and columns
-- that SmartRNDS.Library.Constant's queries name, in Oracle types, loaded into MariaDB by stubs/start.
SET sql_mode=ORACLE;
CREATE TABLE rcl (rcl_osm_serie NUMBER(10), rcl_osm NUMBER(10), rcl_smm NUMBER(10), rcl_tpcod CHAR(1),
    rcl_cod NUMBER(10), rcl_pac NUMBER(10), rcl_dthr DATE, rcl_dthr_lib DATE, rcl_txt CLOB, rcl_stat CHAR(1),
    rcl_med NUMBER(10), rcl_dsc_base NUMBER(10));
CREATE TABLE smm (smm_osm_serie NUMBER(10), smm_osm NUMBER(10), smm_num NUMBER(10), smm_tpcod CHAR(1),
    smm_cod NUMBER(10), smm_amo_cod VARCHAR2(10), smm_str NUMBER(10), smm_dthr_coleta DATE);
CREATE TABLE smk (smk_tipo CHAR(1), smk_cod NUMBER(10), smk_ld VARCHAR2(60));
CREATE TABLE osm (osm_serie NUMBER(10), osm_num NUMBER(10), osm_pac NUMBER(10));
CREATE TABLE pac (pac_reg NUMBER(10), pac_numcpf VARCHAR2(11), pac_cartao_sus VARCHAR2(15));
CREATE TABLE dic (dic_tpsmk CHAR(1), dic_smk NUMBER(10), dic_dsc NUMBER(10));
CREATE TABLE dsc (dsc_cod NUMBER(10));
CREATE TABLE atr (atr_dsc NUMBER(10), atr_num NUMBER(10), atr_rot VARCHAR2(60), atr_cab_res VARCHAR2(60),
    atr_exp_rnds CHAR(1), atr_tipo CHAR(1));
CREATE TABLE atr_loinc (atr_l_dsc_cod NUMBER(10), atr_l_num NUMBER(10), atr_l_loinc_num VARCHAR2(10),
    atr_l_amo_cod VARCHAR2(10));
CREATE TABLE amo (amo_cod VARCHAR2(10), amo_cod_gal VARCHAR2(20));
CREATE TABLE str (str_cod NUMBER(10), str_str_cod NUMBER(10), str_emp_cod NUMBER(10));
CREATE TABLE emp (emp_cod NUMBER(10), emp_cnes VARCHAR2(7), emp_cgc VARCHAR2(14), emp_cde_cod NUMBER(10));
CREATE TABLE cde (cde_cod NUMBER(10), cde_ufe_sigla CHAR(2));
CREATE TABLE psv (psv_cod NUMBER(10), psv_cartao_sus VARCHAR2(15), psv_cpf VARCHAR2(11));
CREATE TABLE emp_cfg (emp_cfg_emp_cod NUMBER(10), emp_cfg_dom_cfg_cod VARCHAR2(10), emp_cfg_valor VARCHAR2(100));
