/* Firebird 3 schema of 002_CyleLio: the tables, functions, procedures and the
   package that 002's code names, with the names as the code writes them.
   Run after CREATE DATABASE (scripts/db.sh). */

/* EpxDB.cs */
CREATE TABLE PKC (PK VARCHAR(40), FIRST_NAME VARCHAR(255), LAST_NAME VARCHAR(255), PERMIS VARCHAR(255),
  DIRSIZE INTEGER, POOBLASTI VARCHAR(255), PARLANG VARCHAR(255), EMAIL VARCHAR(255), ISFIXED VARCHAR(255), LEVELR VARCHAR(255));
CREATE TABLE TREE (PK VARCHAR(40), PARENT VARCHAR(40), DESCRIPTION VARCHAR(255), COMMENT VARCHAR(255), TAGS VARCHAR(255),
  CREATED_BY VARCHAR(255), CREATED_DATE TIMESTAMP, MODIFIED_BY VARCHAR(255));
CREATE TABLE ENOTA (ENOTA VARCHAR(40), SPOSOBNOST_IZDELKA VARCHAR(255), ID_DOC_TIP VARCHAR(255), LAST_NAME VARCHAR(255));
CREATE TABLE PROGRAM (USE_NFILE_CODE_ROW INTEGER);
INSERT INTO PROGRAM (USE_NFILE_CODE_ROW) VALUES (1);
CREATE TABLE KANON (USER_NAME VARCHAR(255), MDIR VARCHAR(255), LEVELR VARCHAR(255), KANON VARCHAR(255));
CREATE TABLE RDB$SEC_STRINGS (RDB$SEC_STRING VARCHAR(255));

/* uc/upload.ascx.cs */
CREATE TABLE import_file (UP_DESC VARCHAR(255), UP_FILENAME VARCHAR(255), UP_LENGTH INTEGER, UP_STATUS VARCHAR(255),
  IS_TYPE VARCHAR(255), UP_FILE BLOB, UP_FILE_I BLOB, UP_I_TYPE VARCHAR(255), UP_I_WIDTH INTEGER, UP_I_HEIGHT INTEGER,
  UP_FILE_P BLOB, UP_I_LENGTH INTEGER, IDDOK_ID VARCHAR(40), IDDOK VARCHAR(40), UP_DATE TIMESTAMP, UP_SOURCE VARCHAR(255),
  UP_ACTIVE VARCHAR(255), UP_VERSION VARCHAR(255), UP_EXT VARCHAR(255), UP_PREVIEW VARCHAR(255), UP_MODIFIED TIMESTAMP,
  IDKAM INTEGER, UP_USER VARCHAR(255));
CREATE TABLE DTSIFRARNIKA (DTSIFRA VARCHAR(255));

SET TERM ^;
/* position of C in S */
CREATE FUNCTION AR (S VARCHAR(255), C VARCHAR(255)) RETURNS INTEGER AS
BEGIN
  RETURN POSITION(C IN S);
END^
/* bytes of the files a user has uploaded */
CREATE FUNCTION RETURNVOLUME (USR VARCHAR(255)) RETURNS BIGINT AS
BEGIN
  RETURN (SELECT COALESCE(SUM(UP_LENGTH), 0) FROM import_file WHERE UP_USER = :USR);
END^
/* copies unit KATERI under the next code of PROGRAM's counter */
CREATE PROCEDURE COPYENOTE (KATERI VARCHAR(40)) AS
BEGIN
  UPDATE PROGRAM SET USE_NFILE_CODE_ROW = USE_NFILE_CODE_ROW + 1;
  INSERT INTO ENOTA (ENOTA, SPOSOBNOST_IZDELKA, ID_DOC_TIP, LAST_NAME)
    SELECT (SELECT USE_NFILE_CODE_ROW FROM PROGRAM), SPOSOBNOST_IZDELKA, ID_DOC_TIP, LAST_NAME FROM ENOTA WHERE ENOTA = :KATERI;
END^
/* copyenote.<kam>(user, code): gives the unit CODE to USR; kam names the table it lands in */
CREATE PACKAGE COPYENOTE AS
BEGIN
  PROCEDURE ENOTA (USR VARCHAR(255), CODE VARCHAR(40));
END^
CREATE PACKAGE BODY COPYENOTE AS
BEGIN
  PROCEDURE ENOTA (USR VARCHAR(255), CODE VARCHAR(40)) AS
  BEGIN
    UPDATE ENOTA SET LAST_NAME = :USR WHERE ENOTA = :CODE;
  END
END^
SET TERM ;^

