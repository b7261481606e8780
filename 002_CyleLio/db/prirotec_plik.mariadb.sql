-- MariaDB schema of ep_Invit's database prirotec_plik (uc/ep_Invit.aspx.cs), names as the code writes them.
CREATE DATABASE prirotec_plik CHARACTER SET utf8mb4;
USE prirotec_plik;
CREATE TABLE P_Invit (ID INT AUTO_INCREMENT PRIMARY KEY, USER_ID VARCHAR(255), SCENE_UID VARCHAR(255));
CREATE TABLE P_Invit_User (ID INT AUTO_INCREMENT PRIMARY KEY, INVIT_ID INT, USER_ID VARCHAR(255));
-- one row per invited user; ID is the invitation's, IID the row's (ep_Invit deletes P_Invit_User by @IID)
CREATE VIEW P_Invit_User_View AS SELECT INVIT_ID AS ID, ID AS IID, USER_ID FROM P_Invit_User;
