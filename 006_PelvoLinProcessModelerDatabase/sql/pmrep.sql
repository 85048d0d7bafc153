-- The repository schema on MariaDB/MySQL: the tables, keys and columns that the NHibernate
-- mappings (src/Mappings), the queries and the SQL of the Database project name.
-- Children go with their parent row (ON DELETE CASCADE), so the given deletes of a document's
-- elements, attributes and references by LN_document also take their hyperlinks and sub-attributes.
-- Loaded by scripts/database.sh into the database that the connection settings name; loading it
-- again keeps the tables and rows that are there.
SET FOREIGN_KEY_CHECKS = 0;

CREATE TABLE IF NOT EXISTS document (
  id_document INT NOT NULL AUTO_INCREMENT,
  guid VARCHAR(255) NULL,
  type INT NULL,
  name VARCHAR(255) NULL,
  author VARCHAR(255) NULL,
  version VARCHAR(255) NULL,
  revision VARCHAR(255) NULL,
  filename VARCHAR(255) NULL,
  description LONGTEXT NULL,
  keywords VARCHAR(255) NULL,
  created_on DATETIME NULL,
  created_by VARCHAR(255) NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  locked_by VARCHAR(255) NULL,
  locked_on DATETIME NULL,
  LN_icon INT NULL,
  PRIMARY KEY (id_document),
  CONSTRAINT fk_document_ln_icon FOREIGN KEY (LN_icon) REFERENCES icon (id_icon) ON DELETE SET NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS element (
  id_element INT NOT NULL AUTO_INCREMENT,
  guid VARCHAR(255) NULL,
  name VARCHAR(255) NULL,
  type VARCHAR(255) NULL,
  is_referencable INT NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  PRIMARY KEY (id_element),
  CONSTRAINT fk_element_ln_document FOREIGN KEY (LN_document) REFERENCES document (id_document) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS attribute (
  id_attribute INT NOT NULL AUTO_INCREMENT,
  category INT NULL,
  name VARCHAR(255) NULL,
  type VARCHAR(255) NULL,
  format VARCHAR(255) NULL,
  value_guid VARCHAR(255) NULL,
  value_type INT NULL,
  value_string LONGTEXT NULL,
  value_integer INT NULL,
  value_date DATETIME NULL,
  value_boolean INT NULL,
  value_float DECIMAL(38,9) NULL,
  value_list INT NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  LN_element_reference INT NULL,
  LN_root_element INT NULL,
  LN_parent INT NULL,
  PRIMARY KEY (id_attribute),
  CONSTRAINT fk_attribute_ln_document FOREIGN KEY (LN_document) REFERENCES document (id_document) ON DELETE CASCADE,
  CONSTRAINT fk_attribute_ln_element_reference FOREIGN KEY (LN_element_reference) REFERENCES element (id_element) ON DELETE CASCADE,
  CONSTRAINT fk_attribute_ln_root_element FOREIGN KEY (LN_root_element) REFERENCES element (id_element) ON DELETE CASCADE,
  CONSTRAINT fk_attribute_ln_parent FOREIGN KEY (LN_parent) REFERENCES attribute (id_attribute) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS hyperlink (
  id_hyperlink INT NOT NULL AUTO_INCREMENT,
  category INT NULL,
  address LONGTEXT NULL,
  description LONGTEXT NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_attribute INT NULL,
  PRIMARY KEY (id_hyperlink),
  CONSTRAINT fk_hyperlink_ln_attribute FOREIGN KEY (LN_attribute) REFERENCES attribute (id_attribute) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS document_element_ref (
  id_document_element_ref INT NOT NULL AUTO_INCREMENT,
  reference_guid VARCHAR(255) NULL,
  document_guid_referenced VARCHAR(255) NULL,
  referenced_revision VARCHAR(255) NULL,
  referenced_guid VARCHAR(255) NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  LN_element INT NULL,
  PRIMARY KEY (id_document_element_ref),
  CONSTRAINT fk_document_element_ref_ln_document FOREIGN KEY (LN_document) REFERENCES document (id_document) ON DELETE CASCADE,
  CONSTRAINT fk_document_element_ref_ln_element FOREIGN KEY (LN_element) REFERENCES element (id_element) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS document_binary (
  id_document_binary INT NOT NULL AUTO_INCREMENT,
  xml_bpmn_diagram_node LONGTEXT NULL,
  xml_bpmn_visio_node LONGTEXT NULL,
  xml_backsync LONGTEXT NULL,
  content_checksum VARCHAR(255) NULL,
  content LONGBLOB NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  PRIMARY KEY (id_document_binary),
  CONSTRAINT fk_document_binary_ln_document FOREIGN KEY (LN_document) REFERENCES document (id_document) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS document_package (
  id_document_package INT NOT NULL AUTO_INCREMENT,
  xml_backsync LONGTEXT NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  PRIMARY KEY (id_document_package),
  CONSTRAINT fk_document_package_ln_document FOREIGN KEY (LN_document) REFERENCES document (id_document) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS document_package_process (
  id_document_package_process INT NOT NULL AUTO_INCREMENT,
  process_document_guid VARCHAR(255) NULL,
  process_document_revision VARCHAR(255) NULL,
  process_guid VARCHAR(255) NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  PRIMARY KEY (id_document_package_process),
  CONSTRAINT fk_document_package_process_ln_document FOREIGN KEY (LN_document) REFERENCES document (id_document) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS document_hi (
  id_document INT NOT NULL AUTO_INCREMENT,
  name VARCHAR(255) NULL,
  author VARCHAR(255) NULL,
  version VARCHAR(255) NULL,
  revision VARCHAR(255) NULL,
  filename VARCHAR(255) NULL,
  description LONGTEXT NULL,
  keywords VARCHAR(255) NULL,
  created_on DATETIME NULL,
  created_by VARCHAR(255) NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  locked_by VARCHAR(255) NULL,
  locked_on DATETIME NULL,
  LN_icon INT NULL,
  LN_document INT NULL,
  PRIMARY KEY (id_document),
  CONSTRAINT fk_document_hi_ln_icon FOREIGN KEY (LN_icon) REFERENCES icon (id_icon) ON DELETE SET NULL,
  CONSTRAINT fk_document_hi_ln_document FOREIGN KEY (LN_document) REFERENCES document (id_document) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS element_hi (
  id_element INT NOT NULL AUTO_INCREMENT,
  guid VARCHAR(255) NULL,
  name VARCHAR(255) NULL,
  type VARCHAR(255) NULL,
  is_referencable INT NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  PRIMARY KEY (id_element),
  CONSTRAINT fk_element_hi_ln_document FOREIGN KEY (LN_document) REFERENCES document_hi (id_document) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS attribute_hi (
  id_attribute INT NOT NULL AUTO_INCREMENT,
  category INT NULL,
  name VARCHAR(255) NULL,
  type VARCHAR(255) NULL,
  format VARCHAR(255) NULL,
  value_guid VARCHAR(255) NULL,
  value_type INT NULL,
  value_string LONGTEXT NULL,
  value_integer INT NULL,
  value_date DATETIME NULL,
  value_boolean INT NULL,
  value_float DECIMAL(38,9) NULL,
  value_list INT NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  LN_element_reference INT NULL,
  LN_root_element INT NULL,
  LN_parent INT NULL,
  PRIMARY KEY (id_attribute),
  CONSTRAINT fk_attribute_hi_ln_document FOREIGN KEY (LN_document) REFERENCES document_hi (id_document) ON DELETE CASCADE,
  CONSTRAINT fk_attribute_hi_ln_element_reference FOREIGN KEY (LN_element_reference) REFERENCES element_hi (id_element) ON DELETE CASCADE,
  CONSTRAINT fk_attribute_hi_ln_root_element FOREIGN KEY (LN_root_element) REFERENCES element_hi (id_element) ON DELETE CASCADE,
  CONSTRAINT fk_attribute_hi_ln_parent FOREIGN KEY (LN_parent) REFERENCES attribute_hi (id_attribute) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS hyperlink_hi (
  id_hyperlink INT NOT NULL AUTO_INCREMENT,
  category INT NULL,
  address LONGTEXT NULL,
  description LONGTEXT NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_attribute INT NULL,
  PRIMARY KEY (id_hyperlink),
  CONSTRAINT fk_hyperlink_hi_ln_attribute FOREIGN KEY (LN_attribute) REFERENCES attribute_hi (id_attribute) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS document_element_ref_hi (
  id_document_element_ref INT NOT NULL AUTO_INCREMENT,
  reference_guid VARCHAR(255) NULL,
  document_guid_referenced VARCHAR(255) NULL,
  referenced_revision VARCHAR(255) NULL,
  referenced_guid VARCHAR(255) NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  LN_element INT NULL,
  PRIMARY KEY (id_document_element_ref),
  CONSTRAINT fk_document_element_ref_hi_ln_document FOREIGN KEY (LN_document) REFERENCES document_hi (id_document) ON DELETE CASCADE,
  CONSTRAINT fk_document_element_ref_hi_ln_element FOREIGN KEY (LN_element) REFERENCES element_hi (id_element) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS document_binary_hi (
  id_document_binary INT NOT NULL AUTO_INCREMENT,
  xml_bpmn_diagram_node LONGTEXT NULL,
  xml_bpmn_visio_node LONGTEXT NULL,
  xml_backsync LONGTEXT NULL,
  content_checksum VARCHAR(255) NULL,
  content LONGBLOB NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  PRIMARY KEY (id_document_binary),
  CONSTRAINT fk_document_binary_hi_ln_document FOREIGN KEY (LN_document) REFERENCES document_hi (id_document) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS document_package_hi (
  id_document_package INT NOT NULL AUTO_INCREMENT,
  xml_backsync LONGTEXT NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  PRIMARY KEY (id_document_package),
  CONSTRAINT fk_document_package_hi_ln_document FOREIGN KEY (LN_document) REFERENCES document_hi (id_document) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS document_package_process_hi (
  id_document_package_process INT NOT NULL AUTO_INCREMENT,
  process_document_guid VARCHAR(255) NULL,
  process_document_revision VARCHAR(255) NULL,
  process_guid VARCHAR(255) NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  PRIMARY KEY (id_document_package_process),
  CONSTRAINT fk_document_package_process_hi_ln_document FOREIGN KEY (LN_document) REFERENCES document_hi (id_document) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS document_re (
  id_document INT NOT NULL AUTO_INCREMENT,
  name VARCHAR(255) NULL,
  author VARCHAR(255) NULL,
  version VARCHAR(255) NULL,
  revision VARCHAR(255) NULL,
  filename VARCHAR(255) NULL,
  description LONGTEXT NULL,
  keywords VARCHAR(255) NULL,
  created_on DATETIME NULL,
  created_by VARCHAR(255) NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  locked_by VARCHAR(255) NULL,
  locked_on DATETIME NULL,
  LN_icon INT NULL,
  LN_document INT NULL,
  PRIMARY KEY (id_document),
  CONSTRAINT fk_document_re_ln_icon FOREIGN KEY (LN_icon) REFERENCES icon (id_icon) ON DELETE SET NULL,
  CONSTRAINT fk_document_re_ln_document FOREIGN KEY (LN_document) REFERENCES document (id_document) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS element_re (
  id_element INT NOT NULL AUTO_INCREMENT,
  guid VARCHAR(255) NULL,
  name VARCHAR(255) NULL,
  type VARCHAR(255) NULL,
  is_referencable INT NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  PRIMARY KEY (id_element),
  CONSTRAINT fk_element_re_ln_document FOREIGN KEY (LN_document) REFERENCES document_re (id_document) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS attribute_re (
  id_attribute INT NOT NULL AUTO_INCREMENT,
  category INT NULL,
  name VARCHAR(255) NULL,
  type VARCHAR(255) NULL,
  format VARCHAR(255) NULL,
  value_guid VARCHAR(255) NULL,
  value_type INT NULL,
  value_string LONGTEXT NULL,
  value_integer INT NULL,
  value_date DATETIME NULL,
  value_boolean INT NULL,
  value_float DECIMAL(38,9) NULL,
  value_list INT NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  LN_element_reference INT NULL,
  LN_root_element INT NULL,
  LN_parent INT NULL,
  PRIMARY KEY (id_attribute),
  CONSTRAINT fk_attribute_re_ln_document FOREIGN KEY (LN_document) REFERENCES document_re (id_document) ON DELETE CASCADE,
  CONSTRAINT fk_attribute_re_ln_element_reference FOREIGN KEY (LN_element_reference) REFERENCES element_re (id_element) ON DELETE CASCADE,
  CONSTRAINT fk_attribute_re_ln_root_element FOREIGN KEY (LN_root_element) REFERENCES element_re (id_element) ON DELETE CASCADE,
  CONSTRAINT fk_attribute_re_ln_parent FOREIGN KEY (LN_parent) REFERENCES attribute_re (id_attribute) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS hyperlink_re (
  id_hyperlink INT NOT NULL AUTO_INCREMENT,
  category INT NULL,
  address LONGTEXT NULL,
  description LONGTEXT NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_attribute INT NULL,
  PRIMARY KEY (id_hyperlink),
  CONSTRAINT fk_hyperlink_re_ln_attribute FOREIGN KEY (LN_attribute) REFERENCES attribute_re (id_attribute) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS document_element_ref_re (
  id_document_element_ref INT NOT NULL AUTO_INCREMENT,
  reference_guid VARCHAR(255) NULL,
  document_guid_referenced VARCHAR(255) NULL,
  referenced_revision VARCHAR(255) NULL,
  referenced_guid VARCHAR(255) NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  LN_element INT NULL,
  PRIMARY KEY (id_document_element_ref),
  CONSTRAINT fk_document_element_ref_re_ln_document FOREIGN KEY (LN_document) REFERENCES document_re (id_document) ON DELETE CASCADE,
  CONSTRAINT fk_document_element_ref_re_ln_element FOREIGN KEY (LN_element) REFERENCES element_re (id_element) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS document_binary_re (
  id_document_binary INT NOT NULL AUTO_INCREMENT,
  xml_bpmn_diagram_node LONGTEXT NULL,
  xml_bpmn_visio_node LONGTEXT NULL,
  xml_backsync LONGTEXT NULL,
  content_checksum VARCHAR(255) NULL,
  content LONGBLOB NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  PRIMARY KEY (id_document_binary),
  CONSTRAINT fk_document_binary_re_ln_document FOREIGN KEY (LN_document) REFERENCES document_re (id_document) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS document_package_re (
  id_document_package INT NOT NULL AUTO_INCREMENT,
  xml_backsync LONGTEXT NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  PRIMARY KEY (id_document_package),
  CONSTRAINT fk_document_package_re_ln_document FOREIGN KEY (LN_document) REFERENCES document_re (id_document) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS document_package_process_re (
  id_document_package_process INT NOT NULL AUTO_INCREMENT,
  process_document_guid VARCHAR(255) NULL,
  process_document_revision VARCHAR(255) NULL,
  process_guid VARCHAR(255) NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_document INT NULL,
  PRIMARY KEY (id_document_package_process),
  CONSTRAINT fk_document_package_process_re_ln_document FOREIGN KEY (LN_document) REFERENCES document_re (id_document) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS folder (
  id_folder INT NOT NULL AUTO_INCREMENT,
  name VARCHAR(255) NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_parent INT NULL,
  PRIMARY KEY (id_folder),
  CONSTRAINT fk_folder_ln_parent FOREIGN KEY (LN_parent) REFERENCES folder (id_folder) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS folder_document (
  id_folder_document INT NOT NULL AUTO_INCREMENT,
  grants VARCHAR(255) NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_folder INT NULL,
  LN_document INT NULL,
  PRIMARY KEY (id_folder_document),
  CONSTRAINT fk_folder_document_ln_folder FOREIGN KEY (LN_folder) REFERENCES folder (id_folder) ON DELETE CASCADE,
  CONSTRAINT fk_folder_document_ln_document FOREIGN KEY (LN_document) REFERENCES document (id_document) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS folder_pmgroup (
  id_folder_pmgroup INT NOT NULL AUTO_INCREMENT,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_folder INT NULL,
  LN_pmgroup INT NULL,
  PRIMARY KEY (id_folder_pmgroup),
  CONSTRAINT fk_folder_pmgroup_ln_folder FOREIGN KEY (LN_folder) REFERENCES folder (id_folder) ON DELETE CASCADE,
  CONSTRAINT fk_folder_pmgroup_ln_pmgroup FOREIGN KEY (LN_pmgroup) REFERENCES pmgroup (id_pmgroup) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS pmgroup (
  id_pmgroup INT NOT NULL AUTO_INCREMENT,
  name VARCHAR(255) NULL,
  description VARCHAR(255) NULL,
  privilege VARCHAR(255) NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_parent INT NULL,
  PRIMARY KEY (id_pmgroup),
  CONSTRAINT fk_pmgroup_ln_parent FOREIGN KEY (LN_parent) REFERENCES pmgroup (id_pmgroup) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS pmuser (
  id_pmuser INT NOT NULL AUTO_INCREMENT,
  login VARCHAR(255) NULL,
  password VARCHAR(255) NULL,
  description VARCHAR(255) NULL,
  privilege VARCHAR(255) NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  PRIMARY KEY (id_pmuser)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS pmgroup_pmuser (
  id_pmgroup_pmuser INT NOT NULL AUTO_INCREMENT,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  LN_pmgroup INT NULL,
  LN_pmuser INT NULL,
  PRIMARY KEY (id_pmgroup_pmuser),
  CONSTRAINT fk_pmgroup_pmuser_ln_pmgroup FOREIGN KEY (LN_pmgroup) REFERENCES pmgroup (id_pmgroup) ON DELETE CASCADE,
  CONSTRAINT fk_pmgroup_pmuser_ln_pmuser FOREIGN KEY (LN_pmuser) REFERENCES pmuser (id_pmuser) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS icon (
  id_icon INT NOT NULL AUTO_INCREMENT,
  document_type INT NULL,
  document_type_name VARCHAR(255) NULL,
  document_type_extension VARCHAR(255) NULL,
  iconname LONGBLOB NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  PRIMARY KEY (id_icon)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS license (
  id_license INT NOT NULL AUTO_INCREMENT,
  licensee VARCHAR(255) NULL,
  license_key VARCHAR(255) NULL,
  activation_key VARCHAR(255) NULL,
  PRIMARY KEY (id_license)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS repository_info (
  version VARCHAR(50) NOT NULL,
  id VARCHAR(255) NULL,
  eula LONGTEXT NULL,
  PRIMARY KEY (version)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS doc2doc (
  id_doc2doc INT NOT NULL AUTO_INCREMENT,
  from_guid VARCHAR(255) NULL,
  from_revision VARCHAR(255) NULL,
  to_guid VARCHAR(255) NULL,
  to_revision VARCHAR(255) NULL,
  type INT NULL,
  modified_on DATETIME NULL,
  modified_by VARCHAR(255) NULL,
  PRIMARY KEY (id_doc2doc)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS risk (
  id_risk INT NOT NULL AUTO_INCREMENT,
  id VARCHAR(255) NULL,
  locked_on DATETIME NULL,
  locked_by VARCHAR(255) NULL,
  PRIMARY KEY (id_risk)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS riskattr (
  id_riskattr INT NOT NULL AUTO_INCREMENT,
  name VARCHAR(255) NULL,
  format LONGTEXT NULL,
  PRIMARY KEY (id_riskattr)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS risk_riskattr (
  id_risk_riskattr INT NOT NULL AUTO_INCREMENT,
  value VARCHAR(255) NULL,
  value_string LONGTEXT NULL,
  LN_risk INT NULL,
  LN_riskattr INT NULL,
  PRIMARY KEY (id_risk_riskattr),
  CONSTRAINT fk_risk_riskattr_ln_risk FOREIGN KEY (LN_risk) REFERENCES risk (id_risk) ON DELETE CASCADE,
  CONSTRAINT fk_risk_riskattr_ln_riskattr FOREIGN KEY (LN_riskattr) REFERENCES riskattr (id_riskattr) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS control (
  id_control INT NOT NULL AUTO_INCREMENT,
  id VARCHAR(255) NULL,
  locked_on DATETIME NULL,
  locked_by VARCHAR(255) NULL,
  PRIMARY KEY (id_control)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS controlattr (
  id_controlattr INT NOT NULL AUTO_INCREMENT,
  name VARCHAR(255) NULL,
  format LONGTEXT NULL,
  PRIMARY KEY (id_controlattr)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS control_controlattr (
  id_control_controlattr INT NOT NULL AUTO_INCREMENT,
  value VARCHAR(255) NULL,
  value_string LONGTEXT NULL,
  LN_control INT NULL,
  LN_controlattr INT NULL,
  PRIMARY KEY (id_control_controlattr),
  CONSTRAINT fk_control_controlattr_ln_control FOREIGN KEY (LN_control) REFERENCES control (id_control) ON DELETE CASCADE,
  CONSTRAINT fk_control_controlattr_ln_controlattr FOREIGN KEY (LN_controlattr) REFERENCES controlattr (id_controlattr) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

SET FOREIGN_KEY_CHECKS = 1;

-- The schema version that the add-in checks; the repository id is set on first use.
INSERT INTO repository_info (version, id, eula)
  SELECT '2.2.1103', NULL, NULL FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM repository_info);

-- The repository's root folder, under which the explorer shows the others and to which the save
-- dialog falls back; a new repository has it.
INSERT INTO folder (name, LN_parent)
  SELECT 'Repository', NULL FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM folder WHERE LN_parent IS NULL);