/* uc/DZ.ascx.cs */
CREATE TABLE Usuario (UserID VARCHAR(255), TipNoTip VARCHAR(255), Nombre VARCHAR(255), Apellido VARCHAR(255));
CREATE TABLE Directorio (Name VARCHAR(255), Data BLOB);

/* uc/ViewImage.aspx.cs; images, name, ext: uc/ep_Tree.6.ascx.cs */
CREATE TABLE ssb_images (id VARCHAR(40), fw VARCHAR(255), javno VARCHAR(255), skupno VARCHAR(255), slika BLOB, sirina INTEGER, visina INTEGER);
CREATE TABLE ssb_images_arhiv (id VARCHAR(40), fw VARCHAR(255), javno VARCHAR(255), skupno VARCHAR(255), slika BLOB, sirina INTEGER, visina INTEGER);
CREATE TABLE documents_static (id VARCHAR(40), fw VARCHAR(255), javno VARCHAR(255), skupno VARCHAR(255), vsebina BLOB SUB_TYPE TEXT);
CREATE TABLE documents (id VARCHAR(40), fw VARCHAR(255), javno VARCHAR(255), skupno VARCHAR(255), fname VARCHAR(255),
  velikost INTEGER, data BLOB, opis BLOB SUB_TYPE TEXT, images VARCHAR(255), name VARCHAR(255), ext VARCHAR(255));
CREATE TABLE imena (id1 VARCHAR(40), fname VARCHAR(255));

/* CustomMembershipProvider.cs, uc/CreateUserCom.ascx.cs, uc/ep_Doc.aspx.cs (through CalbelorDB) */
CREATE TABLE "User" (NAME1 VARCHAR(255), PW1 VARCHAR(255), EMAIL1 VARCHAR(255), KEY1 VARCHAR(40), QUESTION1 VARCHAR(255));
CREATE TABLE CalbeLorDocset (dbser VARCHAR(255), dbcod INTEGER);

/* ep_Users.ascx.cs; users (uc/CreateUserCom.ascx.cs), Users and Admins (uc/ep_Users_code.cs, uc/root.Default.aspx.cs
   through EpxVar) and BelterelUsers (uc/ep_Users.ascx.cs); users and Users are one name */
CREATE TABLE ep_Users (ID INTEGER, data VARCHAR(255), username VARCHAR(255), fname VARCHAR(255), lname VARCHAR(255),
  adminUserID INTEGER, isAdmin INTEGER);
CREATE TABLE ep_Users_Folders (userID INTEGER, folder VARCHAR(255));
CREATE TABLE Users (userid VARCHAR(255), UserName VARCHAR(255), FullName VARCHAR(255), email VARCHAR(255), passwd VARCHAR(255),
  roleid INTEGER, user_filter VARCHAR(255), "ADMIN" INTEGER, node_id VARCHAR(40), parent_id VARCHAR(40), node_type VARCHAR(255),
  group_name VARCHAR(255), pref1 VARCHAR(255), pref2 VARCHAR(255), pref3 VARCHAR(255),
  cellphone VARCHAR(255), firstname VARCHAR(255), lastname VARCHAR(255), active VARCHAR(255), storage VARCHAR(255));
CREATE TABLE Admins (UserName VARCHAR(255));

/* uc/ep_Users.2.ascx.cs through BelterelWebAPI.cfg */
CREATE TABLE EP_MASTER ("_id" INTEGER, EP_USERNAME VARCHAR(255));
CREATE TABLE GRPSUB ("_id" INTEGER, EP__CHILDOF INTEGER, EP_DELETED VARCHAR(255), EP_DELETEDBY VARCHAR(255));
CREATE TABLE EP_CONTACT ("_id" INTEGER, EP_BLOGNAME VARCHAR(255), EP__CHILDOF INTEGER, NAME VARCHAR(255));
CREATE TABLE EP_PERMISSION (EP_FOLDER VARCHAR(255), EP_USER VARCHAR(255));

/* uc/ep_Tree.4.ascx.cs .. ep_Tree.7.ascx.cs */
CREATE TABLE dokumenti (id VARCHAR(40), naziv VARCHAR(255), tree VARCHAR(40), deleted INTEGER, closed_user VARCHAR(255),
  ext VARCHAR(255), velikost INTEGER, tip VARCHAR(255), image BLOB, image_orig BLOB, registar VARCHAR(255));
CREATE TABLE pot_predmet (id VARCHAR(40), closed_user VARCHAR(255));
CREATE TABLE podatki (id VARCHAR(40), private INTEGER, kdo VARCHAR(255), koren VARCHAR(40), pformid VARCHAR(40),
  aktiven INTEGER, stevci_docs INTEGER);
