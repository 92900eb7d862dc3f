-- Resultados enviados à RNDS: chave do bundle, confirmação e resposta
CREATE TABLE rnds_rcl (
    rnds_r_pac NUMBER(10) NOT NULL,
    rnds_r_tpcod CHAR(1) NOT NULL,
    rnds_r_cod NUMBER(10) NOT NULL,
    rnds_r_dthr DATE NOT NULL,
    rnds_r_dsc NUMBER(10) NOT NULL,
    rnds_r_atr NUMBER(10) NOT NULL,
    rnds_r_dthr_envio DATE,
    rnds_r_dthr_retorno DATE,
    rnds_r_bundlekey VARCHAR2(64),
    rnds_r_integrated CHAR(1),
    rnds_r_dthr_retrievebundle DATE
);
