-- Stand-in database content for trying the frame (stands in for the production Oracle data).
SET sql_mode=ORACLE;
SET NAMES utf8mb4;
INSERT INTO RM_USER (IDUSER, AUTHNAME, PASSWORD, SURNAME, FIRSTNAME, EMAIL, EMPLOYEEID, AUTHBYPASSWORD, AUTHAUTOMATIC, LANGCODE, CODELANGUAGE, IDDATEFORMAT, IDTIMEFORMAT, IDNUMBERFORMAT) VALUES
(1, 'novak', 'heslo1', 'Novák', 'Jan', 'novak@example.test', 'novak', 'Y', 'N', 'cs-CZ', 'CZ', 1, 1, 1),
(2, 'svoboda', 'heslo2', 'Svoboda', 'Petr', 'svoboda@example.test', 'svoboda', 'Y', 'Y', 'cs-CZ', 'CZ', 1, 1, 1),
(3, 'dvorak', 'heslo3', 'Dvořák', 'Karel', 'dvorak@example.test', 'dvorak', 'N', 'Y', 'cs-CZ', 'CZ', 1, 1, 1),
(4, 'admin', 'admin1', 'Správce', 'Adam', 'admin@example.test', 'admin', 'Y', 'Y', 'cs-CZ', 'CZ', 1, 1, 1),
(5, 'bezemailu', 'heslo5', 'Prázdný', 'Pavel', NULL, 'bezemailu', 'Y', 'N', 'cs-CZ', 'CZ', 1, 1, 1);
INSERT INTO RM_USERGROUP VALUES (1, 'USERS', 'Uživatelé'), (2, 'ADMINS', 'Správci');
INSERT INTO RM_USERINGROUP SELECT IDUSER, 1, DATE'2000-01-01', DATE'2999-12-31' FROM RM_USER;
INSERT INTO RM_USERINGROUP VALUES (4, 2, DATE'2000-01-01', DATE'2999-12-31');
INSERT INTO RM_SUBSYSTEM VALUES
(1, 'ESS', 'Zaměstnanci', 'Ess/Example.ascx', 'IdFolderType=7&FolderTypeCode=EX', NULL, NULL, 'Y', 1),
(2, 'RCB', 'Retail', 'RcbCorp/PartnerSearch.ascx', NULL, NULL, NULL, 'Y', 2),
(5, 'ESSK', 'ESSK', 'Ess/Missing.ascx', NULL, NULL, NULL, 'Y', 3),
(7, 'MS', 'Správa modulů', 'Ess/Example.ascx', NULL, NULL, NULL, 'Y', 4),
(3, 'ADMIN', 'Administrace', 'Admin/Secret.ascx', NULL, NULL, NULL, 'Y', 5);
INSERT INTO RM_FORM VALUES (1, 'Ess/Example.ascx', 'EX01', 'Příklad'), (2, 'Ess/Missing.ascx', 'MI01', 'Chybějící'),
(3, 'Admin/Secret.ascx', 'AD01', 'Tajné'), (4, 'RcbCorp/PartnerSearch.ascx', 'PS01', 'Hledání partnera'),
(5, 'RcbCorp/PartnerList.ascx', 'PL01', 'Seznam partnerů'), (6, 'Ess/Other.ascx', 'OT01', 'Jiná');
INSERT INTO RM_FORMUSERGROUPRIGHT SELECT IDFORM, 1, DATE'2000-01-01', DATE'2999-12-31' FROM RM_FORM WHERE IDFORM <> 3;
INSERT INTO RM_FORMUSERGROUPRIGHT SELECT IDFORM, 2, DATE'2000-01-01', DATE'2999-12-31' FROM RM_FORM;
INSERT INTO RM_MENUITEM VALUES
(10, NULL, 1, 'Osobní', NULL, NULL, 'Y', 'Y', 1),
(11, 10, 1, 'Příklad', 1, NULL, 'N', 'Y', 1),
(12, 10, 1, 'Nastavení', NULL, NULL, 'Y', 'Y', 2),
(13, 12, 1, 'Chybějící', 2, NULL, 'N', 'Y', 1),
(14, 12, 1, 'Jiná', 6, 'Mode=1', 'N', 'Y', 2),
(15, 10, 1, 'Neplatná', 1, NULL, 'N', 'N', 3),
(20, NULL, 1, 'Ostatní', NULL, NULL, 'Y', 'Y', 2),
(21, 20, 1, 'Hledání', 4, NULL, 'N', 'Y', 1),
(30, NULL, 2, 'Partneři', NULL, NULL, 'Y', 'Y', 1),
(31, 30, 2, 'Hledání partnera', 4, NULL, 'N', 'Y', 1),
(40, NULL, 5, 'Kontroly', NULL, NULL, 'Y', 'Y', 1),
(41, 40, 5, 'Chybějící modul', 2, NULL, 'N', 'Y', 1),
(50, NULL, 7, 'Moduly', NULL, NULL, 'Y', 'Y', 1),
(51, 50, 7, 'Příklad', 1, NULL, 'N', 'Y', 1),
(60, NULL, 3, 'Správa', NULL, NULL, 'Y', 'Y', 1),
(61, 60, 3, 'Tajné', 3, NULL, 'N', 'Y', 1);
INSERT INTO RM_MENUITEMUSERGROUPRIGHT SELECT IDMENUITEM, 1, DATE'2000-01-01', DATE'2999-12-31' FROM RM_MENUITEM WHERE IDSUBSYSTEM <> 3;
INSERT INTO RM_MENUITEMUSERGROUPRIGHT SELECT IDMENUITEM, 2, DATE'2000-01-01', DATE'2999-12-31' FROM RM_MENUITEM;
INSERT INTO RM_FOLDERTYPE VALUES (1, 'APPROVALFILE'), (2, 'APPROVALFILE_CORP');
INSERT INTO RM_FOLDERSTATETYPE VALUES (1, 'Otevřená'), (2, 'Uzavřená');
INSERT INTO RM_FOLDER VALUES (100, 'Úvěr Novák', DATE'2024-03-05', NULL, 1, 1),
(101, 'Koncern Gama', DATE'2024-04-10', NULL, 1, 2), (102, 'Koncern Delta', DATE'2024-05-15', NULL, 1, 2),
(103, 'Úvěr Beta', DATE'2023-11-20', DATE'2024-12-31', 2, 1);
INSERT INTO RM_PARTNERFOLDERTYPE VALUES (1, 'MAINBORROWER');
INSERT INTO RM_PARTNERFOLDER VALUES (100, 500, 1), (102, 504, 1), (103, 502, 1);
INSERT INTO RM_PARTNERTYPE VALUES (1, 'PO'), (2, 'FO'), (3, 'FOP'), (4, 'SD');
INSERT INTO RM_PARTNER (IDPARTNER, IDPARTNERTYPE, IDPARTNERTYPE2, NAME, SURNAME, FIRSTNAME1, IDENTNUMBER, IDENTIFICATIONNUMBER, IDPARTNER_SUCCESSOR, FUSION_ACCEPTEDAT, COCONUT, SIEBEL) VALUES
(500, 1, NULL, 'Alfa Stavby s.r.o.', NULL, NULL, '12345678', NULL, NULL, NULL, 'C500', '1-ABC'),
(501, 2, NULL, NULL, 'Malá', 'Eva', NULL, '8001011234', 500, DATE'2025-06-30', 'C501', '1-DEF'),
(502, 1, NULL, 'Beta Obchodní a Výrobní Společnost Moravská a.s.', NULL, NULL, '23456789', NULL, 500, NULL, 'C502', '1-GHI'),
(503, 1, NULL, 'Gama Holding a.s.', NULL, NULL, '34567890', NULL, NULL, NULL, 'C503', '1-JKL'),
(504, 4, 1, 'Delta Group a.s.', NULL, NULL, '45678901', NULL, NULL, NULL, 'C504', '1-MNO');
INSERT INTO RM_PARTNERDETAIL VALUES (500, 'N', DATE'2000-01-01', DATE'2019-12-31'), (500, 'Y', DATE'2020-01-01', DATE'2999-12-31'),
(501, 'N', DATE'2000-01-01', DATE'2999-12-31'), (503, 'Y', DATE'2000-01-01', DATE'2999-12-31'), (504, 'N', DATE'2000-01-01', DATE'2999-12-31');
INSERT INTO RM_PARTNEROKEC VALUES (500, '41000 Stavebnictví', DATE'2010-01-01'), (500, '41200 Výstavba budov', DATE'2020-01-01');
INSERT INTO RM_APPROVALPROCEDURE VALUES (1001, 101, 11101, DATE'2024-04-20');
INSERT INTO ID_LMGROUP VALUES (1, 101, 1001, 'Skupina Gama holding');
INSERT INTO ID_LMGROUPMEMBER VALUES (1, 503, 'N', 'Y');
INSERT INTO RM_DOCUMENTTYPE VALUES (1, 'C_OLI/001');
INSERT INTO RM_DOCUMENTSTATETYPE VALUES (1, 'SIGNED'), (2, 'CANCELED');
INSERT INTO RM_DOCUMENT VALUES (2001, 1, 1);
INSERT INTO RM_DOCINFOLDER VALUES (102, 2001);
INSERT INTO RM_DOCUMENTITEMTYPE VALUES (1, 'C_LIM');
INSERT INTO RM_DOCUMENTITEM VALUES (3001, 2001, 1);
INSERT INTO ID_CORPLIMITPARTNERREL VALUES (3001, 504, 2, DATE'2000-01-01', DATE'2999-12-31');
INSERT INTO SD_PARTNER SELECT IDPARTNER, NAME, SURNAME, FIRSTNAME1, IDENTNUMBER, IDENTIFICATIONNUMBER, COCONUT FROM RM_PARTNER WHERE IDPARTNER IN (500, 502);
UPDATE SD_PARTNER SET NAME = 'Beta Obchodní a Výrobní Společnost Moravská a.s. v likvidaci' WHERE IDPARTNER = 502;
COMMIT;