CREATE TABLE podatkitemp (id VARCHAR(40), pformid VARCHAR(40), kdo VARCHAR(255), aktiven INTEGER);
CREATE TABLE preistecitudi (shramba VARCHAR(40), kdo_v_shrambi VARCHAR(255));
CREATE TABLE izvajalci (restrict_documents VARCHAR(255), idt VARCHAR(40), isp VARCHAR(40));
CREATE TABLE vsehperm (dostop VARCHAR(255), shramba VARCHAR(40), kdo VARCHAR(255));
CREATE TABLE enote (sifra_enota VARCHAR(40), sifra_enota_avtobus VARCHAR(40), naziv VARCHAR(255));
CREATE TABLE TREE_DOC (TREE_DOX_ID INTEGER, ID_MASTER INTEGER, NAZIV VARCHAR(255), EXT VARCHAR(255), TIP VARCHAR(255),
  SEQ INTEGER, MODIFIED TIMESTAMP, created_by VARCHAR(255));

SET TERM ^;
/* the user operations of uc/ep_Users.ascx.cs (mode P0, values P1..P4 in the order the code gives them) on
   Users (a user: userid; a group: node_id, its members' parent_id) and on the shares in vsehperm; RET is the answer */
CREATE PROCEDURE BelterelUsers (P0 VARCHAR(255), P1 VARCHAR(255) = NULL, P2 VARCHAR(255) = NULL, P3 VARCHAR(255) = NULL,
  P4 VARCHAR(255) = NULL)
RETURNS (RET VARCHAR(255), m_mail VARCHAR(255), m_username VARCHAR(255), m_cellphone VARCHAR(255), m_firstname VARCHAR(255),
  m_lastname VARCHAR(255), m_active VARCHAR(255), m_admin INTEGER, m_storage VARCHAR(255)) AS
BEGIN
  IF (P0 = 'getuser') THEN
    FOR SELECT userid, email, UserName, cellphone, firstname, lastname, active, "ADMIN", storage FROM Users WHERE userid = :P1
      INTO RET, m_mail, m_username, m_cellphone, m_firstname, m_lastname, m_active, m_admin, m_storage DO SUSPEND;
  ELSE IF (P0 = 'get-shared-rights') THEN
    FOR SELECT dostop FROM vsehperm WHERE shramba = :P1 AND kdo = :P2 INTO RET DO SUSPEND;
  ELSE IF (P0 = 'getAdminId') THEN
  BEGIN
    RET = COALESCE((SELECT FIRST 1 userid FROM Users WHERE parent_id = :P1 AND "ADMIN" = 1), 'none');
    SUSPEND;
  END
  ELSE
  BEGIN
    IF (P0 = 'deleteGroup') THEN
      DELETE FROM Users WHERE node_id = :P1 OR parent_id = :P1;
    ELSE IF (P0 = 'update-shared-rights') THEN
      UPDATE OR INSERT INTO vsehperm (dostop, shramba, kdo) VALUES ('share', :P1, :P2) MATCHING (shramba, kdo);
    ELSE IF (P0 = 'copy_share') THEN
      INSERT INTO vsehperm (dostop, shramba, kdo) SELECT dostop, shramba, :P1 FROM vsehperm WHERE kdo = :P2;
    ELSE IF (P0 = 'insert') THEN
      INSERT INTO Users (userid, UserName, email, node_id, parent_id) VALUES (:P1, :P1, :P2, :P1, :P3);
    ELSE IF (P0 = 'copy_user') THEN
      INSERT INTO Users (userid, UserName, email, node_id, parent_id) VALUES (:P3, :P3, :P4, :P3, :P1);
    ELSE IF (P0 = 'update') THEN
      UPDATE Users SET UserName = :P2, email = :P3 WHERE userid = :P1;
    ELSE IF (P0 = 'rename') THEN
      UPDATE Users SET FullName = :P1 WHERE userid = :P2;
    ELSE
      EXIT;
    IF (P0 = 'deleteGroup') THEN RET = 'ok'; ELSE IF (ROW_COUNT > 0) THEN RET = 'true'; ELSE RET = '';
    SUSPEND;
  END
END^
/* uc/ep_Tree.3.ascx.cs: get_klasyf gives a row when document P2 is filed under register P3; get_folder its folder */
CREATE PROCEDURE sp_trpung_auto (P0 VARCHAR(255), P1 VARCHAR(255) = NULL, P2 VARCHAR(255) = NULL, P3 VARCHAR(255) = NULL,
  P4 VARCHAR(255) = NULL)
RETURNS (FOLDER VARCHAR(40)) AS
BEGIN
  FOR SELECT tree FROM dokumenti WHERE id = :P2 AND (:P0 = 'get_folder' OR registar = :P3) INTO FOLDER DO SUSPEND;
END^
SET TERM ;^
COMMIT;
