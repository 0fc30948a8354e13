-- Data of the stand-in application server's in-memory database, created at its start.
CREATE TABLE usuarios (usuario TEXT PRIMARY KEY, clave TEXT, empresa TEXT);
CREATE TABLE programas (codigo TEXT PRIMARY KEY, ruta TEXT);
CREATE TABLE salidas (programa TEXT, usuario TEXT, fecha TEXT);
CREATE TABLE rmt (valor TEXT, usuario TEXT);
INSERT INTO usuarios VALUES ('admin', 'secreto', '001');
INSERT INTO programas VALUES ('NOM01', 'nomina/liquidacion.exe');
INSERT INTO programas VALUES ('CON01', 'contabilidad/balance.exe');
